using System;
using System.IO;
using System.Runtime.InteropServices;

namespace USBtoI2C
{
    /// <summary>
    /// Sends a file by mail through Simple MAPI: the user's mail program opens a new message
    /// with the subject, the body and the file attached, for the user to address and send.
    /// </summary>
    public static class EmailController
    {
        /// <summary>
        /// These are Simple MAPI flag values. LOGON_UI lets MAPI ask for a logon, and DIALOG shows
        /// the message to the user before sending.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int SUCCESS_SUCCESS = 0;
        /// <summary>
        /// MAPI returns this when the user cancels the dialog. SendMail counts it as success, so no
        /// error is shown.
        /// </summary>
        private const int MAPI_USER_ABORT = 1;

        /// <summary>
        /// Simple MAPI MapiMessage (MAPI.h); ULONG and FLAGS are 32 bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            /// <summary>
            /// Because this is declared as a class, it is passed to MAPISendMail by reference, as
            /// the native pointer argument needs. Field order and sizes must match MAPI.h.
            /// </summary>
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// Simple MAPI MapiFileDesc (MAPI.h).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            /// <summary>
            /// IntPtr.Zero leaves the file type unset.
            /// </summary>
            public IntPtr type;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Opens the mail program's send dialog with the file at path attached; false when it cannot.
        /// </summary>
        public static bool SendMail(string path, string subject, string body)
        {
            MapiFileDesc file = new MapiFileDesc();
            file.position = -1;     // not placed in the body text
            file.path = Path.GetFullPath(path);
            file.name = Path.GetFileName(path);

            // message.files is a pointer, so the single file descriptor is written to unmanaged
            // memory. fileCount 1 at 393 must match the number of descriptors written here.
            IntPtr files = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDesc)));
            // Passing false is correct because the block is fresh and holds nothing to free.
            Marshal.StructureToPtr(file, files, false);
            try
            {
                MapiMessage message = new MapiMessage();
                message.subject = subject;
                message.noteText = body;
                message.fileCount = 1;
                message.files = files;
                // No session and no parent window are passed; MAPI logs on by itself through
                // LOGON_UI.
                int hr = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                return hr == SUCCESS_SUCCESS || hr == MAPI_USER_ABORT;
            }
            finally
            {
                // DestroyStructure frees the ANSI copies of path and name that StructureToPtr
                // made. It must run before FreeHGlobal releases the block.
                Marshal.DestroyStructure(files, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(files);
            }
        }
    }
}
