/*
 * Fills a combo box with each ready logical drive, showing its shell icon, a label and its free
 * space. The list ends with an entry that rebuilds it when selected. _Init builds the static
 * DriveList from scratch and sets it as the combo box's item source; the constructor calls it
 * once, and the selection handler calls it again whenever the refresh entry is chosen. _FormatSize
 * turns a byte count into a two-decimal figure in binary units.
 */
namespace WLSDMonitor.Forms.View.AddCardWizard
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using System.IO;
    using WLSDMonitor.Tools;

    /// <summary>
    /// SelectDrive.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectDrive : Page
    {
        /// <summary>
        /// Static, so the list built by the latest _Init is shared by every instance of the page;
        /// each rebuild replaces it with a new list.
        /// </summary>
        public static List<Drive> DriveList { get; set; }

        /// <summary>
        /// SelectDriveのコンストラクタ
        /// </summary>
        public SelectDrive()
        {
            InitializeComponent();
            _Init();
        }

        /// <summary>
        /// ドライブ選択コンボボックスの選択変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void driveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var drive = (Drive)((ComboBox)sender).SelectedItem;

            // With nothing selected there is nothing to do.
            if(drive == null)
            {
                return;
            }

            // The refresh entry is recognised only by its text, which matches the entry added at
            // the end of _Init.
            if (drive.Text == Properties.Resources.UpdateDriveLabelContent)
            {
                _Init();
            }
        }

        private void _Init()
        {
            DriveList = new List<Drive>();

            WindowsShellAPI.SHFILEINFO shinfo = new WindowsShellAPI.SHFILEINFO();

            string[] drives = Directory.GetLogicalDrives();

            foreach (string drive in drives)
            {
                DriveInfo di = new DriveInfo(drive);

                // Drives that are not ready, such as a removable drive with no media, are left
                // out, since TotalFreeSpace and VolumeLabel would throw on them.
                if (di.IsReady)
                {
                    var size = _FormatSize(di.TotalFreeSpace);

                    IntPtr res = WindowsShellAPI.SHGetFileInfo(
                                                drive,
                                                0,
                                                out shinfo,
                                                (uint)Marshal.SizeOf(typeof(WindowsShellAPI.SHFILEINFO)),
                                                WindowsShellAPI.SHGFI.SHGFI_ICON
                                                | WindowsShellAPI.SHGFI.SHGFI_SMALLICON);

                    Icon icon = Icon.FromHandle(shinfo.hIcon);

                    var type = string.Empty;

                    // The volume label is preferred; when it is empty, the shell's type name for
                    // the drive is used instead.
                    type = di.VolumeLabel;

                    if (type == "")
                    {
                        WindowsShellAPI.SHGFI flag = WindowsShellAPI.SHGFI.SHGFI_TYPENAME;
                        IntPtr hSuccess = WindowsShellAPI.SHGetFileInfo(drive, 0, out shinfo, (uint)Marshal.SizeOf(shinfo), flag);
                        type = Convert.ToString(shinfo.szTypeName.Trim());
                    }

                    // For example, label "DATA", name "E:\" and 3758096384 free bytes give
                    // "DATA(E:) 3.5 GB" followed by the Capacity resource.
                    DriveList.Add(new Drive()
                    {
                        Info = di,
                        Icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
                        Text = $"{type}({di.Name.Replace("\\", "")}) {size} {Properties.Resources.Capacity}"
                    });
                }
            }

            // The refresh entry, always last, has no Info or Icon, so users of DriveList must
            // allow for a null Info.
            DriveList.Add(new Drive()
            {
                Info = null,
                Icon = null,
                Text = WLSDMonitor.Properties.Resources.UpdateDriveLabelContent
            });

            driveComboBox.ItemsSource = DriveList;
        }

        /// <summary>
        /// Picks the largest power-of-two unit the amount reaches and rounds to two decimals; 1536
        /// gives "1.5 KB" and 500 gives "500 B".
        /// </summary>
        public string _FormatSize(long amt)
        {
            if (amt >= Math.Pow(2, 80))
                return Math.Round(amt / Math.Pow(2, 70), 2) + " YB";

            if (amt >= Math.Pow(2, 70))
                return Math.Round(amt / Math.Pow(2, 70), 2) + " ZB";

            if (amt >= Math.Pow(2, 60))
                return Math.Round(amt / Math.Pow(2, 60), 2) + " EB";

            if (amt >= Math.Pow(2, 50))
                return Math.Round(amt / Math.Pow(2, 50), 2) + " PB";

            if (amt >= Math.Pow(2, 40))
                return Math.Round(amt / Math.Pow(2, 40), 2) + " TB";

            if (amt >= Math.Pow(2, 30))
                return Math.Round(amt / Math.Pow(2, 30), 2) + " GB";

            if (amt >= Math.Pow(2, 20))
                return Math.Round(amt / Math.Pow(2, 20), 2) + " MB";

            if (amt >= Math.Pow(2, 10))
                return Math.Round(amt / Math.Pow(2, 10), 2) + " KB";

            return amt + " B";
        }
    }
}
