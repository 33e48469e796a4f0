/*
 * Code-behind for a registration page that collects a phone number, a verification code and a
 * password. It follows the same flow as the phone login page. Once loaded, it takes the hosting
 * window's PermisViewModel.ClientInfo as its DataContext. Its two handlers read that view model on
 * the UI thread, call WebRequestHelper.PostJson on a background task and report results through
 * the Dispatcher. Register posts to /user/register and is gated by RegisterCanExcute;
 * GetVerifyCode posts to /user/sendRegisterCode.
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
	public partial class Register : Page
	{
		public Register()
		{
			InitializeComponent();
			this.CommandBindings.Add(new CommandBinding(IndexCommands.Register, (ss, ee) => {
				System.Threading.Tasks.Task.Run(() => {
					Button os_btn = ee.OriginalSource as Button;
					ClientInfoViewModel vm = null;
					Dictionary<string, object> data = null;
					this.Dispatcher.Invoke(() => {
						vm = this.DataContext as ClientInfoViewModel;
						// The password goes into the request alongside mobile and code. All three
						// are read here on the UI thread before the background request starts.
						data = new Dictionary<string, object>() {
						{"mobile", vm.PhoneNo},
						{"code", vm.VerificationCode},
						{"password", vm.Password}
					};

					});

					try {
						// The button's IsVerifyBoxCommandExcuted value stays false for the length
						// of the request. It is set back to true both after a reply and in the
						// catch block, so a thrown exception does not leave it false.
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, false);
						});
						Dictionary<string, object> data_dic = WebRequestHelper.PostJson("/user/register", data);
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
						});

						// A code of "200" shows a success message, and any other code is shown
						// with its message. A reply carrying status instead is shown with its
						// error and logged. A null reply, or one with neither key, shows nothing.
						if (data_dic?.ContainsKey("code") ?? false) {
							if (data_dic["code"].ToString().Equals("200")) {
								this.Dispatcher.Invoke(() => {
									MessageBox.Show("注册成功");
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
			}, RegisterCanExcute));

			// Runs at Loaded priority so that the page is already inside a window when GetWindow
			// is called.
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
						Dictionary<string, object> data_dic = WebRequestHelper.PostJson("/user/sendRegisterCode", data);
						this.Dispatcher.Invoke(() => {
							os_btn.SetValue(PropertyManager.IsVerifyBoxCommandExcutedProperty, true);
						});

						if (data_dic?.ContainsKey("code") ?? false) {
							// Same request shape as the login page's code request, but to the
							// registration endpoint; a "200" reply shows nothing.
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
		/// Extends the login page's check to the password box, whose binding sits on the
		/// BoundPassword attached property because PasswordBox.Password cannot be bound directly.
		/// CanExecute is true only when all three bindings pass and PhoneNo, VerificationCode and
		/// Password are non-empty with IsAgree set. Example: every field filled but IsAgree false
		/// gives binddataCommon true, so CanExecute is false.
		/// </summary>
		void RegisterCanExcute(object sender, CanExecuteRoutedEventArgs e)
		{
			BindingExpression phoneNo = this.textPhoneNo.GetBindingExpression(ComboBox.TextProperty);
			BindingExpression verification_code = this.textVerificationCode.GetBindingExpression(TextBox.TextProperty);
			BindingExpression pwd = this.textPassword.GetBindingExpression(PasswordBoxAssistant.BoundPasswordProperty);
			bool bindExcuted = ((!phoneNo.HasError) || (!phoneNo.HasValidationError)) &&
				((!verification_code.HasError) || (!verification_code.HasValidationError)) &&
				((!pwd.HasError) || (!pwd.HasValidationError));
			bool binddataCommon = false;
			if (bindExcuted && this.DataContext != null) {
				ClientInfoViewModel vm = this.DataContext as ClientInfoViewModel;
				binddataCommon = String.IsNullOrEmpty(vm.PhoneNo) || String.IsNullOrEmpty(vm.VerificationCode) || String.IsNullOrEmpty(vm.Password) || !vm.IsAgree;
			}
			e.CanExecute = bindExcuted && (!binddataCommon);
		}


		/// <summary>
		/// Only auto-repeated Return presses are marked handled, which stops their routing. The
		/// first press still reaches the button.
		/// </summary>
		private void ButtonJoin_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.IsRepeat) {
				if (e.Key == Key.Return || e.Key == Key.Return) {
					e.Handled = e.IsRepeat;
				}
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
		}
	}
}
