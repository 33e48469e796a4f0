/*
 * Floating window shown during sharing. It keeps its own copy of the room's user hubs, rebuilt on
 * every location update from GalviRia, and passes the updated list to the side user list and the
 * user count in the main window's view model. As the mouse moves over the video area, it finds the
 * hub under the cursor and places a function panel with mic, camera, switch and kick buttons over
 * it. Those buttons run the main window's view-model commands. An enlarge toggle switches the
 * window between a centred 1280x720 size and a 320x180 size in the top-right corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GalviRiaCLI;
using TalviTra.Commons;

namespace TalviTra
{
    /// <summary>
    /// ShareFloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareFloatingWindow : Window
    {
        /// <summary>
        /// Holds a top-left corner recorded at construction; each toggle of the enlarge button
        /// swaps it with the current position.
        /// </summary>
        private Point originLocation;

        /// <summary>
        /// Mirrors IsVisible and is kept in step by ShareFloatingWindow_IsVisibleChanged.
        /// </summary>
        public bool Rendering { get; set; }

        /// <summary>
        /// Gates SetVisible: while false, the window stays hidden whatever SetVisible is asked.
        /// </summary>
        public bool NeedShow { get; set; }

        /// <summary>
        /// Captured from whichever thread constructs the window.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// The window's own hub objects, keyed by sessionId; entries are copies made with CopyEx,
        /// not the objects returned by getCurrentLocations.
        /// </summary>
        List<VenueUserHubCLI> venueUserHubs = new List<VenueUserHubCLI>();

        /// <summary>
        /// Refreshed on each location update; if getRole throws, the previous value is kept. The
        /// value "assistant" keeps the function panel collapsed.
        /// </summary>
        public string currentUserRole = "Unknow";
        /// <summary>
        /// Session id of the hub the function panel was last placed over; it is not cleared when
        /// the panel collapses.
        /// </summary>
        public string userhub_current_sessionid = "";


        public ShareFloatingWindow(ImageSource bitmap)
        {
            InitializeComponent();
            MainBorder.BorderBrush = SystemParameters.WindowGlassBrush;
            NeedShow = true;
            this.IsVisibleChanged += ShareFloatingWindow_IsVisibleChanged;

            GalviRia.Instance.onUpdateLocations += Instance_onUpdateLocations;
            // The window is closed when sharing stops; it stops following the room then.
            Closed += (s, e) => GalviRia.Instance.onUpdateLocations -= Instance_onUpdateLocations;

            originLocation = new Point(Left, Top);
            // The button handlers are attached once the window has loaded. Each one reaches the
            // view model through Application.Current.MainWindow, so the main window must be a
            // MainWindow whose DataContext is a MainWindowViewModel.
            this.Loaded += (s, e) =>
            {
                btnMic.Click += async (ss, ee) =>
                {
                    await ((Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).Commands.ToggleBtnMicCommand.ExecuteAsync();
                    ee.Handled = true;
                };

                btnCamera.Click += async (ss, ee) =>
                {
                    await ((Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).Commands.ToggleBtnCameraCommand.ExecuteAsync();
                    ee.Handled = true;
                };

                btnSwitch.Click += async (ss, ee) =>
                {
                    await ((Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).Commands.BtnSwitchCommand.ExecuteAsync();
                    ee.Handled = true;
                };

                btnKick.Click += async (ss, ee) =>
                {
                    await ((Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).Commands.BtnKickCommand.ExecuteAsync();
                    ee.Handled = true;
                };

            };
        }

        /// <summary>
        /// Assigning a new list replaces the object itself, so the next location update merges into
        /// that list.
        /// </summary>
        public List<VenueUserHubCLI> VenueUserHubs
        {
            get { return venueUserHubs; }
            set { venueUserHubs = value; }
        }

        /// <summary>
        /// 更新user hub
        /// </summary>
        public void Instance_onUpdateLocations()
        {
            // If fetching the locations throws, the error is logged and the list stays null, so
            // the method returns without touching the hubs, the role or the UI.
            List<VenueUserHubCLI> venueUserHubCLIs = null;
            try
            {
                venueUserHubCLIs = GalviRia.Instance.getCurrentLocations();
            }
            catch (Exception e)
            {
                App.LogError(e);
            }


            if (venueUserHubCLIs == null)
            {
                return;
            }

            //假定 locations 不会存在重复
            bool changed = false;
            // Merges the new locations into the local list: unknown session ids are added as
            // copies and known ones are refreshed in place. For example, locations {A, B'} against
            // a local {A, B, C} leave A alone, copy B' into B and mark C as offline below.
            for (int i = 0; i < venueUserHubCLIs.Count; i++)
            {
                VenueUserHubCLI userhub = venueUserHubCLIs[i];
                // If the local list ever held two entries with the same id, only the first would
                // be refreshed here.
                var item = VenueUserHubs.FirstOrDefault(x => x.sessionId == userhub.sessionId);
                if (item == null)
                {
                    var n = new VenueUserHubCLI();
                    n.CopyEx(userhub);
                    VenueUserHubs.Add(n);
                    if (!changed)
                    {
                        changed = true;
                    }
                }
                else
                {
                    // Copying into the existing object, rather than replacing it, keeps the same
                    // instance in the list.
                    if (!item.EqualsEx(userhub))
                    {
                        item.CopyEx(userhub);
                        if (!changed)
                        {
                            changed = true;
                        }
                    }
                }
            }
            // Ids are gathered first and removed in a second loop, because removing from
            // VenueUserHubs inside the foreach over it would throw InvalidOperationException.
            List<string> offlines = new List<string>();
            foreach (var userhub in VenueUserHubs)
            {
                if (!venueUserHubCLIs.Any(x => x.sessionId == userhub.sessionId))
                {
                    offlines.Add(userhub.sessionId);
                    if (!changed)
                    {
                        changed = true;
                    }
                }
            }
            foreach (var id in offlines)
            {
                // SingleOrDefault throws if two local entries share this id.
                VenueUserHubs.Remove(VenueUserHubs.SingleOrDefault(x => x.sessionId == id));
                if (!changed)
                {
                    changed = true;
                }
            }

            try
            {
                currentUserRole = GalviRia.Instance.getRole();
            }
            catch (Exception e)
            {
                App.LogError(e);
            }

            // The panel and user-list work is posted to this window's dispatcher, so it runs on
            // the UI thread whatever thread raised the event. It gets a copy of the list, which
            // the next update cannot change while the UI thread reads it.
            var hubs = VenueUserHubs.ToList();
            Dispatcher.InvokeAsync(() =>
            {
                UpdteUserHub();
                UpdateUserInfoList(hubs);
            });
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. The list is pushed to the SideUserList
        /// panel if that panel item has that type. The user count skips screen-share entries: three
        /// hubs, one of which is a screen share, give a UserCount of 2.
        /// </summary>
        private void UpdateUserInfoList(List<VenueUserHubCLI> venueUserHubs)
        {
            MainWindowViewModel model = this.DataContext as MainWindowViewModel;
            var userlist = (model.PanelItems["SideUserList"] as SideUserList);
            if (userlist != null)
            {
                userlist.UpdateUserInfoList(venueUserHubs);
            }


            int userCount = 0;
            foreach (var user in venueUserHubs)
            {
                if (!user.isScreenShare)
                {
                    userCount++;
                }
            }
            model.UserCount = userCount;

        }


        /// <summary>
        /// Hidden rather than Collapsed is used whenever either flag is false.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (NeedShow && visible)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        private void VideoMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click brings the owner back, restored to the normal state; Owner must
            // be set.
            if (e.ClickCount == 2)
            {
                // The main window is hidden while sharing.
                this.Owner.Show();
                this.Owner.WindowState = WindowState.Normal;
            }
        }

        public void ShareFloatingWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Rendering = IsVisible;
        }

        private bool isNeedExit = true;

        /// <summary>
        /// Any minimise or maximise is reverted at once, so the window only ever stays in the
        /// normal state.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (this.WindowState != WindowState.Normal)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void EnlargeButton_Checked(object sender, RoutedEventArgs e)
        {
            var isChecked = (sender as ImageToggleButton).IsChecked;
            // On a 1920x1080 primary screen, checking gives Left = (1920-1280)/2 = 320 and Top =
            // (1080-720)/2 = 180. Unchecking gives a 320x180 window at Left = 1920-320-10 = 1590
            // and Top = 10.
            if (isChecked.Value)
            {
                var location = originLocation;
                originLocation = new Point(Left, Top);
                this.Width = 1280;
                this.Height = 720;
                Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
                Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
                (this.DataContext as MainWindowViewModel).IsFloatMidCenter = true;
            }
            else
            {
                // Topmost is reapplied so the small window stays above other windows.
                WindowState = WindowState.Normal;
                Topmost = true;
                double left = SystemParameters.PrimaryScreenWidth;
                double top = SystemParameters.PrimaryScreenHeight;
                Point location = originLocation;
                originLocation = new Point(Left, Top);
                location.X = left - 320 - 10;
                location.Y = 10;
                this.Width = 320;
                this.Height = 180;
                Left = location.X;
                Top = location.Y;
                (this.DataContext as MainWindowViewModel).IsFloatMidCenter = false;
            }
        }

        /// <summary>
        /// Positions the function panel over the hub under the cursor, using the main window's hub
        /// list. Each hub's x, y, w and h are fractions of the video area, and the cursor is
        /// converted to the same scale. For example, a cursor at (400,225) on an 800x450 video
        /// gives (0.5,0.5). A hub matched with x=0.25, y=0.25, w=0.5 puts the panel at Left 204,
        /// Top 116.5, width 392.
        /// </summary>
        public void UpdteUserHub()
        {
            var window = Application.Current.MainWindow as MainWindow;
            if (window == null)
            {
                return;
            }
            var p = Mouse.GetPosition(renderWnd0);

            VisualTreeHelper.HitTest(functionPanel, p);

            foreach (var item in window.VenueUserHubs)
            {
                // For an assistant, the loop exits on its first pass, so the panel always ends up
                // collapsed.
                if(this.currentUserRole == "assistant")
                {
                    break;
                }

                if (MainWindow.FindPoint(item.x, item.y, item.x + item.w, item.y + item.h, p.X / renderWnd0.ActualWidth, p.Y / renderWnd0.ActualHeight))
                {
                    // While the cursor is hidden, matching hubs are skipped; the panel collapses
                    // unless a later hub matches.
                    if ((bool)GetValue(MainWindow.IsCursorHiddenProperty))
                    {
                        continue;
                    }
                    functionPanel.SetValue(Canvas.LeftProperty, item.x * renderWnd0.ActualWidth + 4);
                    functionPanel.SetValue(Canvas.TopProperty, item.y * renderWnd0.ActualHeight + 4);
                    functionPanel.Width = item.w * renderWnd0.ActualWidth - 8;

                    functionPanel.Height = 33;
                    functionPanel.Visibility = Visibility.Visible;
                    this.userhub_current_sessionid = item.sessionId;

                    // A shared screen gets no mic, camera or kick buttons; other media show mic
                    // and camera, and whether kick shows is decided below.
                    if (item.mediaType == "share_screen")
                    {
                        btnMic.Visibility = Visibility.Collapsed;
                        btnCamera.Visibility = Visibility.Collapsed;
                        btnKick.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        btnMic.Visibility = Visibility.Visible;
                        btnCamera.Visibility = Visibility.Visible;
                    }

                    // Checked means that stream is off, so each button shows the inverse of the
                    // hub's enable flag.
                    btnMic.IsChecked = !item.audioEnable;
                    btnCamera.IsChecked = !item.videoEnable;
                    // An anchor never gets a kick button.
                    if(item.isAnchor)
                    {
                        if (btnKick != null && btnKick.Visibility != Visibility.Collapsed)
                        {
                            btnKick.Visibility = Visibility.Collapsed;
                        }

                    }
                    else
                    {
                        if(item.mediaType != "share_screen")
                        {
                            if (btnKick != null && btnKick.Visibility != Visibility.Visible)
                            {
                                btnKick.Visibility = Visibility.Visible;
                            }
                        }
                        

                    }
                    functionPanel.Visibility = Visibility.Visible;
                    this.ucNickName.InvalidateVisual();
                    return;
                }
            }
            // Reached only when no hub matched or the loop stopped early.
            functionPanel.Visibility = Visibility.Collapsed;
            this.ucNickName.InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The panel is recomputed on every mouse move as well as after each location update.
            this.UpdteUserHub();
        }
    }
}
