using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalviRiaCLI;
using TalviTra.Controls;

namespace TalviTra
{
    /// <summary>
    /// The room's video surface: a RenderImage showing the engine's render frames, drawn on a UI
    /// thread of its own so that copying frames never waits for the window's thread. It shows
    /// frames while it is loaded.
    /// </summary>
    public class UiThreadSeparatedControl : FrameworkElement
    {
        private readonly HostVisual hostVisual = new HostVisual();
        private Dispatcher renderDispatcher;
        private RenderImage image;
        private Size size;

        public UiThreadSeparatedControl()
        {
            AddVisualChild(hostVisual);
            Loaded += (s, e) => Start();
            Unloaded += (s, e) => Stop();
            SizeChanged += (s, e) => renderDispatcher?.BeginInvoke(new Action<Size>(Layout), e.NewSize);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return hostVisual;
        }

        private void Start()
        {
            if (renderDispatcher != null)
            {
                return;
            }
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                image = new RenderImage { Stretch = Stretch.Fill };
                new VisualTarget(hostVisual).RootVisual = image;
                renderDispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            renderDispatcher.BeginInvoke(new Action<Size>(Layout), RenderSize);
            GalviRia.Instance.onRenderFrame += OnRenderFrame;
        }

        private void Stop()
        {
            GalviRia.Instance.onRenderFrame -= OnRenderFrame;
            renderDispatcher?.InvokeShutdown();
            renderDispatcher = null;
        }

        /// <summary>
        /// Raised on the engine's thread: the frame is drawn on the surface's own thread.
        /// </summary>
        private void OnRenderFrame()
        {
            renderDispatcher?.BeginInvoke(new Action(PrintContent), DispatcherPriority.Render);
        }

        /// <summary>
        /// Nothing lays out a tree under a VisualTarget, so the image is laid out here.
        /// </summary>
        private void Layout(Size newSize)
        {
            size = newSize;
            image.Measure(size);
            image.Arrange(new Rect(size));
        }

        /// <summary>
        /// Copies the engine's render buffer into the image's bitmap, recreated only when the frame
        /// size changes (as SettingPageVideo does for the preview).
        /// </summary>
        private void PrintContent()
        {
            var writableBitmap = image.Source as WriteableBitmap;
            GalviRia.Instance.getRenderBuffer(out IntPtr bufPtr, out int width, out int height);
            if (bufPtr == IntPtr.Zero || width == 0 || height == 0)
            {
                return;
            }
            if (writableBitmap == null || writableBitmap.PixelWidth != width || writableBitmap.PixelHeight != height)
            {
                writableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                image.Source = writableBitmap;
                RenderOptions.SetBitmapScalingMode(writableBitmap, BitmapScalingMode.LowQuality);
                Layout(size);
            }
            writableBitmap.Lock();
            NativeHelper.CopyMemory(writableBitmap.BackBuffer, bufPtr, width * height * 4);
            writableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            writableBitmap.Unlock();
        }
    }
}
