/*
 * Runs the join-room login page. RoomInfoViewModel holds room id, password and nickname, and the
 * JoinRoom command can run only when the three bindings pass validation and all three values are
 * non-empty. Running it reads the controls and calls joinRoom on the GalviRia singleton on a
 * background task, while a second task watches a cancellation source that App keeps under the key
 * "JoinRoomHandler". The engine's onJoinRoom event ends the attempt: code 200 saves the login to
 * history and closes the window, and any other code shows a message. Saved history fills the
 * room-id combo box, and choosing an entry copies its room id and nickname into the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalviRiaCLI;
using TalviTra.Command;
using TalviTra.ViewModel;

namespace TalviTra.Login
{
    /// <summary>
    /// LoginPageJoin.xaml 的交互逻辑
    /// </summary>
    public partial class LoginPageJoin : Page
    {
        /// <summary>
        /// Values captured from the controls when a join starts. They are saved to history on
        /// success and reset to empty after empty input or a network failure.
        /// </summary>
        private String roomid = "";
        private String password = "";
        private String nickname = "";
        /// <summary>
        /// These are the inverse of the disableAudio and disableVideo check boxes and are passed
        /// straight to joinRoom.
        /// </summary>
        private bool enableAudio;
        private bool enableVideo;
        private int counter;
        private static bool buttonJoinIsEnabled;
        //SynchronizationContext的封装作用是为了让异步工作单元（委托）能够在不同的线程中执行，那么异步操作实际上就是在线程池中的线程上执行的。
        //在调用异步操作的时候，会将当前的同步上下文捕获（存储）起来，异步操作执行完毕后，就会使用原来的同步上下文来决定怎么样处理结果。
        //在UI程序开发中，这一点作用使得异步操作完毕后可以修改UI的状态。
        private readonly System.Threading.SynchronizationContext _syncContext = System.Threading.SynchronizationContext.Current;

        /// <summary>
        /// Entries keep the order in which initHistoryList added their room ids to the combo box,
        /// so a combo index is also an index into this list.
        /// </summary>
        private List<LoginInfoConfigElement> history_roomids = new List<LoginInfoConfigElement>();
        /// <summary>
        /// Created once per page. Instance_onJoinRoom and the timeout path of
        /// WaitingJoinRoomCallBack cancel it, and the code never replaces it.
        /// </summary>
        private System.Threading.CancellationTokenSource tokenSource = new System.Threading.CancellationTokenSource();
        public LoginPageJoin()
        {
            InitializeComponent();

            // HistoryList_SelectionChanged casts DataContext to this type, so it is set before
            // initHistoryList selects the first history entry.
            this.DataContext = new RoomInfoViewModel();

            GalviRia venue = GalviRia.Instance;
            // GalviRia.Instance is a process-wide singleton, so this subscription keeps the page
            // reachable until the Closed handler removes it.
            venue.onJoinRoom += Instance_onJoinRoom;           
            // The page answers joins only while its login window is open.
            this.Loaded += (s, e) => Window.GetWindow(this).Closed += (w, a) => venue.onJoinRoom -= Instance_onJoinRoom;
            initHistoryList();

            String assemblyVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            labelVersion.Content = "版本号: " + assemblyVer;

            // The CanExecute handler keeps the join command disabled until the inputs are
            // complete, and the Executed handler starts the join.
            this.CommandBindings.Add(
                new CommandBinding(
                MainWindowCommand.JoinRoom,
                JoinRoomHandler,
                JoinRoomCanExcute));

            // This is queued at Loaded priority so that the templates are applied and the combo
            // box's inner TextBox exists before the overrides and focus logic run.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                // A room id and password supplied through App override the history entry
                // selected in initHistoryList.
                if (!String.IsNullOrEmpty((Application.Current as App).Protocal_roomid))
                {
                    (this.DataContext as RoomInfoViewModel).RoomId = (Application.Current as App).Protocal_roomid;
                }
                if (!String.IsNullOrEmpty((Application.Current as App).Protocal_password))
                {
                    (this.DataContext as RoomInfoViewModel).RoomPassword = (Application.Current as App).Protocal_password;
                }

                // Focus goes to the first empty field in the order room id, password, nickname. A
                // field that already has text is selected in full so typing replaces it.
                if (String.IsNullOrEmpty(textRoomid.Text))
                {
                    this.textRoomid.GetVisualChild<TextBox>().Focus();
                }
                else
                {
                    if(String.IsNullOrEmpty(textPassword.Password))
                    {
                        textPassword.Focus();
                        textPassword.SelectAll();
                    }
                    else
                    {
                        if(String.IsNullOrEmpty(textNickname.Text))
                        {
                            textNickname.Focus();
                            textNickname.SelectAll();
                        }
                    }
                }                
            }));
        }

        /// <summary>
        /// The first expression reads the nickname box, whatever its variable name says. A binding
        /// blocks the command only when HasError and HasValidationError are both true. The
        /// view-model check then needs all three strings non-empty, so a blank nickname gives
        /// CanExecute false.
        /// </summary>
        private void JoinRoomCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            var roomidBindingExpression = textNickname.GetBindingExpression(TextBox.TextProperty);
            var textRoomidBindingExpression = textRoomid.GetBindingExpression(ComboBox.TextProperty);
            var passwordBindingExpression = textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty);
            var validationOK =
                !(roomidBindingExpression.HasError && roomidBindingExpression.HasValidationError) &&
                !(textRoomidBindingExpression.HasError && textRoomidBindingExpression.HasValidationError) &&
                !(passwordBindingExpression.HasError && passwordBindingExpression.HasValidationError);

            RoomInfoViewModel viewModel;
            var bindingsOK = false;
            if (validationOK)
            {
                viewModel = this.DataContext as RoomInfoViewModel;
                bindingsOK = !(String.IsNullOrEmpty(viewModel.RoomId) || String.IsNullOrEmpty(viewModel.RoomPassword) || String.IsNullOrEmpty(viewModel.NickName));
            }

            e.CanExecute = validationOK && bindingsOK;
        }

        /// <summary>
        /// Values come from the controls themselves, not from the view model, so text that has not
        /// yet been pushed to its source on LostFocus is still used.
        /// </summary>
        private void JoinRoomHandler(object sender, ExecutedRoutedEventArgs e)
        {
            ring.Visibility = System.Windows.Visibility.Visible;
            roomid = textRoomid.Text;
            password = textPassword.Password;
            nickname = textNickname.Text;

            // A null IsChecked from a three-state box counts as enabled. A checked disableAudio
            // gives enableAudio false.
            enableAudio = disableAudio.IsChecked != null ? !(bool)disableAudio.IsChecked : true;
            enableVideo = disableVideo.IsChecked != null ? !(bool)disableVideo.IsChecked : true;
            buttonJoin.IsEnabled = false;
            this.InvalidateVisual();
            this.UpdateLayout();

            // This re-checks the inputs because the values come from the controls. Empty input
            // restores the button and spinner and clears the fields.
            if (roomid == null || roomid == "" || password == null || password == "" || nickname == null || nickname == "")
            {
                roomid = password = nickname = "";
                ring.Visibility = System.Windows.Visibility.Hidden;
                buttonJoin.IsEnabled = true;
                MessageBox.Show("请填好登录信息，不能留空。", "确认", MessageBoxButton.OK);

            }
            else
            {
                // Moves joinRoom off the UI thread. The lambda reads the roomid, password and
                // nickname fields when it runs, not when it is queued.
                Task.Factory.StartNew(() =>
                {
                    // Storing under this key replaces any earlier source and counter that App
                    // holds for it.
                    var key = "JoinRoomHandler";
                    (Application.Current as App).KTokenSource[key] = new System.Threading.CancellationTokenSource();
                    (Application.Current as App).KTokenSourceCounter[key] = 0;
                    // Watchdog. After App.StartWaiting returns, it logs a timeout and restores the
                    // button only if the source for the key is still present and not cancelled.
                    Task.Run(() =>
                    {
                        App.StartWaiting(key, 30);
                        if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                        {
                            (Application.Current as App).KTokenSource[key].Cancel();
                            (Application.Current as App).KTokenSource.Remove(key);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                App.LogTimeOut(null, key);
                                buttonJoin.IsEnabled = true;
                                ring.Visibility = System.Windows.Visibility.Collapsed;
                            }));
                        }

                    });
                    try
                    {
                        GalviRia instance = GalviRia.Instance;
                        // The outcome of joinRoom arrives through the onJoinRoom event, not
                        // through a return value.
                        instance.joinRoom(roomid, password, nickname, enableAudio, enableVideo);

                        // Cancelling lets the watchdog see the request and skip the timeout. The
                        // source stays in the dictionary.
                        if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                    }
                    catch (Exception ex)
                    {
                        // After an exception the source is never cancelled, so the watchdog also
                        // logs a timeout and restores the button later.
                        this.Dispatcher.Invoke(new Action(() => App.LogTimeOut(ex, key)));
                    }
                });
            }
        }


        /// <summary>
        /// The engine may raise this off the UI thread, so the control updates go through
        /// Dispatcher.Invoke, which blocks the caller until they finish.
        /// </summary>
        private void Instance_onJoinRoom(int errorCode, string message)
        {
            tokenSource.Cancel();
            this.Dispatcher.Invoke(new Action(() =>
            {
                ring.Visibility = System.Windows.Visibility.Collapsed;
                buttonJoin.IsEnabled = true;
                // In WPF, setting DialogResult throws if the window was not opened with
                // ShowDialog. The empty catch swallows that, and Close is then skipped.
                if (errorCode == 200)
                {
                    SettingManager.AddUpdateLoginInfo(new LoginInfoConfigElement(roomid, password, nickname));
                    try 
	                {	        
		                Window loginWindow = Window.GetWindow(this);
                        loginWindow.DialogResult = true;
                        loginWindow.Close();
	                }
                    catch
	                {		                
	                }                 
                }
                else
                {
                    // Only this exact message keeps the application running. Any other failure
                    // shows its message and ends the process with exit code 0, so the field reset
                    // below runs only for this case.
                    if ("Connect login server failed.".Equals(message))
                    {
                        MessageBox.Show(Application.Current.MainWindow, "请检查网络", "登录失败");
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, message, "登录失败");
                        System.Environment.Exit(0);
                    }
                    roomid = password = nickname = "";
                }
            }));
        }

        private void ButtonJoin_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Polls the token every 100 ms for at most 50 rounds, about 5 s. If the token is still not
        /// cancelled, it cancels tokenSource and shows a timeout box owned by the LoginWindow
        /// ancestor.
        /// </summary>
        private void WaitingJoinRoomCallBack(System.Threading.CancellationToken token)
        {
            for (int i = 0; !token.IsCancellationRequested && i < 50; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            if (!token.IsCancellationRequested)
            {
                tokenSource.Cancel();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this.GetVisualAncestor<LoginWindow>(), "连接超时");
                    buttonJoin.IsEnabled = true;
                    ring.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Adds the RoomId of each saved entry in order and selects the first entry, if there is
        /// one.
        /// </summary>
        private void initHistoryList()
        {
            //读入历史登录信息
            history_roomids = SettingManager.ReadLoginInfos();

            foreach (LoginInfoConfigElement history_roomid in history_roomids)
                textRoomid.Items.Add(history_roomid.RoomId);

            if (history_roomids.Count > 0)
                textRoomid.SelectedIndex = 0;
        }

        /// <summary>
        /// The bounds check skips index -1, which the combo box reports when nothing is selected.
        /// The password is not copied from history.
        /// </summary>
        private void HistoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RoomInfoViewModel viewModel = (this.DataContext as RoomInfoViewModel);
            if ((textRoomid.SelectedIndex >= 0) && (textRoomid.SelectedIndex < history_roomids.Count))
            {
                viewModel.RoomId = history_roomids[textRoomid.SelectedIndex].RoomId;
                viewModel.NickName = history_roomids[textRoomid.SelectedIndex].Nickname;
            }
        }

        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            buttonJoin.IsEnabled = false;
        }

        /// <summary>
        /// These LostFocus handlers push the edited text into the view model explicitly, which
        /// CanExecute then reads.
        /// </summary>
        private void TextPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty).UpdateSource();
        }

        private void TextRoomid_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void PART_EditableTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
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

        /// <summary>
        /// Auto-repeated key events on the button are marked handled, so holding Enter does not
        /// fire the button again. The first press still goes through.
        /// </summary>
        private void ButtonJoin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsRepeat)
            {
                if(e.Key == Key.Return || e.Key == Key.Return)
                {
                    e.Handled = e.IsRepeat;
                }
            }
        }
    }
}
