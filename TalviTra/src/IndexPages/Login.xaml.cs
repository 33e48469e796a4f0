/*
 * Signs a user in with phone number and password. The login command runs only when both bindings
 * are free of validation errors and both view model values are non-empty. The handler posts the
 * credentials to "/user/login" on a worker thread, then back on the UI thread either shows the
 * server's message for a non-zero code or stores the returned token. It then requests an IM
 * identifier and starts the IM login in the background. Finally it shows the main window, closes
 * the login window and navigates this frame to JoinRoom.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using GalviRiaCLI;
using TalviTra.Commons;
using System.Windows.Interop;
using TalviTra.Command;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalviTra.IM;

namespace TalviTra.IndexPages
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Page
    {

        public Login()
        {
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(IndexCommands.Login, LoginHandler, loginCanExcute));

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                TalviTra.ViewModel.PermisViewModel pvm = Window.GetWindow(this).DataContext as TalviTra.ViewModel.PermisViewModel;
                this.DataContext = pvm.ClientInfo;
            }));
        }

        private void loginCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both bindings must be free of validation errors, and PhoneNo and Password must be
            // non-empty, before the command is allowed.
            BindingExpression exp1 = textPhoneNo.GetBindingExpression(ComboBox.TextProperty);
            BindingExpression exp2 = textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty);
            bool hasExpression = !((exp1.HasError == true && exp1.HasValidationError == true)
                || (exp2.HasError == true && exp2.HasValidationError == true));
            bool emptyinfo = false;
            if (hasExpression && this.DataContext != null)
            {
                TalviTra.ViewModel.ClientInfoViewModel viewModel = this.DataContext as TalviTra.ViewModel.ClientInfoViewModel;
                emptyinfo = String.IsNullOrEmpty(viewModel.Password) || String.IsNullOrEmpty(viewModel.PhoneNo);
            }
            e.CanExecute = (hasExpression && !emptyinfo);
        }

        private void LoginHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // The view model is read here, on the UI thread that owns it.
            var vm = this.DataContext as ViewModel.ClientInfoViewModel;
            // The HTTP call runs off the UI thread, and its result is handled back on the
            // dispatcher.
            System.Threading.Tasks.Task.Run(() =>
            {
                var reply = Commons.WebRequestHelper.PostJson("/user/login", new Dictionary<string, object>()
            {
                { "username" ,vm.PhoneNo},
                { "password" ,vm.Password},
            });
                this.Dispatcher.Invoke(() =>
                {
                    // A code of 0 means success. Any other code shows the server's msg text and
                    // leaves the page where it is.
                    if (Convert.ToInt32(reply["code"]) != 0)
                    {
                        MessageBox.Show((string)reply["msg"]);
                        return;
                    }
                    vm.UserRead(((JObject)reply["data"]).ToObject<module.UserAuth.TokenKeepResp>());

                    // The identifier request is made synchronously on the UI thread, using the
                    // username from the same login reply.
                    var api = APIFactory<IVenueClient>.GetAPIFromConfig();
                    var idreq = new module.IMModule.IdGenerateReq() {
                        username = ((JObject)reply["data"]).ToObject<module.UserAuth.TokenKeepResp>().username
                    };
                    var idResponse = api.IdGenerate(idreq);
                    String identify = idResponse.data;
                    // The IM login runs on its own task, so navigation does not wait for it.
                    System.Threading.Tasks.Task.Run(() => TaskLoginIM(identify));

                    ((App)App.Current).mainwindow.Show();
                    ((App)App.Current).loginWindow.Close();
                    // The most recent back-stack entry is dropped before navigating to JoinRoom.
                    NavigationService.RemoveBackEntry();
                    NavigationService.Navigate(new JoinRoom());
                });
            });
        }

        public void TaskLoginIM(String identify)
        {
            var curDir = System.AppDomain.CurrentDomain.BaseDirectory;

            TLSSigAPIv2 sigApi = new TLSSigAPIv2(1400000000, "your-secret-key");
            var cfg = new { log_file_path = curDir, cache_data_path = curDir };
            IMHelper.TIMInit(1400000000L, JsonConvert.SerializeObject(cfg));//不要使用App.cs里面的SDKAppID,不知道为什么会闪退
            IMHelper.TIMAddRecvNewMsgCallback(App.TIMRecvNewMsgCallbackEvent);
            // Each call adds another handler. The result is shown through the Dispatcher because
            // the callback is not assumed to arrive on the UI thread.
            App.TIMCommCallbackEvent_Login += (code, desc, json, userData) => {
                this.Dispatcher.Invoke(() => System.Windows.MessageBox.Show($"IM登录成功 Code:{code}"));
            };
            // The signature lifetime is 3600 × 24 × 180 = 15,552,000 seconds, which is 180 days.
            IMHelper.TIMLogin(identify, sigApi.GenSig(identify, 3600 * 24 * 180), App.TIMCommCallbackEvent_Login);
        }

        private void HistoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TextPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pushes the PasswordBox value into the view model when focus leaves, so
            // loginCanExcute sees it.
            textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty).UpdateSource();
        }

        private void ButtonJoin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ignores auto-repeated Return presses, so holding Enter does not trigger the login
            // again and again.
            if (e.IsRepeat && (e.Key == Key.Return || e.Key == Key.Return))
            {
                e.Handled = e.IsRepeat;
            }
        }

    }
}
