/*
 * Lets the user pick a microphone and a speaker, set their volumes and run a live test of either
 * one through the GalviRia singleton. The constructor restores the saved device indexes and
 * volumes into the combos and sliders. The Unloaded handler stops any running test and writes the
 * current choices back through SettingManager. Only one test runs at a time, because starting one
 * stops the other, and the two boolean flags decide what the combo, slider and shared intensity
 * handlers do. While a test runs, the owning dialog is disabled, and device changes are mirrored
 * into the main window's audio menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Threading;
using TalviTra.Resources.Controls.CMenuItem;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPageAudio.xaml
    /// </summary>
    public partial class SettingPageAudio : Page
    {
        /// <summary>
        /// Captured when the page is constructed, so intensity callbacks are posted back to the
        /// context of the thread that built the page.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        /// <summary>
        /// True while a microphone preview runs; after either test button handler finishes, at most
        /// one of this and audioOutStarted is true.
        /// </summary>
        private bool audioInStarted = false;
        private bool audioOutStarted = false;
        private List<string> inputDevices = new List<string>();
        private List<string> outputDevices = new List<string>();
        /// <summary>
        /// The dialog hosting this page: its handle goes to the native previews, it is disabled
        /// during a test, and its Owner leads to the menu items that SingleSelect updates.
        /// </summary>
        private Window dlg;
        public SettingPageAudio(Window dlg)
        {
            this.dlg = dlg;
            InitializeComponent();

            // Handlers are attached before the initial selections below, so those assignments fire
            // them, but with no test running they do nothing.
            microphoneCombo.SelectionChanged += MicrophoneCombo_SelectionChanged;
            microphoneSlider.ValueChanged += MicrophoneSlider_ValueChanged;
            speakerCombo.SelectionChanged += SpeakerCombo_SelectionChanged;
            speakerSlider.ValueChanged += SpeakerSlider_ValueChanged;
            this.Unloaded += SettingPageAudio_Unloaded;

            // A saved index beyond the current device list, e.g. 3 when only 2 devices exist,
            // falls back to 0.
            ushort audioInIndex = (ushort)SettingManager.ReadSetting("AudioInputIndex", 0);
            double audioInVolume = SettingManager.ReadSetting("AudioInputVolume", (double)0.5);
            inputDevices = GalviRia.Instance.getAudioInputNames();
            if (audioInIndex >= inputDevices.Count)
            {
                audioInIndex = 0;
            }
            microphoneCombo.ItemsSource = inputDevices;
            microphoneCombo.SelectedIndex = audioInIndex;
            // Volume is stored as a fraction and shown on the slider times ten, so a stored 0.5
            // appears as 5.
            microphoneSlider.Value = audioInVolume * 10;

            ushort audioOutIndex = (ushort)SettingManager.ReadSetting("AudioOutIndex", 0);
            double audioOutVolume = SettingManager.ReadSetting("AudioOutVolumue", (double)0.5);
            outputDevices = GalviRia.Instance.getAudioOutputNames();
            if (audioOutIndex >= outputDevices.Count)
            {
                audioOutIndex = 0;
            }
            speakerCombo.ItemsSource = outputDevices;
            speakerCombo.SelectedIndex = audioOutIndex;
            speakerSlider.Value = audioOutVolume * 10;

            // One intensity event drives both meters; the handler routes it by which test is
            // running. The page listens only while it is shown.
            this.Loaded += (s, e) => GalviRia.Instance.onAudioInPreviewIntense += Instance_onAudioInPreviewIntense;
        }

        /// <summary>
        /// Both tests are stopped before unsubscribing and saving, so no preview keeps running
        /// after the page leaves; volumes are divided by ten to get back the stored fraction.
        /// </summary>
        private void SettingPageAudio_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            stopMicrophoneTest();
            stopSpeakerTest();
            GalviRia.Instance.onAudioInPreviewIntense -= Instance_onAudioInPreviewIntense;
            SettingManager.AddUpdateAppSettings("AudioInputIndex", microphoneCombo.SelectedIndex.ToString());
            SettingManager.AddUpdateAppSettings("AudioInputVolume", (microphoneSlider.Value / 10).ToString());

            SettingManager.AddUpdateAppSettings("AudioOutIndex", speakerCombo.SelectedIndex.ToString());
            SettingManager.AddUpdateAppSettings("AudioOutVolumue", (speakerSlider.Value / 10).ToString());
        }

        /// <summary>
        /// Only acts during a test: the preview restarts on the newly chosen device, the meter
        /// resets, and the menu check mark follows the combo.
        /// </summary>
        private void MicrophoneCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (audioInStarted)
            {
                GalviRia.Instance.stopAudioInPreview();
                micIntensity.Value = 0;
                var audioInIndex = microphoneCombo.SelectedIndex;
                GalviRia.Instance.setAudioInputIndex((ushort)audioInIndex);
                var windowHandle = new WindowInteropHelper(dlg).EnsureHandle();
                GalviRia.Instance.startAudioInPreview(windowHandle);
                SingleSelect(audioInIndex, "选择音频输入");
            }
        }

        private void MicrophoneSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (audioInStarted)
            {
                GalviRia.Instance.setAudioInVolume(microphoneSlider.Value / 10);
            }
        }
        /// <summary>
        /// Toggles the microphone test. Starting sets the device index before starting the preview,
        /// applies the slider volume, and disables the dialog until the test is stopped.
        /// </summary>
        private void MicrophoneTestBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!audioInStarted)
            {
                if (audioOutStarted)
                {
                    stopSpeakerTest();
                }
                var audioInIndex = microphoneCombo.SelectedIndex;
                GalviRia.Instance.setAudioInputIndex((ushort)audioInIndex);
                var windowHandle = new WindowInteropHelper(dlg).EnsureHandle();
                GalviRia.Instance.startAudioInPreview(windowHandle);
                GalviRia.Instance.setAudioInVolume(microphoneSlider.Value / 10);
                audioInStarted = true;
                microphoneTestBtn.Content = "停止检测";
                dlg.IsEnabled = false;
            }
            else
            {
                stopMicrophoneTest();
                dlg.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shared by the button toggle, the speaker test start and Unloaded; it does not re-enable
        /// the dialog, which is left to the callers.
        /// </summary>
        private void stopMicrophoneTest()
        {
            GalviRia.Instance.stopAudioInPreview();
            micIntensity.Value = 0;
            audioInStarted = false;
            microphoneTestBtn.Content = "测试麦克风";
        }

        /// <summary>
        /// One intensity event feeds both meters, and the microphone test takes precedence. The
        /// update is posted to the captured context only when the event is raised on another
        /// thread; a call already on that thread changes nothing.
        /// </summary>
        private void Instance_onAudioInPreviewIntense(int intensity)
        {
            if (_syncContext != SynchronizationContext.Current)
            {
                _syncContext.Post((o) =>
                {
                    dlg.IsEnabled = true;
                    if (audioInStarted)
                    {
                        // The mic meter rises at once but falls by 0.5 per event: at 8, an event
                        // of 3 makes it 7.5, while an event of 9 sets it to 9.
                        if (micIntensity.Value > intensity)
                        {
                            micIntensity.Value -= 0.5;
                        }
                        else
                        {
                            micIntensity.Value = intensity;
                        }
                    }
                    else
                    {
                        if (audioOutStarted)
                        {
                            speakerIntensity.Value = intensity;
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// Mirrors the microphone toggle for the output device; the speaker meter is driven by the
        /// same intensity event.
        /// </summary>
        private void SpeakerTestBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!audioOutStarted)
            {
                if (audioInStarted)
                {
                    stopMicrophoneTest();
                }
                var audioOutputIndex = speakerCombo.SelectedIndex;
                GalviRia.Instance.setAudioOutputIndex((ushort)audioOutputIndex);
                var windowHandle = new WindowInteropHelper(dlg).EnsureHandle();
                GalviRia.Instance.startAudioOutPreview(windowHandle);
                GalviRia.Instance.setAudioOutVolume(speakerSlider.Value / 10);
                audioOutStarted = true;
                speakerTestBtn.Content = "停止检测";
                dlg.IsEnabled = false;
            }
            else
            {
                stopSpeakerTest();
                dlg.IsEnabled = true;
            }
        }
        private void stopSpeakerTest()
        {
            GalviRia.Instance.stopAudioOutPreview();
            speakerIntensity.Value = 0;
            audioOutStarted = false;
            speakerTestBtn.Content = "测试扬声器";
        }

        /// <summary>
        /// Checks the menu item in the given group of the owner's AudioDropDownItems whose
        /// ItemIndex equals selectedIndex and unchecks the rest of that group. Skipped when the
        /// dialog has no owner or is owned by a LoginWindow.
        /// </summary>
        private void SingleSelect(int selectedIndex, string groupname)
        {
            if (dlg.Owner == null || typeof(LoginWindow).IsAssignableFrom(dlg.Owner.GetType()))
            {
                return;
            }

            foreach (FrameworkElement item in (dlg.Owner.DataContext as MainWindowViewModel).AudioDropDownItems)
            {
                if (typeof(CustomsizeMenuItem).IsAssignableFrom(item.GetType()))
                {
                    if ((item as CustomsizeMenuItem).GroupName == groupname)
                    {
                        (item as CustomsizeMenuItem).IsChecked = (item as CustomsizeMenuItem).ItemIndex == selectedIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Same restart-and-sync sequence as the microphone combo, using the output device and its
        /// menu group.
        /// </summary>
        private void SpeakerCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (audioOutStarted)
            {
                GalviRia.Instance.stopAudioOutPreview();
                speakerIntensity.Value = 0;
                var audioOutputIndex = speakerCombo.SelectedIndex;
                GalviRia.Instance.setAudioOutputIndex((ushort)audioOutputIndex);
                var windowHandle = new WindowInteropHelper(dlg).EnsureHandle();
                GalviRia.Instance.startAudioOutPreview(windowHandle);
                SingleSelect(audioOutputIndex, "选择播放设备");
            }
        }

        /// <summary>
        /// Volume reaches the native side only while the speaker test runs; otherwise it is applied
        /// when the test starts.
        /// </summary>
        private void SpeakerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (audioOutStarted)
            {
                GalviRia.Instance.setAudioOutVolume(speakerSlider.Value / 10);
            }
        }

    }
}
