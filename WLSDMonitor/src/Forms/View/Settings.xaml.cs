/*
 * Card settings page: _Init reloads the saved card list and each card's spec file into
 * CardSettingInfo rows for the data grid, and the add, maintenance and delete handlers open
 * dialogs whose update events call _Init again. The save handler backs up the card spec and card
 * list, creates a pause file and starts a writer executable; that process's exit handler restores
 * or drops the backups by exit code. Card-level actions first pass through _CheckConnect. The
 * startup checkbox and _Init keep a registry Run entry in step with the saved setting.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Reflection;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.View.AddCardWizard;
using WLSDMonitor.Forms.View.AddEyeSpecialWizard;
using WLSDMonitor.Forms.Model;
using WLSDManagerLib.Equipment.IO;
using WLSDManagerLib.WLSDCard;


namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        #region [Property]
        /// <summary>
        /// Rebuilt as a new list by every _Init call and then bound as the grid's ItemsSource.
        /// </summary>
        public List<CardSettingInfo> CardSettingInfoList { get; set; }
        #endregion

        #region [Method]
        public String SetUpImg { get; set; }


        #endregion

        /// <summary>
        /// MAC address of the card last handed to a writer process.
        /// </summary>
        private String _WritingMacAddress = String.Empty;
        /// <summary>
        /// The writer process most recently started from this view.
        /// </summary>
        private static Process _WriterProcess = null;
        /// <summary>
        /// Loaded afresh by each _Init; the checkboxes bind to it and the click handlers change and
        /// save it.
        /// </summary>
        private WLSDCardSettings _CardSettings = null;
        private Boolean _DevideByDepartment = false;

        public Settings()
        {
            InitializeComponent();

            // Loads the settings and fills the grid as soon as the page is created, so each new
            // Settings instance shows what is on disk.
            this._Init();
        }

        /// <summary>
        ///     起動時スタートアップオプションクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isInitialStartCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // ?? binds tighter than ?:, so a null (indeterminate) IsChecked is stored as false.
            this._CardSettings.IsInitialStart = cb.IsChecked ?? false ? true : false;
            this._CardSettings.Save();
            // Startup registration follows the saved flag: checked adds a Run entry under the
            // assembly name pointing at this executable, unchecked removes it.
            if (this._CardSettings.IsInitialStart)
            {
                RegistryIO.RegistCurrentVersionRun(Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                RegistryIO.UnregistCurrentVersionRun(Assembly.GetExecutingAssembly().GetName().Name);
            }
        }

        /// <summary>
        ///     部門別表示オプションクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isDevideByDepartmentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            bool bChecked = (cb.IsChecked ?? false) ? true : false;
            this._CardSettings.IsDevideByDepartment = bChecked;
            this._CardSettings.Save();

            // Also copied into Properties.Settings so the in-memory application setting matches
            // the saved card settings.
            Properties.Settings.Default.IsDevideByDepartment = bChecked;
        }

        /// <summary>
        ///     カード登録クリックイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e"></param>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            AddCardMain win = new AddCardMain();
            // The wizard's update event reloads this page so a newly added card appears in the
            // grid.
            win.UpdateEvent += (obj, eventArgs) =>
            {
                this._Init();  // 加入対象設定変更後の設定内容反映
            };
            // Owner keeps the dialog above the main window; ShowDialog blocks until it closes.
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }
        /// <summary>
        ///     SPiBit登録クリックイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e"></param>
        private void AddEyeSpecialButton_Click(object sender, RoutedEventArgs e)
        {
            AddEyeSpecialMain win = new AddEyeSpecialMain();
            win.UpdateEvent += (obj, eventArgs) =>
            {
                this._Init();  // 加入対象設定変更後の設定内容反映
            };
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }
        /// <summary>
        ///     メンテナンスクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Maintenance_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked image's Tag is used as the MAC address that names the card's spec file.
            String macAddress = (sender as Image).Tag.ToString();

            // A true result means the card is communicating and the user acknowledged the error,
            // so no dialog opens.
            if (this._CheckConnect(macAddress))
            {
                return;
            }

            // Advanced mode opens the extended dialog instead; the return stops the basic dialog
            // from also opening.
            if (StartupOptionState.DispAdvancedMode())
            {
                SettingMacAddressAdvanced settingMacWin = new SettingMacAddressAdvanced(macAddress);
                settingMacWin.UpdateEvent += (obj, eventArgs) =>
                {
                    this._Init();  // 加入対象設定変更後の設定内容反映
                    Application.Current.MainWindow.Activate();  // システム設定でキャンセル時にフォーカスを戻さない不具合対策
                };
                settingMacWin.Owner = Window.GetWindow(this);
                settingMacWin.ShowDialog();
                return;
            }

            SettingMacAddress win = new SettingMacAddress(macAddress);
            win.UpdateEvent += (obj, eventArgs) =>
            {
                this._Init();  // 加入対象設定変更後の設定内容反映
                Application.Current.MainWindow.Activate();  // システム設定でキャンセル時にフォーカスを戻さない不具合対策
            };
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        /// <summary>
        ///     保存クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Create_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            String macAddress = (sender as Image).Tag.ToString();

            if (this._CheckConnect(macAddress))
            {
                return;
            }

            // Any running process named WLSDWriter is killed before a new writer starts.
            this._KillWriter();

            // WLSDWriter.exe(デフォ)
            String assembly = Assembly.GetEntryAssembly().Location;
            String ExePath = Path.GetDirectoryName(assembly) + "\\" + "WLSDWriter.exe";

            // カード種別で差し替え            
            String cardSpecPath = WLSDDefine.CurrentDocFolder + "\\" + "CardSpecFolder" + @"\" + macAddress + ".xml";
            WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
            WLSDCardSpec bkCard = WLSDCardSpec.Load(cardSpecPath);
            // Equipment_Type "1" switches to WLSDEyeSpecialWriter.exe; every other value keeps the
            // default writer.
            if (bkCard.WLSDMonitorSetting.Equipment_Type == "1")   // SPi.BIT差し替え
            {
                ExePath = Path.GetDirectoryName(assembly) + "\\" + "WLSDEyeSpecialWriter.exe";
            }

            // ポーズファイル名を取得しておく
            String pauseFilePath = WLSDDefine.FetchDefSetting();

            // Backups are taken before the writer runs so the exit handler or the catch block can
            // roll both files back.
            bkCard.CreateBuckUp();
            bkCardSettings.CreateBuckUp();

            Process process = new Process();
            process.StartInfo.FileName = ExePath;
            // Arguments are the quoted spec path, then the saved main window left minus 10 and top
            // plus 10; with Left 100 and Top 200 the writer gets "<spec path>" 90 210.
            process.StartInfo.Arguments = string.Format("{0} {1} {2}",
                                                        "\"" + cardSpecPath + "\"",
                                                        Properties.Settings.Default.MainWindow_Left - 10,
                                                        Properties.Settings.Default.MainWindow_Top + 10);
            // Without EnableRaisingEvents the Exited handler would never run.
            process.EnableRaisingEvents = true;
            process.Exited += (obj, arg) =>
            {
                // Exit code 1 restores both backups and clears the card's write flag; codes 0 and
                // 1 then delete the backups, while any other code leaves them on disk.
                if (process.ExitCode == 1) // 送信中断
                {
                    bkCard.Restore();
                    bkCardSettings.Restore();
                    bkCardSettings.changePropertyWrite(bkCard.WLSDMonitorSetting.MacAddress, false);
                }

                if (process.ExitCode == 0 || process.ExitCode == 1)
                {
                    bkCard.DeleteBuckUp();
                    bkCardSettings.DeleteBuckUp();
                }

                // The pause file is removed whatever the exit code, unless a newer writer has been
                // started since.
                if (ReferenceEquals(_WriterProcess, process))
                {
                    WLSDDefine.DeletePauseFile(pauseFilePath);  // WLSD停止状態解除
                }
            };

            try
            {
                this._WritingMacAddress = macAddress;
                // Static, so it is shared by every Settings instance; a page created later from
                // the side menu still holds the writer started by an earlier one, and the Exited
                // handler's ReferenceEquals check compares against it.
                _WriterProcess = process;

                // The pause file is created before Start so it exists for the writer's whole run;
                // each failing path below removes it again.
                WLSDDefine.CreatePauseFile(pauseFilePath);  // WLSD停止状態

                // A false return means no new process was started; the pause file is removed and
                // an error is shown.
                if (process.Start() == false)
                {
                    WLSDDefine.DeletePauseFile(pauseFilePath);  // WLSD停止状態解除

                    MessageBox error = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, (int)MessageBoxModel.ButtonEnum.YES);
                    error.Owner = Window.GetWindow(this);
                    error.ShowDialog();
                }
                // Runs after Start whether it returned true or false; an exception skips it.
                bkCard.WriteLog();
            }
            catch
            {
                // Any exception, such as a missing executable, undoes the whole step: pause file
                // removed, both backups restored, write flag cleared and backups deleted.
                WLSDDefine.DeletePauseFile(pauseFilePath);  // WLSD停止状態解除

                bkCard.Restore();
                bkCardSettings.Restore();
                bkCardSettings.changePropertyWrite(bkCard.WLSDMonitorSetting.MacAddress, false);

                bkCard.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                MessageBox error = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, (int)MessageBoxModel.ButtonEnum.YES);
                error.Owner = Window.GetWindow(this);
                error.ShowDialog();
            }
        }

        /// <summary>
        ///     削除クリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string macAddress = (sender as Image).Tag.ToString();

            if (this._CheckConnect(macAddress))
            {
                return;
            }

            // Loads the spec first so its description can fill the confirmation title and message.
            string settingFileName = WLSDDefine.CurrentDocFolder + "\\" + "CardSpecFolder" + @"\" + macAddress + ".xml";

            WLSDCardSpec deleteCard = WLSDCardSpec.Load(settingFileName);

            MessageBox alert = new MessageBox(String.Format(Properties.Resources.DeleteTitleContent, deleteCard.WLSDMonitorSetting.CardDescription),
                                              String.Format(Properties.Resources.DeleteMessageContent, deleteCard.WLSDMonitorSetting.CardDescription),
                                              true,
                                              (int)MessageBoxModel.ButtonEnum.OK_CANCEL);
            alert.Owner = Window.GetWindow(this);
            alert.ShowDialog();

            // Only OK deletes; any other result leaves the card as it is.
            if (alert.Result == MessageBoxResult.OK)
            {
                this._DeleteCard(deleteCard);
                // Reloading afterwards drops the deleted card from the grid.
                this._Init();
            }
        }

        #region Private Function

        /// <summary>
        ///     画面初期化を行う
        /// </summary>
        private void _Init()
        {
            // A new list rather than clearing the old one; the grid is rebound to it further down.
            this.CardSettingInfoList = new List<CardSettingInfo>();

            this._CardSettings = WLSDCardSettings.Load();
            this.isInitialStartCheckBox.DataContext = this._CardSettings;
            this.isDevideByDepartmentCheckBox.DataContext = this._CardSettings;
            // The department checkbox is shown only when the startup option allows it; Collapsed
            // also frees its layout space.
            this.isDevideByDepartmentCheckBox.Visibility = StartupOptionState.DispDevideByDepartment() ? Visibility.Visible : Visibility.Collapsed;

            WLSDCardSpec cardSpec = null;
            String macAddress = String.Empty, cardDescription = String.Empty, department = String.Empty, departmentDescription = String.Empty;
            foreach (Card card in this._CardSettings.CardList)
            {
                macAddress = card.MacAddress;
                cardSpec = WLSDCardSpec.Load(WLSDDefine.CurrentDocFolder + "\\" + "CardSpecFolder" + @"\" + macAddress + ".xml");
                // Cards whose spec file loads as null are skipped, so the grid can list fewer
                // cards than the settings hold.
                if (cardSpec == null)
                {
                    continue;
                }

                cardDescription = cardSpec.WLSDMonitorSetting.CardDescription;
                department = cardSpec.WLSDMonitorSetting.DepartmentCode.ToString();
                departmentDescription = cardSpec.WLSDMonitorSetting.DepartmentDescription;

                // Department code 0 shows an empty cell; any other code shows, e.g. for 12 with
                // description "Sales", "12 (Sales)". Equipment_WPS "1" gives both buttons their
                // inactive images and disables them.
                CardSettingInfo csInfo = new CardSettingInfo
                {
                    CardDescription = cardDescription,
                    Department = department.Equals("0") ? "" : department + " (" + departmentDescription + ")",
                    MacAddress = macAddress,
                    // WPSsetupボタンサポート機能一時封印、学校モード状態ならば利用不可に
                    SetUpImage = (cardSpec.WLSDMonitorSetting.Equipment_WPS == "1") ? "/WLSDMonitor;component/Resources/Setup 32x32 inactive.png" : "/WLSDMonitor;component/Resources/Setup 32x32.png",
                    SetUpEnabled = (cardSpec.WLSDMonitorSetting.Equipment_WPS == "1") ? false : true,
                    
                    WriteParamImage = (cardSpec.WLSDMonitorSetting.Equipment_WPS == "1") ? "/WLSDMonitor;component/Resources/Write parmeter 32x32 inactive.png" : "/WLSDMonitor;component/Resources/Write parmeter 32x32.png",
                    WriteParamEnabled = (cardSpec.WLSDMonitorSetting.Equipment_WPS == "1") ? false : true
                };

                this.CardSettingInfoList.Add(csInfo);
            }

            // Refresh runs on the old items before the new list is assigned; setting ItemsSource
            // then makes the grid show the new rows.
            this.cardSettingsDataGrid.Items.Refresh();
            this.cardSettingsDataGrid.ItemsSource = this.CardSettingInfoList;

            // Re-applies the Run registry entry from the loaded flag on every reload.
            if (this._CardSettings.IsInitialStart)
            {
                RegistryIO.RegistCurrentVersionRun(Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                RegistryIO.UnregistCurrentVersionRun(Assembly.GetExecutingAssembly().GetName().Name);
            }
        }

        /// <summary>
        ///     カードを削除する。
        /// </summary>
        /// <param name="deleteCard">削除するカード</param>
        private void _DeleteCard(WLSDCardSpec deleteCard)
        {
            // The card list entry is removed by the spec's own MacAddress, not by the Tag string
            // used to load it.
            deleteCard.Delete();

            this._CardSettings.DeleteCard(deleteCard.WLSDMonitorSetting.MacAddress);

            deleteCard.IsDeleteStatus();
        }

        /// <summary>
        ///     通信中をチェック
        /// </summary>
        /// <param name="macAddress"></param>
        private Boolean _CheckConnect(string macAddress)
        {
            // Returns true only when the card is communicating and the error dialog closes with
            // OK; closing it any other way returns false, so the caller goes ahead.
            if (ConnectingState.IsConnecting(macAddress))
            { 
                MessageBox error = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.ChangeReceptionErrContent, false, (int)MessageBoxModel.ButtonEnum.YES);
                error.Owner = Window.GetWindow(this);
                error.ShowDialog();
                if (error.Result == MessageBoxResult.OK)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     WLSDWriterを終了する
        /// </summary>
        private void _KillWriter()
        {
            // Matches by process name without the .exe extension; any match is killed, including
            // ones not started from this page.
            Process[] ps = Process.GetProcesses();
            foreach (Process p in ps)
            {
                if (p.ProcessName.Equals("WLSDWriter"))
                {
                    p.Kill();
                }
            }
        }

        #endregion
    }
}
