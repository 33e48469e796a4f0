/*
 * Starts the WPF app: if another copy is already running it brings that copy forward and quits,
 * otherwise it applies the hardware-acceleration setting, installs global exception handlers,
 * reads a room id and password from a URI-style launch argument and opens the login flow.
 * ShowLoginWindow builds a fresh MainWindow and applies the stored audio volumes on a worker task
 * watched by a keyed timeout. Afterwards, on the dispatcher, it shows the login dialog modally and
 * either wires the main window to the GalviRia engine or shuts down. The needRestart flag, read in
 * Application_Exit, decides whether exiting relaunches the process; paths that end the app on
 * purpose, such as a duplicate instance or a declined login, clear it first.
 */
using GalviRiaCLI;
using TalviTra.IM;
using TalviTra.MainPages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace TalviTra
{
    public partial class App : Application
    {
        /// <summary>
        /// Process names that count as a running copy of this app; any match other than the current
        /// process stops this launch in OnStartup.
        /// </summary>
        private List<string> historyPNames = new List<string> { "GalviRia", "Venue" };
        /// <summary>
        /// While true, Application_Exit relaunches the app on exit.
        /// </summary>
        internal bool needRestart = true;
        /// <summary>
        /// Per-key cancellation sources shared between an operation and its StartWaiting watchdog:
        /// the operation cancels its source when done, and the watchdog cancels and removes it on
        /// timeout.
        /// </summary>
        internal IDictionary<string, CancellationTokenSource> KTokenSource = new ConcurrentDictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Per-key tick counts for StartWaiting, raised every 100 ms; the key must be set, usually
        /// to 0, before waiting or the loop exits at once.
        /// </summary>
        internal IDictionary<string, int> KTokenSourceCounter = new ConcurrentDictionary<string, int>();
        internal const string appKey = "your-appKey";
        internal const string appSecret = "your-appSecret";

        public static TIMCommCallback TIMCommCallbackEvent_Login;
        public static TIMCommCallback TIMCommCallbackEvent_FriendshipGetFriendProfileList;
        public static TIMRecvNewMsgCallback TIMRecvNewMsgCallbackEvent;

        internal LoginWindow loginWindow;


        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr SetFocus(HandleRef hWnd);



        /// <summary>
        /// Brings an already running instance's main window to the front before this launch quits.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Blocks the calling thread, polling every 100 ms, until the key's source is cancelled or
        /// removed, its counter is removed, or the counter reaches timeout; with the default 30
        /// that is about 3 seconds. It returns at once if either dictionary lacks the key and
        /// doesn't report why it stopped, so callers recheck the source.
        /// </summary>
        internal static void StartWaiting(string key, int timeout = 30)
        {
            var app = Current as App;
            while (app.KTokenSource.ContainsKey(key) && !app.KTokenSource[key].IsCancellationRequested && app.KTokenSourceCounter.ContainsKey(key) && app.KTokenSourceCounter[key] < timeout)
            {
                System.Threading.Thread.Sleep(100);
                app.KTokenSourceCounter[key] += 1;
            }
        }

        public TalviTra.MainPages.MainPagesContainer mainPagesContainer { get; set; }

        public Index indexWindow { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Thread.Sleep(500);

            Process[] processes = Process.GetProcesses();
            Process cp = Process.GetCurrentProcess();

            // Subscribed before the duplicate check so that even the early shutdown below runs
            // Application_Exit, where the cleared needRestart prevents a relaunch.
            Application.Current.Exit += Application_Exit;

            // For example, a second launch finds the first copy's process, focuses its main window
            // and exits.
            if (processes.Any(x => historyPNames.Contains(x.ProcessName) && x.Id != cp.Id))
            {
                var old_process = processes.FirstOrDefault(x => historyPNames.Contains(x.ProcessName) && x.Id != cp.Id);
                if (old_process != null)
                {
                    Logger.Error("存在进程ID：" + old_process.Id);
                    SetForegroundWindow(old_process.MainWindowHandle);
                    needRestart = false;
                    Current?.Shutdown();
                    return;
                }
            }

            try
            {
                // Defaults to true when unset and is written back so the setting exists
                // afterwards; any failure here is ignored and rendering keeps its default mode.
                var hardwareAccelerate = SettingManager.ReadSetting("HardwareAccelerate", true);
                if (!hardwareAccelerate)
                {
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
                SettingManager.AddUpdateAppSettings("HardwareAccelerate", hardwareAccelerate.ToString());
            }
            catch (Exception)
            {
            }
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;


            try
            {
                if (e.Args.Length >= 1)
                {
                    var str = e.Args[0].Split(new char[] { '?' }).ToList()[1];
                    string[] paramList = str.Split('&');
                    for (int i = 0; i < paramList.Count(); i++)
                    {
                        string[] param = paramList[i].Split('=');
                        if (param[0].ToLower().Equals("roomid"))
                        {
                            Protocal_roomid = param[1];
                        }
                        else if (param[0].ToLower().Equals("password"))
                        {
                            Protocal_password = param[1];
                        }
                    }
                }
            }
            catch
            {

            }
            // Both values are null when nothing was parsed.
            ShowLoginWindow(null, Protocal_roomid, Protocal_password);
        }




        private string loginresult;

        public string Loginresult
        {
            get { return loginresult; }
            set { loginresult = value; }
        }

        private string protocal_roomid;

        public string Protocal_roomid
        {
            get { return protocal_roomid; }
            set { protocal_roomid = value; }
        }

        private string protocal_password;

        public string Protocal_password
        {
            get { return protocal_password; }
            set { protocal_password = value; }
        }



        /// <summary>
        /// A non-null value marks that another main window is kept open: a successful login clears
        /// it, a declined login only shuts down while it is null, and Application_Exit closes it.
        /// </summary>
        public MainWindow mainwindow = null;
        /// <summary>
        /// Returns before login completes; the dialog appears later on the dispatcher, once the
        /// volume task has finished.
        /// </summary>
        internal void ShowLoginWindow(MainWindow mm, string roomid = null, string pwd = null)
        {
            mm?.Close();

            MainWindow m = new MainWindow();
            m.BorderThickness = new Thickness(0);
            m.BorderBrush = null;
            m.initAudioMenu();
            m.initDeviceMenu();

            var app = Current as App;
            // The login dialog is reused across calls until it has been closed.
            if (app.loginWindow == null || app.loginWindow.IsClosed)
            {
                app.loginWindow = new LoginWindow();
            }
            LoginWindow loginWindow = app.loginWindow;
            loginWindow.BorderThickness = new Thickness(1);
            loginWindow.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#DDDDDD");

            // Volume setup runs off the UI thread, and ContinueWith returns to the dispatcher, so
            // the dialog opens only after the engine calls return or fail.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // This key links the task to its watchdog; resetting the counter to 0 gives
                    // the watchdog its full timeout.
                    string key = "setAudioInVolumesetAudioOutVolume";
                    var current = Current as App;
                    current.KTokenSource[key] = new CancellationTokenSource();
                    current.KTokenSourceCounter[key] = 0;
                    // If the volume calls still run after about 3 seconds, the source is
                    // uncancelled, so the watchdog cancels and removes it and logs a timeout; it
                    // does not interrupt the engine calls.
                    Task.Run(() =>
                    {
                        StartWaiting(key);
                        if ((Current as App).KTokenSource.ContainsKey(key) && !(Current as App).KTokenSource[key].IsCancellationRequested)
                        {
                            (Current as App).KTokenSource[key].Cancel();
                            (Current as App).KTokenSource.Remove(key);
                            this.Dispatcher.Invoke(() => LogTimeOut(null, key));
                        }
                    });
                    double inVolume = SettingManager.ReadSetting("AudioInputVolume", 0.5);
                    GalviRia.Instance.setAudioInVolume(inVolume);
                    double outVolume = SettingManager.ReadSetting("AudioOutVolumue", 0.5);
                    GalviRia.Instance.setAudioOutVolume(outVolume);
                    // Signals completion so the watchdog stops without logging; after a timeout
                    // the key is gone and this does nothing.
                    if ((Current as App).KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                }
                catch (Exception ex)
                {
                    // The continuation still runs after an error, so the login dialog is shown
                    // anyway.
                    this.Dispatcher.InvokeAsync(() => LogError(ex));
                }
            }).ContinueWith(t =>
            {
                this.Dispatcher.InvokeAsync(() =>
                {
                    bool loggedIn = false;
                    try
                    {
                        // ShowDialog blocks until the dialog closes and yields true only when the
                        // dialog set DialogResult true; an already closed dialog is treated as not
                        // logged in, and a null result throws and is caught, also leaving false.
                        loggedIn = !loginWindow.IsClosed && loginWindow.ShowDialog().Value;
                    }
                    catch (Exception ex)
                    {
                        LogError(ex);
                    }
                    try
                    {
                        if (loggedIn)
                        {
                            m.Show();
                            Current.MainWindow = m;
                            (Current as App).mainwindow = null;
                            // Engine events are hooked before initialize and connectMediaServer so
                            // notifications raised while connecting reach this window.
                            GalviRia.Instance.onUpdateLocations += m.Instance_onUpdateLocations;
                            GalviRia.Instance.onLogout += m.Instance_onLogout;
                            GalviRia.Instance.onReconnecting += m.Instance_onReconnecting;
                            GalviRia.Instance.onProducerScoreChange += m.Instance_onProducerScoreChange;
                            GalviRia.Instance.onConsumerScoreChange += m.Instance_onConsumerScoreChange;
                            // The window's native handle goes to the engine together with the app
                            // key and secret.
                            IntPtr handle = new WindowInteropHelper(m).EnsureHandle();
                            GalviRia.Instance.initialize(handle, appKey, appSecret);
                            GalviRia.Instance.connectMediaServer();
                            m.Display();
                            m.initLayoutMenu();
                        }
                        else
                        {
                            m.Close();
                            // Declining the login ends the app without the restart in
                            // Application_Exit; the account flow (mainwindow set) goes on
                            // with its own main window.
                            if (mainwindow == null)
                            {
                                needRestart = false;
                                Current?.Shutdown();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while wiring the main window ends the app without a
                        // relaunch.
                        LogError(ex);
                        m.Close();
                        needRestart = false;
                        Current?.Shutdown();
                    }
                });
            });
        }

        /// <summary>
        /// Closes a kept main window, then relaunches through Windows Forms only if needRestart is
        /// still true; relaunch errors are logged and ignored.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (mainwindow != null)
            {
                mainwindow.Close();
            }
            try
            {
                if (needRestart)
                {
                    System.Windows.Forms.Application.Restart();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Marking the exception handled keeps the dispatcher running; only if that or the logging
        /// throws does it log again and shut down without restart.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                e.Handled = true;
                LogError(e.Exception);
            }
            catch (Exception)
            {
                LogError(e.Exception);
                needRestart = false;
                Current?.Shutdown();
            }
        }

        /// <summary>
        /// Only logs; this event cannot keep the process alive.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                Exception ex = (Exception)e.ExceptionObject;
                LogError(ex);
            }
            else
            {
                // Objects thrown that aren't Exceptions are logged as text.
                LogError(e.ExceptionObject?.ToString());
            }
        }



        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogError(e.Exception);
            // Marking the exception observed keeps it from escalating under the runtime's
            // unobserved-task policy.
            e.SetObserved();
        }



        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static NLog.Logger Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        public static void LogError(Exception ex, string message = null)
        {
            logger.Error(ex);
        }
        public static void LogError(string message = null)
        {
            logger.Error(message);
        }

        internal static void LogTimeOut(Exception ex, string v)
        {
            // The timeout label is prefixed to the key; ex may be null, as with the login volume
            // watchdog.
            logger.Error(ex, "超时:" + v);
        }

        /// <summary>
        /// Shared by DelayExit and WaitingForExit; another DelayExit call replaces both and
        /// restarts the countdown.
        /// </summary>
        private static CancellationTokenSource cancelExitTokenSource = null;
        private static int cancelExitTokenSourceCounter = 0;
        /// <summary>
        /// Schedules a shutdown about 2 seconds later (20 ticks of 100 ms) unless
        /// cancelExitTokenSource is cancelled first; it returns immediately.
        /// </summary>
        public static void DelayExit()
        {
            cancelExitTokenSource = new CancellationTokenSource();
            cancelExitTokenSourceCounter = 0;
            Task.Factory.StartNew((t) => WaitingForExit((CancellationToken)t), cancelExitTokenSource.Token);

        }

        private static void WaitingForExit(CancellationToken token)
        {
            while (!cancelExitTokenSource.IsCancellationRequested && cancelExitTokenSourceCounter < 20)
            {
                cancelExitTokenSourceCounter += 1;
                Thread.Sleep(100);
            }
            // Shutdown is marshalled to the UI thread because Application.Shutdown must run on the
            // dispatcher thread.
            if (!cancelExitTokenSource.IsCancellationRequested)
            {
                cancelExitTokenSource.Cancel();
                App.Current.Dispatcher.Invoke(() => App.Current.Shutdown());
            }
        }
    }
}
