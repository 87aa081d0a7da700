/*
 * Fills a combo box with the machine's ready drives, each shown with its shell icon, label and
 * free space. An extra "update" entry at the end rebuilds the list when it is chosen. The
 * constructor and the selection handler both call _Init, which replaces the static DriveList and
 * rebinds it. _FormatSize turns byte counts into text using binary units, and Drive is the item
 * type bound to the combo box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WLSDManagerLib.WLSDCard;
using WLSDWriter.Tools;

namespace WLSDWriter.Pages {
    /// <summary>
    /// SelectDrive.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectDrive : System.Windows.Controls.Page {
        #region コンストラクタ
        public SelectDrive() {
            InitializeComponent();
            _Init();
        }
        #endregion
        # region イベント
        /// <summary>選択が変更された時に、ドライブリストを更新するショートカットが選択されていたら更新</summary>
        private void driveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectedItem can be null, for example when the selection is cleared. The early
            // return avoids reading Text from a null item.
            Drive d = (Drive)((ComboBox)sender).SelectedItem;
            if (d == null)
                return;
            // The refresh entry is recognised only by its Text matching the Update resource
            // string; it is also the only item with null Info.
            if (d.Text == Properties.Resources.Update)
                _Init();
        }
        # endregion
        # region メソッド
        /// <summary>ドロップダウンリストの初期化</summary>
        private void _Init() {
            // A new list is built on each call, so entries never pile up across refreshes. Because
            // the property is static, every SelectDrive instance sees the list built last.
            DriveList = new List<Drive>();
            WindowsShellAPI.SHFILEINFO shfileinfo = new WindowsShellAPI.SHFILEINFO();
            // GetLogicalDrives returns roots such as "E:\". Drives that are not ready are skipped,
            // because reading TotalFreeSpace or VolumeLabel on them throws IOException.
            foreach (string name in System.IO.Directory.GetLogicalDrives()) {
                System.IO.DriveInfo drive = new System.IO.DriveInfo(name);
                if (drive.IsReady) {
                    string totalFreeSpace = _FormatSize(drive.TotalFreeSpace);
                    // SHGFI_ICON together with SHGFI_SMALLICON makes the shell put a small-icon
                    // handle for the drive root into hIcon.
                    WindowsShellAPI.SHGetFileInfo(name, 0, out shfileinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(WindowsShellAPI.SHFILEINFO)), WindowsShellAPI.SHGFI.SHGFI_ICON | WindowsShellAPI.SHGFI.SHGFI_SMALLICON);
                    System.Drawing.Icon ic = System.Drawing.Icon.FromHandle(shfileinfo.hIcon);
                    string volumeLabel = string.Empty;
                    volumeLabel = drive.VolumeLabel;
                    // A drive with no volume label is shown by its shell type name instead,
                    // obtained with a second SHGetFileInfo call using SHGFI_TYPENAME. Trim removes
                    // the surrounding whitespace.
                    if (volumeLabel == "") {
                        WindowsShellAPI.SHGetFileInfo(name, 0, out shfileinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf<WindowsShellAPI.SHFILEINFO>(shfileinfo), WindowsShellAPI.SHGFI.SHGFI_TYPENAME);
                        volumeLabel = 
                            shfileinfo.szTypeName.Trim();
                    }
                    // Example: label "DATA", root "E:\" and 1610612736 free bytes give "DATA(E:)
                    // 1.5 GB " followed by the Capacity resource text.
                    DriveList.Add(
                        new Drive() {
                            Info = drive,
                            Icon = Imaging.CreateBitmapSourceFromHIcon(ic.Handle, 
                                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
                            Text = string.Format("{0}({1}) {2} {3}", 
                                volumeLabel, drive.Name.Replace("\\", ""), 
                                totalFreeSpace, Properties.Resources.Capacity)
                        });
                }
            }
            // The update entry always goes last and has null Info and Icon. Any code reading
            // DriveList must allow for the null Info.
            Drive updateItem = new Drive() {
                Info = null,
                Icon = null,
                Text = Properties.Resources.Update
            };

            DriveList.Add(updateItem);
            // Assigning ItemsSource rebinds the combo box, which clears its current selection.
            driveComboBox.ItemsSource = DriveList;
        }
        /// <summary>対象ドライブの表示用文字列を作成</summary>
        public string _FormatSize(long amt) {
            if (amt >= Math.Pow(2, 80))
                return Math.Round(amt / Math.Pow(2, 70), 2).ToString() + " YB";
            if (amt >= Math.Pow(2, 70))
                return Math.Round(amt / Math.Pow(2, 70), 2).ToString() + " ZB";
            if (amt >= Math.Pow(2, 60))
                return Math.Round(amt / Math.Pow(2, 60), 2).ToString() + " EB";
            if (amt >= Math.Pow(2, 50))
                return Math.Round(amt / Math.Pow(2, 50), 2).ToString() + " PB";
            if (amt >= Math.Pow(2, 40))
                return Math.Round(amt / Math.Pow(2, 40), 2).ToString() + " TB";
            if (amt >= Math.Pow(2, 30))
                return Math.Round(amt / Math.Pow(2, 30), 2).ToString() + " GB";
            if (amt >= Math.Pow(2, 20))
                return Math.Round(amt / Math.Pow(2, 20), 2).ToString() + " MB";
            if (amt >= Math.Pow(2, 10))
                return Math.Round(amt / Math.Pow(2, 10), 2).ToString() + " KB";
            return amt.ToString() + " B";
        }
        # endregion
        # region フィールド、プロパティ定義

        /// <summary>
        /// Static and shared by all pages; it is replaced as a whole on each _Init.
        /// </summary>
        public static List<Drive> DriveList { get; set; }

        # endregion
    }
    #region 表示バインディング用のクラス
    /// <summary>
    /// Combo box item. Text is displayed, Icon is the shell icon, and Info is the drive, or null
    /// for the update entry.
    /// </summary>
    public class Drive {
        public System.IO.DriveInfo Info { get; set; }
        public System.Windows.Media.ImageSource Icon { get; set; }
        public string Text { get; set; }
    }
    #endregion
}
