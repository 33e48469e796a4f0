/*
 * Home page that shows a clock and date, refreshed by a timer while the page is loaded. It handles
 * the DlgWindow command by picking a dialog from the command parameter, giving it data from the
 * page's PermisViewModel, and showing it modally through the hosting MainPagesContainer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalviTra.MainPages
{
    /// <summary>
    /// PageIndex.xaml 的交互逻辑
    /// </summary>
    public partial class PageIndex : Page
    {
	    /// <summary>
	    /// A DispatcherTimer ticks on the UI thread, so the Tick handler can set labels directly.
	    /// </summary>
	    private System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();

	    public PageIndex()
	    {
		    InitializeComponent();
        
            // The labels keep their XAML content until the first tick, one second after Loaded.
            dtimer.Interval = TimeSpan.FromSeconds(1);
            dtimer.Tick += (ss, ee) =>
            {
                time.Content = DateTime.Now.ToString("HH:mm");
                date.Content = DateTime.Now.ToString("dddd，M月d日");
            };
            // The timer runs only while the page is loaded, so navigating mainFrame away from it
            // stops the ticks.
            Loaded += (ss, ee) =>
            {
                dtimer.Start();
            };
            Unloaded += (ss, ee) =>
            {
                dtimer.Stop();
            };



            this.CommandBindings.Add(new CommandBinding(
           Command.IndexCommands.DlgWindow, async (ss, ee) =>
           {
               
               // The page must be hosted in a MainPagesContainer, since the dialog methods used
               // below belong to it.
               var container = Window.GetWindow(this) as MainPagesContainer;
               FrameworkElement uc = null;
               double width = 200, height = 200;
               // The parameter picks content and size: "JoinRoom" and "Settings" give 452 × 464 on
               // RoomInfo, and "Schedule" gives 452 × 610 on ClientInfo. Any other value leaves uc
               // null with the 200 × 200 defaults.
               if (ee.Parameter.Equals("JoinRoom"))
               {
                   uc = new WindowIndex.UCJoinRoom();
                   uc.DataContext = (this.DataContext as ViewModel.PermisViewModel).RoomInfo;
                   width = 452;
                   height = 464;
               }
               else if (ee.Parameter.Equals("Schedule"))
               {
                   uc = new WindowIndex.UCSchedule();
                   uc.DataContext= (this.DataContext as ViewModel.PermisViewModel).ClientInfo;
                   width = 452;
                   height = 610;
               }
               else if (ee.Parameter.Equals("MySchedule"))
               {
                   // "MySchedule" is a complete window shown through the Window overload, which
                   // keeps its own size; the return skips the content path.
                   var win = new WindowIndex.WinMySchedule();
                   win.DataContext = (this.DataContext as ViewModel.PermisViewModel).ClientInfo;
                   container.ShowDialog(win);
                   return;
               }
               else if (ee.Parameter.Equals("Settings")) {
                    uc = new WindowIndex.UCSettings();
                    uc.DataContext= (this.DataContext as ViewModel.PermisViewModel).RoomInfo;
                    width = 452;
                    height = 464;
                }
               container.ShowDialog(uc,width,height);
           }));

        }
    }
}
