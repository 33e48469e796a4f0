/*
 * Connects the bottom bar's audio, camera and live commands to GalviRia SDK calls, and feeds the
 * SDK's change events back into the MainWindowViewModel. Each command makes its SDK call off the
 * UI thread and stores a CancellationTokenSource under a key for that operation in
 * App.KTokenSource. A watcher task runs alongside, waits in App.StartWaiting, and logs a timeout
 * unless the SDK path cancelled that source first. The event handlers run from Loaded to Unloaded.
 * They update labels and flags only on code 200, and then show the event message in the main
 * window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TalviTra.Command;
using TalviTra.Resources.Controls.CButton;
using System.Timers;
using System.Threading;
using GalviRiaCLI;
using System.Windows.Resources;

namespace TalviTra
{
    /// <summary>
    /// MainWindowBottomControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowBottomControl : UserControl
    {
        public MainWindowBottomControl()
        {
            InitializeComponent();

            // These SDK events arrive on non-UI threads. Each handler marshals back through
            // Dispatcher.InvokeAsync before touching bindings or windows. The bar listens only
            // while its window shows it, so a closed main window no longer answers them.
            Loaded += (s, e) =>
            {
                GalviRia.Instance.onAudioEnableChange += Instance_onAudioEnableChange;
                GalviRia.Instance.onVideoEnableChange += Instance_onVideoEnableChange;
                GalviRia.Instance.onStartLive += Instance_onStartLive;
                GalviRia.Instance.onStopLive += Instance_onStopLive;
            };
            // Each Unloaded removes one subscription of each handler that Loaded added, using the
            // same method groups.
            Unloaded += (s, e) =>
            {
                GalviRia.Instance.onAudioEnableChange -= Instance_onAudioEnableChange;
                GalviRia.Instance.onVideoEnableChange -= Instance_onVideoEnableChange;
                GalviRia.Instance.onStartLive -= Instance_onStartLive;
                GalviRia.Instance.onStopLive -= Instance_onStopLive;
            };

            #region UI功能命令绑定
            // Disable-audio command. The key becomes "setVoiceEnableFalse" because bool.ToString
            // yields "False", so it gets its own entry, apart from the enable command's
            // "setVoiceEnableTrue". A fresh source and a zeroed counter are stored before the
            // watcher starts, so a rerun replaces any leftover entry for the same key.
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    MainWindowCommand.SetAudioDisabled, (ss, ee) => {
                        Task.Factory.StartNew(() => {
                            var key = "setVoiceEnable" + false.ToString();
                            (Application.Current as App)
                            .KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App)
                            .KTokenSourceCounter[key] = 0;
                            
                            // The watcher disables btn_audio_toggle before StartWaiting and turns
                            // it back on after StartWaiting returns, on both the timeout path and
                            // the normal path. This stops another audio toggle from starting while
                            // this one is pending.
                            Task.Run(() => {
                                Dispatcher.Invoke(() => {
                                    btn_audio_toggle.IsEnabled = false;
                                });
                                App.StartWaiting(key);
                                // If the source is still registered and not cancelled once
                                // StartWaiting returns, the SDK path never reached its Cancel
                                // below. This branch treats that as a timeout: it cancels and
                                // removes the entry, then logs on the UI thread.
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App)
                                .KTokenSource[key]
                                .IsCancellationRequested)
                                {
                                    (Application.Current as App)
                                    .KTokenSource[key]
                                    .Cancel();
                                    (Application.Current as App)
                                    .KTokenSource.Remove(key);
                                    Dispatcher.Invoke(() => {
                                        App.LogTimeOut(null,key);
                                    });
                                }
                                Dispatcher.Invoke(() => {
                                    btn_audio_toggle.IsEnabled = true;
                                });
                            });
                            try
                            {
                                // This runs at the same time as the watcher. Cancelling the source
                                // after setVoiceEnable returns is what tells the watcher not to
                                // log a timeout. TryGetValue is used because the watcher may
                                // already have removed the key. If setVoiceEnable throws, Cancel
                                // is skipped, so the watcher also logs a timeout once StartWaiting
                                // returns.
                                GalviRia.Instance.setVoiceEnable(false);

                                if ((Application.Current as App)
                                .KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                            catch(Exception e)
                            {
                                // This catch runs on a pool thread, so the error log is marshalled
                                // through the dispatcher.
                                Dispatcher.Invoke(() => {
                                    App.LogError(e);
                                });
                            }
                        });
                    })
                );
            // Enable-audio command. It follows the same flow as the disable command above, with
            // the key "setVoiceEnableTrue" and setVoiceEnable(true).
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    MainWindowCommand.SetAudioEnabled, (ss, ee) => {
                        Task.Factory.StartNew(() => {
                            var key = "setVoiceEnable" + true.ToString();
                            (Application.Current as App)
                            .KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App)
                            .KTokenSourceCounter[key] = 0;
                            Task.Run(() => {
                                Dispatcher.Invoke(() => {
                                    btn_audio_toggle.IsEnabled = false;
                                });
                                App.StartWaiting(key);
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App)
                                .KTokenSource[key]
                                .IsCancellationRequested)
                                {
                                    (Application.Current as App)
                                    .KTokenSource[key]
                                    .Cancel();
                                    (Application.Current as App)
                                    .KTokenSource.Remove(key);
                                    Dispatcher.Invoke(() => {
                                        App.LogTimeOut(null, key);
                                    });
                                }
                                Dispatcher.Invoke(() => {
                                    btn_audio_toggle.IsEnabled = true;
                                });
                            });
                            try
                        {

                            GalviRia.Instance.setVoiceEnable(true);

                            if ((Application.Current as App)
                                .KTokenSource.TryGetValue(key, out var source)) source.Cancel();

                        }
                        catch(Exception e)
                            {
                                Dispatcher.Invoke(() => {
                                    App.LogError(e);
                                });
                            }
                    });
                    })
                );


            // The camera commands follow the audio pattern with the keys "setVideoEnableFalse" and
            // "setVideoEnableTrue". Unlike the audio watchers, their watchers do not disable any
            // button while they wait.
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    MainWindowCommand.SetCamDisabled, (ss, ee) => {
                        Task.Factory.StartNew(() => {
                            var key = "setVideoEnable" + false.ToString();
                            (Application.Current as App)
                            .KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App)
                            .KTokenSourceCounter[key] = 0;
                            Task.Run(() => {
                                App.StartWaiting(key);
                                // Like every watcher, this one checks ContainsKey first. Without
                                // that check, the indexer throws if the key was already removed.
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App)
                                .KTokenSource[key]
                                .IsCancellationRequested)
                                {
                                    (Application.Current as App)
                                    .KTokenSource[key]
                                    .Cancel();
                                    (Application.Current as App)
                                    .KTokenSource.Remove(key);
                                    Dispatcher.Invoke(() => {
                                        App.LogTimeOut(null, key);
                                    });
                                }
                            });
                            try
                            {

                                // Cancelling after setVideoEnable returns suppresses the watcher's
                                // timeout log. A thrown exception skips the cancel and leaves the
                                // source for the watcher.
                                GalviRia.Instance.setVideoEnable(false);

                                if ((Application.Current as App)
                                    .KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                            }
                        catch(Exception e)
                            {
                                Dispatcher.Invoke(() => {
                                    App.LogError(e);
                                });
                            }
                    });
                    })
                );
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    MainWindowCommand.SetCamEnabled, (ss, ee) => {
                        Task.Factory.StartNew(() => {
                            var key = "setVideoEnable" + true.ToString();
                            (Application.Current as App)
                            .KTokenSource[key] = new CancellationTokenSource();
                            (Application.Current as App)
                            .KTokenSourceCounter[key] = 0;
                            Task.Run(() => {
                                App.StartWaiting(key);
                                if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App)
                                .KTokenSource[key]
                                .IsCancellationRequested)
                                {
                                    (Application.Current as App)
                                    .KTokenSource[key]
                                    .Cancel();
                                    (Application.Current as App)
                                    .KTokenSource.Remove(key);
                                    Dispatcher.Invoke(() => {
                                        App.LogTimeOut(null, key);
                                    });
                                }
                            });
                            try
                            {

                                GalviRia.Instance.setVideoEnable(true);

                                if ((Application.Current as App)
                                    .KTokenSource.TryGetValue(key, out var source)) source.Cancel();

                            }
                        catch(Exception e)
                            {
                                Dispatcher.Invoke(() => {
                                    App.LogError(e);
                                });
                            }
                    });
                    })
                );

            // Start/stop live toggle. The label is read on the UI thread first, and that captured
            // string later decides the direction inside the background task. Start and stop share
            // the key "startLivestopLive", so one entry tracks whichever live operation ran last.
            this.CommandBindings.Add(
                new System.Windows.Input.CommandBinding(
                    MainWindowCommand.ToggleLive, (ss, ee) => {
                        Dispatcher.InvokeAsync(() => {
                            var btnToggleLive = ee.OriginalSource;
                            var vm = this.DataContext as MainWindowViewModel;
                            var buttonState = vm.ToggleLiveChatState;


                            Task.Factory.StartNew(() => {
                                var key = "startLivestopLive";
                                (Application.Current as App)
                                .KTokenSource[key] = new CancellationTokenSource();
                                (Application.Current as App)
                                .KTokenSourceCounter[key] = 0;
                                Task.Run(() => {
                                    App.StartWaiting(key);
                                    if ((Application.Current as App).KTokenSource.ContainsKey(key) && !(Application.Current as App)
                                    .KTokenSource[key]
                                    .IsCancellationRequested)
                                    {
                                        (Application.Current as App)
                                        .KTokenSource[key]
                                        .Cancel();
                                        (Application.Current as App)
                                        .KTokenSource.Remove(key);
                                        Dispatcher.Invoke(() => {
                                            App.LogTimeOut(null, key);
                                        });
                                    }
                                });
                                try
                                {
                                    // Worked example: when the label is "开始直播", the task calls
                                    // startLive and then sets the label to "结束直播". Any other label
                                    // text calls stopLive and sets the label back to "开始直播". This
                                    // update happens as soon as the call returns, separately from
                                    // onStartLive/onStopLive, which write the same values on code
                                    // 200.
                                    if (buttonState.Equals("开始直播"))
                                    {
                                        GalviRia.Instance.startLive();
                                        Dispatcher.InvokeAsync(() => { return vm.ToggleLiveChatState = "结束直播"; });
                                    }
                                    else
                                    {
                                        GalviRia.Instance.stopLive();
                                        Dispatcher.InvokeAsync(() => { return vm.ToggleLiveChatState = "开始直播"; });
                                    }
                                    // Same cancellation handshake as the media commands: it marks
                                    // the live operation as finished so the watcher skips the
                                    // timeout log.
                                    if ((Application.Current as App)
                                    .KTokenSource.TryGetValue(key, out var source)) source.Cancel();
                                }
                                catch (Exception e)
                                {
                                    Dispatcher.InvokeAsync(() => {
                                        App.LogError(e);
                                    });
                                }
                            });

                        });
                    })
                );
            #endregion

        }

        /// <summary>
        /// Called on an SDK thread. The dispatcher moves the view-model write onto the UI thread.
        /// For a null args the null-conditional comparison yields null, not true, so nothing
        /// changes. Only code 200 resets the label to the start-live text.
        /// </summary>
        private void Instance_onStopLive(VenueEventArgsCLI args)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (args?.code.Equals(200) == true)
                {
                    (this.DataContext as MainWindowViewModel).ToggleLiveChatState = "开始直播";
                }
            });
        }

        /// <summary>
        /// Mirror of onStopLive. A code-200 start event sets the label to the end-live text, so the
        /// button offers stopping next.
        /// </summary>
        private void Instance_onStartLive(VenueEventArgsCLI args)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (args?.code.Equals(200) == true)
                {
                    (this.DataContext as MainWindowViewModel).ToggleLiveChatState = "结束直播";
                }
            });
        }

        /// <summary>
        /// Applies a video-state event. On code 200 it copies args.enable into IsVedioActive and
        /// picks the button label: enable true gives "禁用视频" and false gives "开启视频".
        /// </summary>
        public void Instance_onVideoEnableChange(VenueEventArgsCLI args)
        {
            Dispatcher.InvokeAsync(() => {
                if (args?.code.Equals(200) == true)
                {
                    var vm = (this.DataContext as MainWindowViewModel);
                    if (vm != null)
                    {
                        vm.IsVedioActive = args.enable;
                    }
                    if (args.enable)
                    {
                        vm.ToggleVedioState = "禁用视频";
                    }
                    else
                    {
                        vm.ToggleVedioState = "开启视频";
                    }
                }
                // This runs whatever the event code is, so failed changes are still announced.
                // When args.self is false, each "开启" or "关闭" in the message is replaced with its
                // "被主播" form, which attributes the change to the host. Self-made changes show the
                // SDK message unchanged.
                var message = args.self ? args.message : args.message
                            .Replace("开启", "被主播开启")
                            .Replace("关闭", "被主播关闭");
                (Application.Current.MainWindow as MainWindow)
                            .ShowCenterMessage(message);
            });
        }


        /// <summary>
        /// Audio counterpart of the video handler. On code 200, IsAudioActive takes args.enable.
        /// Enable true sets the label "静音" and false sets "解除静音". The center message is shown for
        /// every code.
        /// </summary>
        public void Instance_onAudioEnableChange(VenueEventArgsCLI args)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (args?.code.Equals(200) == true)
                {
                    var vm = (this.DataContext as MainWindowViewModel);
                    if (vm != null)
                    {
                        vm.IsAudioActive = args.enable;
                    }
                    if (args.enable)
                    {
                        vm.ToggleAudioState = "静音";
                    }
                    else
                    {
                        vm.ToggleAudioState = "解除静音";
                    }
                }
                var message = args.self ? args.message : args.message
                            .Replace("开启", "被主播开启")
                            .Replace("关闭", "被主播关闭");
                (Application.Current.MainWindow as MainWindow).ShowCenterMessage(message);
            });
        }

        /// <summary>
        /// Empty body, so a click routed here has no effect.
        /// </summary>
        private void AudioSelBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body, so a click routed here has no effect.
        /// </summary>
        private void CameraSelBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Empty body, so a click routed here has no effect.
        /// </summary>
        private void ScreenBtn_Click(object sender, RoutedEventArgs e)
        {

        }
        private void AudioSetting_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body, so a check change routed here has no effect.
        /// </summary>
        private void LiveBtn_CheckChange(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Empty body. It neither handles nor marks the preview mouse event, so routing continues.
        /// </summary>
        private void listBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void VideoSetting_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Empty body, so raising this event adds no audio options.
        /// </summary>
        private void DropDownButton_InitAudioOptions(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Empty body, so raising this event adds no camera options.
        /// </summary>
        private void DropDownButton_InitCamOptions(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Public handler that only shows a modal message box with fixed text. It blocks its
        /// calling thread until the user dismisses the box.
        /// </summary>
        public void RoutedEventHandler(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("待开发");
        }

        private void StateButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
