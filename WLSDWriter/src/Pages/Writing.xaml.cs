/*
 * Writes the card configuration to a chosen drive on a background thread. It gives the spec a
 * fresh APPINFO, writes the configuration files and a per-MAC XML spec into a hidden SD_WLAN
 * folder, and copies the application's own SD_WLAN files there. It then ejects removable media,
 * saves the spec to the documents folder and updates CardSettings. Callers set Drive, CardSpec and
 * CardSettings and then call Write; progress reports drive the progress bar, and _Completed shows
 * success or error text and raises CompleteEvent.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Windows;
using WLSDWriter.Text;
using WLSDManagerLib.WLSDCard;

namespace WLSDWriter.Pages {
    /// <summary>
    /// Writing.xaml の相互作用ロジック
    /// </summary>
    public partial class Writing : System.Windows.Controls.Page {
        /// <summary>
        /// CreateFile signals failure with -1, not zero, so the handle is compared against this
        /// value.
        /// </summary>
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Input buffer for IOCTL_STORAGE_MEDIA_REMOVAL: a single byte, where zero allows the
        /// medium to be removed.
        /// </summary>
        private struct PREVENT_MEDIA_REMOVAL {
            public Byte PreventMediaRemoval;
        }
        private static class IOControl {
            public static readonly uint IOCTL_SCSI_BASE = FILE_DEVICE_CONTROLLER;
            public const uint FILE_ANY_ACCESS = 0;
            public const uint FILE_SPECIAL_ACCESS = FILE_ANY_ACCESS;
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
            /// <summary>
            /// Static readonly fields are initialised in textual order. Each base (IOCTL_SCSI_BASE,
            /// FSCTL_BASE, IOCTL_STORAGE_BASE) must stay above the codes built from it, or those
            /// codes would be computed from 0.
            /// </summary>
            public static readonly uint IOCTL_SCSI_PASS_THROUGH_DIRECT = CTL_CODE(IOCTL_SCSI_BASE, 0x0405, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);
            public static readonly uint FSCTL_BASE = FILE_DEVICE_FILE_SYSTEM;
            public static readonly uint FSCTL_LOCK_VOLUME = CTL_CODE(FSCTL_BASE, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);
            public static readonly uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FSCTL_BASE, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);
            public static readonly uint IOCTL_STORAGE_BASE = FILE_DEVICE_MASS_STORAGE;
            public static readonly uint IOCTL_STORAGE_CHECK_VERIFY = CTL_CODE(IOCTL_STORAGE_BASE, 0x0200, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(IOCTL_STORAGE_BASE, 0x0201, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0202, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_LOAD_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x0203, METHOD_BUFFERED, FILE_READ_ACCESS);

            /// <summary>
            /// Packs the device type into bits 16 and up, the access into bits 14–15, the function
            /// into bits 2–13 and the method into bits 0–1. For example, FSCTL_LOCK_VOLUME =
            /// (9&lt;&lt;16)|(0&lt;&lt;14)|(6&lt;&lt;2)|0 = 0x90018, and IOCTL_STORAGE_EJECT_MEDIA
            /// = (0x2d&lt;&lt;16)|(1&lt;&lt;14)|(0x202&lt;&lt;2) = 0x2D4808.
            /// </summary>
            private static uint CTL_CODE(uint t, uint f, uint m, uint a) { return (t << 16) | (a << 14) | (f << 2) | (m); }

            [DllImport("kernel32", SetLastError = true)]
            public static unsafe extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);
            /// <summary>
            /// Sends a control code with no input or output buffer and discards the byte count. A
            /// false result leaves the Win32 error readable through Marshal.GetLastWin32Error.
            /// </summary>
            public static unsafe bool IOCtl(IntPtr hDevice, uint dwIoControlCode) { uint r; return DeviceIoControl(hDevice, dwIoControlCode, null, 0, null, 0, out r, IntPtr.Zero); }
        }
        /// <summary>
        /// A new worker is created on each Write.
        /// </summary>
        BackgroundWorker _Worker;
        /// <summary>
        /// _Completed invokes this without a null check, so a handler must be attached before the
        /// work finishes.
        /// </summary>
        public event CompleteEventHandler CompleteEvent;
        /// <summary>
        /// Set to true only as the last step of _DoWork. Any exception thrown earlier leaves it
        /// false, and _Completed then shows the error text.
        /// </summary>
        bool _IsSuccess = false;
        public delegate void CompleteEventHandler(bool isSuccess, object sender, EventArgs e);
        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        const uint FILE_SHARE_READ = 0x00000001;
        const uint FILE_SHARE_WRITE = 0x00000002;
        const uint OPEN_EXISTING = 3;
        public Writing() {
            InitializeComponent();
        }
        # region メソッド

        /// <summary>
        /// Must be called on the UI thread. BackgroundWorker raises ProgressChanged and
        /// RunWorkerCompleted through the context that was current at RunWorkerAsync, and those
        /// handlers touch controls.
        /// </summary>
        public void Write() {
            this._Worker = new System.ComponentModel.BackgroundWorker();
            this._Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this._DoWork);
            this._Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._ProgressChanged);
            this._Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._Completed);
            writingProgressBar.Visibility = Visibility.Visible;
            this._Worker.WorkerReportsProgress = true;
            this._Worker.WorkerSupportsCancellation = true;
            this._Worker.RunWorkerAsync();
        }
        /// <summary>
        /// ドライブへのWLSDの書き込み
        /// </summary>
        private void _DoWork(object sender, DoWorkEventArgs e) {
            // Runs on the worker thread and reaches the UI only through ReportProgress.
            this._Worker.ReportProgress(1);
            // Takes the first 16 of the 32 hex digits of a new GUID ("N" format has no hyphens),
            // so each write gets a new value. It is stored in the spec before the Configuration is
            // built, so the CONFIG file carries it.
            string appInfo = System.Guid.NewGuid().ToString("N").Substring(0, 16);
            this.CardSpec.WLSDCardSetting.CONFIG.APPINFO = appInfo;
            this._Worker.ReportProgress(10);
            WLSDWriter.Text.Configuration c = new Configuration(this.CardSpec);
            this._Worker.ReportProgress(20);
            // Configuration.Save writes CONFIG and the .INI/.TXT files here and puts ESP_SD into
            // this folder's parent, the drive root.
            string write_dir = Drive + @"\SD_WLAN";
            if (!System.IO.Directory.Exists(write_dir))       
                System.IO.Directory.CreateDirectory(write_dir);
            System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(write_dir);
            dInfo.Attributes = dInfo.Attributes | System.IO.FileAttributes.Hidden;
            this._Worker.ReportProgress(40);
            if (System.IO.File.Exists(write_dir + @"\CONFIG")) {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(write_dir + @"\CONFIG");
                fInfo.Attributes = fInfo.Attributes & ~System.IO.FileAttributes.Hidden;
            }
            this._Worker.ReportProgress(50);
            c.Save(write_dir);
            this._Worker.ReportProgress(60);
            // The key is captured here and written back at the end, so the documents-folder save
            // uses this value even if the card-side save changes APPNETWORKKEY.
            string appNetworkKey = this.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            string f = write_dir + @"\" + this.CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            this.CardSpec.Save(f);
            this._Worker.ReportProgress(70);
            // CONFIG is written visible by Configuration.Save and is hidden again here.
            System.IO.FileInfo fInfoConfig = new System.IO.FileInfo(write_dir + @"\CONFIG");
            fInfoConfig.Attributes = fInfoConfig.Attributes | System.IO.FileAttributes.Hidden;
            this._Worker.ReportProgress(80);
            // Files come from an SD_WLAN folder beside the entry executable. GetFiles is not
            // recursive, so subfolders are not copied, and existing files on the card are
            // overwritten. If the folder is missing, DirectoryNotFoundException ends the work as a
            // failure.
            string sdSourceDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\SD_WLAN";
            string[] files = System.IO.Directory.GetFiles(sdSourceDir);
            for (int i = 0; i < files.Length; i++) {
                string sourcePath = files[i];
                string fileName = Path.GetFileName(sourcePath);
                string destPath = Path.Combine(write_dir, fileName);
                File.Copy(sourcePath, destPath, true);
            }

            this._Worker.ReportProgress(90);
            System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(this.Drive);
            // Only removable drives are ejected; Open would throw NotSupportedException for a
            // fixed drive.
            if (driveInfo.DriveType == System.IO.DriveType.Removable) {
                Eject(driveInfo);
            }
            this._Worker.ReportProgress(100);
            this.CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = appNetworkKey;
            // Reached only when every earlier step succeeded, since any exception ends _DoWork.
            // The spec is saved under CurrentDocFolder\CardSpecFolder, named by MAC address.
            string card_path = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + this.CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            this.CardSpec.Save(card_path);
            this.CardSettings.changePropertyWrite(this.CardSpec.WLSDMonitorSetting.MacAddress,true);
            _IsSuccess = true;
        }

        private void _ProgressChanged(object sender, ProgressChangedEventArgs e) {
            this.writingProgressBar.Value = e.ProgressPercentage;
        }
        /// <summary>完了イベントハンドラ</summary>
        private void _Completed(object sender, RunWorkerCompletedEventArgs e) {
            // An exception from _DoWork arrives here in e.Error with _IsSuccess still false, so
            // every failure shows the same error text.
            if (!this._IsSuccess) {
                this.errorTextBlock.Visibility = Visibility.Visible;
            }
            else {
                this.completeTextBlock.Visibility = Visibility.Visible;
            }
            this.CompleteEvent(this._IsSuccess, this, new System.EventArgs());
        }

        /// <summary>
        /// Lock, dismount, allow removal, eject — each step depends on the one before it. The lock
        /// is tried up to 20 times, one second apart, so it waits about 20 seconds before reporting
        /// the device as busy. The using block closes the volume handle even when a step throws.
        /// </summary>
        private unsafe void Eject(System.IO.DriveInfo driveInfo) {
            using (SafeFileHandle device = Open(driveInfo, false)) {
                bool isLocked = false;
                for (int i = 0; i < 20; i++) {
                    if (IOControl.IOCtl(device.DangerousGetHandle(), IOControl.FSCTL_LOCK_VOLUME)) { isLocked = true; break; }
                    System.Threading.Thread.Sleep(1000);
                }
                if (!isLocked) throw new System.IO.IOException("デバイスがビジー状態です");
                if (!IOControl.IOCtl(device.DangerousGetHandle(), IOControl.FSCTL_DISMOUNT_VOLUME)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                uint written;
                PREVENT_MEDIA_REMOVAL removalSetting = new PREVENT_MEDIA_REMOVAL();
                removalSetting.PreventMediaRemoval = 0;
                // The struct is a local on the stack, so its address can be passed directly.
                // PreventMediaRemoval = 0 clears any removal lock before the eject.
                if (!IOControl.DeviceIoControl(device.DangerousGetHandle(), IOControl.IOCTL_STORAGE_MEDIA_REMOVAL, &removalSetting, (uint)Marshal.SizeOf(typeof(PREVENT_MEDIA_REMOVAL)), null, 0, out written, IntPtr.Zero)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                if (!IOControl.IOCtl(device.DangerousGetHandle(), IOControl.IOCTL_STORAGE_EJECT_MEDIA)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }

        }
        /// <summary>
        /// CD-ROM drives get read access and removable drives get read/write; accessWrite therefore
        /// only changes the CD-ROM case. "\\.\E:" opens the volume itself rather than a file on it,
        /// and drive.Name[0] supplies the letter. Read/write sharing keeps other open handles from
        /// blocking the open.
        /// </summary>
        private static SafeFileHandle Open(System.IO.DriveInfo drive, bool accessWrite) {
            uint access;
            if (drive.DriveType == System.IO.DriveType.CDRom)
                access = GENERIC_READ;
            else if (drive.DriveType == System.IO.DriveType.Removable)
                access = GENERIC_READ | GENERIC_WRITE;
            else
                throw new NotSupportedException("リムーバブルドライブではありません");
            if (accessWrite) access |= GENERIC_WRITE;
            IntPtr h = CreateFile("\\\\.\\" + drive.Name[0] + ":", access, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if (h == INVALID_HANDLE_VALUE) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            // ownsHandle true makes disposing the SafeFileHandle close the native handle.
            return new SafeFileHandle(h, true);
        }
        # endregion
        # region Win32アンマネージAPI
        [DllImport("kernel32", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private extern static IntPtr CreateFile(string lpFIleName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);
        # endregion
        # region フィールド、プロパティ定義

        /// <summary>
        /// Used both as a DriveInfo argument and as a path prefix for SD_WLAN.
        /// </summary>
        public string Drive { get; set; }
        public WLSDManagerLib.WLSDCard.WLSDCardSpec CardSpec { get; set; }
        public WLSDCardSettings CardSettings { get; set; }
      
        # endregion
    }
}
