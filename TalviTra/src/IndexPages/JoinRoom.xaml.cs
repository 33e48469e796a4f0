/*
 * Collects a room id, password and nickname, lets the join command run only when the three
 * bindings validate and the view model fields are all non-empty, and calls GalviRia joinRoom on a
 * background task. A watchdog keyed "JoinRoomHandler" in App.KTokenSource re-enables the button if
 * App.StartWaiting returns before that entry is cancelled. The outcome arrives through the
 * onJoinRoom event, subscribed once the page has loaded. On code 200 the handler saves the login,
 * hides the hosting window, applies stored audio volumes, then hands over to the App's main
 * window: it wires events, initializes the SDK with that window's handle and connects to the media
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using GalviRiaCLI;
using TalviTra.Commons;
using System.Windows.Interop;
using TalviTra.Command;
using System.Threading;


namespace TalviTra.IndexPages
{
    /// <summary>
    /// JoinRoom.xaml 的交互逻辑
    /// </summary>
    public partial class JoinRoom : Page, IDisposable
    {
        private String roomid = "";
        private String password = "";
        private String nickname = "";
        private SynchronizationContext _syncContext = null;
        private int counter = 0;
        private List<LoginInfoConfigElement> history_roomids = new List<LoginInfoConfigElement> ();
        /// <summary>
        /// The fields from here down are not read by the shown handlers.
        /// </summary>
        private System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private static bool buttonJoinIsEnabled = false;

        public JoinRoom()
        {
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(Command.MainWindowCommand.JoinRoom, JoinRoomHandler, JoinRoomCanExcute));

            // Any MainWindow still registered as the application's main window is closed and the
            // slot cleared; on a successful join the App's mainwindow field is assigned there
            // instead.
            if (Application.Current.MainWindow!=null && Application.Current.MainWindow is MainWindow)
            {
                (Application.Current.MainWindow as MainWindow).Close();
                Application.Current.MainWindow = null;
            }
            // Deferred to Loaded priority because Window.GetWindow(this) only finds the hosting
            // window once the page is in a window's tree, which is not yet true inside the
            // constructor.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                TalviTra.ViewModel.PermisViewModel pvm = Window.GetWindow(this).DataContext as TalviTra.ViewModel.PermisViewModel;
                this.DataContext = pvm.RoomInfo;
                GalviRia.Instance.onJoinRoom += this.Instance_onJoinRoom;

                // The history is filled before the protocol room id is applied. Selecting index 0
                // first sets RoomId from history, and a non-empty Protocal_roomid then overwrites
                // it.
                initHistoryList();
                String version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                labelVersion.Content = "版本号: " + version;

                if (!String.IsNullOrEmpty((Application.Current as App).Protocal_roomid))
                {
                    (this.DataContext as TalviTra.ViewModel.RoomInfoViewModel).RoomId = (Application.Current as App).Protocal_roomid;
                }

                // Focus goes to the first empty field in the order room id, password, nickname. If
                // all three are filled, focus is left alone.
                if (String.IsNullOrEmpty(textRoomid.Text))
                {
                    // The editable ComboBox takes its typed text in an inner TextBox, so that
                    // child is focused rather than the ComboBox itself.
                    var textbox = textRoomid.GetVisualChild<TextBox>();
                    textbox.Focus();
                }
                else
                {
                    if (String.IsNullOrEmpty(textPassword.Password))
                    {
                        textPassword.Focus();
                        textPassword.SelectAll();
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(textNickname.Text))
                        {
                            textNickname.Focus();
                            textNickname.SelectAll();
                        }
                    }
                }
            } ));
            // Captured on the thread that builds the page; Instance_onJoinRoom compares it with
            // the current context before posting the follow-up work.
            _syncContext = SynchronizationContext.Current;
        }

        ~JoinRoom()
        {
            GalviRia.Instance.onJoinRoom -= this.Instance_onJoinRoom;
        }

        private void JoinRoomCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            BindingExpression exp1 = textNickname.GetBindingExpression(TextBox.TextProperty);
            BindingExpression exp2 = textRoomid.GetBindingExpression(ComboBox.TextProperty);
            BindingExpression exp3 = textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty);
            // True when none of the three bindings reports a validation error. A binding with an
            // error fails the whole check.
            bool hasExpression = !((exp1.HasError == true&&exp1.HasValidationError==true) 
                || (exp2.HasError == true && exp2.HasValidationError == true) 
                || (exp3.HasError == true && exp3.HasValidationError == true));
            bool emptyinfo = false;
            if (hasExpression && this.DataContext != null)
            {
                TalviTra.ViewModel.RoomInfoViewModel viewModel = this.DataContext as TalviTra.ViewModel.RoomInfoViewModel;
                // Example: room id and nickname filled but RoomPassword empty gives emptyinfo
                // true, so CanExecute is false and the join button stays disabled.
                emptyinfo = String.IsNullOrEmpty(viewModel.RoomId) || String.IsNullOrEmpty(viewModel.RoomPassword) || String.IsNullOrEmpty(viewModel.NickName);
            }
            e.CanExecute = (hasExpression && !emptyinfo);
        }

        private void JoinRoomHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The ring is shown and the button disabled before any work starts, so a second click
            // cannot begin another join while one is pending.
            ring.Visibility = Visibility.Visible;

            roomid = this.textRoomid.Text;
            password = textPassword.Password;
            nickname = this.textNickname.Text;


            buttonJoin.IsEnabled = false;

            this.InvalidateVisual();
            this.UpdateLayout();

            // These values come straight from the controls, not the view model, so they are
            // checked again. Any empty one clears all three cached fields, restores the button and
            // shows a prompt.
            if (roomid == null || (roomid.Equals("")) ||
                password == null || (password.Equals("")) ||

                nickname == null || (nickname.Equals("")))
            {
                roomid = password = nickname = "";
                ring.Visibility = Visibility.Collapsed;
                buttonJoin.IsEnabled = true;
                MessageBox.Show("请填好登录信息，不能留空。", "确认", MessageBoxButton.OK);
                return;
            }
            else
            {
                // joinRoom runs off the UI thread. Its result reaches the page through the
                // onJoinRoom event, not through a return value.
                Task.Factory.StartNew(() =>
                {
                    string key = "JoinRoomHandler";
                    #region 登录超时记录
                    {
                        (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                        (Application.Current as App).KTokenSourceCounter[key] = 0;
                        // Watchdog for the join call: when App.StartWaiting returns, it fires only
                        // if the entry is still present and not cancelled.
                        Task.Run(() =>
                        {
                            App.StartWaiting(key, 30);

                            // A successful return from joinRoom cancels the source without
                            // removing it, so the IsCancellationRequested test is what stops this
                            // branch from logging a timeout.
                            if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                            {
                                (Application.Current as App).KTokenSource[key].Cancel();
                                (Application.Current as App).KTokenSource.Remove(key);

                                this.Dispatcher.Invoke(() =>
                                {
                                    App.LogTimeOut(null, key);
                                    buttonJoin.IsEnabled = true;
                                    ring.Visibility = Visibility.Collapsed;
                                });
                            }
                            return;
                        });
                    }
                    #endregion

                    try
                    {
                        GalviRia.Instance.joinRoom(roomid, password, nickname, true, true);
                        if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                    }
                    catch (Exception ex)
                    {
                        // The source is not cancelled on this path. The watchdog therefore still
                        // fires later, logs again under the same key, and re-enables the button.
                        this.Dispatcher.Invoke(() =>
                        {
                            App.LogTimeOut(ex, key);

                        });
                        return;
                    }
                      
                });
            }
        }

        private void Instance_onJoinRoom(int errorCode, string message)
        {
            // Stops the polling loop in WaitingJoinRoomCallBack, if one is running on this token.
            this.tokenSource.Cancel();

            this.Dispatcher.Invoke(() =>
            {
                ring.Visibility = Visibility.Collapsed;
                buttonJoin.IsEnabled = true;
                if (errorCode == 200)
                {
                    // Unsubscribes on success, so later join events do not reach this page once
                    // its window is closed.
                    GalviRia.Instance.onJoinRoom -= this.Instance_onJoinRoom;
                    // The follow-up is posted to the context captured in the constructor only when
                    // that context differs from the one current inside this Dispatcher.Invoke.
                    if (this._syncContext != SynchronizationContext.Current)
                    {
                        this._syncContext.Post(new SendOrPostCallback((o) =>
                        {
                            // Saves the credentials that initHistoryList reads back into the room
                            // id drop-down the next time this page is built.
                            SettingManager.AddUpdateLoginInfo(new LoginInfoConfigElement(roomid, password, nickname));

                            Window parentWindow = Window.GetWindow(this);
                            parentWindow.Hide();

                            // Volumes are applied on a worker thread under their own watchdog key,
                            // which is cancelled once both setters return.
                            Task.Factory.StartNew(() =>
                            {
                                #region 操作超时记录
                                string key = "setAudioInVolumesetAudioOutVolume";

                                try
                                {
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
                                        return;
                                    });

                                    #endregion

                                    double inVolume = SettingManager.ReadSetting("AudioInputVolume", 0.5);
                                    GalviRiaCLI.GalviRia.Instance.setAudioInVolume(inVolume);
                                    double outVolume = SettingManager.ReadSetting("AudioOutVolumue", 0.5);
                                    GalviRiaCLI.GalviRia.Instance.setAudioOutVolume(outVolume);

                                    if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();//成功操作，取消计时超时记录
                                }
                                catch (Exception ex)
                                {
                                    this.Dispatcher.InvokeAsync(() =>
                                    {
                                        App.LogError(ex);
                                        return;
                                    });
                                }
                                return;
                            }).ContinueWith(t =>
                            {
                                this.Dispatcher.InvokeAsync(() => {
                                    MainWindow mw = (Application.Current as App).mainwindow;
                                    mw.Show();
                                    // The window becomes the application main window and the App
                                    // field is cleared, so the same instance is not shown a second
                                    // time from there.
                                    Application.Current.MainWindow = mw;
                                    (Application.Current as App).mainwindow = null;
                                    mw.initAudioMenu();
                                    mw.initDeviceMenu();
                                    GalviRiaCLI.GalviRia.Instance.onUpdateLocations += mw.Instance_onUpdateLocations;

                                    GalviRiaCLI.GalviRia.Instance.onLogout += mw.Instance_onLogout;
                                    GalviRiaCLI.GalviRia.Instance.onReconnecting += mw.Instance_onReconnecting;
                                    // EnsureHandle makes sure the window has a native handle
                                    // before it is passed to initialize. The SDK is initialized
                                    // before connectMediaServer is called.
                                    IntPtr hwndHost = new WindowInteropHelper(mw).EnsureHandle();
                                    GalviRiaCLI.GalviRia.Instance.initialize(hwndHost, App.appKey, App.appSecret);
                                    GalviRiaCLI.GalviRia.Instance.connectMediaServer();
                                    mw.Display();

                                    mw.initLayoutMenu();

                                    // The login window hidden earlier is closed only after the
                                    // main window is shown and set up.
                                    parentWindow.Close();
                                });
                            });

                            return;
                        }), null);
                    }
                }
                else
                {
                    // This one server message is replaced with a network hint; every other message
                    // is shown as received.
                    if ("Connect login server failed.".Equals(message))
                    {
                        MessageBox.Show(Application.Current.MainWindow, "请检查网络", "登录失败");
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, message, "登录失败");
                    }

                    // Failed joins clear the cached values, so the next attempt reads the controls
                    // afresh.
                    roomid = password = nickname = "";
                }
            });
        }



        void ButtonJoin_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Polls the token every 100 ms for at most 50 rounds, about 5 seconds, and returns early
        /// once it is cancelled. If time runs out, it cancels the token itself, then shows a
        /// timeout message and restores the button.
        /// </summary>
        private void WaitingJoinRoomCallBack(CancellationToken token)
        {
            for (int i = 0; !token.IsCancellationRequested && i < 50; i++)
            {
                Thread.Sleep(100);
            }
            if (!token.IsCancellationRequested)//执行超时
            {
                this.tokenSource.Cancel();
                this.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this.GetVisualAncestor<LoginWindow>(),"连接超时");
                    buttonJoin.IsEnabled = true;
                    ring.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Items are added in the same order as history_roomids, so a SelectedIndex maps straight
        /// back to its stored entry. Selecting index 0 triggers HistoryList_SelectionChanged, which
        /// fills the room id and nickname.
        /// </summary>
        private void initHistoryList()
        {
            history_roomids = SettingManager.ReadLoginInfos();
            foreach (var login_info in history_roomids)
            {
                textRoomid.Items.Add(login_info.RoomId);
            }
            if (history_roomids.Count > 0)
            {
                this.textRoomid.SelectedIndex = 0;
            }
        }

        private void HistoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TalviTra.ViewModel.RoomInfoViewModel vm = this.DataContext as TalviTra.ViewModel.RoomInfoViewModel;
            // The range check skips the -1 index of free text that matches no history item, and
            // any index beyond the stored list.
            if (this.textRoomid.SelectedIndex >= 0 && this.textRoomid.SelectedIndex < history_roomids.Count) {
                vm.RoomId = history_roomids[textRoomid.SelectedIndex].RoomId;
                // Only room id and nickname are restored from history; the password is left as it
                // was.
                vm.NickName = history_roomids[textRoomid.SelectedIndex].Nickname;
            }
        }

        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            buttonJoin.IsEnabled = false;
        }

        private void TextPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pushes the PasswordBox value through the attached-property binding when focus
            // leaves, so the view model and JoinRoomCanExcute see it.
            textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty).UpdateSource();
        }
        

        private void TextRoomid_LostFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same push for the editable ComboBox text bound to the room id.
            textRoomid.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
        }

        private void TextNickname_LostFocus(object sender, RoutedEventArgs e)
        {
            textNickname.GetBindingExpression(TextBox.TextProperty).UpdateSource();            
        }

        private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void TextPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {

        }

        private void TextNickname_GotFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void TextPassword_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonJoin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows auto-repeated Return key presses on the button, so holding Enter down does
            // not fire the join command over and over.
            if (e.IsRepeat && (e.Key == Key.Return || e.Key == Key.Return))
            {
                e.Handled = e.IsRepeat;
            }
        }

        public void Dispose()
        {
            // Removes the join subscription. The finalizer and the success path in
            // Instance_onJoinRoom do the same, so removing it more than once has no effect.
            GalviRia.Instance.onJoinRoom -= this.Instance_onJoinRoom;
        }
    }
}
