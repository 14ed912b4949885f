/*
 * Declares user32 messages, a placement flag and native struct layouts for P/Invoke; sequential
 * layout keeps the fields in the order the native structs expect.
 */
using System;
using System.Runtime.InteropServices;

namespace USBtoI2C
{
    /// <summary>
    /// Windows API calls of the main form: rich edit scroll and line messages, window placement
    /// </summary>
    [ComVisible(false)]
    public static class Win32
    {
        public const int EM_LINEINDEX = 0x00BB;
        /// <summary>
        /// With EM_SETSCROLLPOS, lParam points to a POINT holding the rich edit's scroll position
        /// in pixels.
        /// </summary>
        public const int EM_GETSCROLLPOS = 0x04DD;
        public const int EM_SETSCROLLPOS = 0x04DE;
        public const int WPF_RESTORETOMAXIMIZED = 0x0002;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Holds the struct size in bytes: 3 ints, 2 POINTs and a RECT make 11 ints, so 44.
            /// </summary>
            public int length;
            public int flags;
            public int showCmd;
            public POINT ptMinPosition;
            public POINT ptMaxPosition;
            public RECT normalPosition;
        }

        /// <summary>
        /// lParam is an IntPtr so a pointer to a marshalled POINT can be passed.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
    }
}
