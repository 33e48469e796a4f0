/*
 * Declares P/Invoke signatures for three user32 functions: getting a window's system menu handle,
 * showing a popup menu at a screen point, and posting a message to a window's queue.
 */
using System;
using System.Runtime.InteropServices;

namespace TalviTra.Resources.Controls.StyleableWindow
{
    /// <summary>
    /// The user32 calls that show a window's system menu.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern int TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
