/*
 * Builds the list of ready logical drives that this page's combo box offers as write targets.
 * _Init fills the static DriveList with one Drive per ready drive. Each entry carries its
 * DriveInfo, a small shell icon, and a display text made of the label or type name, the drive
 * letter and the free space formatted by _FormatSize. It then appends an entry whose text is the
 * Update resource and binds the list to the combo box. Choosing that entry calls _Init again, so
 * the list is rebuilt and rebound. Because DriveList is static, every instance of this page shares
 * and replaces the same list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;
using WLSDWriter.Tools;

namespace WLSDWriter.Pages {
    public partial class SelectDrive : Page {
        /// <summary>
        /// Each _Init call assigns a new list rather than clearing the old one, so a reference
        /// taken earlier keeps the previous contents.
        /// </summary>
        public static List<Drive> DriveList { get; set; }

        public SelectDrive() {
            InitializeComponent();

            _Init();
        }

        private void driveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // コンボボックスの選択項目
            var drive = (Drive)((ComboBox)sender).SelectedItem;

            // 選択項目が無い場合，処理を抜ける
            if (drive == null) { return; }

            // The refresh entry is recognised by its text. Selecting it rebuilds and rebinds the
            // whole list, and selecting a real drive needs no handling here.
            if (drive.Text == Properties.Resources.Update) {
                _Init();

                return;
            }
        }

        /// <summary>
        /// ページの初期化
        /// </summary>
        private void _Init() {
            // ドライブのリストを生成
            DriveList = new List<Drive>();

            // フォルダを処理するときのwindowsShellのパラメータ
            WindowsShellAPI.SHFILEINFO shinfo2 = new WindowsShellAPI.SHFILEINFO();

            // ドライブを取得
            string[] drives = Directory.GetLogicalDrives();
            // Drives whose IsReady is false are left out, so they never appear in the list until a
            // later refresh finds them ready.
            foreach (string drive in drives) {
                DriveInfo driveInfo = new DriveInfo(drive);
                //ドライブが準備完了の時だけ動作するように
                if (driveInfo.IsReady) {
                    //空き容量
                    string size = _FormatSize(driveInfo.TotalFreeSpace);
                    //ドライブのアイコンを取得
                    IntPtr ptr1 = WindowsShellAPI.SHGetFileInfo(drive, 0, out shinfo2, (uint)Marshal.SizeOf(typeof(WindowsShellAPI.SHFILEINFO)), WindowsShellAPI.SHGFI.SHGFI_ICON | WindowsShellAPI.SHGFI.SHGFI_SMALLICON);
                    // The same SHFILEINFO is passed as an out argument to the type-name query
                    // below, which assigns it again, so hIcon has to be read here first.
                    Icon icon = Icon.FromHandle(shinfo2.hIcon);
                    string driveType = string.Empty;
                    driveType = driveInfo.VolumeLabel;
                    // An empty volume label falls back to the shell's type name for the drive,
                    // trimmed of surrounding spaces.
                    if (driveType == "") {
                        IntPtr s = WindowsShellAPI.SHGetFileInfo(drive, 0, out shinfo2, (uint)Marshal.SizeOf(shinfo2), WindowsShellAPI.SHGFI.SHGFI_TYPENAME);
                        driveType = Convert.ToString(shinfo2.szTypeName.Trim());
                    }

                    // ドライブのリストに追加
                    DriveList.Add(new Drive() {
                        // ドライブ名を追加
                        Info = driveInfo,

                        // ドライブのアイコンを追加
                        Icon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()),

                        // コンボボックスに表示される文字列
                        Text = string.Format("{0}({1}) {2} {3}", driveType, driveInfo.Name.Replace("\\", ""), size, Properties.Resources.Capacity)
                    });
                }
            }

            // ドライブを更新
            DriveList.Add(new Drive() { Info = null, Icon = null, Text = Properties.Resources.Update });

            // ページをリロード
            driveComboBox.ItemsSource = DriveList;
        }

        /// <summary>
        /// ファイルサイズ表示を整形
        /// </summary>
        /// <param name="amt"></param>
        public string _FormatSize(long amt) {
            // Picks the largest binary unit the byte count reaches, divides by it and rounds to
            // two decimals. For example, 5,368,709,120 bytes is at least 2^30 but below 2^40, so
            // it is shown as 5 GB. Counts below 1024 are shown as plain bytes, and ToString uses
            // the current culture's decimal separator.
            if (amt >= Math.Pow(2, 80)) return Math.Round(amt / Math.Pow(2, 70), 2).ToString() + " YB"; //一目盛りあたり1 Yottabyte = 1,0...0 byte
            else if (amt >= Math.Pow(2, 70)) return Math.Round(amt / Math.Pow(2, 70), 2).ToString() + " ZB"; //一目盛りあたり1 Zettabyte = 1,0...0 byte
            else if (amt >= Math.Pow(2, 60)) return Math.Round(amt / Math.Pow(2, 60), 2).ToString() + " EB"; //一目盛りあたり1 Exabyte = 1,0...0 byte
            //ペタバイト
            else if (amt >= Math.Pow(2, 50)) return Math.Round(amt / Math.Pow(2, 50), 2).ToString() + " PB"; //一目盛りあたり1 Petabyte = 1,0...0 byte
                                                                                                            //テラバイト
            else if (amt >= Math.Pow(2, 40)) return Math.Round(amt / Math.Pow(2, 40), 2).ToString() + " TB"; //一目盛りあたり1 Terabyte = 1,0...0 byte
                                                                                                            //ギガバイト
            else if (amt >= Math.Pow(2, 30)) return Math.Round(amt / Math.Pow(2, 30), 2).ToString() + " GB"; //一目盛りあたり1 Gigabyte = 1,0...0 byte
                                                                                                            //メガバイト
            else if (amt >= Math.Pow(2, 20)) return Math.Round(amt / Math.Pow(2, 20), 2).ToString() + " MB"; //一目盛りあたり1 Megabyte = 1,0...0 byte
                                                                                                            //キロバイト
            else if (amt >= Math.Pow(2, 10)) return Math.Round(amt / Math.Pow(2, 10), 2).ToString() + " KB"; //一目盛りあたり1 Kilobyte = 1,0...0 byte
            else return amt.ToString() + " B";
        }
    }

    /// <summary>
    /// Item type for the drive combo box. The refresh entry has a null Info and Icon and only sets
    /// Text.
    /// </summary>
    public class Drive {
        public DriveInfo Info { get; set; }
        public ImageSource Icon { get; set; }
        public string Text { get; set; }
    }
}
