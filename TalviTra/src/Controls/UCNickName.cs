/*
 * A canvas that draws a nickname label over the bottom-left of each video tile. On every render it
 * reads the main window's VenueUserHubs, whose x, y, w and h are fractions of the parent's desired
 * size. For each hub with video enabled, it draws a translucent rounded box holding the nickname,
 * cut to one line. No label is drawn while the main window reports that it is resizing or showing
 * the chat board. StartLoading adds a progress ring at a hub's tile as a child, and the next
 * render clears all children, which removes it.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalviRiaCLI;
using TalviTra.Resources.Controls.StyleableProgress;

namespace TalviTra.Controls
{
    /// <summary>
    /// 昵称控件，根据hub的坐标设置画在左下角
    /// </summary>
    public class UCNickName : Canvas
    {
        ImageBrush imageBrush;
        SolidColorBrush backgroundbrush;
        Pen borderPen;

        public UCNickName()
        {

            // Fetches the cam_disabled brush from the shared resource dictionary; the cast fails
            // at construction if that key holds anything other than an ImageBrush.
            ResourceDictionary res = (ResourceDictionary)Application.LoadComponent(new Uri("/Resources/ControlsResource.xaml", UriKind.Relative));
            imageBrush = (ImageBrush)res["cam_disabled"];
            backgroundbrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5C616D"));
            borderPen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8D9099")), 1);


        }

        ~UCNickName()
        {
            imageBrush = null;
            backgroundbrush = null;
            borderPen = null;
            GC.Collect();


        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            this.Children.Clear();
            bool active = true;
            // MainWindow is reached through an as cast, so these reads and the loop below expect
            // the application's main window to be a MainWindow.
            if ((((Application.Current.MainWindow as MainWindow).IsSizeChanging)))
            {
                active = false;
            }
            if ((((Application.Current.MainWindow as MainWindow).IsShowChatBoard)))
            {
                active = false;
            }


            FrameworkElement parentElement = this.Parent as FrameworkElement;

            foreach (VenueUserHubCLI userHubCLI in (Application.Current.MainWindow as MainWindow).VenueUserHubs)
            {
                if (userHubCLI.videoEnable)
                {
                    if (active)
                    {
                        FormattedText text = new FormattedText(userHubCLI.nickname, System.Globalization.CultureInfo.GetCultureInfo("zh-cn"), FlowDirection.LeftToRight, new Typeface("微软雅黑"), 12,Brushes.White);
                        // Limits the text to the tile width and a single line so a long nickname
                        // does not run past its tile; the box below is sized to the cut text.
                        text.MaxTextWidth = userHubCLI.w * parentElement.DesiredSize.Width;
                        text.MaxLineCount = 1;


                        // The label sits 25 pixels above the tile's bottom edge. For example, with
                        // a parent height of 600, y of 0.5 and h of 0.5, the bottom is 600 and the
                        // label top is 575. A negative result is clamped to 0 so that the label
                        // stays inside the canvas.
                        double y = userHubCLI.y*parentElement.DesiredSize.Height + userHubCLI.h*parentElement.DesiredSize.Height - 25;
                        if (y < 0)
                        {
                            y = 0;
                        }

                        // The box starts 5 pixels right of the tile's left edge and is 10 pixels
                        // wider than the text, leaving 5 pixels of padding on each side; its
                        // height is fixed at 20.
                        Rect textrect =new Rect((userHubCLI.x) * parentElement.DesiredSize.Width+5, y, text.Width+10, 20);
                       
                        SolidColorBrush backgroundBrush =new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1E000000"));

                        // The pen has a thickness of 0, so no visible border is drawn around the
                        // box.
                        Pen borderPen = new System.Windows.Media.Pen(new SolidColorBrush(System.Windows.Media.Colors.Yellow), 0);
                        drawingContext.DrawRoundedRectangle(backgroundBrush, borderPen, textrect, 2,2);


                        if (userHubCLI.videoEnable)
                        {
                            // The text is offset 5 pixels right and 2 pixels down inside the box,
                            // matching the padding built into textrect.
                            drawingContext.DrawText(text, new Point(textrect.Location.X + 5, textrect.Location.Y + 2));
                        }

                        
                    }

                   
                }
            }

        }

        /// <summary>
        /// 渲染自己画布上显示loading状态
        /// </summary>
        /// <param name="userhub"></param>
        internal void StartLoading(GalviRiaCLI.VenueUserHubCLI userhub)
        {
            FrameworkElement parentElement = this.Parent as FrameworkElement;

            ProgressRing progressRing = new ProgressRing();
            progressRing.Foreground = new SolidColorBrush(Colors.White);

            // These values set the ring's top-left corner, not its centre, at the tile's midpoint.
            // For example, with a parent width of 800, x of 0.25 and w of 0.5, left is 200 + 200 =
            // 400.
            progressRing.SetValue(Canvas.LeftProperty, userhub.x * parentElement.DesiredSize.Width + userhub.w * parentElement.DesiredSize.Width * 0.5);
            progressRing.SetValue(Canvas.TopProperty, userhub.y * parentElement.DesiredSize.Height + userhub.h * parentElement.DesiredSize.Height * 0.5);
            this.Children.Add(progressRing);
        }



    }
}
