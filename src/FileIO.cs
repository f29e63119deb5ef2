using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace autopilot_control_panel
{
    /// <summary>
    /// API declarations relating to file I/O, used to read and write the HID device.
    /// </summary>

    internal sealed class FileIO
    {
        internal const Int32 FILE_SHARE_READ = 1;
        internal const Int32 FILE_SHARE_WRITE = 2;
        internal const UInt32 GENERIC_READ = 0x80000000;
        internal const UInt32 GENERIC_WRITE = 0x40000000;
        internal const Int32 OPEN_EXISTING = 3;

        /// <summary>
        /// Cancels every pending I/O operation on the handle, whichever thread issued it; the
        /// cancelled ReadFile then returns false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean CancelIoEx(
            SafeFileHandle hFile,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean CloseHandle(
            IntPtr hObject);

        /// <summary>
        /// A desired access of 0 opens the device for HidD_ calls only, with no reads or writes.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(
            String lpFileName,
            UInt32 dwDesiredAccess,
            Int32 dwShareMode,
            IntPtr lpSecurityAttributes,
            Int32 dwCreationDisposition,
            Int32 dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        /// <summary>
        /// With lpOverlapped zero the call blocks until the device delivers one input report of
        /// InputReportByteLength bytes, report id first.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean ReadFile(
            SafeFileHandle hFile,
            IntPtr lpBuffer,
            Int32 nNumberOfBytesToRead,
            ref Int32 lpNumberOfBytesRead,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern Boolean WriteFile(
            SafeFileHandle hFile,
            Byte[] lpBuffer,
            Int32 nNumberOfBytesToWrite,
            ref Int32 lpNumberOfBytesWritten,
            IntPtr lpOverlapped);
    }
}
