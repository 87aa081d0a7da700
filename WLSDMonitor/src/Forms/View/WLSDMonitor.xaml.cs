/*
 * Main window that hosts the side menu and swaps a single page control in its content grid as menu
 * items are clicked. On construction it checks that SureFile is installed, restores the saved
 * window placement, wires the menu events, copies the department display option into application
 * settings and shows the card list. Closing hides the window instead of ending it, and every move
 * writes the placement back to the application settings.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.View;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WLSDMonitor : Window
    {
        private SideMenu _SideMenu;

        public WLSDMonitor()
        {
            InitializeComponent();
            // Runs before the placement is restored, so its alert is positioned from the saved
            // coordinates rather than from this window.
            this._CheckSureFile();
            this._LoadPlacement();
            _SideMenu = new SideMenu();
            _SideMenu.HomeClicked += _SideMenu_HomeClicked;
            _SideMenu.SettingClicked += _SideMenu_SettingClicked;
            _SideMenu.ManualClicked += _SideMenu_ManualClicked;
            _SideMenu.VersionClicked += _SideMenu_VersionClicked;
            sideMenuGrid.Children.Add(_SideMenu);
            // Copies the startup option into Properties.Settings; the Settings page's department
            // checkbox later writes the same property.
            _SaveIsDevideByDepartment( );
            userControlGrid.Children.Clear();
            var page = new CardList();
            userControlGrid.Children.Add(page);
            TasktrayIcon.ConnectIcon(false);
            this.Closing += this.Window_Closing;
            this.LocationChanged += this.Window_LocationChanged;
        }

        /// <summary>
        /// Cancels the close and hides the window, so the application keeps running with this
        /// window and its pages alive. If _SavePlacement throws, Cancel is never set and the empty
        /// catch lets the close go ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                this._SavePlacement();
                e.Cancel = true;
                this.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the placement on each move, so the position is kept even when the window is never
        /// closed; failures are ignored.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                this._SavePlacement();
            }
            catch
            {
            }
        }

        #region Private Function
        /// <summary>
        ///     SureFileインストールされているかチェック
        /// </summary>
        private void _CheckSureFile()
        {
            SureFileCheck sre = new SureFileCheck();
            // Any result other than SureFileCheckOK fails the check.
            if (sre.checkSureFireInstalled() != Common.ComDefines.SureFileCheckOK)
            {
                MessageBox alert = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.SureFileCheckFalseContent, false, (int)MessageBoxModel.ButtonEnum.YES)
                {
                    Left = Properties.Settings.Default.MainWindow_Left,
                    Top = Properties.Settings.Default.MainWindow_Top
                };
                alert.ShowDialog();
                // The application is shut down only when the alert returns OK; any other result
                // lets startup continue.
                if (alert.Result == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();  // アプリケーションを終了する
                }
            }
        }

        /// <summary>
        /// SureFileバージョン取得成功イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="myVer"></param>
        /// <param name="chkVer"></param>
        private void _OnFoundVersion(object sender, SureFileCheck.VersionInfo myVer, SureFileCheck.VersionInfo chkVer)
        {
            // Shows the installed and latest versions as major.minor, e.g. 1 and 2 with 1 and 3
            // give "Ver1.2" and "Ver1.3".
            MessageBox info = new MessageBox(String.Format(Properties.Resources.InfoMsgTitleContent, CurrentAssembly.Title), String.Format("インストールされているSureFileのバージョン：Ver{0}.{1}\n" + "最新のSureFileのバージョン：Ver{2}.{3}", myVer.Major, myVer.Minor, chkVer.Major, chkVer.Minor), false, (int)MessageBoxModel.ButtonEnum.OK_CANCEL);
            info.Owner = Window.GetWindow(this);
            info.ShowDialog();
        }

        /// <summary>
        /// SureFileバージョン取得失敗イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="innerErrorMessage"></param>
        private void _OnNotFoundVersion(object sender, string innerErrorMessage)
        {
            MessageBox error = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), "最新のバージョンを取得できませんでした。", false, (int)MessageBoxModel.ButtonEnum.YES);
            error.Owner = Window.GetWindow(this);
            error.ShowDialog();
        }

        /// <summary>
        /// 画面レイアウトをセーブされた場所に表示する
        /// </summary>
        void _LoadPlacement()
        {
            Left = Properties.Settings.Default.MainWindow_Left;
            Top = Properties.Settings.Default.MainWindow_Top;
            Width = Properties.Settings.Default.MainWindow_Width;
            Height = Properties.Settings.Default.MainWindow_Height;
            this._SavePlacement();
        }

        /// <summary>
        /// 画面表示位置を保存する
        /// </summary>
        void _SavePlacement()
        {
            Properties.Settings.Default.MainWindow_Left = this.Left;
            Properties.Settings.Default.MainWindow_Top = this.Top;
            Properties.Settings.Default.MainWindow_Width = this.Width;
            Properties.Settings.Default.MainWindow_Height = this.Height;
            // Save persists the user settings on every call, which LocationChanged triggers for
            // each move.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        ///     部門別表示設定を保存する
        /// </summary>
        private void _SaveIsDevideByDepartment()
        {
            Properties.Settings.Default.IsDevideByDepartment = StartupOptionState.IsDevideByDepartment( ); 
        }
 

        #region Event

        /// <summary>
        ///     ホームボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _SideMenu_HomeClicked(object sender, EventArgs e)
        {
            // Each switch clears the grid and creates a new page, so no page state carries over
            // between visits.
            userControlGrid.Children.Clear();
            var page = new CardList();
            userControlGrid.Children.Add(page);
        }

        /// <summary>
        ///     設定ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _SideMenu_SettingClicked(object sender, EventArgs e)
        {
            userControlGrid.Children.Clear();
            // A new Settings control runs its own _Init, so the card list is reloaded from disk on
            // every visit.
            var page = new Settings();
            userControlGrid.Children.Add(page);
        }

        /// <summary>
        ///     マニュアルボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _SideMenu_ManualClicked(object sender, EventArgs e)
        {
            // Looks for the manual next to the executable named by the first command-line
            // argument; when the file is missing the click does nothing. Process.Start opens it
            // with the program associated with its file type.
            String  manualPath = Path.GetDirectoryName(Path.GetFullPath(System.Environment.GetCommandLineArgs()[0])) + @"\" + Properties.Resources.ManualFileName;
            if (File.Exists(manualPath))
            {
                System.Diagnostics.Process.Start(manualPath);
            }
        }

        /// <summary>
        ///     バージョンボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _SideMenu_VersionClicked(object sender, EventArgs e)
        {
            userControlGrid.Children.Clear();
            var page = new Version();
            userControlGrid.Children.Add(page);
        }
        #endregion

        #endregion
    }
}
