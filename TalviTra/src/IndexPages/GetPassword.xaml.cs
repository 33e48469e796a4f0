/*
 * Password-recovery page that binds to the ClientInfo view model of its hosting window and wires
 * two routed commands. One command requests a verification code for the phone number. The other
 * posts the phone number, code and new password to reset the password. Each command handler runs
 * on a thread-pool task, reads view-model values through the Dispatcher, and clears the source
 * button's IsVerifyBoxCommandExcuted value before the POST and sets it again afterwards. It then
 * shows the server's reply or the exception in a message box. The reset command is enabled only
 * when findPwdCanExcute finds the bound fields valid, filled in and the agreement checked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalviTra.Command;
using TalviTra.Commons;
using TalviTra.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TalviTra.Resources;

namespace TalviTra.IndexPages
{
    public partial class GetPassword : Page
    {
        public GetPassword()
        {
            this.InitializeComponent();

            // The work runs inside Task.Run, so the blocking PostJson call does not freeze the UI
            // thread.
            CommandBindings.Add(new CommandBinding(IndexCommands.FindPwd, (ss, ee) =>
            {
                Task.Run(() =>
                {
                    // The "as" cast leaves os_btn null when the command was raised by an element
                    // that is not a Button.
                    var os_btn = ee.OriginalSource as Button;//找到原始事件的源
                    ClientInfoViewModel vm = null;
                    Dictionary<string, object> data = null;
                    // The view model belongs to the UI thread, so its values are copied into the
                    // request dictionary through Dispatcher.Invoke. Invoke blocks until that copy
                    // has finished, so data is filled before it is posted.
                    this.Dispatcher.Invoke(() =>
                    {
                        vm = this.DataContext as ClientInfoViewModel;
                        data = new Dictionary<string, object>()
                        {
                            {"mobile",  vm.PhoneNo},
                            {"code",vm.VerificationCode},
                            {"password",vm.Password}
                        };
                    });
                    try
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // The flag is false while the request is running and is set back to
                            // true once a response or an error arrives.
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, false);
                            //开始运行
                        });
                        // The reply is used as a string-keyed dictionary that may be null. A null
                        // reply matches neither branch below, so nothing is shown.
                        var reply = WebRequestHelper.PostJson("/user/findPwd", data);
                        os_btn.Dispatcher.Invoke(() =>
                        {
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
                        });
                        // Two reply shapes are handled: one with "code" and "message", where "200"
                        // means success, and one with "status" and "error", which is also logged.
                        // A reply with neither key is ignored silently.
                        if (reply?.ContainsKey("code") ?? false)
                        {
                            // The comparison is on the string form, so both a numeric 200 and the
                            // string "200" count as success.
                            if (reply["code"].ToString().Equals("200"))
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show("密码重置成功");
                                });
                            }
                            else
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    // The lambda returns the MessageBoxResult, which selects the
                                    // Func overload of Invoke. The result itself is discarded.
                                    return MessageBox.Show(string.Format("code:{0}\nmessage:{1}", reply["code"], reply["message"]));
                                });
                            }
                        }
                        else if (reply?.ContainsKey("status") ?? false)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                return MessageBox.Show(string.Format("status:{0}\nerror:{1}", reply["status"], reply["error"]));
                            });

                            // Invoke waits for the message box to be dismissed, so the reply is
                            // logged only after the user closes it.
                            App.Logger.Error(reply);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The flag is restored here as well, because the exception may have
                        // skipped the reset that follows PostJson.
                        this.Dispatcher.Invoke(() =>
                        {
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
                            return MessageBox.Show(ex.Message);
                        });

                        App.Logger.Error(ex);
                    }
                });
            }, findPwdCanExcute));

            // The DataContext is assigned at Loaded priority because Window.GetWindow returns null
            // until the page is inside a window. The window's DataContext is cast to
            // PermisViewModel, and its ClientInfo becomes this page's view model.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                var pvm = Window.GetWindow(this).DataContext as PermisViewModel;
                //绑定当前界面的viewmodel
                this.DataContext = pvm.ClientInfo;
            }));

            // The GetVerifyCode handler follows the same pattern as FindPwd, but sends only the
            // mobile number. No CanExecute handler is given, so this command is not gated by the
            // field checks.
            CommandBindings.Add(new CommandBinding(IndexCommands.GetVerifyCode, (ss, ee) =>
            {
                Task.Run(() =>
                {
                    var os_btn = ee.OriginalSource as Button;//找到原始事件的源
                    ClientInfoViewModel vm = null;
                    Dictionary<string, object> data = null;
                    this.Dispatcher.Invoke(() =>
                    {
                        vm = this.DataContext as ClientInfoViewModel;
                        data = new Dictionary<string, object>()
                        {
                            {"mobile",  vm.PhoneNo}
                        };
                    });
                    try
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, false);
                            //开始运行
                        });
                        var reply = WebRequestHelper.PostJson("/user/sendFindPwdCode", data);
                        os_btn.Dispatcher.Invoke(() =>
                        {
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
                        });
                        if (reply?.ContainsKey("code") ?? false)
                        {
                            // Only failures are reported here; a "200" reply shows no message.
                            if (!reply["code"].ToString().Equals("200"))
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    return MessageBox.Show(string.Format("code:{0}\nmessage:{1}", reply["code"], reply["message"]));
                                });
                            }
                        }
                        else if (reply?.ContainsKey("status") ?? false)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                return MessageBox.Show(string.Format("status:{0}\nerror:{1}", reply["status"], reply["error"]));
                            });

                            App.Logger.Error(reply);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
                            return MessageBox.Show(ex.Message);
                        });

                        App.Logger.Error(ex);
                    }
                });
            }));
        }

        /// <summary>
        /// This handler decides whether FindPwd is enabled from the binding validation state and
        /// the view-model values.
        /// </summary>
        private void findPwdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            var expPhoneNo = this.textPhoneNo.GetBindingExpression(ComboBox.TextProperty);
            var expVerificationCode = this.textVerificationCode.GetBindingExpression(TextBox.TextProperty);
            var expPassword = this.textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty);
            // A field counts as invalid only when both HasError and HasValidationError are true,
            // because (!a || !b) equals !(a && b). For example, HasError true with
            // HasValidationError false still passes.
            var isValid = ((!expPhoneNo.HasError || !expPhoneNo.HasValidationError)
                            && (!expVerificationCode.HasError || !expVerificationCode.HasValidationError)
                            && (!expPassword.HasError || !expPassword.HasValidationError));
            var isValueMissing = false;
            // Before the deferred DataContext assignment runs, isValueMissing stays false, so the
            // result rests on the binding checks alone.
            if (isValid && this.DataContext != null)
            {
                var vm = this.DataContext as ClientInfoViewModel;
                // Any empty phone number, code or password, or an unchecked agreement, disables
                // the command.
                isValueMissing = string.IsNullOrEmpty(vm.PhoneNo)
                                || string.IsNullOrEmpty(vm.VerificationCode)
                                || string.IsNullOrEmpty(vm.Password)
                                || !vm.IsAgree;
            }
            e.CanExecute = isValid && !isValueMissing;
            return;
        }

        private void LoginHandler(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show("?");
        }
    }
}
