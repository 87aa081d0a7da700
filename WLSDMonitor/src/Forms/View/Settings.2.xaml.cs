/*
 * Runs the settings page. It lists every registered card in a grid and lets the user add,
 * maintain, write parameters to, or delete a card, and toggle the startup and department options.
 * _Init is the single refresh path: it reloads WLSDCardSettings from disk, rebuilds
 * CardSettingInfoList from each card's spec XML and rebinds the grid, and each dialog that changes
 * data calls it back through its UpdateEvent. Per-card actions read the MAC address from the
 * clicked Image's Tag and first pass through _CheckConnect, which can stop the action. Writing
 * parameters launches a separate writer executable after backing up the card spec and the card
 * settings, then restores or discards those backups according to the process's exit code while a
 * pause file marks the run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDManagerLib.Equipment.IO;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.WLSD;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.View.AddCardWizard;
using WLSDMonitor.Forms.View.AddEyeSpecialWizard;
using WLSDMonitor.Forms.View;
using WLSDMonitor.Properties;
using System.Reflection;
using System.IO;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// Row model for the card grid: the image properties hold pack URIs, and the Enabled flags
    /// decide whether the setup and write actions can be used.
    /// </summary>
    public class CardSettingInfo
    {
        public string CardDescription { get; set; }
        public string Department { get; set; }
        public string MacAddress { get; set; }
        public string SetUpImage { get; set; }
        public bool SetUpEnabled { get; set; } 
        public string WriteParamImage { get; set; }
        public bool WriteParamEnabled { get; set; }
    }

    public partial class Settings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Rebuilt from scratch by each _Init call and set as the grid's ItemsSource.
        /// </summary>
        public List<CardSettingInfo> CardSettingInfoList { get; set; }
        public string SetUpImg { get; set; }
        /// <summary>
        /// Reloaded by _Init; the checkbox handlers write to this instance and save it.
        /// </summary>
        private WLSDCardSettings _CardSettings = null;
        private bool _DevideByDepartment = false;

        /// <summary>
        /// Holds the MAC address of the card most recently handed to the writer.
        /// </summary>
        private string _WritingMacAddress = string.Empty;

        /// <summary>
        /// The writer process most recently started from this view.
        /// </summary>
        private static Process _WriterProcess = null;

        /// <summary>
        /// _Init runs after InitializeComponent because it sets DataContext on the named controls
        /// and fills them.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
            _Init();
        }

        private void isInitialStartCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The value is saved at once, then the startup registry entry is added or removed to
            // match; that entry is keyed by the executing assembly's name and points at its
            // location.
            _CardSettings.IsInitialStart = (bool)((System.Windows.Controls.CheckBox)sender).IsChecked ? true : false;
            _CardSettings.Save();
            
            if (_CardSettings.IsInitialStart) 
                RegistryIO.RegistCurrentVersionRun(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, System.Reflection.Assembly.GetExecutingAssembly().Location);    
            else
                RegistryIO.UnregistCurrentVersionRun(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
        }

        private void isDevideByDepartmentCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = (bool)((System.Windows.Controls.CheckBox)sender).IsChecked ? true : false;
            _CardSettings.IsDevideByDepartment = isChecked;
            _CardSettings.Save();

            // The application setting is changed in memory only; it reaches disk when something
            // calls Settings.Default.Save, such as the main window's placement saving.
            Properties.Settings.Default.IsDevideByDepartment = isChecked;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            AddCardMain addCardMain = new AddCardMain();
            // When the wizard reports an update, the page reloads so the new card appears in the
            // grid.
            addCardMain.UpdateEvent += new AddCardMain.UpdateEventHandler((object obj, EventArgs eventArgs) => _Init());
            addCardMain.Owner = Window.GetWindow(this);
            addCardMain.ShowDialog();
        }

        private void AddEyeSpecialButton_Click(object sender, RoutedEventArgs e)
        {
            AddEyeSpecialMain addEyeSpecialMain = new AddEyeSpecialMain();
            addEyeSpecialMain.UpdateEvent += new AddEyeSpecialMain.UpdateEventHandler((object obj, EventArgs eventArgs) => _Init());
            addEyeSpecialMain.Owner = Window.GetWindow(this);
            addEyeSpecialMain.ShowDialog();

        }

        private void Maintenance_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string macaddress = ((Image)sender).Tag.ToString();

            // Stops here when _CheckConnect reports that the card is connecting and the user
            // acknowledged the warning.
            if (_CheckConnect(macaddress))
            {
                return;
            }

            // Startup options choose between the advanced and the standard maintenance dialog;
            // after an update, both reload the page and reactivate the main window.
            if (StartupOptionState.DispAdvancedMode())
            {
                // メンテナンスウインドウ
                SettingMacAddressAdvanced settingMacAddressAdvanced = new SettingMacAddressAdvanced(macaddress);
                settingMacAddressAdvanced.UpdateEvent += new SettingMacAddressAdvanced.UpdateEventHandler((object obj, EventArgs eventArgs) => { _Init(); Application.Current.MainWindow.Activate(); } );
                settingMacAddressAdvanced.Owner = Window.GetWindow(this);
                settingMacAddressAdvanced.ShowDialog();
            }
            else
            {
                // メンテナンスウインドウ
                SettingMacAddress settingMacAddress = new SettingMacAddress(macaddress);
                settingMacAddress.UpdateEvent += new SettingMacAddress.UpdateEventHandler((object obj, EventArgs eventArgs) => { _Init(); Application.Current.MainWindow.Activate(); });
                settingMacAddress.Owner = Window.GetWindow(this);
                settingMacAddress.ShowDialog();
            }
        }

        private void Create_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process currentProcess = new Process();

            // MacAddressを取得 Tagに設定しているので
            string macaddress = ((Image)sender).Tag.ToString();

            if (_CheckConnect(macaddress))
            {
                return;
            }

            // Every running process named WLSDWriter is killed before a new writer starts.
            _KillWriter();

            // パラメータライタ作成ウインドウ dllがある場所と同じ場所にある
            string executePath = System.Reflection.Assembly.GetEntryAssembly().Location;
            string filePath = System.IO.Path.GetDirectoryName(executePath) + @"\WLSDWriter.exe";
            // Card specs live at CurrentDocFolder\CardSpecFolder\<mac>.xml; delete and _Init build
            // the same path.
            string cardSpecPath = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + macaddress + ".xml";

            WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
            WLSDCardSpec bkCard = WLSDCardSpec.Load(cardSpecPath);
            // Equipment_Type "1" swaps in WLSDEyeSpecialWriter.exe from the entry assembly's
            // directory; any other value keeps WLSDWriter.exe.
            string equipment_type = bkCard.WLSDMonitorSetting.Equipment_Type;
            // 一眼専用モデル対応
            if (equipment_type == "1")
            {
                filePath = System.IO.Path.GetDirectoryName(executePath) + @"\WLSDEyeSpecialWriter.exe";
            }


            string pauseFilePath = WLSDDefine.FetchDefSetting();
            // Both backups are taken before launch so that the exit handler or the catch block can
            // roll the spec and the settings back.
            bkCard.CreateBuckUp();
            bkCardSettings.CreateBuckUp();

            currentProcess.StartInfo.FileName = filePath;
            // The arguments are the quoted spec path and a position offset from the saved main
            // window: with Left 100 and Top 50 they end in "90 60".
            currentProcess.StartInfo.Arguments = string.Format("{0} {1} {2}", "\"" + cardSpecPath + "\"", Properties.Settings.Default.MainWindow_Left - 10, Properties.Settings.Default.MainWindow_Top + 10);
            // Without this flag the Exited handler below would never be raised.
            currentProcess.EnableRaisingEvents = true;

            // Exit code 1 restores both backups and clears the card's write flag; codes 0 and 1
            // delete the backups; any other code leaves them on disk. The pause file is removed
            // only if no newer launch has replaced _WriterProcess, so an older writer exiting late
            // does not clear the pause for a newer one.
            currentProcess.Exited += new EventHandler((obj, arg) =>
            {
                // 中断をした場合
                if (currentProcess.ExitCode == 1)
                {
                    bkCard.Restore();
                    bkCardSettings.Restore();
                    bkCardSettings.changePropertyWrite(bkCard.WLSDMonitorSetting.MacAddress, false);
                }

                // 何かしらやりきった場合
                if (currentProcess.ExitCode == 0 || currentProcess.ExitCode == 1) 
                {
                    bkCard.DeleteBuckUp();
                    bkCardSettings.DeleteBuckUp();
                }

                if (ReferenceEquals(_WriterProcess, currentProcess))
                    WLSDDefine.DeletePauseFile(pauseFilePath);

            });

            try
            {
                // _WriterProcess is static and shared by every Settings instance, so it is set
                // before Start to let the Exited handler recognise this process as the current
                // one.
                _WritingMacAddress = macaddress;
                _WriterProcess = currentProcess;

                // The pause file exists while the writer runs and is deleted on each failure path
                // here or by the Exited handler.
                WLSDDefine.CreatePauseFile(pauseFilePath);

                // When Start returns false, only the pause file is removed and an error is shown;
                // the backups taken above stay on disk.
                if (!currentProcess.Start())
                {
                    WLSDDefine.DeletePauseFile(pauseFilePath);
                    MessageBox messageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, 2);
                    messageBox.Owner = Window.GetWindow(this);
                    messageBox.ShowDialog();
                }
            }
            catch
            {
                // An exception from Start rolls everything back: the pause file is deleted, both
                // backups are restored and deleted, and the write flag is cleared before the same
                // error is shown.
                WLSDDefine.DeletePauseFile(pauseFilePath);
                bkCard.Restore();
                bkCardSettings.Restore();
                bkCardSettings.changePropertyWrite(bkCard.WLSDMonitorSetting.MacAddress, false);
                bkCard.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();
                MessageBox messageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, 2);
                messageBox.Owner = Window.GetWindow(this);
                messageBox.ShowDialog();

            }
        }

        private void Delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string macaddress = ((Image)sender).Tag.ToString();

            if (_CheckConnect(macaddress))
            {
                return;
            }

            string cardSpecPath = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + macaddress + ".xml";
            WLSDCardSpec Card = WLSDCardSpec.Load(cardSpecPath);

            // The confirmation names the card by its CardDescription in both the title and the
            // message.
            MessageBox messageBox = new MessageBox(string.Format(Properties.Resources.DeleteTitleContent, Card.WLSDMonitorSetting.CardDescription), string.Format(Properties.Resources.DeleteMessageContent, Card.WLSDMonitorSetting.CardDescription), true, 1);
            messageBox.Owner = Window.GetWindow(this);
            messageBox.ShowDialog();

            // Only an OK result deletes: the spec file goes first, then the settings entry, and
            // then the grid is rebuilt.
            if (messageBox.Result == MessageBoxResult.OK)
            {
                _DeleteCard(Card);
                _Init();
            }
        }

        private void _Init()
        {
            CardSettingInfoList = new List<CardSettingInfo>();
            _CardSettings = WLSDCardSettings.Load();

            isInitialStartCheckBox.DataContext = _CardSettings;
            isDevideByDepartmentCheckBox.DataContext = _CardSettings;

            // 受信機数量選択の場合のみ表示させる
            isDevideByDepartmentCheckBox.Visibility = StartupOptionState.DispDevideByDepartment() ? Visibility.Visible : Visibility.Collapsed;

            WLSDCardSpec deleteCard = null;
            string con = string.Empty;
            string macAddress = string.Empty;
            string cardDescription = string.Empty;
            string departmentCode = string.Empty;
            string departmentDescription = string.Empty;

            // カード情報を一覧に追加   

            foreach (Card card in _CardSettings.CardList)
            {
                macAddress = card.MacAddress;

                con = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + macAddress + ".xml";
                deleteCard = WLSDCardSpec.Load(con);

                // A card whose spec file is missing is skipped, so the remaining cards are still
                // listed.
                if (deleteCard == null)
                {
                    continue;
                }

                cardDescription = deleteCard.WLSDMonitorSetting.CardDescription;
                departmentCode = deleteCard.WLSDMonitorSetting.DepartmentCode.ToString();
                departmentDescription = deleteCard.WLSDMonitorSetting.DepartmentDescription;

                // Department is empty when the code is 0, otherwise it is the code and
                // description, e.g. code 3 with "Stock" gives "3 (Stock)". Equipment_WPS "1" swaps
                // both action icons for their inactive versions and disables setup and parameter
                // writing; any other value keeps them active.
                CardSettingInfo cardSettingInfo = new CardSettingInfo()
                {
                    CardDescription = cardDescription,
                    Department = (departmentCode.Equals("0")) ? "" : departmentCode + " (" + departmentDescription + ")",
                    MacAddress = macAddress,
                    SetUpImage = (deleteCard.WLSDMonitorSetting.Equipment_WPS == "1") ? "/WLSDMonitor;component/Resources/Setup 32x32 inactive.png" : "/WLSDMonitor;component/Resources/Setup 32x32.png",
                    SetUpEnabled = (deleteCard.WLSDMonitorSetting.Equipment_WPS == "1") ? false : true,
                    WriteParamImage = (deleteCard.WLSDMonitorSetting.Equipment_WPS == "1") ? "/WLSDMonitor;component/Resources/Write parmeter 32x32 inactive.png" : "/WLSDMonitor;component/Resources/Write parmeter 32x32.png",
                    WriteParamEnabled = (deleteCard.WLSDMonitorSetting.Equipment_WPS == "1") ? false : true
                };

                CardSettingInfoList.Add(cardSettingInfo);
            }

            // The grid refreshes its current items, then takes the new list as its source.
            cardSettingsDataGrid.Items.Refresh();
            cardSettingsDataGrid.ItemsSource = CardSettingInfoList;

            // The startup registry entry is brought back in line with the saved IsInitialStart on
            // every reload, not only when the checkbox is clicked.
            if (_CardSettings.IsInitialStart)
                RegistryIO.RegistCurrentVersionRun(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, System.Reflection.Assembly.GetExecutingAssembly().Location);
            else
                RegistryIO.UnregistCurrentVersionRun(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
        }

        private void _DeleteCard(WLSDCardSpec deleteCard)
        {
            deleteCard.Delete();
            // The MAC address is read from the spec object after its Delete call and removes the
            // matching entry from the card settings.
            _CardSettings.DeleteCard(deleteCard.WLSDMonitorSetting.MacAddress);
        }

        private bool _CheckConnect(string macaddress)
        {
            // Returns true only when the card is connecting and the warning dialog closes with OK;
            // any other outcome lets the caller carry on.
            if (ConnectingState.IsConnecting(macaddress))
            {
                MessageBox messageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.ChangeReceptionErrContent, false, 2);
                messageBox.Owner = Window.GetWindow(this);
                messageBox.ShowDialog();

                if (messageBox.Result == MessageBoxResult.OK)
                {
                    return true;
                }
            }

            return false;
        }

        private void _KillWriter()
        {
            var processes = Process.GetProcesses();
            // Matching is on the exact process name WLSDWriter, without the .exe extension.
            foreach (var proc in processes)
            {
                if (proc.ProcessName.Equals("WLSDWriter"))
                    proc.Kill();
            }
        }
    }
}
