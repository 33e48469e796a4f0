/*
 * Provides four commands that act on one participant entry: flip its audio flag, flip its video
 * flag, make it the master user, or kick it. Each command passes its work to a thread-pool task
 * and returns without waiting. Inside that task, GetCurrentUserHub is called through a blocking
 * Dispatcher.Invoke because it reads the main window and its view model, which belong to the UI
 * thread. The GalviRia singleton is then called off the UI thread, and logging, rollbacks and
 * window refreshes are queued back with Dispatcher.InvokeAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalviTra.Commons;

namespace TalviTra
{
    /// <summary>
    /// 绑定的command相应的操作
    /// </summary>
    public class AppCommands
    {
        /// <summary>
        /// 开启麦克风
        /// </summary>
        private DelegateCommand m_ToggleMicBtnCommand;

        /// <summary>
        /// 开启摄像头
        /// </summary>
        private DelegateCommand m_ToggleBtnCameraCommand;

        /// <summary>
        /// 设为主用户
        /// </summary>
        private DelegateCommand m_BtnSwitchCommand;

        /// <summary>
        /// 踢出
        /// </summary>
        private DelegateCommand m_BtnKickCommand;

        public DelegateCommand ToggleBtnMicCommand
        {
            get
            {
                // The command is built on first read and cached in the backing field, so every
                // binding gets the same instance. Task.Run's result is discarded, so execution
                // returns at once and the command's caller never sees what happens in the task.
                return m_ToggleMicBtnCommand ?? (m_ToggleMicBtnCommand = new DelegateCommand(async a =>
       {
           _ = Task.Run(() =>
           {
               GalviRiaCLI.VenueUserHubCLI userhub = null;
               bool voiceEnable = true;
               // Invoke blocks this worker until the delegate finishes on the UI thread, so
               // userhub and voiceEnable are set before the service call. Example: audioEnable
               // true gives voiceEnable false, the flag becomes false, and setVoiceEnable(userhub,
               // false) is sent; if it throws, the catch sets the flag back to !false, which is
               // true.
               System.Windows.Application.Current.Dispatcher.Invoke(() =>
               {
                   userhub = GetCurrentUserHub();
                   // The new state is captured before the flag is flipped, so voiceEnable equals the
                   // flag's value after the flip.
                   voiceEnable = !userhub.audioEnable;
                   userhub.audioEnable = !userhub.audioEnable;
               });
               // The local flag is already flipped when this runs; if the call throws, the flag is
               // restored and the error is logged.
               try
               {
                   // This runs on the worker thread, so a slow call does not block the UI.
                   GalviRiaCLI.GalviRia.Instance.setVoiceEnable(userhub, voiceEnable);
               }
               catch (Exception error)
               {
                   // The rollback is queued to the UI thread rather than done here. It is queued
                   // at the same default priority as the refresh that follows, so it runs before
                   // that refresh. The refresh is queued whether the call succeeded or failed.
                   System.Windows.Application.Current.Dispatcher.InvokeAsync(
                       () => { userhub.audioEnable = !voiceEnable; App.LogError(error, null); }
                       );
               }

               //刷新界面
               System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
               {
                   (System.Windows.Application.Current.MainWindow as MainWindow).ucNickName.InvalidateVisual();
                   (System.Windows.Application.Current.MainWindow as MainWindow).UpdteUserHub();
               }
                   );
           }
          ); //end
       }
        ));
            }
        }

        public DelegateCommand ToggleBtnCameraCommand
        {
            get
            {
                // The command is built lazily and cached, like the microphone command, and it also
                // returns before the task does its work.
                return m_ToggleBtnCameraCommand ?? (m_ToggleBtnCameraCommand = new DelegateCommand(async a =>
       {
           _ = Task.Run(() =>
           {
               // This outer try also covers the Invoke and the refresh. An exception thrown inside
               // the Invoke delegate is rethrown on this worker, then logged on the UI thread
               // instead of ending the task unnoticed.
               try
               {
                   GalviRiaCLI.VenueUserHubCLI userhub = null;
                   bool videoEnable = true;
                   System.Windows.Application.Current.Dispatcher.Invoke(() =>
                   {
                       // This captures the new state and then flips the flag, as the microphone
                       // command does, so videoEnable holds the flag's value after the flip.
                       userhub = GetCurrentUserHub();
                       videoEnable = !userhub.videoEnable;
                       userhub.videoEnable = !userhub.videoEnable;

                   });
                   try
                   {
                       GalviRiaCLI.GalviRia.Instance.setVideoEnable(userhub, videoEnable);
                   }
                   catch (Exception ex)
                   {
                       // The flag flipped above is restored, since the change was not applied.
                       System.Windows.Application.Current.Dispatcher.InvokeAsync(
                       () => { userhub.videoEnable = !videoEnable; App.LogError(ex, null); }
                       );
                   }


                   //刷新界面
                   System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                   {
                       (System.Windows.Application.Current.MainWindow as MainWindow).UpdteUserHub();
                   }
                       );
               }
               catch (Exception ex)
               {
                   // Unlike the inner catch, this path leaves the flag alone, since the failure
                   // may have come before the flag was flipped.
                   System.Windows.Application.Current.Dispatcher.InvokeAsync(
                  () => { App.LogError(ex, null); }
                  );
               }
           }
          ); //end
       }
        ));
            }
        }

        public DelegateCommand BtnSwitchCommand
        {
            get
            {
                // Marks the current participant as master user. No local flag is changed, so a
                // failure is only logged and nothing is rolled back or refreshed.
                return m_BtnSwitchCommand ?? (m_BtnSwitchCommand = new DelegateCommand(async a =>
       {
           _ = Task.Run(() =>
          {
               GalviRiaCLI.VenueUserHubCLI userhub = null;
               // The hub is looked up on the UI thread and then used on this worker thread.
               System.Windows.Application.Current.Dispatcher.Invoke(() =>
               {
                   userhub = GetCurrentUserHub();
               });
               try
               {
                   GalviRiaCLI.GalviRia.Instance.setMasterUser(userhub);
               }
               catch (Exception ex)
               {
                   App.LogError(ex, null);
               }
               try
               {
                   GalviRiaCLI.GalviRia.Instance.setMasterUser(userhub);
               }
               catch (Exception error)
               {
                   System.Windows.Application.Current.Dispatcher.InvokeAsync(
                       () => { App.LogError(error, null); }
                       );
               }
           }
          ); //end
       }
        ));
            }
        }

        public DelegateCommand BtnKickCommand
        {
            get
            {
                // Kicks the participant that GetCurrentUserHub picks. Nothing is refreshed here,
                // and a failing kickUser is only logged, on the UI thread.
                return m_BtnKickCommand ?? (m_BtnKickCommand = new DelegateCommand(async a =>
       {
           _ = Task.Run(() =>
           {
               GalviRiaCLI.VenueUserHubCLI userhub = null;
               System.Windows.Application.Current.Dispatcher.Invoke(() =>
               {
                   userhub = GetCurrentUserHub();
               });
               try
               {
                   GalviRiaCLI.GalviRia.Instance.kickUser(userhub);
               }
               catch (Exception error)
               {
                   System.Windows.Application.Current.Dispatcher.InvokeAsync(
                       () => { App.LogError(error, null); }
                       );
               }
           }
          ); //end
       }
        ));
            }
        }

        /// <summary>
        /// Must run on the UI thread, as every command above does through Dispatcher.Invoke,
        /// because it reads Application.Current.MainWindow and its DataContext. It returns the hub
        /// whose sessionId matches the stored current session id, or null when no hub matches.
        /// </summary>
        private static GalviRiaCLI.VenueUserHubCLI GetCurrentUserHub()
        {
            var userhub = new GalviRiaCLI.VenueUserHubCLI();
            // When the view model's share-screen state equals this exact literal, the list and the
            // selected session id come from the floating share window; in any other state they
            // come from the main window. string.Equals here is ordinal and case-sensitive.
            if (((System.Windows.Application.Current.MainWindow as MainWindow).DataContext as MainWindowViewModel).ToggleShareScreenState.Equals("新的共享桌面"))
            {
                string sessionid = (System.Windows.Application.Current.MainWindow as MainWindow).shareFloatingWindow.userhub_current_sessionid;
                // FirstOrDefault stops at the first match, so if two entries share a session id,
                // only the earlier one is ever returned.
                userhub = (System.Windows.Application.Current.MainWindow as MainWindow).shareFloatingWindow.VenueUserHubs.FirstOrDefault(x => x.sessionId == sessionid);
            }
            else
            {
                string sessionid = (System.Windows.Application.Current.MainWindow as MainWindow).userhub_current_sessionid;
                userhub = (System.Windows.Application.Current.MainWindow as MainWindow).VenueUserHubs.FirstOrDefault(x => x.sessionId == sessionid);
            }
            return userhub;
        }



    }

}
