/*
 * A user control that draws one participant's tile on a shared video canvas and passes the user's
 * clicks on to GalviRia. The tile's position and size are kept in the userhub record as fractions
 * of the canvas. ResizeUserWindow turns those fractions into pixels, and dragging turns pixels
 * back into fractions, which are reported when the mouse button is released. UpdateUserHub
 * refreshes the label and toggle buttons while changingFromCode is set, so the CheckChange
 * handlers react only to real clicks. Hovering slides a function panel in and out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using GalviRiaCLI;
using System.Windows.Media.Effects;

namespace TalviTra
{
    /// <summary>
    /// Interaction logic for UserHubWindow.xaml
    /// </summary>
    public partial class UserHubWindow : UserControl
    {
        /// <summary>
        /// Current record for this tile. UpdateUserHub replaces it, and MouseMove writes the
        /// dragged x and y back into it.
        /// </summary>
        private VenueUserHubCLI userhub;
        private Canvas videoCanvas;

        private bool isInDrag = false;
        private Point anchorPoint;
        private Point currentPoint;
        /// <summary>
        /// Set while UpdateUserHub assigns IsChecked, so the Checked and Unchecked handlers fired
        /// by those assignments call nothing.
        /// </summary>
        bool changingFromCode = false;

        public UserHubWindow(VenueUserHubCLI user, Canvas canvas, string role)
        {
            videoCanvas = canvas;
            
            InitializeComponent();

            // Must come after InitializeComponent because it sets nameLabel, btnMic and btnCamera.
            UpdateUserHub(user);

            // Anchor users get no kick button, and its column is collapsed to zero width.
            if(user.isAnchor)
            {
                btnKick.Visibility = Visibility.Hidden;
                col3.Width = new GridLength(0);
            }
            else
            {
                btnKick.Visibility = Visibility.Visible;
                Visibility = Visibility.Visible;
                col3.Width = new GridLength(1, GridUnitType.Star);
            }

            // Starts hidden; MouseEnter shows it and slides it down.
            functionPanel.Visibility = Visibility.Hidden;

            // assistant 角色不允许拖动
            if (role != "assistant")
            {
                // The hover handlers are attached here too, so the assistant role gets no function
                // panel either.
                MouseLeftButtonDown += UserHubWindow_MouseLeftButtonDown;
                MouseLeftButtonUp += UserHubWindow_MouseLeftButtonUp;
                MouseMove += UserHubWindow_MouseMove;
                MouseEnter += UserHubWindow_MouseEnter;
                MouseLeave += UserHubWindow_MouseLeave;
            }

            // Screen-share tiles collapse the first two columns to zero width.
            if (user.mediaType == "share_screen")
            {
                col0.Width = new GridLength(0);
                col1.Width = new GridLength(0);
            }
        }

        private void UserHubWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // Slides the panel from 0 up to its height plus 2 pixels over 0.1 s. This reads
            // Height, not ActualHeight, so the panel needs an explicit height.
            DoubleAnimation anim = new DoubleAnimation(0, -functionPanel.Height - 2, new Duration(TimeSpan.FromSeconds(0.1)));
            TranslateTransform transform = new TranslateTransform();
            functionPanel.RenderTransform = transform;
            // Attached before the animation begins, since its clock copies the handlers then.
            anim.Completed += (Object obj, EventArgs eArgs) => functionPanel.Visibility = Visibility.Hidden;
            transform.BeginAnimation(TranslateTransform.YProperty, anim);
        }

        private void UserHubWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shown before animating so the slide-down is visible.
            functionPanel.Visibility = Visibility.Visible;

            DoubleAnimation anim = new DoubleAnimation(-functionPanel.Height - 2, 0, new Duration(TimeSpan.FromSeconds(0.1)));
            TranslateTransform transform = new TranslateTransform();
            functionPanel.RenderTransform = transform;
            transform.BeginAnimation(TranslateTransform.YProperty, anim);
        }

        public void UpdateUserHub(VenueUserHubCLI user)
        {
            changingFromCode = true;
            userhub = user;
            nameLabel.Content = user.nickname;

            // The toggles are checked when the device is off, hence the negation.
            btnMic.IsChecked = !userhub.audioEnable;
            btnCamera.IsChecked = !userhub.videoEnable;

            changingFromCode = false;

            Visibility = userhub.videoEnable ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool UserEquals(VenueUserHubCLI user)
        {
            // Identity is sessionId plus mediaType, so one user's camera tile and screen-share
            // tile count as different tiles.
            return userhub.sessionId.Equals(user.sessionId) && userhub.mediaType.Equals(user.mediaType);
        }

        public void ResizeUserWindow()
        {
            // Example: w = 0.25 on an 800-pixel-wide canvas gives a 200-pixel-wide tile.
            Width = userhub.w * videoCanvas.ActualWidth;
            Height = userhub.h * videoCanvas.ActualHeight;

            Canvas.SetLeft(this, userhub.x * videoCanvas.ActualWidth);
            Canvas.SetTop(this, userhub.y * videoCanvas.ActualHeight);
        }

        private void MicBtn_CheckChange(object sender, RoutedEventArgs e)
        {
            // 只有用户手动点击才需要回调
            if (!changingFromCode)
            {
                bool check = btnMic.IsChecked.Value;

                // 如果当前状态和传入值相等，不需要调用
                if (userhub.audioEnable == check) {
                    // A checked toggle means disabled, so check equal to audioEnable means the
                    // toggle now disagrees with the record. Example: audioEnable true, user checks
                    // → check true → setVoiceEnable(userhub, false).
                    try
                    {
                        GalviRia.Instance.setVoiceEnable(userhub, !check);
                    } catch (Exception ex)
                    {
                        App.LogError(ex, null);
                    }
                }
            }
        }

        private void CameraBtn_CheckChange(object sender, RoutedEventArgs e)
        {
            if (!changingFromCode)
            {
                bool check = btnCamera.IsChecked.Value;
                // Same rule as the mic: checked means video off, so equality means the user
                // changed the state.
                if (userhub.videoEnable == check)
                {
                    try
                    {
                        GalviRia.Instance.setVideoEnable(userhub, !check);
                    }
                    catch (Exception ex)
                    {
                        App.LogError(ex, null);
                    }
                }
            }
        }


        private void SwitchBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions are logged and swallowed, so a failed switch leaves the UI as it was.
                GalviRia.Instance.setMasterUser(userhub);
            }
            catch (Exception ex)
            {
                App.LogError(ex, null);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GalviRia.Instance.kickUser(userhub);
            }
            catch (Exception ex)
            {
                App.LogError(ex, null);
            }
        }

        private void UserHubWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // enableDrag is checked on every event, so the record can turn dragging on or off
            // mid-session.
            if (!userhub.enableDrag)
            {
                return;
            }

            FrameworkElement fe = sender as FrameworkElement;
            // Position relative to the window root, so moving the tile does not shift the
            // reference frame of later deltas.
            anchorPoint = e.GetPosition(null);
            // Capture keeps MouseMove and MouseLeftButtonUp coming even when the pointer leaves
            // the tile.
            fe.CaptureMouse();
            isInDrag = true;
            e.Handled = true;
        }

        private void UserHubWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!userhub.enableDrag)
            {
                return;
            }

            if (isInDrag)
            {
                FrameworkElement fe = sender as FrameworkElement;
                fe.ReleaseMouseCapture();
                isInDrag = false;
                e.Handled = true;
                // Reported only on release; x and y were already updated during MouseMove.
                GalviRia.Instance.setUserLocation(userhub);
            }
        }

        private void UserHubWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (!userhub.enableDrag)
            {
                return;
            }

            if (isInDrag)
            {
                currentPoint = e.GetPosition(null);
                // Adds the pointer delta since the last event to the tile's current canvas
                // position.
                double offsetX = Canvas.GetLeft(this) + (currentPoint.X - anchorPoint.X);
                double offsetY = Canvas.GetTop(this) + (currentPoint.Y - anchorPoint.Y);

                // Keeps the tile inside the canvas. Example: canvas 800, tile 200, offsetX 650 →
                // 600.
                if (offsetX < 0)
                {
                    offsetX = 0;
                }
                else if (offsetX + ActualWidth > videoCanvas.ActualWidth)
                {
                    offsetX = videoCanvas.ActualWidth - ActualWidth;
                }

                if (offsetY < 0)
                {
                    offsetY = 0;
                }
                else if (offsetY + ActualHeight > videoCanvas.ActualHeight)
                {
                    offsetY = videoCanvas.ActualHeight - ActualHeight;
                }

                Canvas.SetLeft(this, offsetX);
                Canvas.SetTop(this, offsetY);
                // Resetting the anchor makes each delta incremental rather than cumulative.
                anchorPoint = currentPoint;

                // Stored as fractions for ResizeUserWindow. Example: 600 / 800 = 0.75.
                userhub.x = offsetX / videoCanvas.ActualWidth;
                userhub.y = offsetY / videoCanvas.ActualHeight;
            }
        }

    }
}
