/*
 * Main application window. The constructor checks the SureFile installation, restores the saved
 * position and size, builds the side menu and shows the card list in the content grid. Side menu
 * events replace the content grid's child with a new CardList, Settings or Version control, or
 * open the manual file. Position and size live in Properties.Settings.Default and are written back
 * on every move and on close. Closing hides the window instead of destroying it, so the instance
 * persists while the application keeps running.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WLSDManagerLib.WLSD;
using WLSDMonitor.Common;
using WLSDMonitor.Properties;
using System.Diagnostics;
using System.IO;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    public partial class WLSDMonitor : Window
    {
        SideMenu _SideMenu = null;

        public WLSDMonitor()
        {
            // InitializeComponent起動時間に影響するので、必要最低限の描画しかしない ロード前にやること：codebehindで行うこと
            InitializeComponent();

            // セットアップファイルチェック
            _CheckSureFile();

            // ウインドウの配置を復元
            _LoadPlacement();

            // サイドボタンの初期化
            _SideMenu = new SideMenu();
            _SideMenu.HomeClicked += new System.EventHandler(_SideMenu_HomeClicked);
            _SideMenu.SettingClicked += new System.EventHandler(_SideMenu_SettingClicked);
            _SideMenu.ManualClicked += new System.EventHandler(_SideMenu_ManualClicked);
            _SideMenu.VersionClicked += new System.EventHandler(_SideMenu_VersionClicked);
            sideMenuGrid.Children.Add(_SideMenu);
            // Copies the department option from the startup options into the application settings
            // before any content control is built.
            _SaveIsDevideByDepartment();

            // ユーザーコントロールの追加
            userControlGrid.Children.Clear();
            CardList cardList = new CardList();
            userControlGrid.Children.Add(cardList);

            // The tray icon starts in its not-connected state.
            TasktrayIcon.ConnectIcon(false);

            // ウインドウが閉じるときのイベント
            Closing += new CancelEventHandler(Window_Closing);

            // ロケーションが動いた際のイベント
            LocationChanged += new EventHandler(Window_LocationChanged);
        }

        /// <summary>
        /// Saves the placement, then cancels the close and hides the window; any exception is
        /// swallowed so closing never fails.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // ウインドウの位置保存
                _SavePlacement();

                // Closeされた時ステータス0x8002D005(ウインドウハンドルが無効)
                e.Cancel = true;

                // 閉じるボタンが押されたときは破棄ではなくて非表示にする
                Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fires on every move, so the placement is saved repeatedly while the window is dragged;
        /// failures are ignored.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                // ウインドウの位置保存
                _SavePlacement();
            }
            catch
            {
            }
        }

        private void _CheckSureFile()
        {
            SureFileCheck ck = new SureFileCheck();
            // A non-zero result from the check shows an error at the saved main-window position;
            // the application shuts down only if that dialog returns OK.
            if (ck.checkSureFireInstalled() != 0)
            {
                MessageBox messageBox = new MessageBox(
                    string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.SureFileCheckFalseContent, false, 2);
                messageBox.Left = Properties.Settings.Default.MainWindow_Left;
                messageBox.Top = Properties.Settings.Default.MainWindow_Top;
                messageBox.ShowDialog();

                if (messageBox.Result == MessageBoxResult.OK)
                {

                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Shows the installed and latest SureFile versions as Major.Minor, e.g. Major 2 and Minor
        /// 1 gives Ver2.1.
        /// </summary>
        private void _OnFoundVersion(object sender, SureFileCheck.VersionInfo myVer, SureFileCheck.VersionInfo chkVer)
        {
            MessageBox messageBox = new MessageBox(
                string.Format(Properties.Resources.InfoMsgTitleContent, CurrentAssembly.Title),
                string.Format("インストールされているSureFileのバージョン：Ver{0}.{1}\n最新のSureFileのバージョン：Ver{2}.{3}", myVer.Major, myVer.Minor, chkVer.Major, chkVer.Minor), false, 1);
            messageBox.Owner = Window.GetWindow(this);
            messageBox.ShowDialog();
        }

        /// <summary>
        /// The inner error message is not displayed; only a fixed text is shown.
        /// </summary>
        private void _OnNotFoundVersion(object sender, string innerErrorMessage)
        {
            MessageBox messageBox = new MessageBox(
                string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title),
                "最新のバージョンを取得できませんでした。", false, 2);
            messageBox.Owner = Window.GetWindow(this);
            messageBox.ShowDialog();
        }

        private void _LoadPlacement()
        {
            this.Left = Properties.Settings.Default.MainWindow_Left;
            this.Top = Properties.Settings.Default.MainWindow_Top;
            this.Width = Properties.Settings.Default.MainWindow_Width;
            this.Height = Properties.Settings.Default.MainWindow_Height;

            // Saves the just-loaded values straight back, so the settings are written once at
            // startup.
            _SavePlacement();
        }

        private void _SavePlacement()
        {
            Properties.Settings.Default.MainWindow_Left = this.Left;
            Properties.Settings.Default.MainWindow_Top = this.Top;
            Properties.Settings.Default.MainWindow_Width = this.Width;
            Properties.Settings.Default.MainWindow_Height = this.Height;
            // Saving here also persists any other changed application settings, such as
            // IsDevideByDepartment.
            Properties.Settings.Default.Save();
        }

        private void _SaveIsDevideByDepartment()
        {
            Properties.Settings.Default.IsDevideByDepartment = StartupOptionState.IsDevideByDepartment();
        }

        /// <summary>
        /// Each navigation creates a fresh control, so the previous one and its state are dropped;
        /// Settings reloads its card list in its constructor.
        /// </summary>
        private void _SideMenu_HomeClicked(object sender, System.EventArgs e)
        {
            userControlGrid.Children.Clear();

            CardList cardList = new CardList();
            userControlGrid.Children.Add(cardList);
        }

        private void _SideMenu_SettingClicked(object sender, System.EventArgs e)
        {
            userControlGrid.Children.Clear();

            Settings settings = new Settings();
            userControlGrid.Children.Add(settings);
        }

        private void _SideMenu_ManualClicked(object sender, System.EventArgs e)
        {
            // フルパスの最後に取説ファイル名を追加する
            string manualFilePath = Path.GetDirectoryName(Path.GetFullPath(System.Environment.GetCommandLineArgs()[0])) + "\\" + Properties.Resources.ManualFileName;

            // The path is the executable's directory, taken from the first command line argument,
            // plus the ManualFileName resource; nothing happens if the file is missing, otherwise
            // it is passed to Process.Start.
            if(File.Exists(manualFilePath)) Process.Start(manualFilePath);
        }

        private void _SideMenu_VersionClicked(object sender, System.EventArgs e)
        {
            userControlGrid.Children.Clear();

            Version version = new Version();
            userControlGrid.Children.Add(version);
        }
    }
}
