/*
 * Writes card configuration files to the chosen drive on a BackgroundWorker and then ejects the
 * card. Callers set Drive, CardSpec and CardSettings, then call Write, which wires the worker's
 * events, shows the progress bar and starts _DoWork. _DoWork stamps a fresh APPINFO, saves the
 * spec as a hidden XML named after the MAC address and WLAN_C5.jsn to the drive root, and ejects
 * removable drives through a lock, dismount, allow-removal and eject sequence. It then saves a
 * local copy of the spec and marks the card as written. _Completed shows success or error text and
 * raises CompleteEvent.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using WLSDEyeSpecialWriter.Text;
using WLSDManagerLib.WLSDCard;

namespace WLSDEyeSpecialWriter.Pages
{
	// <summary>
	// 書き込みをさせるページです。
	// </summary>
	public partial class Writing : Page
	{
		/// <summary>
		/// Opens the volume device itself for the eject calls; Open wraps the raw handle it
		/// returns.
		/// </summary>
		[DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern IntPtr CreateFile(string lpFIleName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);


		// カスタム

		// <summary>
		// 書き込み完了時に呼び起しされるデリゲート関数です。
		// </summary>
		public delegate void CompleteEventHandler(bool isSuccess, object sender, EventArgs e);
		// <summary>
		// 書き込み完了時に呼び起しされるイベント関数です。
		// </summary>
		public event CompleteEventHandler CompleteEvent;

		// <summary>
		// バックワードワーカー。
		// </summary>
		BackgroundWorker _Worker;

		// <summary>
		// 書き込み成功したかどうかの判定。
		// </summary>
		bool _IsSuccess;


		// <summary>
		// ドライブ名。
		// </summary>
		public string Drive { get; set; }

		// <summary>
		// カードの仕様書。
		// </summary>
		public WLSDCardSpec CardSpec { get; set; }

		// <summary>
		// カードの設定値。
		// </summary>
		public WLSDCardSettings CardSettings { get; set; }


		// <summary>
		// 書き込みをさせるページのコンストラクター。
		// </summary>
		public Writing()
		{
			InitializeComponent();
		}

		// <summary>
		// バックワードワーカーの設定をして書き込みを開始させる関数。
		// </summary>
		public void Write()
		{

			// バックワードワーカーの設定
			_Worker = new BackgroundWorker();
			// Handlers are attached before RunWorkerAsync. When Write runs on the UI thread,
			// ProgressChanged and RunWorkerCompleted are raised back on it, which is why those
			// handlers may touch controls.
			_Worker.DoWork += _DoWork;
			_Worker.ProgressChanged += _ProgressChanged;
			_Worker.RunWorkerCompleted += _Completed;

			// 非同期処理の中でＵＩスレッドのコントロール操作はできません。
			// 操作するには、一度ＵＩスレッドに制御を戻さないといけません。
			writingProgressBar.Visibility = Visibility.Visible;

			// 進捗状況の更新を可能にします。
			_Worker.WorkerReportsProgress = true;
			// キャンセルを可能にします。
			_Worker.WorkerSupportsCancellation = true;

			// タスク開始
			_Worker.RunWorkerAsync();
		}


		// <summary>
		// バックワードワーカーで行うメイン処理。
		// </summary>
		private void _DoWork(object sender, DoWorkEventArgs e)
		{
			// Progress values are fixed checkpoints, not measured work.
			_Worker.ReportProgress(1);

			var guid = Guid.NewGuid();
			// Format "N" gives 32 hex digits without hyphens; the first 16 become APPINFO, so each
			// write stores a new value.
			var appInfo = guid.ToString("N").Substring(0, 16);
			CardSpec.WLSDCardSetting.CONFIG.APPINFO = appInfo;
			_Worker.ReportProgress(10);

			var configuration = new Configuration(CardSpec);
			_Worker.ReportProgress(20);

			_Worker.ReportProgress(40);

			// With Drive set to "E:", the paths are "E:\WLAN_C5.jsn" and "E:\" followed by the MAC
			// address and ".xml".
			var wlan_c5JsnFile = $@"{Drive}\WLAN_C5.jsn";
			var macAddressFile = $@"{Drive}\{CardSpec.WLSDMonitorSetting.MacAddress}.xml";

			_Worker.ReportProgress(50);

			// APPNETWORKKEY is kept here and written back before the local copy is saved, so that
			// copy gets the value held before the Configuration and file saves.
			var key = CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;

			CardSpec.Save(macAddressFile);
			_Worker.ReportProgress(60);

			// The hidden attribute is set only when the saved XML actually exists on the drive.
			if (File.Exists(macAddressFile))
			{
				var fileInfo = new FileInfo(macAddressFile);
				fileInfo.Attributes |= FileAttributes.Hidden;
			}
			_Worker.ReportProgress(70);

			configuration.Save(wlan_c5JsnFile);

			_Worker.ReportProgress(80);


			_Worker.ReportProgress(90);
			// Only removable drives are ejected; other drive types stay mounted with the files on
			// them.
			var drive = new DriveInfo(Drive);
			if (drive.DriveType == DriveType.Removable)
			{
				Eject(drive);
			}
			_Worker.ReportProgress(100);

			CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
			// The local copy goes to a CardSpecFolder subfolder under WLSDDefine.CurrentDocFolder,
			// named by the MAC address like the file on the card.
			var currentAssFile = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
			CardSpec.Save(currentAssFile);

			CardSettings.changePropertyWrite(CardSpec.WLSDMonitorSetting.MacAddress, true);
			// Reached only after every step above, including the eject, finished without an
			// exception.
			_IsSuccess = true;
		}


		// <summary>
		// 進捗状況です。
		// </summary>
		private void _ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Moves the bar to the checkpoint value reported by _DoWork.
			writingProgressBar.Value = e.ProgressPercentage;
		}


		// <summary>
		// 完了させる処理です。
		// </summary>
		private void _Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			// The outcome comes from _IsSuccess, not e.Error, so any exception thrown in _DoWork
			// leaves it false and shows the generic error text.
			if (_IsSuccess)
			{
				completeTextBlock.Visibility = Visibility.Visible;
			}
			else
			{
				errorTextBlock.Visibility = Visibility.Visible;

			}

			// Raised after the text is updated, passing the result first and this page as sender.
			CompleteEvent(_IsSuccess, this, new EventArgs());

		}


		// <summary>
		// IOのコントロール。
		// </summary>
		private static class IOControl
		{
			public const uint FILE_ANY_ACCESS = 0x0;
			public const uint FILE_SPECIAL_ACCESS = FILE_ANY_ACCESS;
			public const uint FILE_READ_ACCESS = 0x1;
			public const uint FILE_WRITE_ACCESS = 0x2;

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

			private static uint CTL_CODE(uint t, uint f, uint m, uint a)
			{
				// Device type goes in bits 16 and up, access in bits 14-15, function in bits 2-13
				// and method in bits 0-1. So FSCTL_LOCK_VOLUME is (9<<16)|(6<<2) = 0x90018, and
				// IOCTL_STORAGE_EJECT_MEDIA is (0x2D<<16)|(1<<14)|(0x202<<2) = 0x2D4808.
				return (t << 16) | (a << 14) | (f << 2) | m;
			}

			[DllImport("kernel32", EntryPoint = "DeviceIoControl", SetLastError = true)]
			public static extern unsafe bool DeviceIoControl(
				IntPtr hDevice,
				uint dwIoControlCode,
				void* lpInBuffer, uint nInBufferSize,
				void* lpOutBuffer, uint nOutBufferSize,
				out uint lpBytesReturned,
				IntPtr lpOverlapped);

			/// <summary>
			/// Sends a control code that takes no input or output buffer and discards the byte
			/// count. The result is DeviceIoControl's success flag, with the error code left for
			/// Marshal.GetLastWin32Error.
			/// </summary>
			public static unsafe bool IOCtl(IntPtr hDevice, uint dwIoControlCode)
			{
				uint dummy;
				return DeviceIoControl(hDevice, dwIoControlCode, null, 0, null, 0, out dummy, IntPtr.Zero);
			}
		}


		/// <summary>
		/// Input for IOCTL_STORAGE_MEDIA_REMOVAL; a zero byte allows the medium to be removed.
		/// </summary>
		private struct PREVENT_MEDIA_REMOVAL
		{
			public byte PreventMediaRemoval;
		}


		// <summary>
		// SDカードを取り出す。
		// </summary>
		private unsafe void Eject(DriveInfo driveInfo)
		{
			// The using block closes the device handle even when a later step throws.
			using (var handle = Open(driveInfo, false)) // READ = true, WRITE = false
			{
				bool isLocked = false;
				// Locking fails while other handles have the volume open, so it is retried up to
				// 20 times one second apart. This blocks the worker thread, not the UI, for up to
				// about 20 seconds.
				for (var i = 0; i < 20; i++)
				{
					if (IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.FSCTL_LOCK_VOLUME))
					{
						isLocked = true;
						break;
					}
					System.Threading.Thread.Sleep(1000);
				}
				if (!isLocked)
				{
					throw new IOException("デバイスがビジー状態です");
				}

				// Dismount runs only once the lock is held, so no other handle can write to the
				// volume during it.
				if (!IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.FSCTL_DISMOUNT_VOLUME))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				uint returned;
				// The one-byte struct lives on the stack for this call, which clears any removal
				// lock before the eject request.
				var pmr = stackalloc PREVENT_MEDIA_REMOVAL[1];
				pmr[0].PreventMediaRemoval = 0;
				if (!IOControl.DeviceIoControl(handle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_MEDIA_REMOVAL, pmr, (uint)Marshal.SizeOf(typeof(PREVENT_MEDIA_REMOVAL)), (void*)IntPtr.Zero, 0, out returned, IntPtr.Zero))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				if (!IOControl.IOCtl(handle.DangerousGetHandle(), IOControl.IOCTL_STORAGE_EJECT_MEDIA))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}
			}
		}

		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint FILE_SHARE_READ = 0x00000001;
		private const uint FILE_SHARE_WRITE = 0x00000002;
		private const uint OPEN_EXISTING = 0x00000003;

		private static Microsoft.Win32.SafeHandles.SafeFileHandle Open(DriveInfo drive, bool accessWrite)
		{
			uint access;
			// CD drives open read-only and removable drives read-write; any other type throws, so
			// Eject never opens fixed or network disks.
			if (drive.DriveType == DriveType.CDRom)
			{
				access = GENERIC_READ;
			}
			else if (drive.DriveType == DriveType.Removable)
			{
				access = GENERIC_READ | GENERIC_WRITE;
			}
			else
			{
				throw new NotSupportedException("リムーバブルドライブではありません");
			}
			if (accessWrite)
			{
				access |= GENERIC_WRITE;
			}

			// drive.Name[0] is the drive letter, so E:\ becomes the volume path \\.\E:. Sharing
			// read and write lets the open succeed while other handles exist.
			var h = CreateFile(@"\\.\" + drive.Name[0] + ":", access, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
			if (h == INVALID_HANDLE_VALUE)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			// The SafeFileHandle owns h and closes it when disposed.
			return new Microsoft.Win32.SafeHandles.SafeFileHandle(h, true);
		}



	}


}
