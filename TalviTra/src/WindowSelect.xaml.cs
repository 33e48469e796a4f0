/*
 * Lets the user pick a screen or window to share. On load and on Reload, InitialList asks the
 * GalviRia engine for screen and window capture sources, appends new ones to the list view with
 * converted thumbnails, removes rows whose source has gone, and snapshots the rows into
 * windowList. Only the first screen is listed, labelled as the desktop, and on the first fill it
 * comes before all window rows, so Share_Click treats indexes below screen_count as a screen.
 * Share_Click stores SelectedType and SelectedSourceId and sets DialogResult true for the caller.
 */
using TalviTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalviRiaCLI;

namespace TalviTra
{
    public partial class WindowSelect : Window
    {
        /// <summary>
        /// One list row: the engine's capture source id, its title and a thumbnail.
        /// </summary>
        public class WindowInfo
        {
            public nint sourceId { get; set; }
            public string title { get; set; }
            public System.Windows.Media.Imaging.BitmapSource screenshot { get; set; }
        }

        public WindowSelect(Window parent)
        {
            this.InitializeComponent();
            this.BorderThickness = new Thickness(1);
            this.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#999999");
            this.Loaded += WindowSelect_Loaded;
            this.windowListView.SelectionChanged += WindowListView_SelectionChanged;
        }

        public VenueDesktopCaptureTypeCLI SelectedType { get; set; }
        public nint SelectedSourceId { get; set; }

        /// <summary>
        /// Snapshot of the list rows taken at the end of InitialList; Share_Click maps the selected
        /// index through it.
        /// </summary>
        private List<WindowInfo> windowList = new List<WindowInfo>();
        /// <summary>
        /// Count of leading screen rows, 0 or 1.
        /// </summary>
        private int screen_count;

        /// <summary>
        /// Safe to rerun: existing rows are kept by source id, new sources are appended and
        /// vanished ones removed. If either engine call fails or returns null, the list stays as it
        /// was.
        /// </summary>
        private void InitialList(Window parent)
        {
            List<VenueDesktopCaptureSourceCLI> screenSource = null;
            List<VenueDesktopCaptureSourceCLI> windowSource = null;

            try
            {
                screenSource = GalviRia.Instance.getScreenSourceList();
                windowSource = GalviRia.Instance.getWindowSourceList();
            }
            catch (Exception ex)
            {
                App.LogError(ex);
            }

            if (screenSource == null || windowSource == null)
            {
                return;
            }

            // The parent's handle identifies the app's own window, which is dropped from the
            // choices; the loop breaks after the removal because continuing a foreach over a
            // changed list throws.
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(parent).Handle;
            //去掉自已进程的窗口
            foreach (VenueDesktopCaptureSourceCLI source in windowSource)
            {
                if (source.id == hWnd)
                {
                    windowSource.Remove(source);
                    break;
                }
            }

            {
                // Only the first screen source is offered.
                var source = screenSource.FirstOrDefault();
                if (source != null && !windowListView.Items.Cast<WindowInfo>().Any(x => x.sourceId == source.id))
                {
                    windowListView.Items.Add(new WindowInfo { sourceId = source.id, title = "桌面", screenshot = Convert(source.screenshot) });
                }
            }

            foreach (VenueDesktopCaptureSourceCLI source in windowSource)
            {
                if (!windowListView.Items.Cast<WindowInfo>().Any(x => x.sourceId == source.id))
                {
                    windowListView.Items.Add(new WindowInfo { sourceId = source.id, title = source.title, screenshot = Convert(source.screenshot) });
                }
            }

            // Ids are gathered first and removed afterwards because the items can't change while
            // they are being enumerated; Single relies on the unique ids kept by the Any checks
            // above.
            List<IntPtr> sourceIDRemove = new List<IntPtr>();
            //去掉已经关闭的窗口
            foreach (WindowInfo item in windowListView.Items.Cast<WindowInfo>())
            {
                bool inScreen = screenSource.Any(x => x.id == item.sourceId);
                bool inWindow = windowSource.Any(x => x.id == item.sourceId);
                if (!inScreen && !inWindow)
                {
                    sourceIDRemove.Add(item.sourceId);
                }
            }

            foreach (IntPtr item in sourceIDRemove)
            {
                windowListView.Items.Remove(windowListView.Items.Cast<WindowInfo>().Single(x => x.sourceId == item));
            }

            windowList = windowListView.Items.Cast<WindowInfo>().ToList();

            // Selecting the first row lets Share work without a click.
            if (windowListView.SelectedItems.Count == 0)
            {
                windowListView.SelectedIndex = 0;
            }

            // With two monitors screenSource.Count is 2 but only one row was added, so this is 1;
            // with no screen it is 0 and index 0 is a window.
            screen_count = Math.Min(screenSource.Count, 1);
        }

        private void WindowSelect_Loaded(object sender, RoutedEventArgs e)
        {
            // The first fill uses the app's main window as parent, while Reload uses Owner; the
            // buttons are enabled only after this fill.
            InitialList(Application.Current.MainWindow as MainWindow);
            this.btnReload.IsEnabled = true;
            this.btnShare.IsEnabled = true;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Share_Click(object sender, RoutedEventArgs e)
        {
            int index = windowListView.SelectedIndex;
            if (index < 0 || index > windowList.Count) return;

            // When a screen was found, index 0 is the desktop row.
            if (index < screen_count)
            {
                SelectedType = VenueDesktopCaptureTypeCLI.Screen;
            }
            else
            {
                SelectedType = VenueDesktopCaptureTypeCLI.Window;
            }

            if (windowListView.SelectedIndex < windowList.Count)
            {
                SelectedSourceId = windowList[windowListView.SelectedIndex].sourceId;
                this.DialogResult = true;
            }
            this.Close();
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks on a row, whose DataContext is a WindowInfo, share; clicks on
            // empty list space don't.
            if (((FrameworkElement)e.OriginalSource).DataContext is WindowInfo)
            {
                Share_Click(sender, null);
            }
        }

        private void WindowListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The bitmap is saved to an in-memory PNG; OnLoad reads the stream fully before disposal,
        /// so the frame stays usable after the using block.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Convert(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            System.Windows.Media.Imaging.BitmapFrame bitmapFrame = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bitmapFrame = System.Windows.Media.Imaging.BitmapFrame.Create(ms, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            }
            return bitmapFrame;
        }

        private void ReloadScreenSource_Click(object sender, RoutedEventArgs e)
        {
            InitialList(this.Owner as MainWindow);
        }
    }
}
