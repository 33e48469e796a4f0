/*
 * Declares a fixed set of WPF routed UI commands. Each one is created once in a static readonly
 * field, with empty display text, its field name as the command name and IndexCommands as the
 * owner type. The login and registration pages attach handlers to these commands through
 * CommandBindings. A command raised by a control travels up the element tree until it reaches a
 * binding for that same command instance.
 */
using System.Windows.Input;

namespace TalviTra.Command
{
    /// <summary>
    /// Holds only static command instances and runs no logic, so what each command does lives in
    /// whichever CommandBinding handles it. Routed commands are matched by instance, so
    /// IndexCommands.Login and IndexCommands.Register are different commands from the same-named
    /// ones in MainWindowCommand.
    /// </summary>
    public class IndexCommands
    {
		/// <summary>
		/// 切换界面到指定页面
		/// </summary>
		public static readonly RoutedUICommand GoToPage = new RoutedUICommand("", "GoToPage", typeof(IndexCommands));

		/// <summary>
		/// 返回上一Window
		/// </summary>
		public static readonly RoutedUICommand GoBack = new RoutedUICommand("", "GoBack", typeof(IndexCommands));

		/// <summary>
		/// 关闭会话
		/// </summary>
		public static readonly RoutedUICommand CloseConversasion = new RoutedUICommand("", "CloseConversasion", typeof(IndexCommands));

        /// <summary>
        /// 清屏
        /// </summary>
        public static readonly RoutedUICommand CleanMessage = new RoutedUICommand("", "CleanMessage", typeof(IndexCommands));

        /// <summary>
        /// 拖链接
        /// </summary>
        public static readonly RoutedUICommand FowardLink = new RoutedUICommand("", "FowardLink", typeof(IndexCommands));


        /// <summary>
        /// Unlike its neighbours this command has no summary. Like all of them its text is empty,
        /// so any visible label or tooltip has to come from the control that uses it.
        /// </summary>
        public static readonly RoutedUICommand BtnDropDownContextMenu = new RoutedUICommand("", "BtnDropDownContextMenu", typeof(IndexCommands));

		/// <summary>
		/// 打开窗口
		/// </summary>
		public static readonly RoutedUICommand DlgWindow = new RoutedUICommand("", "DlgWindow", typeof(IndexCommands));
		/// <summary>
		/// 加入会议对话框
		/// </summary>
		public static readonly RoutedUICommand DlgJoinRoom = new RoutedUICommand("", "DlgJoinRoom", typeof(IndexCommands));
		/// <summary>
		/// 开启会议对话框
		/// </summary>
		public static readonly RoutedUICommand DlgSchedule = new RoutedUICommand("", "DlgSchedule", typeof(IndexCommands));
		/// <summary>
		/// 我的会议对话框
		/// </summary>
		public static readonly RoutedUICommand DlgMySchedule = new RoutedUICommand("", "DlgMySchedule", typeof(IndexCommands));
		/// <summary>
		/// 设置对话框
		/// </summary>
		public static readonly RoutedUICommand DlgSetting = new RoutedUICommand("", "DlgSetting", typeof(IndexCommands));

		/// <summary>
		/// 获取验证码
		/// </summary> 
		public static readonly RoutedUICommand GetVerifyCode = new RoutedUICommand("", "GetVerifyCode", typeof(IndexCommands));
		/// <summary>
		/// 注册
		/// </summary>
		public static readonly RoutedUICommand Register = new RoutedUICommand("", "Register", typeof(IndexCommands));
		/// <summary>
		/// 找回密码
		/// </summary>
		public static readonly RoutedUICommand FindPwd = new RoutedUICommand("", "FindPwd", typeof(IndexCommands));
		/// <summary>
		/// login
		/// </summary>
		public static readonly RoutedUICommand Login = new RoutedUICommand("", "Login", typeof(IndexCommands));
		/// <summary>
		/// 手机登陆
		/// </summary>
		public static readonly RoutedUICommand MobileLogin = new RoutedUICommand("", "MobileLogin", typeof(IndexCommands));
	}
}
