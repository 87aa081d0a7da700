/*
 * Runs a four-page wizard that writes a card's settings to a drive the user picks, then exits with
 * code 0 after a successful write and 1 in every other case. The spec file path comes from the
 * second command-line argument, and optional third and fourth arguments set the window position.
 * Next and Back move between the pages listed in _UriList, and the Navigated handler sets the
 * heading and description for each page. On the drive page, Next writes a probe file to the drive
 * root before going on; on the last page, the first Next starts the Writing page and the next one
 * exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using WLSDWriter.Pages;
using WLSDWriter.Text;
using WLSDManagerLib.WLSDCard;

namespace WLSDWriter
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		public WLSDCardSpec CardSpec { get; set; }
		public WLSDCardSettings CardSettings { get; set; }

		/// <summary>
		/// The page order fixes the indexes that the Navigated, Next and Back handlers switch on,
		/// so reordering these pages means renumbering those cases.
		/// </summary>
		private List<Uri> _UriList = new List<Uri>() { new Uri("Pages/Start.xaml", UriKind.Relative), new Uri("Pages/Insert.xaml", UriKind.Relative), new Uri("Pages/SelectDrive.xaml", UriKind.Relative), new Uri("Pages/Writing.xaml", UriKind.Relative) };
		private DriveInfo _SelectDrive;
		private System.Windows.Navigation.NavigationService _Navi;

		private bool _Written;
		private bool _IsSuccess;

		public MainWindow()
		{
			InitializeComponent();

			string[] args = Environment.GetCommandLineArgs();
			if(args.Length <= 1)
			{
				if(MessageBox.Show(Properties.Resources.StartNotParameterContent, string.Format(Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), MessageBoxButton.OK) == MessageBoxResult.OK)
				{
					_Shutdown();
				}
			}

			this.CardSpec = WLSDCardSpec.Load(args[1]);
			this.CardSettings = WLSDCardSettings.Load();

			_LoadPlacement(args);

			_Written = false;
			_IsSuccess = false;

			_Navi = inputFrame.NavigationService;
			// The window is its own DataContext, so its public CardSpec and CardSettings
			// properties can be bound from XAML.
			this.DataContext = this;

			// The MAC address is stored application-wide under the key "MacAddress", so code with
			// no reference to this window can read it.
			Application.Current.Properties["MacAddress"] = this.CardSpec.WLSDMonitorSetting.MacAddress;
		}

		private void inputFrame_Loaded(object sender, RoutedEventArgs e)
		{
			_Navi.Navigate(_UriList[0]);
		}

		private void inputFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			// A source not found in _UriList gives -1, which matches no case and leaves the labels
			// as they were; the Insert page reuses the Start heading.
			switch (_UriList.IndexOf(_Navi.CurrentSource))
			{
				case 0:
					outLineLabel.Content = Properties.Resources.OutlineContent_Start;
					descriptionTextBlock.Text = Properties.Resources.DescriptionContent_Start;
					break;
				case 1:
					outLineLabel.Content = Properties.Resources.OutlineContent_Start;
					descriptionTextBlock.Text = Properties.Resources.DescriptionContent_Insert;
					break;
				case 2:
					outLineLabel.Content = Properties.Resources.OutlineContent_SelectDrive;
					descriptionTextBlock.Text = Properties.Resources.DescriptionContent_SelectDrive;
					break;
				case 3:
					outLineLabel.Content = Properties.Resources.OutlineContent_WritingStart;
					descriptionTextBlock.Text = Properties.Resources.DescriptionContent_WritingStart;
					break;
			}
		}

		private void nextButton_Click(object sender, RoutedEventArgs e)
		{
			// In the default case, index 0 goes to 1 and 1 goes to 2; a source not in the list
			// gives -1, which navigates to the first page.
			int indexCurrentSource = _UriList.IndexOf(_Navi.CurrentSource);

			switch (indexCurrentSource)
			{
				case 2:
					if (!_CheckDrive())
					{
						return;// バリデート
					}
					_Navi.Navigate(_UriList[indexCurrentSource + 1]);
					break;

				case 3:
					// Once CompleteEvent has set _Written, the same button (relabelled) closes the
					// app instead of writing again.
					if (!_Written)
					{
						_Write();
					}
					else
					{
						_Shutdown();
					}
					break;

				default:
					_Navi.Navigate(_UriList[indexCurrentSource + 1]);
					break;
			}
		}

		private void backButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var currentSource = _UriList.IndexOf(_Navi.CurrentSource);
			// Back on the first page exits, and Environment.Exit does not return, so the
			// navigation below never runs with index -1.
			if (currentSource <= 0)
			{
				_Shutdown();
			}

			if (_Navi.CanGoBack)
			{
				_Navi.GoBack();
			}
			else
			{
				_Navi.Navigate(_UriList[currentSource - 1]);
			}
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			_Shutdown();
		}

		#region 関連関数

		private void _Shutdown()
		{
			// The exit code tells the calling process whether a write completed: 0 only after
			// CompleteEvent reported success.
			Environment.Exit(_IsSuccess ? 0 : 1);
		}

		/// <summary>
		/// ドライブ一覧よりコンボボックスで選択されたドライブのチェック
		/// </summary>
		private bool _CheckDrive()
		{
			var ret = false;

			// The cast holds only while the frame shows the SelectDrive page, which the Next
			// handler checks before calling here.
			SelectDrive selectDrive = (SelectDrive)inputFrame.Content;
			Drive selectedDrive = (Drive)selectDrive.driveComboBox.SelectedItem;

			// エラーメッセージを消しておく
			selectDrive.driveErrorTextBlock.Visibility = Visibility.Hidden;
			selectDrive.writeProtectedErrorTextBlock.Visibility = Visibility.Hidden;
			selectDrive.writeProtectedErrorTextBlock.Text = Properties.Resources.WriteProtectedErrorTextBlockText;

			// コンボボックスに値がない場合
			if (selectedDrive == null)
			{
				selectDrive.writeProtectedErrorTextBlock.Text = Properties.Resources.SelectDriveErrorTextBlockText;
				selectDrive.writeProtectedErrorTextBlock.Visibility = Visibility.Visible;

				return ret;
			}

			// 選択されたドライブに書き込み権限がない場合
			if (_CheckWritable(selectedDrive.Info.Name))
			{
				// The drive is stored only when the probe succeeds, and _Write reads it from here.
				_SelectDrive = selectedDrive.Info;
				ret = true;
			}
			else
			{
				selectDrive.writeProtectedErrorTextBlock.Visibility = Visibility.Visible;
			}

			return ret;
		}

		private void _Write()
		{
			outLineLabel.Content = Properties.Resources.OutlineContent_Writing;
			descriptionTextBlock.Text = Properties.Resources.DescriptionContent_Writing;
			// All buttons stay disabled until the completion handler turns some of them back on.
			backButton.IsEnabled = nextButton.IsEnabled = cancelButton.IsEnabled = false;

			Writing writing = (Writing)inputFrame.Content;
			// A root name such as "E:\" becomes "E:".
			writing.Drive = _SelectDrive.Name.Replace("\\", "");
			writing.CardSpec = CardSpec;
			writing.CardSettings = CardSettings;
			writing.Write();
			writing.CompleteEvent += (isSuccess, obj, eventArgs) =>
			{
				if (isSuccess)
				{
					nextButton.IsEnabled = cancelButton.IsEnabled = true;
					nextButton.Content = Properties.Resources.CommitButtonContent;
					_IsSuccess = true;
				}
				else
				{
					// After a failure only Cancel is enabled, so the app can only exit with code
					// 1.
					nextButton.IsEnabled = false;
					cancelButton.IsEnabled = true;
					nextButton.Content = Properties.Resources.CommitButtonContent;
				}
				_Written = true;
			};
		}

		/// <summary>
		/// ドライブの書き込み権限をチェックします。
		/// </summary>
		/// <param name="path">ドライブのルートファイル</param>
		/// <returns>書き込みできる場合はtrue</returns>
		private bool _CheckWritable(string path)
		{
			var ret = false;
			// The probe file gets a unique ".dat" name at the drive root. The finally block deletes
			// it, so a successful check leaves nothing on the card.
			var filePath = path + @"\" + Guid.NewGuid().ToString("N") + ".dat";

			try
			{
				try
				{
					// CreateNew throws an IOException if the name already exists, and other
					// exceptions, such as UnauthorizedAccessException on a protected drive, reach
					// the outer catch.
					new FileStream(filePath, FileMode.CreateNew).Close();
					ret = true;
				}
				catch (System.IO.IOException)
				{
					ret = false;
				}
				finally
				{
					// Only a file this call created is deleted; if Delete throws, the outer catch
					// turns the result into false.
					if (ret && File.Exists(filePath))
					{
						File.Delete(filePath);
					}
				}
			}
			catch
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// コマンドライン引数からウィンドウの位置情報を読み込みます。
		/// </summary>
		/// <param name="args">コマンドライン引数</param>
		private void _LoadPlacement(string[] args)
		{
			// Four arguments means executable, spec path, X and Y. Each coordinate is parsed with
			// the current culture and applied on its own, so an X that does not parse still leaves
			// a valid Y in effect.
			if (args.Length == 4)
			{
				double posX;
				bool posXSuccess = double.TryParse(args[2], out posX);
				double posY;
				bool posYSuccess = double.TryParse(args[3], out posY);

				if (posXSuccess)
				{
					Left = posX;
				}
				if (posYSuccess)
				{
					Top = posY;
				}
			}
		}

		#endregion
	}
}
