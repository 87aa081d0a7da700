/*
 * Ejects the selected drive as soon as this wizard page is built, and reveals a notice only when
 * the eject works. The constructor passes AddCardMain.SelectDrive to _Eject. _Eject opens a raw
 * volume handle through Open, then sends lock, dismount, allow-removal and eject requests through
 * DeviceIoControl in that order. Any exception along the way, including one from Open, makes
 * _Eject return false.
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
		/// <summary>
		/// Holds Win32 control-code constants and a thin DeviceIoControl wrapper.
		/// </summary>
		private static class IOControl
		{
			public const uint FILE_ANY_ACCESS = 0;
			public const uint FILE_SPECIAL_ACCESS = 0;
			public const uint FILE_READ_ACCESS = 1;
			public const uint FILE_WRITE_ACCESS = 2;
			public const byte SCSI_IOCTL_DATA_OUT = 0;
			public const byte SCSI_IOCTL_DATA_IN = 1;
			public const byte SCSI_IOCTL_DATA_UNSPECIFIED = 2;
			public const uint METHOD_BUFFERED = 0;
			public const uint METHOD_IN_DIRECT = 1;
			public const uint METHOD_OUT_DIRECT = 2;
			public const uint METHOD_NEITHER = 3;
			public const uint FILE_DEVICE_CONTROLLER = 0x00000004;
			public const uint FILE_DEVICE_FILE_SYSTEM = 0x00000009;
			public const uint FILE_DEVICE_MASS_STORAGE = 0x0000002d;
			[DllImport("kernel32", SetLastError = true)]
			public static extern unsafe bool DeviceIoControl(
				IntPtr hDevice,
				uint dwIoControlCode,
				void* lpInBuffer,
				uint nInBufferSize,
				void* lpOutBuffer,
				uint nOutBufferSize,
				out uint lpBytesReturned,
				IntPtr lpOverlapped);
			/// <summary>
			/// Packs the device type, access, function and method into one code. For example,
			/// FSCTL_LOCK_VOLUME is 9&lt;&lt;16 | 0&lt;&lt;14 | 6&lt;&lt;2 | 0 = 0x00090018.
			/// </summary>
			private static uint CTL_CODE(uint t, uint f, uint m, uint a)
			{
				return t << 16 | a << 14 | f << 2 | m;
			}

			/// <summary>
			/// Static readonly fields are set in textual order, so each base must come before the
			/// codes built from it; otherwise CTL_CODE would read 0.
			/// </summary>
			public static readonly uint IOCTL_SCSI_BASE = FILE_DEVICE_CONTROLLER;
			public static readonly uint IOCTL_SCSI_PASS_THROUGH_DIRECT = CTL_CODE(IOCTL_SCSI_BASE, 0x0405, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);

			public static readonly uint FSCTL_BASE = FILE_DEVICE_FILE_SYSTEM;
			public static readonly uint FSCTL_LOCK_VOLUME = CTL_CODE(FSCTL_BASE, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);
			public static readonly uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FSCTL_BASE, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);

			public static readonly uint IOCTL_STORAGE_BASE = FILE_DEVICE_MASS_STORAGE;
			public static readonly uint IOCTL_STORAGE_CHECK_VERIFY = CTL_CODE(IOCTL_STORAGE_BASE, 0x0200, METHOD_BUFFERED, FILE_READ_ACCESS);
			public static readonly uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(IOCTL_STORAGE_BASE, 0x0201, METHOD_BUFFERED, FILE_READ_ACCESS);
			/// <summary>
			/// 0x2D&lt;&lt;16 | 1&lt;&lt;14 | 0x202&lt;&lt;2 | 0 gives 0x002D4808.
			/// </summary>
			public static readonly uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0202, METHOD_BUFFERED, FILE_READ_ACCESS);
			public static readonly uint IOCTL_STORAGE_LOAD_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0203, METHOD_BUFFERED, FILE_READ_ACCESS);

			/// <summary>
			/// Sends a code that takes no input or output buffer and reports only success; the
			/// caller reads GetLastWin32Error on failure.
			/// </summary>
			public static unsafe bool IOCtl(IntPtr hDevice, uint dwIoControlCode)
			{
				uint dwBytesReterned;
				return DeviceIoControl(hDevice, dwIoControlCode, null, 0, null, 0, out dwBytesReterned, IntPtr.Zero);
			}
		}

		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint FILE_SHARE_READ = 0x00000001;
		private const uint FILE_SHARE_WRITE = 0x00000002;
		private const uint OPEN_EXISTING = 3;

		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		private struct PREVENT_MEDIA_REMOVAL
		{
			public byte PreventMediaRemoval;
		}

		[DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern IntPtr CreateFile(string lpFIleName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		public MacAddressResult()
		{
			InitializeComponent();
			// The notice appears only when every eject step succeeded; on failure nothing is shown
			// and no error reaches the user.
			if (_Eject(AddCardMain.SelectDrive)) unmountTextBlock.Visibility = Visibility.Visible;
		}

		private unsafe bool _Eject(DriveInfo driveInfo)
		{
			try
			{
				using (var safeHandle = Open(driveInfo, false))
				{
					bool opened = false;
					// Locking fails while other handles are using the volume, so this step is
					// reported as an IOException and not as a Win32 error.
					if (IOControl.IOCtl(safeHandle.DangerousGetHandle(), IOControl.FSCTL_LOCK_VOLUME)) { opened = true; }
					if (!opened) throw new IOException("デバイスがビジー状態です");
					if (!IOControl.IOCtl(safeHandle.DangerousGetHandle(), IOControl.FSCTL_DISMOUNT_VOLUME)) throw new Win32Exception(Marshal.GetLastWin32Error());
					uint retValue;
					// The one-byte struct lives on the stack, and a value of 0 asks the device to
					// allow removal before the eject request.
					var removal = stackalloc PREVENT_MEDIA_REMOVAL[1];
					removal->PreventMediaRemoval = 0;
					if (!IOControl.DeviceIoControl(safeHandle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_MEDIA_REMOVAL, removal, (uint) Marshal.SizeOf(typeof(PREVENT_MEDIA_REMOVAL)), null, 0, out retValue, IntPtr.Zero)) throw new Win32Exception(Marshal.GetLastWin32Error());
					if (!IOControl.IOCtl(safeHandle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_EJECT_MEDIA)) throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				// Reached only after the using block disposes the handle, which closes it.
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static SafeFileHandle Open(DriveInfo drive, bool accessWrite)
		{
			uint desiredAccess;
			// Removable drives already request write access, so accessWrite only adds write access
			// for CD-ROM drives; any other drive type throws.
			if (drive.DriveType == DriveType.CDRom)
				desiredAccess = GENERIC_READ;
			else if (drive.DriveType == DriveType.Removable)
				desiredAccess = GENERIC_READ | GENERIC_WRITE;
			else throw new NotSupportedException("リムーバブルドライブではありません");
			if (accessWrite) desiredAccess |= GENERIC_WRITE;
			// Builds a path such as \\.\E: from the first letter of the drive name, which opens
			// the volume and not its root folder.
			var handle = CreateFile(
				@"\\.\" + drive.Name[0] + @":",
				desiredAccess,
				FILE_SHARE_READ | FILE_SHARE_WRITE,
				IntPtr.Zero,
				OPEN_EXISTING,
				0,
				IntPtr.Zero);

			if (handle == INVALID_HANDLE_VALUE)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			// Passing true makes the SafeFileHandle close the raw handle when it is disposed.
			return new SafeFileHandle(handle, true);
		}
	}
}
