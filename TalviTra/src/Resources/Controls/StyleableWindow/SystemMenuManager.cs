using System;
using System.Windows;

namespace TalviTra.Resources.Controls.StyleableWindow
{
    public static class SystemMenuManager
    {
        /// <summary>
        /// Shows the specified Window's system menu at the specified location. Coordinates are measured in device pixels.
        /// </summary>
        public static void ShowMenu(Window targetWindow, Point menuLocation)
        {
            if (null == targetWindow)
            {
                throw new ArgumentNullException("TargetWindow is null.");
            }

            int xPos;
            int yPos;

            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties to even, so 12.5
                // becomes 12. Values outside the int range throw, and then both coordinates drop
                // to 0 together.
                xPos = Convert.ToInt32(menuLocation.X);
                yPos = Convert.ToInt32(menuLocation.Y);
            }
            catch (OverflowException)
            {
                // Revert to 0 if out of range.
                xPos = 0;
                yPos = 0;
            }

            // System command constant used to apply operations to the selected menu item
            const uint WmSyscommand = 0x0112;

            // Menu behavior options.
            const uint rightButton = 0x0;    // The menu does not track the right mouse button.
            // With this flag, TrackPopupMenuEx returns the chosen item instead of sending it, and
            // returns 0 when the menu is dismissed.
            const uint returnCommand = 0x100;  // The return value is the menu-item identifier of the item that the user selected.

            IntPtr windowHandle = new System.Windows.Interop.WindowInteropHelper(targetWindow).Handle;
            // False gets the window's current system menu rather than resetting it.
            IntPtr systemMenu = NativeMethods.GetSystemMenu(windowHandle, false);
            int menuItem = NativeMethods.TrackPopupMenuEx(systemMenu, rightButton | returnCommand, xPos, yPos, windowHandle, IntPtr.Zero);
            if (menuItem == 0)
            {
                return;
            }
            // Posting WM_SYSCOMMAND makes the window carry out the chosen item as if it had been
            // picked from its own menu.
            NativeMethods.PostMessage(windowHandle, WmSyscommand, new IntPtr(menuItem), IntPtr.Zero);
        }
    }
}
