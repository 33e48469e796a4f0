/*
 * Declares managed copies of Win32 types for native calls: app-bar edges and message codes, the
 * APPBARDATA record that holds a RECT, and a few small enums. Field order and explicit values have
 * to match the native layouts, because marshalling relies on them.
 */
using System;

namespace Standard
{
    enum ABEdge
    {
        ABE_LEFT,
        ABE_TOP,
        ABE_RIGHT,
        ABE_BOTTOM
    }
    /// <summary>
    /// Backed by a byte so that it fits a one-byte native field.
    /// </summary>
    enum AC : byte
    {
        SRC_OVER = 0,
        SRC_ALPHA = 1
    }
    enum AL
    {
        MACHINE,
        EFFECTIVE,
        USER
    }
    struct APPBARDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public bool lParam;
    }
    enum APPDOCLISTTYPE
    {
        ADLT_RECENT,
        ADLT_FREQUENT
    }
    /// <summary>
    /// The explicit numbers are the message codes passed to the native call, so they must not be
    /// renumbered.
    /// </summary>
    enum ABMsg
    {
        ABM_NEW = 0,
        ABM_REMOVE = 1,
        ABM_QUERYPOS = 2,
        ABM_SETPOS = 3,
        ABM_GETSTATE = 4,
        ABM_GETTASKBARPOS = 5,
        ABM_ACTIVATE = 6,
        ABM_GETAUTOHIDEBAR = 7,
        ABM_SETAUTOHIDEBAR = 8,
        ABM_WINDOWPOSCHANGED = 9,
        ABM_SETSTATE = 10
    }
    /// <summary>
    /// Mirrors the Win32 RECT: the edges in device pixels, filled by native calls.
    /// </summary>
#pragma warning disable 0649
    struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
#pragma warning restore 0649
}
