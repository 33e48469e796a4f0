using System;
using System.Runtime.InteropServices;

namespace TalviTra
{
    internal static class NativeHelper
    {
        /// <summary>
        /// Copies byteCount bytes from src to dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern void CopyMemory(IntPtr dest, IntPtr src, int byteCount);
    }
}
