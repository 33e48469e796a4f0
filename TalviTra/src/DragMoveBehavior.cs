/*
 * Lets a window be dragged by holding the left mouse button anywhere on it and moving, through a
 * behavior attached to that window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TalviTra
{
    /// <summary>
    /// 监听可以拖动的Behavior
    /// </summary>
    public class DragMoveBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.MouseMove += AssociatedObject_MouseMove;
        }

        protected override void OnDetaching()
        {
            // The handler is removed on detach, so the window stops dragging once the behavior is
            // taken off.
            base.AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
        }

        private void AssociatedObject_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove requires the left button to be down, so moves without it are ignored, and a
            // maximized window is not dragged.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var window = sender as Window;
                if (window != null && window.WindowState != WindowState.Maximized)
                {
                    window.DragMove();
                }
            }
        }
    }
}
