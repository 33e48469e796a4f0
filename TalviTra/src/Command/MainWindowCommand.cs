/*
 * Declares the main window's routed UI commands as static readonly fields, each built with empty
 * text, its own field name as the command name and MainWindowCommand as the owner. The class holds
 * no state beyond these instances and runs no logic. A control raises one of them, and WPF routes
 * it up the element tree to the first CommandBinding registered for that exact instance, where the
 * handler and any CanExecute check live.
 */
using System.Windows.Input;

namespace TalviTra.Command
{
	/// <summary>
	/// Static field initializers create each command once, when the type is first used. Every
	/// window and control therefore shares the same instances, and any binding keyed on one of them
	/// matches wherever it is raised.
	/// </summary>
	public class MainWindowCommand
	{

		/// <summary>
		/// The two toggles are separate instances, so a binding for ToggleUserContent never
		/// receives ToggleChatContent, and the reverse also holds.
		/// </summary>
		public static readonly RoutedUICommand ToggleUserContent = new RoutedUICommand("", "ToggleUserContent", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ToggleChatContent = new RoutedUICommand("", "ToggleChatContent", typeof(MainWindowCommand));
		public static readonly RoutedUICommand SideUnDockState = new RoutedUICommand("", "SideUnDockState", typeof(MainWindowCommand));

		/// <summary>
		/// The Share variants are commands in their own right, not parameters of the toggles above,
		/// so each one needs its own binding.
		/// </summary>
		public static readonly RoutedUICommand ToggleUserContentShare = new RoutedUICommand("", "ToggleUserContentShare", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ToggleChatContentShare = new RoutedUICommand("", "ToggleChatContentShare", typeof(MainWindowCommand));
		public static readonly RoutedUICommand CloseUserContentShare = new RoutedUICommand("", "CloseUserContentShare", typeof(MainWindowCommand));
		public static readonly RoutedUICommand CloseChatContentShare = new RoutedUICommand("", "CloseChatContentShare", typeof(MainWindowCommand));

		public static readonly RoutedUICommand GridOfCanvasDoubleClick = new RoutedUICommand("", "GridOfCanvasDoubleClick", typeof(MainWindowCommand));

		public static readonly RoutedUICommand CloseRightPanelItem = new RoutedUICommand("", "CloseRightPanelItem", typeof(MainWindowCommand));
		public static readonly RoutedUICommand RestoreRightPanelItem = new RoutedUICommand("", "RestoreRightPanelItem", typeof(MainWindowCommand));
		public static readonly RoutedUICommand PopRightPanelItem = new RoutedUICommand("", "PopRightPanelItem", typeof(MainWindowCommand));

		/// <summary>
		/// Active and NotActive are two commands rather than one command with a parameter. A
		/// handler for one state does not run when the other is raised. The same holds for the
		/// Enabled and Disabled pairs below.
		/// </summary>
		public static readonly RoutedUICommand ProgressRingActive = new RoutedUICommand("", "ProgressRingActive", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ProgressRingNotActive = new RoutedUICommand("", "ProgressRingNotActive", typeof(MainWindowCommand));

		public static readonly RoutedUICommand InitAudioOptions = new RoutedUICommand("", "InitAudioOptions", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ItemCheckedCommand = new RoutedUICommand("", "ItemCheckedCommand", typeof(MainWindowCommand));
		public static readonly RoutedUICommand SetAudioDisabled = new RoutedUICommand("", "SetAudioDisabled", typeof(MainWindowCommand));
		public static readonly RoutedUICommand SetAudioEnabled = new RoutedUICommand("", "SetAudioEnabled", typeof(MainWindowCommand));
		public static readonly RoutedUICommand AudioCall = new RoutedUICommand("", "AudioCall", typeof(MainWindowCommand));

		public static readonly RoutedUICommand SetCamDisabled = new RoutedUICommand("", "SetCamDisabled", typeof(MainWindowCommand));
		public static readonly RoutedUICommand SetCamEnabled = new RoutedUICommand("", "SetCamEnabled", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ToggleLive = new RoutedUICommand("", "ToggleLive", typeof(MainWindowCommand));

		/// <summary>
		/// Start, Stop and New screen share are three independent commands. Raising one does not
		/// execute or disable the others unless some handler does so.
		/// </summary>
		public static readonly RoutedUICommand StartShareScreen = new RoutedUICommand("", "StartShareScreen", typeof(MainWindowCommand));
		public static readonly RoutedUICommand StopShareScreen = new RoutedUICommand("", "StopShareScreen", typeof(MainWindowCommand));
		public static readonly RoutedUICommand NewShareScreen = new RoutedUICommand("", "NewShareScreen", typeof(MainWindowCommand));

		public static readonly RoutedUICommand ToggleFullScreen = new RoutedUICommand("", "ToggleFullScreen", typeof(MainWindowCommand));
		public static readonly RoutedUICommand CommandExit = new RoutedUICommand("", "CommandExit", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ToggleAllVoice = new RoutedUICommand("", "ToggleAllVoice", typeof(MainWindowCommand));
		public static readonly RoutedUICommand ToggleVoice = new RoutedUICommand("", "ToggleVoice", typeof(MainWindowCommand));

		public static readonly RoutedUICommand ToggleCam = new RoutedUICommand("", "ToggleCam", typeof(MainWindowCommand));

		public static readonly RoutedUICommand JoinRoom = new RoutedUICommand("", "JoinRoom", typeof(MainWindowCommand));

		/// <summary>
		/// These share their names with IndexCommands.Login and IndexCommands.Register but are
		/// different objects. The bindings the index pages add for IndexCommands.Register therefore
		/// do not handle MainWindowCommand.Register.
		/// </summary>
		public static readonly RoutedUICommand Login = new RoutedUICommand("", "Login", typeof(MainWindowCommand));
		public static readonly RoutedUICommand Register = new RoutedUICommand("", "Register", typeof(MainWindowCommand));
	}
}
