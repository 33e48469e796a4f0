/*
 * A navigation window that routes page-change and back commands, wipes the view model's room
 * password, client password and verification code before every move, and opens the default page
 * once loaded. Loading also starts a background version check with a 30-second watchdog that
 * shares a cancellation-token entry in the App's dictionaries. If a newer version is reported, the
 * user is prompted, an updater can be launched, and the application shuts down. Closing the window
 * closes the App's main window once no MainPagesContainer or Index window remains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using GalviRiaCLI;
using TalviTra.Command;
using TalviTra.MainPages;
using TalviTra.ViewModel;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for Index.xaml
    /// </summary>
    public partial class Index : NavigationWindow
    {
        public Index()
        {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(IndexCommands.GoToPage, DoGoToPage));
            CommandBindings.Add(new CommandBinding(IndexCommands.GoBack, DoGoBack, CanGoBack));

            Loaded += DoIndex_Loaded;
        }

        private bool CheckNewVersion(string exeVersion, string onlineVersion)
        {
            string[] exeParts = exeVersion.Split('.');
            string[] onlineParts = onlineVersion.Split('.');
            if(onlineParts.Length<4)
                return false;
            int minLen = Math.Min(exeParts.Length, onlineParts.Length);
            for (int i = 0; i < minLen; i++)
            {
                try
                {
                    int exePart = int.Parse(exeParts[i]);
                    int onlinePart = int.Parse(onlineParts[i]);
                    if (onlinePart > exePart)
                        return true;
                    else if (onlinePart < exePart)
                        return false;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        protected override void OnClosed(EventArgs args)
        {
            base.OnClosed(args);

            // Runs after base.OnClosed, when the closing window may no longer be listed, so it
            // checks whether any MainPagesContainer or Index window is still open before closing
            // the App's main window.
            if (Application.Current.Windows.Cast<Window>().Any(x => x.GetType() == typeof(MainPagesContainer) || x.GetType() == typeof(Index)) == false)
            {
                if ((Application.Current as App).mainwindow != null)
                {
                    (Application.Current as App).mainwindow.Close();
                    (Application.Current as App).mainwindow = null;
                }
            }
        }



        /// <summary>
        /// Sensitive fields are blanked before navigating, so a page reached this way never shows
        /// values left over from the previous page. The command parameter must be a relative page
        /// URI string.
        /// </summary>
        private async void DoGoToPage(object ss, ExecutedRoutedEventArgs ee)
        {
            (DataContext as PermisViewModel).RoomInfo.RoomPassword = "";
            (DataContext as PermisViewModel).ClientInfo.Password = "";
            (DataContext as PermisViewModel).ClientInfo.VerificationCode = "";
            Navigate(new Uri(ee.Parameter.ToString(), UriKind.Relative));
        }

        /// <summary>
        /// Disposes the current page if it is IDisposable, goes back, then removes the most recent
        /// back-journal entry.
        /// </summary>
        private async void DoGoBack(object ss, ExecutedRoutedEventArgs ee)
        {
            (DataContext as PermisViewModel).RoomInfo.RoomPassword = "";
            (DataContext as PermisViewModel).ClientInfo.Password = "";
            (DataContext as PermisViewModel).ClientInfo.VerificationCode = "";
            (NavigationService.Content as IDisposable)?.Dispose();

            NavigationService.GoBack();
            NavigationService.RemoveBackEntry();
        }

        private void CanGoBack(object s, CanExecuteRoutedEventArgs e)
        {
           // The back command is enabled only while the navigation journal has an entry to return
           // to.
           e.CanExecute = NavigationService.CanGoBack;
        }

        private void DoIndex_Loaded(object ss, RoutedEventArgs ee)
        {
            // The default page is shown at once, and the version check runs off the UI thread so
            // loading is not blocked.
            Navigate(new Uri("/IndexPages/Default.xaml", UriKind.Relative));
            var thisVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string download = "";
            string version = "";
            Task.Factory.StartNew(() =>
            { 
                try
                {
                    var key = "getCurrentVersion";
                    (Application.Current as App).KTokenSource[key] = new CancellationTokenSource();
                    (Application.Current as App).KTokenSourceCounter[key] = 0;
                    // Watchdog: once App.StartWaiting(key, 30) returns, a token that is still
                    // present and uncancelled means the request has not finished. The token is
                    // then cancelled, removed, and a timeout is logged on the UI thread.
                    Task.Run(() =>
                    {
                        App.StartWaiting(key, 30);
                        if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App).KTokenSource[key].IsCancellationRequested)
                        {
                            (Application.Current as App).KTokenSource[key].Cancel();
                            (Application.Current as App).KTokenSource.Remove(key);
                            Dispatcher.Invoke(() =>
                            {
                                App.LogTimeOut(null, key);
                            });
                        }
                            
                    });
                    // Blocks until the server replies. Any exception leaves download and version
                    // as empty strings.
                    GalviRia.Instance.getCurrentVersion(out download, out version);
                    // Cancelling marks the request as finished, so the watchdog sees
                    // IsCancellationRequested and skips the timeout log.
                    if ((Application.Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                }
                catch (Exception ex)
                {
                    App.LogError(ex);
                }
            }).ContinueWith(t =>
            {
                // The continuation runs even if the request failed. In that case version is "",
                // which splits into one part, so CheckNewVersion returns false and nothing is
                // shown.
                if (CheckNewVersion(thisVersion, version)&&download!="")
                {
                    string msg = "发现新版本软件，版本号为" + version + "，请下载最新版本。";
                    // ContinueWith runs on a pool thread, so the message box and shutdown are
                    // marshalled to the UI dispatcher.
                    Dispatcher.Invoke(() =>
                    {
                        if (MessageBox.Show(System.Windows.Application.Current.MainWindow, msg, "确认",
                            System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
                        {
                            string codebase = System.Reflection.Assembly.GetExecutingAssembly().Location;
                            try
                            {
                                // Quotes inside the download value are stripped before it is
                                // wrapped in quotes, so the updater receives it as a single
                                // argument.
                                System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(codebase) + "/VenueUpdate.exe",
                                    "\"" + download.Replace("\"", "") + "\"");
                            }
                            catch (Exception ex)
                            {
                                App.LogError(ex);
                            }
                        }
                        (System.Windows.Application.Current as App).needRestart = false;
                        // The application shuts down whether the user pressed OK or Cancel, after
                        // clearing needRestart.
                        System.Windows.Application.Current?.Shutdown();
                    });
                }
            });
        }
    }
}
