using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace USBtoI2C
{
    /// <summary>
    /// Puts an enhanced metafile on the clipboard (CF_ENHMETAFILE), which Clipboard.SetImage cannot.
    /// </summary>
    public static class ClipboardMetafileHelper
    {
        private const uint CF_ENHMETAFILE = 14;

        [DllImport("user32.dll")] private static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll")] private static extern bool EmptyClipboard();
        [DllImport("user32.dll")] private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);
        [DllImport("user32.dll")] private static extern bool CloseClipboard();
        [DllImport("gdi32.dll")] private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
        [DllImport("gdi32.dll")] private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        /// <summary>
        /// Puts a copy of mf on the clipboard, owned by hWnd. mf is no longer valid afterwards
        /// (its handle is taken and freed). True when the clipboard took the copy.
        /// </summary>
        public static bool PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile mf)
        {
            bool result = false;
            // mf is no longer usable from here on. Every path below frees this handle.
            IntPtr hEmf = mf.GetHenhmetafile();
            if (hEmf == IntPtr.Zero)
                return false;
            // the clipboard owns what it is given: give it an in-memory copy
            IntPtr hCopy = CopyEnhMetaFile(hEmf, null);
            if (hCopy != IntPtr.Zero)
            {
                if (OpenClipboard(hWnd))
                {
                    if (EmptyClipboard())
                        result = SetClipboardData(CF_ENHMETAFILE, hCopy) == hCopy;
                    // The clipboard is closed after any successful open, even when emptying it
                    // failed.
                    CloseClipboard();
                }
                // When the clipboard did not take the copy, it is still ours to free.
                if (!result)
                    DeleteEnhMetaFile(hCopy);
            }
            // The original handle is always freed; the clipboard holds only the copy.
            DeleteEnhMetaFile(hEmf);
            return result;
        }
    }
}
