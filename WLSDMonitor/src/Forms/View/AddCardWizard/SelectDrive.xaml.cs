/*
 * Fills the wizard's drive combo box with one entry for each logical drive that is ready, showing
 * a small shell icon, a name and the free space, followed by a final refresh entry. _Init builds
 * the list and assigns it as ItemsSource. Choosing the refresh entry calls _Init again, which
 * rebuilds the list so it reflects drives added or removed since. The list is kept in a static
 * property, so all instances share it and each rebuild replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WLSDMonitor.Tools;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public partial class SelectDrive
    {
        public static List<Drive> DriveList { get; set; }

        public SelectDrive()
        {
            InitializeComponent();
            _Init();
        }

        private void driveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected_ = (Drive)((ComboBox)sender).SelectedItem;
            if (selected_ == null) { return; }

            // The refresh entry has no DriveInfo, so it is recognised by its text; selecting it
            // rescans the drives.
            if (selected_.Text == Properties.Resources.UpdateDriveLabelContent) { _Init(); }
        }

        private void _Init()
        {
            DriveList = new List<Drive>();
            var shinfoS = new WindowsShellAPI.SHFILEINFO();
            foreach (var drive_ in Directory.GetLogicalDrives())
            {
                var driveInfo_ = new System.IO.DriveInfo(drive_);
                // Drives that are not ready are skipped, because reading the free space or volume
                // label of such a drive throws.
                if (driveInfo_.IsReady == true)
                {
                    var totalFress_ = this._FormatSize(driveInfo_.TotalFreeSpace);
                    WindowsShellAPI.SHGetFileInfo(drive_, 0, out shinfoS, (uint)Marshal.SizeOf(typeof(WindowsShellAPI.SHFILEINFO)), WindowsShellAPI.SHGFI.SHGFI_ICON | WindowsShellAPI.SHGFI.SHGFI_SMALLICON);
                    System.Drawing.Icon icon_ = System.Drawing.Icon.FromHandle(shinfoS.hIcon);
                    var typeName_ = string.Empty;
                    typeName_ = driveInfo_.VolumeLabel;
                    // When the volume has no label, the shell's type name for the drive is used
                    // instead.
                    if (typeName_ == "")
                    {
                        WindowsShellAPI.SHGetFileInfo(drive_, 0u, out shinfoS, (uint)Marshal.SizeOf(shinfoS), WindowsShellAPI.SHGFI.SHGFI_TYPENAME);
                        typeName_ = shinfoS.szTypeName.Trim();
                    }

                    var addDrive_ = new Drive();
                    addDrive_.Info = driveInfo_;
                    addDrive_.Icon = Imaging.CreateBitmapSourceFromHIcon(icon_.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // Example: a drive labelled DATA at E:\ with 5368709120 bytes free gives
                    // "DATA(E:) 5 GB" followed by the Capacity text.
                    addDrive_.Text = string.Format("{0}({1}) {2} {3}", typeName_, driveInfo_.Name.Replace("\\", ""), totalFress_, Properties.Resources.Capacity);
                    DriveList.Add(addDrive_);
                }
            }

            // Sentinel entry with no drive info or icon, always added last, which the selection
            // handler uses to trigger a rescan.
            DriveList.Add(new Drive() { Info = null, Icon = null, Text = Properties.Resources.UpdateDriveLabelContent });
            driveComboBox.ItemsSource = DriveList;
        }

        /// <summary>
        /// Scales a byte count by the largest power of 1024 it reaches and rounds the result to two
        /// decimals. Example: 1536 is at least 2^10 but below 2^20, so it gives 1536 / 1024 = 1.5,
        /// shown as "1.5 KB". Values below 1024 are shown in plain bytes.
        /// </summary>
        public string _FormatSize(long amt)
        {
            if (amt >= Math.Pow(2, 80)) { return Math.Round((amt / Math.Pow(2, 70)), 2).ToString() + " YB"; }
            if (amt >= Math.Pow(2, 70)) { return Math.Round((amt / Math.Pow(2, 70)), 2).ToString() + " ZB"; }
            if (amt >= Math.Pow(2, 60)) { return Math.Round((amt / Math.Pow(2, 60)), 2).ToString() + " EB"; }
            if (amt >= Math.Pow(2, 50)) { return Math.Round((amt / Math.Pow(2, 50)), 2).ToString() + " PB"; }
            if (amt >= Math.Pow(2, 40)) { return Math.Round((amt / Math.Pow(2, 40)), 2).ToString() + " TB"; }
            if (amt >= Math.Pow(2, 30)) { return Math.Round((amt / Math.Pow(2, 30)), 2).ToString() + " GB"; }
            if (amt >= Math.Pow(2, 20)) { return Math.Round((amt / Math.Pow(2, 20)), 2).ToString() + " MB"; }
            if (amt >= Math.Pow(2, 10)) { return Math.Round((amt / Math.Pow(2, 10)), 2).ToString() + " KB"; }
            return amt.ToString() + " B";
        }
    }

    public class Drive
    {
        public DriveInfo Info { get; set; }
        public ImageSource Icon { get; set; }
        public string Text { get; set; }
    }
}
