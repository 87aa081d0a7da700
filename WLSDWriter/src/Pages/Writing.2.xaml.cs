/*
 * Writes a card's configuration to a chosen drive on a BackgroundWorker and reports progress to a
 * progress bar. Callers set Drive, CardSpec and CardSettings, then call Write. _DoWork puts a new
 * random APPINFO into the spec and writes the configuration files through Text.Configuration into
 * a hidden SD_WLAN folder. It then saves the spec there as XML, copies the files from the SD_WLAN
 * folder next to the executable, and ejects a removable drive through DeviceIoControl. Finally it
 * saves the spec again under WLSDDefine.CurrentDocFolder and calls
 * CardSettings.changePropertyWrite, after which _Completed shows a success or error text and
 * raises CompleteEvent with the outcome.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using WLSDManagerLib.WLSDCard;
using System.Reflection;
using System.Xml.Serialization;

namespace WLSDWriter.Pages {
    public partial class Writing: Page {
        // 書き込みを担当するスレッド
        private BackgroundWorker _Worker;

        //　書き込みの結果
        private bool _IsSuccess;

        // 書き込みメソッドを通知するデリゲート
        public delegate void CompleteEventHandler(bool isSuccess, object sender, EventArgs e);

        // 書き込み完了時に発生するイベント
        public event CompleteEventHandler CompleteEvent;

        // ドライブ名
        public string Drive { get; set; }

        // カード情報
        public WLSDCardSpec CardSpec { get; set; }

        // カード情報
        public WLSDCardSettings CardSettings { get; set; }

        // ネイティブの定数
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        /// <summary>
        /// Win32 access, share and creation values that Open passes to CreateFile.
        /// </summary>
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_READ = 0x00000001;
        private const uint FILE_SHARE_WRITE = 0x00000002;
        private const uint OPEN_EXISTING = 3;
        
        /// <summary>
        /// ネイティブ構造体
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PREVENT_MEDIA_REMOVAL {
            /// <summary>
            /// Eject sets this byte to zero so that the IOCTL_STORAGE_MEDIA_REMOVAL request allows
            /// removal rather than preventing it.
            /// </summary>
            public byte PreventMediaRemoval;
        }

        //ネイティブメソッド
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFile(
            string lpFIleName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        //Drive情報からデバイスIOの制御
        private static class IOControl {
            public const uint FILE_ANY_ACCESS = 0x00000000;
            public const uint FILE_SPECIAL_ACCESS = 0x00000000;
            public const uint FILE_READ_ACCESS = 0x00000001;
            public const uint FILE_WRITE_ACCESS = 0x00000002;

            public const byte SCSI_IOCTL_DATA_OUT = 0;
            public const byte SCSI_IOCTL_DATA_IN = 1;
            public const byte SCSI_IOCTL_DATA_UNSPECIFIED = 2;

            public const uint METHOD_BUFFERED = 0x0;
            public const uint METHOD_IN_DIRECT = 0x1;
            public const uint METHOD_OUT_DIRECT = 0x2;
            public const uint METHOD_NEITHER = 0x3;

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
            /// Packs the device type into bits 16 and up, the access into bits 14 and 15, the
            /// function into bits 2 to 13 and the method into bits 0 and 1. For example,
            /// IOCTL_STORAGE_MEDIA_REMOVAL is (0x2D&lt;&lt;16)|(1&lt;&lt;14)|(0x201&lt;&lt;2)|0,
            /// which is 0x2D4804.
            /// </summary>
            private static uint CTL_CODE(uint t, uint f, uint m, uint a) {
                return ((t << 16) | (a << 14) | (f << 2) | (m));
            }

            // uint = unsigned int
            public static readonly uint IOCTL_SCSI_BASE = 0x00000004;
            /// <summary>
            /// These static readonly fields are initialised in declaration order. Each base
            /// therefore has to stay above the codes built from it, or CTL_CODE would receive zero
            /// as the device type.
            /// </summary>
            public static readonly uint IOCTL_SCSI_PASS_THROUGH_DIRECT = CTL_CODE(IOCTL_SCSI_BASE, 0x0405, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);

            public static readonly uint FSCTL_BASE = 0x00000009;
            public static readonly uint FSCTL_LOCK_VOLUME = CTL_CODE(FSCTL_BASE, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);  // value 0x00090018
            public static readonly uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FSCTL_BASE, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);  // value 0x00090020

            public static readonly uint IOCTL_STORAGE_BASE = 0x0000002d;
            public static readonly uint IOCTL_STORAGE_CHECK_VERIFY = CTL_CODE(IOCTL_STORAGE_BASE, 0x200, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(IOCTL_STORAGE_BASE, 0x201, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x202, METHOD_BUFFERED, FILE_READ_ACCESS);
            public static readonly uint IOCTL_STORAGE_LOAD_MEDIA = CTL_CODE(IOCTL_STORAGE_BASE, 0x203, METHOD_BUFFERED, FILE_READ_ACCESS);

            /// <summary>
            /// Sends a control code that takes no input or output buffer and returns
            /// DeviceIoControl's success flag. The returned byte count is discarded.
            /// </summary>
            public static unsafe bool IOCtl(IntPtr hDevice, uint dwIoControlCode) {
                uint returned;
                return DeviceIoControl(
                    hDevice,
                    dwIoControlCode,
                    null,
                    0,
                    null,
                    0,
                    out returned,
                    IntPtr.Zero);
            }
        }

        public Writing() {
            InitializeComponent();
        }

        /// <summary>
        /// 書き込みを行う
        /// </summary>
        public void Write() {
            // スレッドのインスタンスを生成
            _IsSuccess = false;
            // Each call creates a new worker with freshly attached handlers and resets _IsSuccess,
            // so a later Write starts from a clean state.
            _Worker = new System.ComponentModel.BackgroundWorker();
            _Worker.DoWork += _DoWork;
            _Worker.ProgressChanged += _ProgressChanged;
            _Worker.RunWorkerCompleted += _Completed;

            // プログレスバーを表示
            writingProgressBar.Visibility = Visibility.Visible;

            // オプションを設定
            _Worker.WorkerReportsProgress = true;
            _Worker.WorkerSupportsCancellation = true;

            // スレッドを実行
            _Worker.RunWorkerAsync();
        }

        //　スレッドの処理
        private void _DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            // 進捗度(1%)
            _Worker.ReportProgress(1);

            // ランダムな16進数を生成
            var rand = Guid.NewGuid().ToString("N").Substring(0, 16);
            // Guid format "N" yields 32 hex digits, of which the first 16 are kept. The value is
            // stored in the spec before Configuration reads it, so the APPINFO line in CONFIG
            // carries it.
            CardSpec.WLSDCardSetting.CONFIG.APPINFO = rand;

            // 進捗度(10%)
            _Worker.ReportProgress(10);

            // Configのインスタンスを生成
            var configSetting = new Text.Configuration(CardSpec);

            // 進捗度(20%)
            _Worker.ReportProgress(20);

            // 書き込み先のフォルダがなければ作る
            var writingFolder = Drive + "\\SD_WLAN";
            // CreateDirectory does not fail when the folder already exists, so this check only
            // skips a call that would do nothing.
            if (!System.IO.Directory.Exists(writingFolder)) {
                System.IO.Directory.CreateDirectory(writingFolder);
            }

            // 隠し属性を付ける
            var wlsdDirInfo = new DirectoryInfo(writingFolder);
            // Hidden is OR-ed onto the folder's current attributes, so any other attributes it has
            // are kept.
            wlsdDirInfo.Attributes |= FileAttributes.Hidden;

            // 進捗度(40%)
            _Worker.ReportProgress(40);
            
            // 読み取り専用にしていると書き込めない
            if (File.Exists(writingFolder + "\\CONFIG")) {
                var file = new System.IO.FileInfo(writingFolder + "\\CONFIG");
                // A read-only CONFIG would make the overwrite fail, and Save would pass that
                // failure on.
                file.Attributes &= ~FileAttributes.ReadOnly;
            }

            // 進捗度(50%)
            _Worker.ReportProgress(50);

            // CONFIGの作成
            configSetting.Save(writingFolder);

            // 進捗度(60%)
            _Worker.ReportProgress(60);

            //ネットワークキーを保存
            var networkKey = CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;

            // CONFIGXMLファイルの作成
            var cardSpecPath = writingFolder + "\\" + CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            // The XML file is named after the card's MacAddress, so each card gets its own file
            // inside SD_WLAN.
            CardSpec.Save(cardSpecPath);

            // 進捗度(70%)
            _Worker.ReportProgress(70);

            // 隠し属性を付ける
            var conf = new System.IO.FileInfo(writingFolder + "\\CONFIG");
            // CONFIG is hidden only after Configuration.Save, because Save clears Hidden on an
            // existing file before rewriting it and writes CONFIG without that attribute.
            conf.Attributes |= FileAttributes.Hidden;

            // 進捗度(80%)
            _Worker.ReportProgress(80);

            //実行フォルダのSD_WLANにあるファイルを書き込み先にコピーする
            String executePath = Assembly.GetEntryAssembly().Location; //実行時のパスを取得
            String exectueDir = System.IO.Path.GetDirectoryName(executePath); //実行フォルダを取得

            // GetFiles throws if the SD_WLAN folder next to the executable is missing, and that
            // exception ends the write as a failure.
            var entries = System.IO.Directory.GetFiles(exectueDir + "\\SD_WLAN");

            // Only the top-level files of that folder are copied. Subfolders are not included, and
            // a file of the same name on the drive is overwritten.
            foreach (var entry in entries) {
                var entryName = System.IO.Path.GetFileName(entry);

                // コピー先
                var destinationFilePath = System.IO.Path.Combine(writingFolder, entryName);

                System.IO.File.Copy(entry, destinationFilePath, true);
            }

            // 進捗度(90%)
            _Worker.ReportProgress(90);

            // Removeの場合はアンマウント
            var di = new System.IO.DriveInfo(Drive);
            // Open accepts only CD-ROM and removable drives, so this check keeps a fixed drive
            // from reaching Eject and failing the whole write.
            if (di.DriveType == System.IO.DriveType.Removable) Eject(di);

            // 進捗度(100%)
            _Worker.ReportProgress(100);

            //ネットキーを保存した変数に戻す
            CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
            // APPNETWORKKEY is first set back to the value read before the card files were
            // written. The spec is then saved a second time under
            // WLSDDefine.CurrentDocFolder\CardSpecFolder, using the same MacAddress file name.
            var destFile= WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            CardSpec.Save(destFile);
            // _IsSuccess becomes true only if every step above finishes. Any exception ends
            // _DoWork early, the worker still raises RunWorkerCompleted, and the false flag makes
            // _Completed show the error text.
            CardSettings.changePropertyWrite(CardSpec.WLSDMonitorSetting.MacAddress, true);

            // 書き込み成功
            _IsSuccess = true;
        }

        /// <summary>
        /// 進捗度の変更時に実行する処理
        /// </summary>
        private void _ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            // プログレスバーを変更
            writingProgressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// スレッド完了時の呼ばれる処理
        /// </summary>
        private void _Completed(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            // 書き込みが成功した場合
            if (_IsSuccess) {
                // 成功した時のメッセージを表示
                completeTextBlock.Visibility = Visibility.Visible;
            } else {
                // エラーメッセージを表示
                errorTextBlock.Visibility = Visibility.Visible;
            }

            // 書き込みの終了を通知
            CompleteEvent(_IsSuccess, this, new EventArgs());
        }

        /// <summary>
        /// 取り出し
        /// </summary>
        /// <param name="driveInfo">ドライブ名</param>
        private unsafe void Eject(DriveInfo driveInfo) {
            // DriveInfo → SafeFileHanldeに変換
            using (SafeFileHandle hVolume = Open(driveInfo, false)) {
                // ロックを試行  
                bool locked = false;
                // Locking is tried up to 20 times, one second apart, so a busy volume can delay
                // the write by about 20 seconds before IOException is thrown.
                for (int i = 0; i < 20; i++) {
                    // The raw handle stays valid for every call here because the using block keeps
                    // hVolume open until ejection finishes or an exception leaves the block.
                    if (IOControl.IOCtl(hVolume.DangerousGetHandle(), IOControl.FSCTL_LOCK_VOLUME)) {
                        locked = true;
                        break;
                    }

                    Thread.Sleep(1000);
                }

                // ロックに失敗した場合は終了
                if (!locked) throw new IOException("デバイスがビジー状態です");

                // アンマウント
                if (!IOControl.IOCtl(hVolume.DangerousGetHandle(), IOControl.FSCTL_DISMOUNT_VOLUME))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                // 取り外し許諾モードに設定
                uint bytesReturned;
                // The struct is a local on the stack, so its address can be passed to
                // DeviceIoControl without pinning.
                PREVENT_MEDIA_REMOVAL pmr;
                pmr.PreventMediaRemoval = 0;

                // The steps run in a fixed order: lock, dismount, allow removal, then eject. Each
                // step after the lock throws Win32Exception with the last Win32 error if it fails,
                // and the using block closes the handle either way.
                if (!IOControl.DeviceIoControl(
                    hVolume.DangerousGetHandle(),
                    IOControl.IOCTL_STORAGE_MEDIA_REMOVAL,
                    &pmr, (uint)Marshal.SizeOf(typeof(PREVENT_MEDIA_REMOVAL)),
                    null, 0,
                    out bytesReturned,
                    IntPtr.Zero))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                // 取り出し
                if (!IOControl.IOCtl(hVolume.DangerousGetHandle(), IOControl.IOCTL_STORAGE_EJECT_MEDIA))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// ドライブのオープン
        /// DriveInfo → SafeFileHanldeに変換
        /// </summary>
        /// <param name="drive">ドライブ名</param>
        private static SafeFileHandle Open(DriveInfo drive, bool accessWrite) {
            // CD-ROM drives get read access, removable drives get read and write access, and any
            // other type throws NotSupportedException. For drive name "E:\" the device path
            // becomes \\.\E:, which opens the volume itself rather than a file on it.
            uint access;

            // ドライブのアクセス権
            if (drive.DriveType == DriveType.CDRom) access = GENERIC_READ;
            else if (drive.DriveType == DriveType.Removable) access = GENERIC_READ | GENERIC_WRITE;
            else throw new System.NotSupportedException("リムーバブルドライブではありません");

            if (accessWrite) access |= GENERIC_WRITE;

            // ハンドルの取得
            IntPtr handle = CreateFile(
                string.Format(@"\\.\{0}:", drive.Name[0]),
                access,
                FILE_SHARE_READ | FILE_SHARE_WRITE,
                IntPtr.Zero,
                OPEN_EXISTING,
                0,
                IntPtr.Zero);

            // ハンドルが取得できない場合は処理を抜ける
            if (handle == INVALID_HANDLE_VALUE) {
                // CreateFile signals failure with INVALID_HANDLE_VALUE rather than zero. The error
                // is read straight away, and SetLastError on the import keeps it available.
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }

            // ownsHandle is true, so disposing the SafeFileHandle closes the native handle, which
            // Eject's using block relies on.
            return new SafeFileHandle(handle, true);
        }
    }
}
