/*
 * Code-behind for a page that logs in with a phone number and a verification code. Once the page
 * has loaded, it takes its DataContext from the ClientInfo of the hosting window's
 * PermisViewModel. Both command handlers read the view model on the UI thread, post it on a
 * background task with WebRequestHelper.PostJson, and send every control update and message box
 * back through the Dispatcher. While a request runs, the pressed button's
 * IsVerifyBoxCommandExcuted value is false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TalviTra.Command;
using TalviTra.Resources;
using TalviTra.ViewModel;
using TalviTra.Commons;
using NLog;
using Newtonsoft.Json.Linq;

namespace TalviTra.IndexPages
{
	public partial class LoginWithPhoneNo : Page
	{
		public LoginWithPhoneNo()
		{
			InitializeComponent();
			this.CommandBindings.Add(new CommandBinding(IndexCommands.MobileLogin, (ss, ee) => {
				// Task.Run keeps the blocking PostJson call off the UI thread. The view model and
				// the button belong to the dispatcher thread, so each access to them is wrapped in
				// Dispatcher.Invoke. Invoke is synchronous, so vm and data are filled before the
				// request is sent.
				System.Threading.Tasks.Task.Run(() => {
					Button os_btn = ee.OriginalSource as Button;
					ClientInfoViewModel vm = null;
					Dictionary<string, object> data = null;
					this.Dispatcher.Invoke(() => {
						vm = this.DataContext as ClientInfoViewModel;
						data = new Dictionary<string, object>() {
							{"mobile", vm.PhoneNo},
							{"code", vm.VerificationCode}
					};

					});

					try {
						this.Dispatcher.Invoke(() => {
							// Set to false while the request is in flight and back to true once
							// PostJson returns or throws.
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, false);
						});
						Dictionary<string, object> data_dic = WebRequestHelper.PostJson("/user/mobileLogin", data);
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
						});

						// The reply is read in two shapes. With a code key, "200" means success
						// and any other code is shown with its message. With a status key, the
						// status is shown with its error and logged. A null reply, or one with
						// neither key, shows nothing.
						if (data_dic?.ContainsKey("code") ?? false) {
							if (data_dic["code"].ToString().Equals("200")) {
								this.Dispatcher.Invoke(() => {
									MessageBox.Show("登录成功");
								});
							}
							else {
								this.Dispatcher.Invoke(() =>
										MessageBox.Show(String.Format(
											"code:{0}\nmessage:{1}",
											data_dic["code"], data_dic["message"])));
							}
						}
						else if (data_dic?.ContainsKey("status") ?? false) {
							this.Dispatcher.Invoke(() =>
									MessageBox.Show(String.Format(
											"status:{0}\nerror:{1}",
											data_dic["status"], data_dic["error"])));
							App.Logger.Error(data_dic);
						}


					}
					catch (Exception xe) {
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
							return MessageBox.Show(xe.Message);
						});
						App.Logger.Error(xe);
					}
				});
			}, mobileLoginCanExcute));

			// Deferred to Loaded priority because Window.GetWindow needs the page to be hosted in
			// a window. Until then, DataContext is not the ClientInfoViewModel that the handlers
			// and mobileLoginCanExcute read.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => {
				PermisViewModel vm = Window.GetWindow(this).DataContext as PermisViewModel;
				this.DataContext = vm.ClientInfo;
			}));

			this.CommandBindings.Add(new CommandBinding(IndexCommands.GetVerifyCode, (ss, ee) => {
				System.Threading.Tasks.Task.Run(() => {
					Button os_btn = ee.OriginalSource as Button;
					ClientInfoViewModel vm = null;
					Dictionary<string, object> data = null;
					this.Dispatcher.Invoke(() => {
						vm = this.DataContext as ClientInfoViewModel;
						data = new Dictionary<string, object>() {
							{"mobile", vm.PhoneNo}
					};

					});

					try {
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, false);
						});
						Dictionary<string, object> data_dic = WebRequestHelper.PostJson("/user/sendMobileLoginCode", data);
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
						});

						if (data_dic?.ContainsKey("code") ?? false) {
							// Only failures are reported here; a "200" reply from
							// sendMobileLoginCode shows no message.
							if (!data_dic["code"].ToString().Equals("200"))
                                this.Dispatcher.Invoke(() =>
										MessageBox.Show(String.Format(
											"code:{0}\nmessage:{1}",
											data_dic["code"], data_dic["message"])));
						}
						else if (data_dic?.ContainsKey("status") ?? false) {
							this.Dispatcher.Invoke(() =>
									MessageBox.Show(String.Format(
											"status:{0}\nerror:{1}",
											data_dic["status"], data_dic["error"])));
							App.Logger.Error(data_dic);
						}


					}
					catch (Exception xe) {
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
							return MessageBox.Show(xe.Message);
						});
						App.Logger.Error(xe);
					}
				});
			}));
		}

		/// <summary>
		/// Enables MobileLogin only when the phone and code bindings pass the error check and the
		/// view model has a non-empty PhoneNo and VerificationCode with IsAgree set. Example:
		/// PhoneNo filled and VerificationCode empty make binddataCommon true, so CanExecute is
		/// false. While DataContext is still null, binddataCommon stays false and the result rests
		/// on the binding check alone.
		/// </summary>
		void mobileLoginCanExcute(object sender, CanExecuteRoutedEventArgs e)
		{
			BindingExpression phoneNo = this.textPhoneNo.GetBindingExpression(ComboBox.TextProperty);
			BindingExpression verification_code = this.textVerificationCode.GetBindingExpression(TextBox.TextProperty);
			bool bindExcuted = ((!phoneNo.HasError) || (!phoneNo.HasValidationError)) &&
				((!verification_code.HasError) || (!verification_code.HasValidationError));
			bool binddataCommon = false;
			if (bindExcuted && this.DataContext != null) {
				ClientInfoViewModel vm = this.DataContext as ClientInfoViewModel;
				binddataCommon = String.IsNullOrEmpty(vm.PhoneNo) || String.IsNullOrEmpty(vm.VerificationCode) || !vm.IsAgree;
			}
			e.CanExecute = bindExcuted && (!binddataCommon);
		}
		void LoginHandler(object sender, ExecutedRoutedEventArgs e)
		{
			MessageBox.Show("?");
		}
	}
}
