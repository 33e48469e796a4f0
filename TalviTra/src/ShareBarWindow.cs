/*
 * A floating bar shown while the screen is shared. It shows the room number, sends its buttons to
 * the main window and to the GalviRia engine, and slides itself up out of view one second after
 * the mouse leaves it. The microphone, camera and live commands run the engine call on a
 * background task. A second task waits on an entry for that action in the App's KTokenSource
 * dictionary and logs a timeout if the call has not cancelled that entry. Closing the bar stops
 * the screen share, switches the main window back and unsubscribes from the engine's events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalviRiaCLI;
using TalviTra.Command;
using System.Threading;
using System.Windows.Input;
using System.Threading.Tasks;
using TalviTra.Resources.Controls.CButton;

namespace TalviTra
{
    /// <summary>
    /// ShareBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareBarWindow : Window
    {
        //动画显示结束
        private System.Windows.Threading.DispatcherTimer showTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// 窗口已显示
        /// </summary>
        private bool isShown = true;
        /// <summary>
        /// 正在显示动画
        /// </summary>
        private bool showAnimating = false;
        /// <summary>
        /// 关闭标志
        /// </summary>
        private bool isNeedExit = true;
        /// <summary>
        /// 视屏的切换是不是由代码触发的
        /// </summary>
        private bool videoChangeFromCode = false;
        /// <summary>
        /// 音频的切换是不是由代码触发的
        /// </summary>
        private bool audioChangeFromCode = false;
        /// <summary>
        /// Owner main window. The command handlers use it for its floating window, pop-up windows
        /// and chat and user-list handlers, and closing uses it to switch the shared screen back.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Builds the bar for the given room and wires every command binding. The main window must
        /// be non-null, since its CanToggleChatContent and CanToggleUserContent methods are bound
        /// as delegates while the bindings are created.
        /// </summary>
        public ShareBarWindow(MainWindow mainWindow, string roomid, bool micChecked, bool cameraChecked)
        {
            this.mainWindow = mainWindow;
            // Must run before roomidText is used, since the named controls exist only after the
            // markup is loaded.
            InitializeComponent();
            roomidText.Text = "房间号:" + roomid;

            // Subscribed to the engine singleton; OnClosing removes these handlers again.
            GalviRia.Instance.onVideoEnableChange += Instance_onVideoEnableChange;
            GalviRia.Instance.onAudioEnableChange += Instance_onAudioEnableChange;

            // Works with the timer below: the bar hides one second after opening and one second
            // after each time the mouse leaves it.
            MouseLeave += ShareFloatingWindow_MouseLeave;
            showTimer.Tick += showTimer_Tick;
            // One-second interval; the tick handler stops the timer, so it fires once per Start.
            showTimer.Interval = new TimeSpan(0, 0, 1);
            showTimer.Start();

            #region 命令绑定
            // Chat toggle: unchecks the floating window's toggle, drops any floated copy of the
            // chat panel from the view model's float list and marks the panel undocked, then hands
            // off to the main window's handler. The main window decides whether the command can
            // run.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.ToggleChatContentShare,
                    (ss, ee) =>
                    {
                        // The floating window or its toggle may not exist yet; the
                        // null-conditional chain skips the reset then, and only a checked toggle
                        // is changed.
                        if (mainWindow?.shareFloatingWindow?.itb != null)
                        {
                            if (mainWindow?.shareFloatingWindow?.itb?.IsChecked == true)
                                mainWindow.shareFloatingWindow.itb.IsChecked = false;
                        }   
                        // The command must come from a StateButton: the as cast yields null for
                        // any other source, and reading CurrentState then throws.
                        var state = (ee.OriginalSource as TalviTra.Resources.Controls.CButton.StateButton).CurrentState.ToString();

                        var window = DataContext;
                        var vm = window as MainWindowViewModel;
                        
                        // The DataContext must be a MainWindowViewModel, or vm is null and this
                        // throws. Each float entry is cast to IDockControl; only the first whose
                        // ClassName is SideChatView is removed, and a missing entry is skipped.
                        var existsChatDockPanel = vm.FloatData.FirstOrDefault(x => (x as IDockControl).ClassName == "SideChatView");
                        if (existsChatDockPanel != null)
                            vm.FloatData.Remove(existsChatDockPanel);

                        (vm.PanelItems["SideChatView"] as IDockControl).IsDocked = false;
                        // Called last, after the float list and docked flag are reset, so the main
                        // window's handler starts from the cleared state.
                        mainWindow.ToggleChatContentHandler(ss, ee);
                    },
                    mainWindow.CanToggleChatContent
                )
            );
            // Same steps as the chat toggle above, applied to the SideUserList panel and the main
            // window's user-list handler.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.ToggleUserContentShare,
                    (ss, ee) =>
                    {
                        if (mainWindow?.shareFloatingWindow?.itb != null)
                        {
                            if (mainWindow?.shareFloatingWindow?.itb?.IsChecked == true)
                                mainWindow.shareFloatingWindow.itb.IsChecked = false;
                        }
                        var state = (ee.OriginalSource as TalviTra.Resources.Controls.CButton.StateButton).CurrentState.ToString();

                        var window = DataContext;
                        var vm = window as MainWindowViewModel;

                        var existsChatDockPanel = vm.FloatData.FirstOrDefault(x => (x as IDockControl).ClassName == "SideUserList");
                        if (existsChatDockPanel != null)
                            vm.FloatData.Remove(existsChatDockPanel);

                        (vm.PanelItems["SideUserList"] as IDockControl).IsDocked = false;
                        mainWindow.ToggleUserContentHandler(ss, ee);
                    },
                    mainWindow.CanToggleUserContent
                )
            );
            // Closes the user-list pop-up only when the button's current state text is "关闭用户列表";
            // any other state leaves everything unchanged.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.CloseUserContentShare,
                    (ss, ee) =>
                    {
                        var state = (ee.OriginalSource as TalviTra.Resources.Controls.CButton.StateButton).CurrentState.ToString();
                        if (state == "关闭用户列表")
                        {
                            // The pop-up may already be gone; the key check avoids a missing-key
                            // exception. The entry is removed after Close so the dictionary keeps
                            // no closed window, and the label then switches to the open text
                            // whether or not a pop-up was found.
                            if (mainWindow.PopWindows.ContainsKey("SideUserList"))
                            {
                                mainWindow.PopWindows["SideUserList"].Close();
                                mainWindow.PopWindows.Remove("SideUserList");
                            }
                            (this.DataContext as MainWindowViewModel).ToggleUserState = "打开用户列表";
                        }
                    },
                    mainWindow.CanToggleUserContent
                )
            );
            // Mirror of the user-list close for the chat pop-up keyed SideChatView, reacting only
            // to the state "关闭聊天消息".
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.CloseChatContentShare,
                    (ss, ee) =>
                    {
                        var state = (ee.OriginalSource as TalviTra.Resources.Controls.CButton.StateButton).CurrentState.ToString();
                        if (state == "关闭聊天消息")
                        {
                            if(mainWindow.PopWindows.ContainsKey("SideChatView"))
                            {
                                mainWindow.PopWindows["SideChatView"].Close();
                                mainWindow.PopWindows.Remove("SideChatView");
                            }    
                            (this.DataContext as MainWindowViewModel).ToggleChatState = "打开聊天消息";
                        }  
                    },
                    mainWindow.CanToggleChatContent
                )
            );
            // Second subscription of the same two handlers, so each engine event runs each handler
            // twice until OnClosing removes both copies.
            GalviRiaCLI.GalviRia.Instance.onAudioEnableChange += Instance_onAudioEnableChange;
            GalviRiaCLI.GalviRia.Instance.onVideoEnableChange += Instance_onVideoEnableChange;
            // Microphone off. All the work runs off the UI thread, so neither the engine call nor
            // the 30 wait blocks the bar; UI changes go back through the Dispatcher.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.SetAudioDisabled,
                    new ExecutedRoutedEventHandler((ss, ee) =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // The audio button stays disabled until the watchdog task below
                            // finishes, so it cannot be clicked again while the call may be
                            // pending.
                            this.Dispatcher.Invoke((Action)  (() => 
                            {
                                btn_audio_toggle.IsEnabled = false;
                            })); 
                            // The key is "setVoiceEnableFalse" and names this pending call in the
                            // App's shared dictionaries. A new source replaces any earlier one
                            // under the same key, and the counter restarts at 0.
                            string key = "setVoiceEnable" + false.ToString();
                            (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App).KTokenSourceCounter[key] = 0;
                            // Watchdog running alongside the engine call. When StartWaiting(key,
                            // 30) returns, a source that is still registered and not cancelled
                            // means the call never reported success, so it is cancelled, removed
                            // and logged as a timeout.
                            Task.Run(() =>
                            {
                                App.StartWaiting(key, 30);
                                // If the engine call finished first, the source is already
                                // cancelled and no timeout is logged.
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                                {
                                    (Application.Current as App).KTokenSource[key].Cancel();
                                    (Application.Current as App).KTokenSource.Remove(key);
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        App.LogTimeOut(null, key);
                                    });
                                }

                                // Runs after the wait whether it ended in a timeout or not, so the
                                // button comes back once StartWaiting returns.
                                this.Dispatcher.Invoke((Action)  (() => 
                                {
                                    btn_audio_toggle.IsEnabled = true;
                                })); 
                            });
                            // setVoiceEnable runs on this background task, at the same time as the
                            // watchdog.
                            try
                            {
                                GalviRiaCLI.GalviRia.Instance.setVoiceEnable(false);
                                // Cancelling the source tells the watchdog the call is done; the
                                // entry stays in the dictionary. If setVoiceEnable throws, this
                                // line is skipped, so the watchdog later logs a timeout for the
                                // same key as well.
                                if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                            catch (Exception ex)
                            {
                                // The error is logged on the UI thread through a blocking Invoke.
                                this.Dispatcher.Invoke(() => 
                                {
                                    App.LogError(ex);
                                });
                            }  
                        });
                    })
                )
            );
            // Same sequence as microphone off, calling setVoiceEnable(true) under the key
            // "setVoiceEnableTrue".
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.SetAudioEnabled,
                    new ExecutedRoutedEventHandler((ss, ee) =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            this.Dispatcher.Invoke((Action)  (() => 
                            {
                                btn_audio_toggle.IsEnabled = false;
                            })); 
                            string key = "setVoiceEnable" + true.ToString();
                            (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App).KTokenSourceCounter[key] = 0;
                            Task.Run(() =>
                            {
                                App.StartWaiting(key, 30);
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                                {
                                    (Application.Current as App).KTokenSource[key].Cancel();
                                    (Application.Current as App).KTokenSource.Remove(key);
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        App.LogTimeOut(null, key);
                                    });
                                }

                                this.Dispatcher.Invoke((Action)  (() => 
                                {
                                    btn_audio_toggle.IsEnabled = true;
                                })); 
                            });
                            try
                            {
                                GalviRiaCLI.GalviRia.Instance.setVoiceEnable(true);
                                if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                            catch (Exception ex)
                            {
                                this.Dispatcher.Invoke(() => 
                                {
                                    App.LogError(ex);
                                });
                            }  
                        });
                    })
                )
            );
            // Camera off uses the same watchdog pattern under "setVideoEnableFalse". No button is
            // disabled or re-enabled around the call.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.SetCamDisabled,
                    new ExecutedRoutedEventHandler((ss, ee) =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            string key = "setVideoEnable" + false.ToString();
                            (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App).KTokenSourceCounter[key] = 0;
                            Task.Run(() =>
                            {
                                App.StartWaiting(key, 30);
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                                {
                                    (Application.Current as App).KTokenSource[key].Cancel();
                                    (Application.Current as App).KTokenSource.Remove(key);
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        App.LogTimeOut(null, key);
                                    });
                                }
                            });
                            try
                            {
                                GalviRiaCLI.GalviRia.Instance.setVideoEnable(false);
                                if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                            catch (Exception ex)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    App.LogError(ex);
                                });
                            } 
                        });
                    })
                )
            );
            // Camera on: the same steps with setVideoEnable(true) under "setVideoEnableTrue".
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.SetCamEnabled,
                    new ExecutedRoutedEventHandler((ss, ee) =>
                    {
                        Task.Factory.StartNew(() =>
                        {
                            string key = "setVideoEnable" + true.ToString();
                            (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App).KTokenSourceCounter[key] = 0;
                            Task.Run(() =>
                            {
                                App.StartWaiting(key, 30);
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                                {
                                    (Application.Current as App).KTokenSource[key].Cancel();
                                    (Application.Current as App).KTokenSource.Remove(key);
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        App.LogTimeOut(null, key);
                                    });
                                }
                            });
                            try
                            {
                                GalviRiaCLI.GalviRia.Instance.setVideoEnable(true);
                                if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                            catch (Exception ex)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    App.LogError(ex);
                                });
                            } 
                        });
                    })
                )
            );
            // Creates the main window's floating share window, or shows or hides it; no engine
            // call is made here.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.StartShareScreen,
                    new ExecutedRoutedEventHandler((ss, ee) =>
                    {
                        if (mainWindow?.shareFloatingWindow?.itb != null)
                        {
                            if (mainWindow?.shareFloatingWindow?.itb?.IsChecked == true)
                                mainWindow.shareFloatingWindow.itb.IsChecked = false;
                        }
                        // On first use the floating window is created with this bar's DataContext
                        // and the user's role, and the state is set to showing.
                        if (mainWindow.shareFloatingWindow == null)
                        {
                            (DataContext as MainWindowViewModel).ToggleFloatWindowState = "隐藏浮窗";
                            mainWindow.shareFloatingWindow = new ShareFloatingWindow(null);
                            mainWindow.shareFloatingWindow.DataContext = DataContext;
                            mainWindow.shareFloatingWindow.currentUserRole = mainWindow.currentUserRole;
                            // Places it near the top-right corner with a margin of 10. On a 1920
                            // wide primary screen with a miniPannel 200 wide, Left is 1920 - 200 -
                            // 10 = 1710.
                            mainWindow.shareFloatingWindow.Left = SystemParameters.PrimaryScreenWidth - mainWindow.shareFloatingWindow.miniPannel.Width - 10;
                            mainWindow.shareFloatingWindow.Top = 10;
                            mainWindow.shareFloatingWindow.Show();
                        }
                        else
                        {
                            // Later uses toggle it. The state text "显示浮窗" makes it visible and
                            // activates it, and any other text hides it. The text is then flipped,
                            // so the next call does the opposite. This branch reads the main
                            // window's DataContext, while the creation branch writes to this
                            // bar's.
                            if ((mainWindow.DataContext as MainWindowViewModel).ToggleFloatWindowState == "显示浮窗")
                            {
                                mainWindow.shareFloatingWindow.SetVisible(true);
                                mainWindow.shareFloatingWindow.Activate();
                            }
                            else
                                mainWindow.shareFloatingWindow.SetVisible(false);

                            (mainWindow.DataContext as MainWindowViewModel).ToggleFloatWindowState = (mainWindow.DataContext as MainWindowViewModel).ToggleFloatWindowState == "显示浮窗" ? "隐藏浮窗" : "显示浮窗";
                        }

                    })
                )
            );
            // Starts or stops the live stream, depending on the view model's ToggleLiveChatState.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.ToggleLive,
                    (ss, ee) =>
                    {   
                        // The state is read on the UI thread and captured in buttonState, so the
                        // background task decides from the value at click time.
                        Dispatcher.InvokeAsync(() =>
                        {
                            var vm = (this.DataContext as MainWindowViewModel);
                            var buttonState = vm.ToggleLiveChatState;
                            Task.Factory.StartNew(() =>
                            {
                                // One key serves both start and stop, so a start and a following
                                // stop share one dictionary entry, and the newer source replaces
                                // the older.
                                string key = "startLivestopLive";
                                (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                                (Application.Current as App).KTokenSourceCounter[key] = 0;
                                Task.Run(() =>
                                {
                                    App.StartWaiting(key, 30);
                                    if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                                    {
                                        (Application.Current as App).KTokenSource[key].Cancel();
                                        (Application.Current as App).KTokenSource.Remove(key);
                                        this.Dispatcher.Invoke(() =>
                                        {
                                            App.LogTimeOut(null, key);
                                        });
                                    }
                                });
                                try
                                {
                                    // Any text other than "开始直播" is treated as a request to stop.
                                    if(buttonState.Equals("开始直播"))
                                    {
                                        GalviRiaCLI.GalviRia.Instance.startLive();
                                        // The label flips only after the engine call returns
                                        // without throwing, so a failed call leaves it unchanged.
                                        // InvokeAsync is needed because this runs on a background
                                        // thread.
                                        Dispatcher.InvokeAsync(() => vm.ToggleLiveChatState = "结束直播");
                                    }
                                    else
                                    {
                                        GalviRiaCLI.GalviRia.Instance.stopLive();
                                        Dispatcher.InvokeAsync(() => vm.ToggleLiveChatState = "开始直播");
                                    }
                                    if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                                }
                                catch (Exception ex)
                                {
                                    Dispatcher.InvokeAsync(() =>
                                    {
                                        App.LogError(ex);
                                    });
                                }  
                            });
                        });
                    }
                )
            );
            // Unchecks the floating window's toggle like the other share commands, then lets the
            // main window start a new screen share.
            CommandBindings.Add(
                new CommandBinding(
                    MainWindowCommand.NewShareScreen,
                    (ss, ee) =>
                    {
                        if (mainWindow?.shareFloatingWindow?.itb != null)
                        {
                            if (mainWindow?.shareFloatingWindow?.itb?.IsChecked == true)
                                mainWindow.shareFloatingWindow.itb.IsChecked = false;
                        }
                        mainWindow.StartShareScreenHandler();
                    }
                )
            );
            #endregion
        }

        /// <summary>
        /// Each leave restarts the one-second countdown, so the bar hides one second after the
        /// mouse last left it.
        /// </summary>
        private void ShareFloatingWindow_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            showTimer.Start();
        }

        /// <summary>
        /// Cancels the pending hide and slides the bar back in if it is hidden. While an animation
        /// runs nothing happens, because showWindowAnim ignores calls during one.
        /// </summary>
        private void ShareFloatingWindow_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            showTimer.Stop();
            // showWindowAnim installs a TranslateTransform; the slide-in is tried only when one is
            // present and isShown is false.
            if (RenderTransform != null && RenderTransform is System.Windows.Media.TranslateTransform)
            {
                var transform = RenderTransform as System.Windows.Media.TranslateTransform;
                if (!isShown)
                    showWindowAnim(true);
            }
        }

        /// <summary>
        /// Hides the bar one second after Start. Stopping the timer here keeps the bar from hiding
        /// again until the next mouse leave.
        /// </summary>
        private void showTimer_Tick(object sender, EventArgs e)
        {
            showWindowAnim(false);
            showTimer.Stop();
        }

        /// <summary>
        /// Slides the window vertically by barPanel's height over 0.3 seconds. showAnimating blocks
        /// overlapping runs and is cleared in Completed. isShown turns true as soon as a show
        /// starts, but false only when a hide completes.
        /// </summary>
        private void showWindowAnim(bool show)
        {
            if (showAnimating) return;

            System.Windows.Media.Animation.DoubleAnimation va;
            if (show)
            {
                isShown = true;
                // Show moves Y from -height to 0, slowing at the end. With a 40 high panel the bar
                // starts 40 above its place and comes to rest at 0.
                va = new System.Windows.Media.Animation.DoubleAnimation(-barPanel.ActualHeight, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                va.DecelerationRatio = 0.8;
                va.Completed += (sender, e) =>
                {
                    showAnimating = false;
                };
            }
            else
            {
                // Hide gives only To, so it starts from the new transform's Y of 0 and ends at
                // -height, speeding up as it goes.
                va = new System.Windows.Media.Animation.DoubleAnimation(-barPanel.ActualHeight, new Duration(TimeSpan.FromSeconds(0.3)));
                va.AccelerationRatio = 0.8;
                va.Completed += (sender, e) =>
                {
                    showAnimating = false;
                    isShown = false;
                };
            }

            // A fresh transform each time, so no earlier animation on the old transform carries
            // over.
            var trans = new System.Windows.Media.TranslateTransform();
            RenderTransform = trans;
            trans.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, va);
            // Set after BeginAnimation; Completed is raised later, so the flag stays true for the
            // whole run.
            showAnimating = true;
        }

        /// <summary>
        /// Engine callback for video enable changes. The flag is set and cleared in the same call,
        /// so it reads false once the handler returns.
        /// </summary>
        private void Instance_onVideoEnableChange(VenueEventArgsCLI args)
        {
            videoChangeFromCode = true;
            videoChangeFromCode = false;
        }

        /// <summary>
        /// Same pattern as the video handler, for audio enable changes.
        /// </summary>
        private void Instance_onAudioEnableChange(VenueEventArgsCLI args)
        {
            audioChangeFromCode = true;
            audioChangeFromCode = false;
        }

        /// <summary>
        /// Closing runs OnClosing, which stops the screen share and detaches the bar.
        /// </summary>
        private void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Centres the bar horizontally on the primary screen: a 600 wide bar on a 1920 screen
            // gets Left 660. The vertical position is left as set in the markup. The bar sizes to
            // its content, so its width is the one layout gave it.
            Left = (SystemParameters.PrimaryScreenWidth - ActualWidth) / 2;
        }

        /// <summary>
        /// Forces the bar back to Normal whenever it is minimised or maximised, so it stays a small
        /// strip on screen.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            //最小化时不收缩
            base.OnStateChanged(e);
            if (WindowState != WindowState.Normal)
                WindowState = WindowState.Normal;
        }

        /// <summary>
        /// The cleanup is queued with InvokeAsync and runs after this override returns. It does not
        /// check e.Cancel, so it is queued even when closing is cancelled.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            this.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // A failing stopScreenShare is logged and the rest of the cleanup still runs.
                    // The reference cleared next lives on Application.Current.MainWindow, not on
                    // the mainWindow field.
                    GalviRiaCLI.GalviRia.Instance.stopScreenShare();
                }
                catch (Exception ex)
                {
                    App.LogError(ex);
                }
                (Application.Current.MainWindow as MainWindow).ShareBarWindow = null;
                try
                {
                    // Errors while switching the main window back are logged, and the event
                    // handlers below are still removed.
                    mainWindow.SwitchShareBarScreen(false);
                }
                catch (Exception ex) {
                    App.LogError(ex);
                }    

                // Unsubscribing here stops the native engine from calling into a closed window.
                // The constructor subscribes each handler twice, so each is removed twice.
                GalviRiaCLI.GalviRia.Instance.onVideoEnableChange -= Instance_onVideoEnableChange;
                GalviRiaCLI.GalviRia.Instance.onAudioEnableChange -= Instance_onAudioEnableChange;
                GalviRiaCLI.GalviRia.Instance.onVideoEnableChange -= Instance_onVideoEnableChange;
                GalviRiaCLI.GalviRia.Instance.onAudioEnableChange -= Instance_onAudioEnableChange;

                // Only MouseLeave is detached here; the timer's Tick handler stays attached.
                MouseLeave -= ShareFloatingWindow_MouseLeave;

            });
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            
        }
    }
}
