/*
 * Hosts a joined meeting: it shows one video tile per participant and keeps the device menus, side
 * panels, full screen and screen share in step with the engine. The constructor binds the window's
 * routed commands and two timers. One timer lays tiles out again once resizing stops, and the
 * other hides the idle cursor in full screen. Display runs after the join to push the devices
 * saved in the settings to the engine. Instance_onUpdateLocations moves each participant list from
 * the engine onto the dispatcher and updates the tiles to match it. Side panels sit either in
 * FloatData, docked, or in a window tracked in PopWindows, and OnClosed detaches the engine
 * handlers and leaves the room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GalviRiaCLI;
using TalviTra.Command;
using TalviTra.Resources.Controls.CMenuItem;

namespace TalviTra
{
    /// <summary>
    /// The meeting room: the engine's video with one tile per participant, the bottom bar and the
    /// side panels.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True while the cursor is hidden over the full-screen video; tiles under a hidden cursor
        /// get no function panel.
        /// </summary>
        public static readonly DependencyProperty IsCursorHiddenProperty = DependencyProperty.RegisterAttached("IsCursorHidden",
            typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Set through the share bar's command; SwitchShareBarScreen(false) closes it and sets it
        /// to null.
        /// </summary>
        public ShareFloatingWindow shareFloatingWindow;
        public ShareBarWindow ShareBarWindow { get; set; }
        /// <summary>
        /// Session id of the participant last found under the mouse; it keeps its old value when
        /// the mouse is over no tile or the cursor is hidden.
        /// </summary>
        public string userhub_current_sessionid = "";
        /// <summary>
        /// Stays "Unknow" until the first participant update replaces it with the engine's role.
        /// </summary>
        public string currentUserRole = "Unknow";
        /// <summary>
        /// Replaced as a whole on the UI thread at each participant update, and empty until the
        /// first one.
        /// </summary>
        public List<VenueUserHubCLI> VenueUserHubs { get; private set; } = new List<VenueUserHubCLI>();
        /// <summary>
        /// Keyed by the panel's ClassName, so each panel has at most one popped-out window; its
        /// Closed handler removes the entry.
        /// </summary>
        public Dictionary<string, Window> PopWindows { get; } = new Dictionary<string, Window>();
        /// <summary>
        /// True from the first SizeChanged until 300 ms pass without another one.
        /// </summary>
        public bool IsSizeChanging { get; private set; }
        /// <summary>
        /// Counts every docked panel, the user list as well as the chat.
        /// </summary>
        public bool IsShowChatBoard { get { return vm.FloatData.Count > 0; } }

        private readonly MainWindowViewModel vm = new MainWindowViewModel();
        /// <summary>
        /// Debounces resizing: with size changes at 0, 100 and 200 ms, the tiles are laid out once,
        /// at about 500 ms.
        /// </summary>
        private readonly DispatcherTimer sizeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        /// <summary>
        /// Three seconds without mouse movement in full screen hide the cursor.
        /// </summary>
        private readonly DispatcherTimer cursorTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        /// <summary>
        /// -1 means no score has arrived yet, and ShowQuality shows it as "-".
        /// </summary>
        private int producerScore = -1, consumerScore = -1;
        /// <summary>
        /// Restored when full screen is left, so a window that was maximized before returns
        /// maximized.
        /// </summary>
        private WindowState stateBeforeFullScreen;

        public MainWindow()
        {
            InitializeComponent();
            DataContext = vm;

            CommandBindings.Add(new CommandBinding(MainWindowCommand.ToggleUserContent, ToggleUserContentHandler, CanToggleUserContent));
            CommandBindings.Add(new CommandBinding(MainWindowCommand.ToggleChatContent, ToggleChatContentHandler, CanToggleChatContent));
            // The command parameter is the panel element itself.
            CommandBindings.Add(new CommandBinding(MainWindowCommand.PopRightPanelItem, (s, e) => PopOut(e.Parameter as FrameworkElement)));
            CommandBindings.Add(new CommandBinding(MainWindowCommand.CloseRightPanelItem, (s, e) => ClosePanel(e.Parameter as FrameworkElement)));
            CommandBindings.Add(new CommandBinding(MainWindowCommand.ToggleFullScreen, (s, e) => ToggleFullScreen()));
            CommandBindings.Add(new CommandBinding(MainWindowCommand.CommandExit, (s, e) => Close()));
            CommandBindings.Add(new CommandBinding(MainWindowCommand.StartShareScreen, (s, e) => StartShareScreenHandler()));
            // Only closes the share bar, if one is open.
            CommandBindings.Add(new CommandBinding(MainWindowCommand.StopShareScreen, (s, e) => ShareBarWindow?.Close()));

            // Tiles and labels are laid out again once the window has stopped resizing.
            videoCanvas.SizeChanged += (s, e) =>
            {
                IsSizeChanging = true;
                // Stop then Start restarts the full 300 ms interval, so only a pause in resizing
                // lets the tick run.
                sizeTimer.Stop();
                sizeTimer.Start();
                ucNickName.InvalidateVisual();
            };
            sizeTimer.Tick += (s, e) =>
            {
                // Stopped first so that each pause in resizing gives exactly one layout pass.
                sizeTimer.Stop();
                IsSizeChanging = false;
                foreach (var tile in videoCanvas.Children.OfType<UserHubWindow>())
                {
                    tile.ResizeUserWindow();
                }
                ucNickName.InvalidateVisual();
            };
            cursorTimer.Tick += (s, e) =>
            {
                cursorTimer.Stop();
                // WindowStyle None is how ToggleFullScreen marks full screen, so the cursor is
                // never hidden in a normal window.
                if (WindowStyle == WindowStyle.None)
                {
                    Cursor = Cursors.None;
                    // The property inherits, so tiles under the window see it without each one
                    // being set.
                    SetValue(IsCursorHiddenProperty, true);
                }
            };
        }

        /// <summary>
        /// True when the point lies in the rectangle, edges included; for example (0.5, 0.2) lies
        /// in (0, 0)-(0.5, 0.5).
        /// </summary>
        public static bool FindPoint(double x1, double y1, double x2, double y2, double px, double py)
        {
            return px >= x1 && px <= x2 && py >= y1 && py <= y2;
        }

        /// <summary>
        /// Shows the room once it is joined and the media server connected. Only the window in
        /// the room answers the share check.
        /// </summary>
        public void Display()
        {
            // OnClosed detaches this handler again.
            GalviRia.Instance.onCheckStartScreen += Instance_onCheckStartScreen;
            // The menus were built before the join: built again, they tick the devices saved in
            // the settings, and the engine takes those.
            initAudioMenu();
            initDeviceMenu();
            // Runs after both menus are rebuilt, because it reads which items they tick.
            UseCheckedDevices();
            vm.RoomNumber = GalviRia.Instance.getRoomId();
            vm.SessionId = GalviRia.Instance.getSessionId();
            Title = "会议号: " + vm.RoomNumber;
            // Lays out the tiles at once instead of waiting for the engine's next update.
            Instance_onUpdateLocations();
            (vm.PanelItems["SideChatView"] as SideChatView).EnterRoom();
        }

        #region 菜单
        public void initAudioMenu()
        {
            vm.AudioDropDownItems.Clear();
            // Saved indexes default to 0, so the first device is ticked when nothing has been
            // saved.
            AddGroup(vm.AudioDropDownItems, "选择音频输入", GalviRia.Instance.getAudioInputNames(), SettingManager.ReadSetting("AudioInputIndex", 0), i =>
            {
                // The item index is cast to ushort for the engine's call.
                GalviRia.Instance.setAudioInputIndex((ushort)i);
                SettingManager.AddUpdateAppSettings("AudioInputIndex", i.ToString());
            });
            vm.AudioDropDownItems.Add(new Separator());
            AddGroup(vm.AudioDropDownItems, "选择播放设备", GalviRia.Instance.getAudioOutputNames(), SettingManager.ReadSetting("AudioOutIndex", 0), i =>
            {
                GalviRia.Instance.setAudioOutputIndex((ushort)i);
                SettingManager.AddUpdateAppSettings("AudioOutIndex", i.ToString());
            });
            AddSettingItem(vm.AudioDropDownItems, "音频设置", SettingWindow.PageType.PageAudio);
        }

        public void initDeviceMenu()
        {
            vm.CamDropDownItems.Clear();
            List<string> devices = GalviRia.Instance.getDeviceNames();
            string currentDev = SettingManager.ReadSetting("CameraName");
            // IndexOf gives -1 when the saved name is absent or no longer plugged in, and Max
            // makes that 0, the first camera.
            int devIndex = Math.Max(0, devices.IndexOf(currentDev));
            AddGroup(vm.CamDropDownItems, "选择摄像头", devices, devIndex, i =>
            {
                // devices is the list captured when this menu was built, so the index matches the
                // names that were shown.
                GalviRia.Instance.setCurrentDevice(devices[i]);
                GalviRia.Instance.switchCamera();
                SettingManager.AddUpdateAppSettings("CameraName", devices[i]);
                // The resolutions are the new camera's.
                Dispatcher.InvokeAsync(initDeviceMenu);
            });
            vm.CamDropDownItems.Add(new Separator());
            // With no cameras the resolution group is empty, and devices[devIndex] is not read.
            List<Size> resolutions = devices.Count > 0 ? GalviRia.Instance.getDeviceSupportedResolution(devices[devIndex]) : new List<Size>();
            // Unsaved values default to 0x0, which matches no resolution. For example, a saved
            // 1280x720 in [640x480, 1280x720] ticks item 1.
            var currentRes = new Size(SettingManager.ReadSetting("ResolutionWidth", 0.0), SettingManager.ReadSetting("ResolutionHeight", 0.0));
            // Size equality compares width and height, so only an exact match ticks the saved
            // resolution.
            AddGroup(vm.CamDropDownItems, "选择分辨率", resolutions.Select(r => $"{r.Width}x{r.Height}").ToList(), Math.Max(0, resolutions.IndexOf(currentRes)), i =>
            {
                GalviRia.Instance.setCurrentResolution(resolutions[i]);
                GalviRia.Instance.switchCamera();
                SettingManager.AddUpdateAppSettings("ResolutionWidth", resolutions[i].Width.ToString());
                SettingManager.AddUpdateAppSettings("ResolutionHeight", resolutions[i].Height.ToString());
            });
            AddSettingItem(vm.CamDropDownItems, "视频设置", SettingWindow.PageType.PageVideo);
        }

        public void initLayoutMenu()
        {
            vm.LayoutDropDownItems.Clear();
            List<VenueSceneLayoutTypeCLI> layouts = GalviRia.Instance.getLayoutTypes();
            // FindIndex gives -1 when the current layout is not listed; then no item is ticked and
            // SelectedLayoutItem is null.
            int current = layouts.FindIndex(l => l.type == GalviRia.Instance.getCurrentLayout());
            // The group's header comes first, so a layout's item follows at its index + 1.
            AddGroup(vm.LayoutDropDownItems, "选择布局", layouts.Select(l => l.name).ToList(), current, i =>
            {
                GalviRia.Instance.changeLayout(layouts[i].type);
                // For example, choosing layout 2 selects item 3, because item 0 is the header.
                vm.SelectedLayoutItem = vm.LayoutDropDownItems[i + 1];
            });
            vm.SelectedLayoutItem = current >= 0 ? vm.LayoutDropDownItems[current + 1] : null;
        }

        /// <summary>
        /// Sends the devices and resolution that the menus tick to the engine.
        /// </summary>
        private void UseCheckedDevices()
        {
            // Gives the ItemIndex of the ticked item in the named group, or -1 when none is
            // ticked.
            Func<IEnumerable<FrameworkElement>, string, int> ticked = (items, group) =>
                items.OfType<CustomsizeMenuItem>().FirstOrDefault(x => x.GroupName == group && x.IsChecked)?.ItemIndex ?? -1;
            int audioIn = ticked(vm.AudioDropDownItems, "选择音频输入");
            int audioOut = ticked(vm.AudioDropDownItems, "选择播放设备");
            int camera = ticked(vm.CamDropDownItems, "选择摄像头");
            int resolution = ticked(vm.CamDropDownItems, "选择分辨率");
            if (audioIn >= 0)
            {
                GalviRia.Instance.setAudioInputIndex((ushort)audioIn);
            }
            if (audioOut >= 0)
            {
                GalviRia.Instance.setAudioOutputIndex((ushort)audioOut);
            }
            if (camera >= 0)
            {
                // The camera index is applied to a fresh device list, so it relies on the engine
                // listing devices in the same order as when the menu was built.
                string device = GalviRia.Instance.getDeviceNames()[camera];
                GalviRia.Instance.setCurrentDevice(device);
                if (resolution >= 0)
                {
                    // The resolution index belongs to the chosen camera's list, which is why the
                    // camera is set first.
                    GalviRia.Instance.setCurrentResolution(GalviRia.Instance.getDeviceSupportedResolution(device)[resolution]);
                }
                // A single switchCamera applies the device and resolution together.
                GalviRia.Instance.switchCamera();
            }
        }

        /// <summary>
        /// One checkable item per name, the one at selected checked; choosing an item checks it
        /// alone in its group and calls choose with its index.
        /// </summary>
        private void AddGroup(ICollection<FrameworkElement> items, string group, List<string> names, int selected, Action<int> choose)
        {
            // The header is a disabled item, so it cannot be clicked.
            items.Add(new MenuItem { Header = group, IsEnabled = false });
            for (int i = 0; i < names.Count; i++)
            {
                // A selected value of -1 leaves every item in the group unticked.
                var item = new CustomsizeMenuItem { Header = names[i], GroupName = group, ItemIndex = i, IsCheckable = true, IsChecked = i == selected };
                item.Click += (s, e) =>
                {
                    // Sets the clicked item ticked and every other item of the group unticked, so
                    // exactly one stays ticked however the click toggled it.
                    foreach (var other in items.OfType<CustomsizeMenuItem>().Where(x => x.GroupName == group))
                    {
                        other.IsChecked = other == item;
                    }
                    choose(item.ItemIndex);
                };
                items.Add(item);
            }
        }

        /// <summary>
        /// Adds a separator and an item that opens the settings on the given page as a modal
        /// dialog.
        /// </summary>
        private void AddSettingItem(ICollection<FrameworkElement> items, string header, SettingWindow.PageType page)
        {
            items.Add(new Separator());
            var item = new MenuItem { Header = header };
            item.Click += (s, e) => new SettingWindow(page) { Owner = this }.ShowDialog();
            items.Add(item);
        }
        #endregion

        #region 引擎事件
        /// <summary>
        /// Takes the engine's participants, the user's role and the count, and keeps one tile per
        /// participant on the video canvas.
        /// </summary>
        public void Instance_onUpdateLocations()
        {
            List<VenueUserHubCLI> hubs;
            string role;
            // If either engine call throws, the error is logged and the tiles stay as they were.
            try
            {
                hubs = GalviRia.Instance.getCurrentLocations();
                role = GalviRia.Instance.getRole();
            }
            catch (Exception e)
            {
                App.LogError(e);
                return;
            }
            // Everything that touches controls is queued to the window's dispatcher.
            Dispatcher.InvokeAsync(() =>
            {
                VenueUserHubs = hubs;
                currentUserRole = role;
                vm.UserRole = role;
                // Screen-share streams are not counted as users.
                vm.UserCount = hubs.Count(x => !x.isScreenShare);
                var tiles = videoCanvas.Children.OfType<UserHubWindow>().ToList();
                // Removes the tiles that no new participant matches through UserEquals.
                foreach (var tile in tiles.Where(t => !hubs.Any(t.UserEquals)))
                {
                    videoCanvas.Children.Remove(tile);
                }
                foreach (var hub in hubs)
                {
                    // tiles was captured before the removals; the removed tiles match no hub, so
                    // they are never reused.
                    var tile = tiles.FirstOrDefault(t => t.UserEquals(hub));
                    if (tile == null)
                    {
                        tile = new UserHubWindow(hub, videoCanvas, role) { Background = System.Windows.Media.Brushes.Transparent };
                        videoCanvas.Children.Add(tile);
                    }
                    else
                    {
                        tile.UpdateUserHub(hub);
                    }
                    tile.ResizeUserWindow();
                }
                // Finds the local participant by session id; when it is absent, the audio and
                // video toggles keep their old state.
                var self = hubs.FirstOrDefault(x => x.sessionId == vm.SessionId);
                if (self != null)
                {
                    vm.IsAudioActive = self.audioEnable;
                    vm.IsVedioActive = self.videoEnable;
                    vm.ToggleAudioState = self.audioEnable ? "静音" : "解除静音";
                    vm.ToggleVedioState = self.videoEnable ? "禁用视频" : "开启视频";
                }
                (vm.PanelItems["SideUserList"] as SideUserList).UpdateUserInfoList(hubs);
                // Positions may have changed, so the participant under the mouse is looked up
                // again.
                UpdteUserHub();
            });
        }

        public void Instance_onLogout(string message)
        {
            Dispatcher.InvokeAsync(() =>
            {
                // The message box is modal, so the login window opens only after it is dismissed.
                MessageBox.Show(this, message, "提示");
                // The login dialog that joined this room has closed, so ShowLoginWindow builds a
                // new one.
                (Application.Current as App).ShowLoginWindow(this);
            });
        }

        public void Instance_onReconnecting(int times, bool succeed)
        {
            Dispatcher.InvokeAsync(() => ShowCenterMessage(succeed ? "网络已恢复" : "网络连接断开，正在第" + times + "次重连"));
        }

        public void Instance_onProducerScoreChange(string streamId, int score)
        {
            // The newest score of any stream overwrites the last one; streamId is not used.
            Dispatcher.InvokeAsync(() => { producerScore = score; ShowQuality(); });
        }

        public void Instance_onConsumerScoreChange(string streamId, int score)
        {
            Dispatcher.InvokeAsync(() => { consumerScore = score; ShowQuality(); });
        }

        private void ShowQuality()
        {
            // For example, a producer score of 7 and no consumer score read "7/10" and "-".
            qualityText.Text = "发送质量: " + (producerScore < 0 ? "-" : producerScore + "/10") + "  接收质量: " + (consumerScore < 0 ? "-" : consumerScore + "/10");
        }

        private void Instance_onCheckStartScreen(bool canStart, string message)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (!canStart)
                {
                    ShowCenterMessage(message);
                    return;
                }
                var select = new WindowSelect(this) { Owner = this };
                // ShowDialog returns true only when a source was confirmed; any other result
                // starts nothing.
                if (select.ShowDialog() != true)
                {
                    return;
                }
                // Without a share bar a new share starts; with one, the running share only changes
                // its source.
                if (ShareBarWindow == null)
                {
                    GalviRia.Instance.connectScreenShare(select.SelectedType, select.SelectedSourceId);
                    SwitchShareBarScreen(true);
                }
                else
                {
                    GalviRia.Instance.switchScreenSource(select.SelectedType, select.SelectedSourceId);
                }
            });
        }
        #endregion

        /// <summary>
        /// Finds the participant under the mouse, whom AppCommands acts on, and redraws the labels.
        /// </summary>
        public void UpdteUserHub()
        {
            var p = Mouse.GetPosition(videoCanvas);
            // Mouse coordinates are divided by the canvas size because hub rectangles are
            // fractions of it. On a 1000x500 canvas, (250, 100) becomes (0.25, 0.2). The first hub
            // containing that point wins, and a canvas of zero size gives no match.
            var hub = VenueUserHubs.FirstOrDefault(item => FindPoint(item.x, item.y, item.x + item.w, item.y + item.h,
                p.X / videoCanvas.ActualWidth, p.Y / videoCanvas.ActualHeight));
            if (hub != null && !(bool)GetValue(IsCursorHiddenProperty))
            {
                userhub_current_sessionid = hub.sessionId;
            }
            ucNickName.InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Any movement shows the cursor again and restarts the three-second idle count.
            Cursor = null;
            SetValue(IsCursorHiddenProperty, false);
            cursorTimer.Stop();
            cursorTimer.Start();
            UpdteUserHub();
        }

        public void ShowCenterMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            // Shown without blocking, centred on this window.
            new MessageWindow(message) { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
        }

        private void ToggleFullScreen()
        {
            if (WindowStyle != WindowStyle.None)
            {
                stateBeforeFullScreen = WindowState;
                WindowStyle = WindowStyle.None;
                // Going to Normal before Maximized maximizes an already maximized window again,
                // now without its border.
                WindowState = WindowState.Normal;
                WindowState = WindowState.Maximized;
                vm.FullScreenState = "退出全屏";
            }
            else
            {
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = stateBeforeFullScreen;
                vm.FullScreenState = "全屏";
            }
        }

        #region 侧边面板
        public void ToggleUserContentHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The current label decides whether to open or close the panel, and TogglePanel's
            // result picks the next label.
            vm.ToggleUserState = TogglePanel(vm.PanelItems["SideUserList"], vm.ToggleUserState == "打开用户列表") ? "关闭用户列表" : "打开用户列表";
        }

        public void CanToggleUserContent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.IsToggleUserEnabled;
        }

        public void ToggleChatContentHandler(object sender, ExecutedRoutedEventArgs e)
        {
            vm.ToggleChatState = TogglePanel(vm.PanelItems["SideChatView"], vm.ToggleChatState == "打开聊天消息") ? "关闭聊天消息" : "打开聊天消息";
        }

        public void CanToggleChatContent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.IsToggleChatEnabled;
        }

        /// <summary>
        /// Opens the panel (docked beside the video, or in a window of its own when it is not
        /// docked) or closes it; returns whether it is open.
        /// </summary>
        private bool TogglePanel(FrameworkElement panel, bool open)
        {
            var name = (panel as IDockControl).ClassName;
            if (!open)
            {
                // Closing takes the panel out of the docked list and closes its pop-out window.
                // That window's Closed handler then calls ClosePanel, which finds neither one and
                // ends.
                vm.FloatData.Remove(panel);
                if (PopWindows.ContainsKey(name))
                {
                    PopWindows[name].Close();
                }
                return false;
            }
            if ((panel as IDockControl).IsDocked)
            {
                // A panel is added to the docked list only once.
                if (!vm.FloatData.Contains(panel))
                {
                    vm.FloatData.Add(panel);
                }
            }
            else if (!PopWindows.ContainsKey(name))
            {
                var dock = new Button { Content = "停靠到主窗口" };
                dock.Click += (s, e) => DockBack(panel);
                var content = new DockPanel();
                DockPanel.SetDock(dock, Dock.Top);
                content.Children.Add(dock);
                content.Children.Add(panel);
                // The pop-out window shares the view model, so the panel's bindings keep working.
                var window = new Window { Title = panel is SideChatView ? "聊天消息" : "用户列表", Width = 320, Height = 560, Content = content, DataContext = vm, Topmost = true };
                window.Closed += (s, e) =>
                {
                    // The panel is detached so that it can be docked or popped out again, because
                    // an element can have only one parent.
                    content.Children.Remove(panel);
                    PopWindows.Remove(name);
                    // When the user closes the window, the panel closes and its label resets.
                    // DockBack marks the panel docked before closing the window, so that panel
                    // stays open.
                    if (!(panel as IDockControl).IsDocked)
                    {
                        ClosePanel(panel);
                    }
                };
                PopWindows[name] = window;
                window.Show();
            }
            return true;
        }

        private void PopOut(FrameworkElement panel)
        {
            // The panel leaves the docked list before it is marked undocked, so TogglePanel opens
            // it as a window.
            vm.FloatData.Remove(panel);
            (panel as IDockControl).IsDocked = false;
            TogglePanel(panel, true);
        }

        private void DockBack(FrameworkElement panel)
        {
            (panel as IDockControl).IsDocked = true;
            var name = (panel as IDockControl).ClassName;
            if (PopWindows.ContainsKey(name))
            {
                // The window's Closed handler sees IsDocked already true and keeps the panel open,
                // so it can be docked again.
                PopWindows[name].Close();
            }
            TogglePanel(panel, true);
        }

        private void ClosePanel(FrameworkElement panel)
        {
            if (panel is SideChatView)
            {
                // TogglePanel with false always returns false, so the label becomes the "open"
                // text.
                vm.ToggleChatState = TogglePanel(panel, false) ? "关闭聊天消息" : "打开聊天消息";
            }
            else
            {
                vm.ToggleUserState = TogglePanel(panel, false) ? "关闭用户列表" : "打开用户列表";
            }
        }
        #endregion

        #region 屏幕共享
        /// <summary>
        /// Starts a share, or picks a new source for the running one, once the engine allows it
        /// (Instance_onCheckStartScreen).
        /// </summary>
        public void StartShareScreenHandler()
        {
            // The engine answers through onCheckStartScreen, which either shows the refusal or
            // lets the user pick a source.
            GalviRia.Instance.checkStartScreenShare();
        }

        /// <summary>
        /// While sharing, the main window steps aside for the share bar and the floating video.
        /// </summary>
        public void SwitchShareBarScreen(bool sharing)
        {
            if (sharing)
            {
                // The bar starts with the current audio and video state and shares the view model.
                ShareBarWindow = new ShareBarWindow(this, vm.RoomNumber, vm.IsAudioActive, vm.IsVedioActive) { DataContext = vm };
                vm.ToggleShareScreenState = "新的共享桌面";
                ShareBarWindow.Show();
                // The bar's own command opens the floating window.
                MainWindowCommand.StartShareScreen.Execute(null, ShareBarWindow);
                // The floating window is made owned by this window if the bar's command created
                // one.
                if (shareFloatingWindow != null)
                {
                    shareFloatingWindow.Owner = this;
                }
                // The main window is hidden while sharing and shown again when sharing stops.
                Hide();
            }
            else
            {
                // Stopping closes the floating window, resets both labels and brings the main
                // window back to the front.
                shareFloatingWindow?.Close();
                shareFloatingWindow = null;
                vm.ToggleShareScreenState = "打开共享桌面";
                vm.ToggleFloatWindowState = "隐藏浮窗";
                Show();
                Activate();
            }
        }
        #endregion

        /// <summary>
        /// Closing the window leaves the room.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The engine handlers are detached first, so events arriving during the teardown no
            // longer reach this window.
            GalviRia.Instance.onUpdateLocations -= Instance_onUpdateLocations;
            GalviRia.Instance.onLogout -= Instance_onLogout;
            GalviRia.Instance.onReconnecting -= Instance_onReconnecting;
            GalviRia.Instance.onProducerScoreChange -= Instance_onProducerScoreChange;
            GalviRia.Instance.onConsumerScoreChange -= Instance_onConsumerScoreChange;
            GalviRia.Instance.onCheckStartScreen -= Instance_onCheckStartScreen;
            ShareBarWindow?.Close();
            shareFloatingWindow?.Close();
            // The list is copied because each window's Closed handler removes its own entry from
            // PopWindows.
            foreach (var window in PopWindows.Values.ToList())
            {
                window.Close();
            }
            (vm.PanelItems["SideChatView"] as SideChatView).LeaveRoom();
            vm.Dispose();
            try
            {
                // A failure to leave the room is only logged, since the window is already closed.
                GalviRia.Instance.leaveRoom();
            }
            catch (Exception ex)
            {
                App.LogError(ex);
            }
        }
    }
}
