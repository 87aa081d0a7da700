/*
 * Builds the list of ready drives shown in the drive combo box and rebuilds it on request. _Init
 * runs at construction and whenever the trailing update entry is picked. It fills the static
 * DriveList with one Drive per ready logical drive, carrying its DriveInfo, small shell icon and a
 * label with free space. It then appends the update entry and binds the list as the combo box
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WLSDEyeSpecialWriter.Tools;
using Drawing = System.Drawing;
using Interop = System.Windows.Interop;

namespace WLSDEyeSpecialWriter.Pages
{
	// <summary>
	// ドライブを選択させるページです。
	// </summary>
	public partial class SelectDrive : Page
	{

		// <summary>
		// ドライブのリスト。
		// </summary>
		public static List<Drive> DriveList { get; set; }


		// <summary>
		// ドライブを選択させるページのコンストラクター。
		// </summary>
		public SelectDrive()
		{
			InitializeComponent();
			_Init();
		}


		// <summary>
		// ドライブ選択コンボボックスで更新された時に実行されます。
		// </summary>
		private void driveComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var driveComboBox = (ComboBox)sender;
			var select = (Drive)driveComboBox.SelectedItem;
			if (select == null)
			{
				return;
			}
			// The update entry is recognised by its Text alone, compared with the Update resource
			// string.
			if (select.Text == Properties.Resources.Update)
			{
				_Init();
			}
		}

		// <summary>
		// ドライブを取得し、UIにセットする。
		// </summary>
		private void _Init()
		{
			// A new list replaces the old one, and because DriveList is static every SelectDrive
			// instance sees the latest one.
			DriveList = new List<Drive>();

			WindowsShellAPI.SHFILEINFO shif = new WindowsShellAPI.SHFILEINFO();
			string[] rootDrives = Environment.GetLogicalDrives();
			foreach (var letter in rootDrives)
			{
				var info = new DriveInfo(letter);
				// Drives that are not ready, such as an empty card slot, are skipped, since
				// reading their space or label would throw.
				if (info.IsReady)
				{
					// The text shows free space, not total size.
					var capacity = _FormatSize(info.TotalFreeSpace);
					WindowsShellAPI.SHGetFileInfo(letter, 0, out shif,
							    (uint)Marshal.SizeOf(typeof(WindowsShellAPI.SHFILEINFO)),
							    WindowsShellAPI.SHGFI.SHGFI_ICON |
							    WindowsShellAPI.SHGFI.SHGFI_SMALLICON);
					var icon = Drawing.Icon.FromHandle(shif.hIcon);

					string name = string.Empty;
					name = info.VolumeLabel;
					// With no volume label, the shell's type name for the drive is used instead,
					// trimmed of padding.
					if (name == "")
					{
						WindowsShellAPI.SHGetFileInfo(letter, 0, out shif,
							(uint)Marshal.SizeOf(shif),
							WindowsShellAPI.SHGFI.SHGFI_TYPENAME);
						name = shif.szTypeName.Trim();
					}
					// Example: a drive labelled LABEL at E:\ with 1610612736 free bytes gets the
					// text "LABEL(E:) 1.5 GB" followed by the Capacity resource text.
					DriveList.Add(new Drive
					{
						Info = info,
						Icon = Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
						Text = $"{name}({info.Name.Replace("\\", "")}) {capacity} {Properties.Resources.Capacity}"
					});
				}
			}
			// The update entry has null Info and Icon and always sits last in the list.
			DriveList.Add(new Drive { Info = null, Icon = null, Text = Properties.Resources.Update });
			driveComboBox.ItemsSource = DriveList;
		}

		/// <summary>
		/// Picks the largest binary unit the amount reaches, divides by it and rounds to two
		/// decimals. For example, 1536 gives "1.5 KB" and 5368709120 gives "5 GB". Values under
		/// 1024, including zero and negatives, print as plain bytes such as "512 B".
		/// </summary>
		public string _FormatSize(Int64 amt)
		{
			if (amt >= System.Math.Pow(2, 80))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 70), 2) + " YB";
			}
			else if (amt >= System.Math.Pow(2, 70))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 70), 2) + " ZB";
			}
			else if (amt >= System.Math.Pow(2, 60))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 60), 2) + " EB";
			}
			else if (amt >= System.Math.Pow(2, 50))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 50), 2) + " PB";
			}
			else if (amt >= System.Math.Pow(2, 40))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 40), 2) + " TB";
			}
			else if (amt >= System.Math.Pow(2, 30))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 30), 2) + " GB";
			}
			else if (amt >= System.Math.Pow(2, 20))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 20), 2) + " MB";
			}
			else if (amt >= System.Math.Pow(2, 10))
			{
				return System.Math.Round(amt / System.Math.Pow(2, 10), 2) + " KB";
			}
			else
			{
				return amt + " B";
			}
		}

	}


	/// <summary>
	/// One combo box item; Info is null only for the update entry.
	/// </summary>
	public class Drive
	{
		public DriveInfo Info { get; set; }
		public ImageSource Icon { get; set; }
		public string Text { get; set; }
	}


}
