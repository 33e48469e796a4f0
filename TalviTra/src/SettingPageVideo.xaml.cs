/*
 * Lets the user choose a camera and a resolution, toggle hardware rendering and watch a live
 * preview through the GalviRia singleton. Loading the page lists the cameras and selects the saved
 * one, which sets the device and fills the resolution list. Choosing a resolution applies it,
 * saves it, switches the camera and starts the preview. Each preview-frame event is posted to the
 * UI thread, where the native frame buffer is copied into a WriteableBitmap shown in renderWnd.
 * Unloading stops the preview and clears both selections, and camera or resolution changes are
 * mirrored into the main window's camera menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using GalviRiaCLI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using TalviTra.Resources.Controls.CMenuItem;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for SettingPageVideo.xaml
    /// </summary>
    public partial class SettingPageVideo : Page
    {
        private List<string> devices = new List<string>();
        private List<System.Windows.Size> resolutions = new List<System.Windows.Size>();
        /// <summary>
        /// Captured at construction so frame callbacks can be posted to the thread that owns
        /// renderWnd.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        private Window dlg;
        public SettingPageVideo(Window dlg)
        {
            this.dlg = dlg;
            InitializeComponent();
            // Set before the Checked and Unchecked handlers are attached, so restoring the saved
            // value neither re-applies nor re-saves it.
            checkHA.IsChecked = SettingManager.ReadSetting("HardwareAccelerate", true);
            deviceCombo.SelectionChanged += DeviceCombo_SelectionChanged;
            resolutionCombo.SelectionChanged += ResolutionCombo_SelectionChanged;
            checkHA.Checked += CheckHA_CheckChange;
            checkHA.Unchecked += CheckHA_CheckChange;
            this.Loaded += SettingPageVideo_Loaded;
            this.Unloaded += SettingPageVideo_Unloaded;
        }

        /// <summary>
        /// If enumeration throws, the error is logged and the previous device list stays in place.
        /// A saved camera missing from the list falls back to index 0, and the selection change
        /// runs DeviceCombo_SelectionChanged, which does the rest of the setup.
        /// </summary>
        private void SettingPageVideo_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            string currentDev = SettingManager.ReadSetting("CameraName");
            try
            {
                devices = GalviRia.Instance.getDeviceNames();
            }
            catch (Exception err)
            {
                App.LogError(err);
            }
            deviceCombo.ItemsSource = devices;
            if (devices.Contains(currentDev))
            {
                deviceCombo.SelectedIndex = devices.IndexOf(currentDev);
            }
            else
            {
                deviceCombo.SelectedIndex = 0;
            }

            // register callback
            GalviRia.Instance.onPreviewFrame += Instance_onPreviewFrame;
        }

        /// <summary>
        /// Both combos are reset to -1 so the next Loaded selection counts as a change and sets up
        /// the device again, even if it picks the same index; the handlers ignore -1.
        /// </summary>
        private void SettingPageVideo_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                GalviRia.Instance.stopPreview();
            }
            catch (Exception err)
            {
                App.LogError(err);
            }
            GalviRia.Instance.onPreviewFrame -= Instance_onPreviewFrame;

            deviceCombo.SelectedIndex = -1;
            resolutionCombo.SelectedIndex = -1;
        }

        /// <summary>
        /// Frames arriving on another thread are posted to the page's thread for PrintContent; an
        /// event raised on that thread itself draws nothing.
        /// </summary>
        private void Instance_onPreviewFrame()
        {
            if (_syncContext != SynchronizationContext.Current)
            {
                _syncContext.Post(PrintContent, null);
            }
        }

        /// <summary>
        /// A failure to set the device is logged, but the camera name is still saved and its
        /// resolutions loaded. The saved size is matched by Size equality, so a stored 1280x720
        /// selects that entry; a stored size not in the list selects index 0.
        /// </summary>
        private void DeviceCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (devices.Count > 0 && deviceCombo.SelectedIndex >= 0)
            {
                var resWidth = SettingManager.ReadSetting("ResolutionWidth", 0.0);
                var resHeight = SettingManager.ReadSetting("ResolutionHeight", 0.0);
                System.Windows.Size currentRes = new System.Windows.Size(resWidth, resHeight);

                var currentDev = devices[deviceCombo.SelectedIndex];
                try
                {
                    GalviRia.Instance.setCurrentDevice(currentDev);
                }
                catch (Exception err)
                {
                    App.LogError(err);
                }
                SettingManager.AddUpdateAppSettings("CameraName", currentDev);
                resolutions = GalviRia.Instance.getDeviceSupportedResolution(currentDev);
                List<string> resx = new List<string>();
                foreach (var res in resolutions)
                {
                    resx.Add($"{res.Width}x{res.Height}");
                }
                resolutionCombo.ItemsSource = resx;
                // Clearing first makes the next assignment a real change, so
                // ResolutionCombo_SelectionChanged runs even when the new index equals the old
                // one.
                resolutionCombo.SelectedIndex = -1;
                if (resolutions.Contains(currentRes))
                {
                    resolutionCombo.SelectedIndex = resolutions.IndexOf(currentRes);
                }
                else
                {
                    resolutionCombo.SelectedIndex = 0;
                }

                // Queued on the dispatcher, so the menu is updated after the current selection
                // handling finishes.
                this.Dispatcher.InvokeAsync(() =>
                {
                    SingleSelect(deviceCombo.SelectedIndex, "选择摄像头");
                    SingleSelect(resolutionCombo.SelectedIndex, "选择分辨率");
                });

            }
        }

        /// <summary>
        /// Checks the item in the given group of the owner's CamDropDownItems whose ItemIndex
        /// equals selectedIndex and unchecks the rest; nothing happens without an owner or under a
        /// LoginWindow.
        /// </summary>
        private void SingleSelect(int selectedIndex, string groupname)
        {
            if (dlg.Owner == null || typeof(LoginWindow).IsAssignableFrom(dlg.Owner.GetType()))
            {
                return;
            }

            foreach (FrameworkElement item in (dlg.Owner.DataContext as MainWindowViewModel).CamDropDownItems)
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
        /// Ignores -1 and any index outside the current list. An exception at any step is logged
        /// and skips the steps after it, such as starting the preview.
        /// </summary>
        private void ResolutionCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (resolutionCombo.SelectedIndex < 0 || resolutionCombo.SelectedIndex >= resolutions.Count)
            {
                return;
            }
            try
            {
                System.Windows.Size resolution = resolutions[resolutionCombo.SelectedIndex];
                GalviRia.Instance.setCurrentResolution(resolution);
                SettingManager.AddUpdateAppSettings("ResolutionWidth", resolution.Width.ToString());
                SettingManager.AddUpdateAppSettings("ResolutionHeight", resolution.Height.ToString());
                GalviRia.Instance.switchCamera();
                var window = Window.GetWindow(dlg);
                var windowHandle = new WindowInteropHelper(window).EnsureHandle();
                GalviRia.Instance.startPreview(windowHandle);
            }
            catch (Exception err)
            {
                App.LogError(err);

            }
            this.Dispatcher.InvokeAsync(() =>
            {
                SingleSelect(resolutionCombo.SelectedIndex, "选择分辨率");
            });
        }

        /// <summary>
        /// ProcessRenderMode applies to the whole process, so unchecking forces software rendering
        /// for every window; the choice is saved as True or False.
        /// </summary>
        private void CheckHA_CheckChange(object sender, RoutedEventArgs e)
        {
            bool ha = checkHA.IsChecked.Value;
            if (ha)
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
            }
            else
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            SettingManager.AddUpdateAppSettings("HardwareAccelerate", ha.ToString());
        }

        /// <summary>
        /// Each frame reuses the bitmap unless the size changed. Bgr32 uses 4 bytes per pixel, so a
        /// 640x480 frame copies 1,228,800 bytes into the back buffer between Lock and Unlock, then
        /// marks the whole area dirty so it is redrawn.
        /// </summary>
        private void PrintContent(object o)
        {
            var writableBitmap = renderWnd.Source as WriteableBitmap;
            System.IntPtr bufPtr = System.IntPtr.Zero;
            int width = 0;
            int height = 0;
            GalviRia.Instance.getPreviewBuffer(out bufPtr, out width, out height);
            if (bufPtr==System.IntPtr.Zero || width == 0 || height == 0)
            {
                return;
            }
            if (renderWnd.Source == null || writableBitmap.Width != width || writableBitmap.Height != height)
            {
                writableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                renderWnd.Source = writableBitmap;
                RenderOptions.SetBitmapScalingMode(writableBitmap, BitmapScalingMode.LowQuality);
            }
            if (writableBitmap != null && bufPtr!=System.IntPtr.Zero)
            {
                
                writableBitmap.Lock();
                NativeHelper.CopyMemory(writableBitmap.BackBuffer, bufPtr, width * height * 4);
                writableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                writableBitmap.Unlock();
            }
        }
    }
}
