/*
 * When the page is built, it tries to eject the drive held in AddCardMain.SelectDrive, and it
 * shows unmountTextBlock only if every step succeeds. _Eject opens the volume through Open, then
 * locks it, dismounts it, clears the media-removal lock and ejects it, in that order. Any failure,
 * including a drive that is neither removable nor CD-ROM, is caught and turned into false.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32.SafeHandles;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// MacAddressResult.xaml の相互作用ロジック
    /// </summary>
    public partial class MacAddressResult : Page
    {
        private static class IOControl
        {
            /// <summary>
            /// Packs an IOCTL code: device type from bit 16, access in bits 14-15, function from
            /// bit 2, method in bits 0-1. For example, FSCTL_LOCK_VOLUME is
            /// (9&lt;&lt;16)|(6&lt;&lt;2)|0 = 0x00090018. The function must fit in 12 bits, or it
            /// runs into the access bits.
            /// </summary>
            private static uint CTL_CODE(uint t, uint f, uint m, uint a) { return (t << 16 | a << 14 | f << 2 | m); }

            public const uint FILE_ANY_ACCESS = 0x00000000;
            public const uint FILE_SPECIAL_ACCESS = FILE_ANY_ACCESS;
            public const uint FILE_READ_ACCESS = 0x00000001;
            public const uint FILE_WRITE_ACCESS = 0x00000002;
            public const byte SCSI_IOCTL_DATA_OUT = 0x00;
            public const byte SCSI_IOCTL_DATA_IN = 0x01;
            public const byte SCSI_IOCTL_DATA_UNSPECIFIED = 0x02;
            public const uint METHOD_BUFFERED = 0x00000000;
            public const uint METHOD_IN_DIRECT = 0x00000001;
            public const uint METHOD_OUT_DIRECT = 0x00000002;
            public const uint METHOD_NEITHER = 0x00000003;
            public const uint FILE_DEVICE_CONTROLLER = 0x00000004;
            public const uint FILE_DEVICE_FILE_SYSTEM = 0x00000009;
            public const uint FILE_DEVICE_MASS_STORAGE = 0x0000002d;

            [DllImport("kernel32", EntryPoint = "DeviceIoControl", SetLastError = true)]
            public unsafe static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);
            /// <summary>
            /// Sends a control code with no input or output buffer and discards the byte count. On
            /// false, the Win32 error is available through Marshal.GetLastWin32Error because
            /// SetLastError is set.
            /// </summary>
            public static unsafe bool IOCtl(IntPtr hDevice, uint dwIoControlCode)
            {
                uint dummy;
                return DeviceIoControl(hDevice, dwIoControlCode, null, 0, null, 0, out dummy, IntPtr.Zero);
            }

            public static readonly uint IOCTL_SCSI_BASE = FILE_DEVICE_CONTROLLER;
            public static readonly uint IOCTL_SCSI_PASS_THROUGH_DIRECT = CTL_CODE(IOCTL_SCSI_BASE, 0x0405, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);
            public static readonly uint FSCTL_BASE = FILE_DEVICE_FILE_SYSTEM;
            public static readonly uint FSCTL_LOCK_VOLUME = CTL_CODE(FSCTL_BASE, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);
            public static readonly uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FSCTL_BASE, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);
            public static readonly uint IOCTL_STORAGE_BASE = FILE_DEVICE_MASS_STORAGE;
            public static readonly uint IOCTL_STORAGE_CHECK_VERIFY = CTL_CODE(IOCTL_STORAGE_BASE, 0x0200, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(IOCTL_STORAGE_BASE, 0x0201, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0202, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_LOAD_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0203, METHOD_BUFFERED, FILE_READ_ACCESS);
        }

        /// <summary>
        /// Access, share and creation values passed to CreateFile in Open.
        /// </summary>
        const uint GENERIC_READ = 0x80000000, 
                        GENERIC_WRITE = 0x40000000, 
                        FILE_SHARE_READ = 0x00000001, 
                        FILE_SHARE_WRITE = 0x00000002, 
                        OPEN_EXISTING = 3;

        /// <summary>
        /// The value CreateFile returns on failure.
        /// </summary>
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("kernel32", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr CreateFile(
            string lpFIleName, 
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes, 
            uint dwCreationDisposition, 
            uint dwFlagsAndAttributes, 
            IntPtr hTemplateFile
            );

        /// <summary>
        /// A one-byte input for IOCTL_STORAGE_MEDIA_REMOVAL, where 0 allows the media to be
        /// removed.
        /// </summary>
        private struct PREVENT_MEDIA_REMOVAL
        {
            public byte PreventMediaRemoval;
        }

        public MacAddressResult()
        {
            InitializeComponent();

            // _Eject never throws, so the text stays hidden on any failure.
            if (_Eject(AddCardMain.SelectDrive))
            {
                unmountTextBlock.Visibility = Visibility.Visible;
            }
        }

        private unsafe bool _Eject(DriveInfo driveInfo)
        {
            try
            {
                // Removable drives still get read/write access even though accessWrite is false.
                // The using block closes the volume handle after the eject.
                using (var handle = Open(driveInfo, false))
                {
                    bool bSuccess = false;
                    // The lock has to come before the dismount. If it fails, it is reported as a
                    // busy device.
                    if (IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.FSCTL_LOCK_VOLUME))
                    {
                        bSuccess = true;
                    }

                    if (!bSuccess)
                        throw new System.IO.IOException("デバイスがビジー状態です");

                    if (!IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.FSCTL_DISMOUNT_VOLUME))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                    uint dummy;
                    // prevent is a local unmanaged struct, so its address can be passed without
                    // pinning.
                    var prevent = new PREVENT_MEDIA_REMOVAL() { PreventMediaRemoval = 0x00 };
                    if (!IOControl.DeviceIoControl(handle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_MEDIA_REMOVAL, &prevent, (uint)Marshal.SizeOf(typeof(PREVENT_MEDIA_REMOVAL)), null, 0, out dummy, IntPtr.Zero))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                    // The eject is the last step, sent only after the dismount and the unlock have
                    // succeeded.
                    if (!IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_EJECT_MEDIA))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                return true;
            }
            catch
            {
                // Every exception, including the NotSupportedException from Open and any
                // Win32Exception, ends up as false, and the error detail is dropped.
                return false;
            }
        }

        private static SafeFileHandle Open(DriveInfo drive, bool accessWrite)
        {
            uint flags;
            // Only CD-ROM (read) and removable (read/write) drives are accepted; any other drive
            // type throws.
            switch (drive.DriveType)
            {
                case DriveType.CDRom:
                    flags = GENERIC_READ; 
                    break;
                case DriveType.Removable:
                    flags = GENERIC_READ | GENERIC_WRITE; 
                    break;
                default:
                    throw new NotSupportedException("リムーバブルドライブではありません");
            }

            // This has no effect on removable drives, which already have GENERIC_WRITE.
            if (accessWrite)
                flags |= GENERIC_WRITE;

            // Uses the first character of the drive name, so "E:\" becomes \\.\E:, which opens the
            // volume device itself.
            IntPtr handle = CreateFile(
                string.Format(@"\\.\{0}:", drive.Name[0]),
                flags,
                FILE_SHARE_READ | FILE_SHARE_WRITE,
                IntPtr.Zero,
                OPEN_EXISTING,
                0,
                IntPtr.Zero);

            if (handle == INVALID_HANDLE_VALUE)
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            
            // ownsHandle is true, so disposing the SafeFileHandle closes the raw handle.
            return new SafeFileHandle(handle, true);
        }
    }
}
