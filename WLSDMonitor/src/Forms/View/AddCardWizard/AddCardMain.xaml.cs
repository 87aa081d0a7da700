/*
 * Runs the add-card wizard window: a Frame steps through eleven pages, and each page's URI, title
 * and description sit in three lists that share the index of the frame's current source. The Next
 * handler checks the current page and picks the next index. It skips pages depending on advanced
 * mode, on whether the MAC address was read from the card, and on DHCP. The spec, settings, drive
 * and auto-MAC flag are static so the pages can read and bind to them, and the constructor resets
 * them for each wizard. On the last page the spec is saved, registered and handed to an external
 * writer program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Reflection;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// AddCardMain.xaml の相互作用ロジック
    /// </summary>
    public partial class AddCardMain : Window
    {
        /// <summary>
        /// Prefix for the relative page URIs; IndexOf on CurrentSource relies on the navigated URI
        /// equalling one of these, otherwise the lookups get -1.
        /// </summary>
        private const string dir = @"WLSDMonitor;component/Forms/View/AddCardWizard/";
        private NavigationService _Navi;
        /// <summary>
        /// Set only by _SaveMode on the Start page; false whenever the startup option hides
        /// advanced mode.
        /// </summary>
        private bool _IsAdvancedMode { get; set; }
        /// <summary>
        /// True only after _LoadMacAddress read MAC.TXT and found the address not yet registered.
        /// </summary>
        private bool _GotMacAddress { get; set; }
        /// <summary>
        /// These four are static and exposed through the public properties below so wizard pages
        /// such as AppName can reach the card being built; each new window overwrites them in its
        /// constructor.
        /// </summary>
        private static DriveInfo _SelectDrive { get; set; }
        private static WLSDCardSpec _CardSpec { get; set; }
        private static WLSDCardSettings _CardSettings { get; set; }
        /// <summary>
        /// True means the MAC address should come from the card; it becomes false after a failed
        /// read, so step 2 then requires manual entry, and the Back button sets it true again.
        /// </summary>
        private static bool _AutoMacAddress { get; set; }
        private SureFileCheck _SureFile;

        public static WLSDCardSpec CardSpec
        {
            get { return _CardSpec; }
            set { _CardSpec = value; }
        }

        public static WLSDCardSettings CardSettings
        {
            get { return _CardSettings; }
            set { _CardSettings = value; }
        }

        public static bool AutoMacAddress
        {
            get { return _AutoMacAddress; }
            set { _AutoMacAddress = value; }
        }

        public static DriveInfo SelectDrive
        {
            get { return _SelectDrive; }
            set { _SelectDrive = value; }
        }

        /// <summary>
        /// The order here defines the step indices used throughout: 0 Start, 1 Check, 2 MacAddress,
        /// 3 Insert, 4 SelectDrive, 5 MacAddressResult, 6 AppName, 7 SSID_NetworkKey, 8 IPAddress,
        /// 9 DNSServer, 10 CardDescription.
        /// </summary>
        private List<Uri> _UriList = new List<Uri>()
        {
            new Uri(dir + @"Start.xaml", UriKind.Relative),
            new Uri(dir + @"Check.xaml", UriKind.Relative),
            new Uri(dir + @"MacAddress.xaml", UriKind.Relative),
            new Uri(dir + @"Insert.xaml", UriKind.Relative),
            new Uri(dir + @"SelectDrive.xaml", UriKind.Relative),
            new Uri(dir + @"MacAddressResult.xaml", UriKind.Relative),
            new Uri(dir + @"AppName.xaml", UriKind.Relative),
            new Uri(dir + @"SSID_NetworkKey.xaml", UriKind.Relative),
            new Uri(dir + @"IPAddress.xaml", UriKind.Relative),
            new Uri(dir + @"DNSServer.xaml", UriKind.Relative),
            new Uri(dir + @"CardDescription.xaml", UriKind.Relative)
        };

        /// <summary>
        /// Indexed in step with _UriList; each entry is the title for the page at the same
        /// position.
        /// </summary>
        private List<string> _OutlineContentList = new List<string>()
        {
            Properties.Resources.AddCardWizardOutlineContent_Start,
            Properties.Resources.AddCardWizardOutlineContent_Check,
            Properties.Resources.AddCardWizardOutlineContent_MacAddress,
            Properties.Resources.AddCardWizardOutlineContent_Insert,
            Properties.Resources.AddCardWizardOutlineContent_SelectDrive,
            Properties.Resources.AddCardWizardOutlineContent_MacAddressResult,
            Properties.Resources.AddCardWizardOutlineContent_AppName,
            Properties.Resources.AddCardWizardOutlineContent_SSID_NetworkKey,
            Properties.Resources.AddCardWizardOutlineContent_IPAddress,
            Properties.Resources.AddCardWizardOutlineContent_DNSServer,
            Properties.Resources.AddCardWizardOutlineContent_CardDescription,
        };

        /// <summary>
        /// Same indexing as _UriList. Entry 0 is picked once per window from the startup option,
        /// and entry 5 is overwritten by _LoadMacAddress with the success or failure text before
        /// page 5 is shown.
        /// </summary>
        private List<string> _DescriptionContentList = new List<string>()
        {
            (StartupOptionState.DispAdvancedMode() ? Properties.Resources.AddCardWizardDescriptionContent_Start_DispAdvanceMode : Properties.Resources.AddCardWizardDescriptionContent_Start),
            Properties.Resources.AddCardWizardDescriptionContent_Check,
            Properties.Resources.AddCardWizardDescriptionContent_MacAddress,
            Properties.Resources.AddCardWizardDescriptionContent_Insert,
            Properties.Resources.AddCardWizardDescriptionContent_SelectDrive,
            Properties.Resources.AddCardWizardDescriptionContent_MacAddressResult_Failed,
            Properties.Resources.AddCardWizardDescriptionContent_AppName,
            Properties.Resources.AddCardWizardDescriptionContent_SSID_NetworkKey,
            Properties.Resources.AddCardWizardDescriptionContent_IPAddress,
            Properties.Resources.AddCardWizardDescriptionContent_DNSServer,
            Properties.Resources.AddCardWizardDescriptionContent_CardDescription,
        };

        /// <summary>
        /// Path of the pause file that exists while this window is open.
        /// </summary>
        private string _PauseFilePath { get; set; }

        public AddCardMain()
        {
            InitializeComponent();

            this._GotMacAddress = false;
            this._Navi = inputFrame.NavigationService;
            // Fresh spec and freshly loaded settings for every wizard, replacing whatever an
            // earlier window left in the static fields.
            _CardSpec = new WLSDCardSpec();
            _CardSettings = WLSDCardSettings.Load();
            this._SureFile = new SureFileCheck();
            _AutoMacAddress = true;

            this._PauseFilePath = WLSDDefine.FetchDefSetting();

            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;
        }

        /// <summary>
        /// Creates the pause file once the window is shown; Window_Closing removes it, and every
        /// way out (Cancel, Back on the first page, a commit) goes through Close.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(this._PauseFilePath);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(this._PauseFilePath);
        }

        private void inputFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // The wizard always starts at the Start page when the frame loads.
            this._Navi.Navigate(_UriList[0]);
        }

        /// <summary>
        /// Runs after every navigation, from Next or Back, to refresh the title and description for
        /// the page now shown.
        /// </summary>
        private void inputFrame_Navigated(object sender, NavigationEventArgs e)
        {
            int index = _UriList.IndexOf(_Navi.CurrentSource);
            this.outlineLabel.Content = _OutlineContentList[index];
            this.descriptionTextBlock.Text = _DescriptionContentList[index];

            // On the last page Next becomes the commit button, and the department field is shown
            // only in advanced mode.
            if (index == _UriList.Count - 1)
            {
                this.nextButton.Content = Properties.Resources.CommitButtonContent;

                // The frame's content is the CardDescription page here because index 10 is only
                // reached by navigating to it.
                var page = (CardDescription)this.inputFrame.Content;

                // アドバンスモードは「設置先」を表示
                if (_IsAdvancedMode)
                {
                    page.Department.Visibility = Visibility.Visible;
                }
                else
                {
                    page.Department.Visibility = Visibility.Collapsed;
                }

                // [設置先区分を設ける]のチェックを外している場合、以下のメッセージを表示
                if (!_CardSettings.IsDevideByDepartment)
                {
                    this.outlineLabel.Content = Properties.Resources.AddCardWizardOutlineContent_CardDescription_Simple;
                    this.descriptionTextBlock.Text = Properties.Resources.AddCardWizardDescriptionContent_CardDescription_Simple;
                }
            }
            else
            {
                this.nextButton.Content = Properties.Resources.NextButtonContent;
            }
        }

        /// <summary>
        /// Checks the current page and computes moveId, the index of the next page; a failed check
        /// returns early and keeps the user on the page. Example: in simple mode with a MAC read
        /// from the card the path is 0,1,2,3,4,5,7,10; in advanced mode with a typed MAC and fixed
        /// IP it is 0,1,2,6,7,8,9,10.
        /// </summary>
        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _UriList.IndexOf(_Navi.CurrentSource);
            int moveId = 0;

            switch (index)
            {
                case 0:
                    this._SaveMode();
                    moveId = 1;
                    break;
                case 1:
                    if (!this._IsCheck())
                        return;
                    moveId = 2;
                    break;
                // Auto mode goes on to the insert-card steps; a typed address skips steps 3 to 5.
                case 2:
                    if (this._IsAutoMacAddress())
                        moveId = 3;
                    else
                    {
                        if (!this._SaveMacAddress())
                            return;
                        moveId = (this._IsAdvancedMode ? 6 : 7);
                    }
                    break;
                case 3:
                    moveId = 4;
                    break;
                case 4:
                    if (!this._CheckDrive())
                        return;
                    // Runs only after the drive passed the write test; the result decides both
                    // page 5's text and whether step 2 offers auto mode again.
                    this._LoadMacAddress();
                    _AutoMacAddress = (this._GotMacAddress ? true : false);
                    moveId = 5;
                    break;
                case 5:
                    // A failed read sends the user back to step 2 to type the address.
                    moveId = this._GotMacAddress ? (this._IsAdvancedMode ? 6 : 7) : 2;
                    break;
                case 6:
                    if (!this._SaveAPPNAME())
                        return;
                    moveId = 7;
                    break;
                case 7:
                    if (!this._SaveSSIDNetworkKey())
                        return;
                    // Network steps 8 and 9 exist only in advanced mode.
                    moveId = this._IsAdvancedMode ? 8 : 10;
                    break;
                case 8:
                    if (!this._SaveIPAddress())
                        return;
                    // DHCP_Enabled was just written by _SaveIPAddress; with DHCP on, the DNS page
                    // is skipped.
                    moveId = (!this._IsAdvancedMode || (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "YES") ? 10 : 9);
                    break;
                case 9:
                    if (!this._SaveDNSServer())
                        return;
                    moveId = 10;
                    break;
                // No moveId is needed here: the last-page branch below commits instead of
                // navigating.
                case 10:
                    if (!this._SaveCardDescription())
                        return;
                    break;
            }

            // Commit runs only after the CardDescription page passed its checks. SureFile must be
            // installed, and its import folder is created if absent because _SaveXML stores it as
            // the card's destination.
            if (index == _UriList.Count - 1)
            {
                //sureファイルの確認
                if (this._SureFile.checkSureFireInstalled() == Common.ComDefines.SureFileCheckOK)
                {
                    if (!System.IO.Directory.Exists(_SureFile.ImportFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(_SureFile.ImportFolderPath);
                    }
                }
                else
                {
                    new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.SureFileCheckFalseContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                    return;
                }

                // _ExecuteWriter undoes the registration when the writer fails; the window stays
                // open only when the writer could not be started.
                this._SaveXML();
                if (this._ExecuteWriter())
                {
                    // Listeners are told to refresh whenever the writer was started and finished,
                    // even with a nonzero exit code.
                    UpdateEvent(this, new EventArgs());
                    _CardSpec.WriteLog();
                    this.Close();
                }
            }
            else
            {
                _Navi.Navigate(_UriList[moveId]);
            }
        }

        /// <summary>
        /// Back on the first page, or on a page not in the list, closes the wizard. From pages 2
        /// and 5 the auto-MAC flag is reset to true, so returning to the MAC step offers auto mode
        /// again; all other pages go to the previous index.
        /// </summary>
        private void backButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = _UriList.IndexOf(_Navi.CurrentSource);

            if (index <= 0)
            {
                this.Close();
            }
            else if (index == 1)
            {
                _Navi.Navigate(_UriList[0]);
                _Navi.GoBack();
            }
            else if (index == 2)
            {
                _AutoMacAddress = true;
                _Navi.Navigate(_UriList[1]);
                _Navi.GoBack();
            }
            else if (index == 5)
            {
                _AutoMacAddress = true;
                _Navi.Navigate(_UriList[2]);
                _Navi.GoBack();
            }
            else
            {
                _Navi.Navigate(_UriList[index - 1]);
                _Navi.GoBack();
            }
        }

        private void _SaveMode()
        {
            var page = (Start)this.inputFrame.Content;
            // The radio button is read only when the startup option shows advanced mode; otherwise
            // simple mode is forced.
            if (StartupOptionState.DispAdvancedMode())
                _IsAdvancedMode = (bool)page.advancedModeRadioButton.IsChecked;
            else
                _IsAdvancedMode = false;
        }

        private bool _IsCheck()
        {
            var page = (Check)this.inputFrame.Content;
            // UpdateSource pushes each checkbox value into its binding so its validation rules
            // run; any error keeps the user on this page.
            page.connectedToNetworkCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            page.wirelessAccessPointCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            page.SSIDNetworkKeyCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();

            if (Validation.GetHasError(page.connectedToNetworkCheckBox) || Validation.GetHasError(page.wirelessAccessPointCheckBox) || Validation.GetHasError(page.SSIDNetworkKeyCheckBox))
                return false;

            return true;
        }

        private bool _IsAutoMacAddress()
        {
            var page = (MacAddress)this.inputFrame.Content;

            // Both must hold: the checkbox alone is not enough after a failed card read set
            // _AutoMacAddress to false.
            if (_AutoMacAddress && page.autoMacAddressCheckBox.IsChecked == true)
                return true;
            return false;
        }

        private bool _CheckDrive()
        {
            bool isSetSelectDrive = false;

            var page = (SelectDrive)this.inputFrame.Content;
            var drive = (Drive)page.driveComboBox.SelectedItem;
            // Both error texts are hidden first so only the current failure is shown.
            page.writeProtectedErrorTextBlock.Visibility = Visibility.Hidden;
            page.selectDriveErrorTextBlock.Visibility = Visibility.Hidden;

            if (drive == null)
            {
                page.selectDriveErrorTextBlock.Visibility = Visibility.Visible;
                return isSetSelectDrive;
            }

            if (this._CheckWritable(drive.Info.Name))
            {
                isSetSelectDrive = true;
                // Stored statically; _CheckMacAddressFile reads MAC.TXT from this drive's root.
                _SelectDrive = drive.Info;
            }
            else
                page.writeProtectedErrorTextBlock.Visibility = Visibility.Visible;

            return isSetSelectDrive;
        }

        private void _LoadMacAddress()
        {
            this._GotMacAddress = false;

            // The failure text is the default; it is replaced only when the file yields a
            // 12-character address that no registered card already has.
            _DescriptionContentList[5] = Properties.Resources.AddCardWizardDescriptionContent_MacAddressResult_Failed;

            if (this._CheckMacAddressFile() && !this._IsExistMacAddress(_CardSpec.WLSDMonitorSetting.MacAddress))
            {
                _DescriptionContentList[5] = Properties.Resources.AddCardWizardDescriptionContent_MacAddressResult_Success;
                this._GotMacAddress = true;
            }
        }

        private bool _SaveMacAddress()
        {
            var page = (MacAddress)this.inputFrame.Content;
            // Colons are removed before validation, e.g. "AA:BB:CC:DD:EE:FF" becomes
            // "AABBCCDDEEFF"; setting Text and then calling UpdateSource writes the cleaned value
            // into the bound spec.
            page.macAddressTextBox.Text = page.macAddressTextBox.Text.Replace(":", "");
            page.macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (Validation.GetHasError(page.macAddressTextBox))
                return false;

            // A duplicate shows its own error box inside _IsExistMacAddress.
            if (this._IsExistMacAddress(page.macAddressTextBox.Text))
                return false;

            return true;
        }

        private bool _SaveAPPNAME()
        {
            var page = (AppName)this.inputFrame.Content;
            // Validation runs through the binding; the text itself is filled by AppName.setAppName
            // when auto naming is on.
            page.APPNAMETextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            page.APPNAMETextBox.Text.ToLower();
            if (Validation.GetHasError(page.APPNAMETextBox))
            {
                return false;
            }
            return true;
        }

        // プライベートSSIDネットワークのアプリキーとチャンネル番号チェック完了済。一緒にnullチェックだけ実施
        private bool _SaveSSIDNetworkKey()
        {
            var page = (SSID_NetworkKey)this.inputFrame.Content;
            // Both checks run before either result is tested, so each field can show its error at
            // once.
            Boolean result1 = page._CheckSSID();  //プライベートSSIDネットワーク チャンネル番号チェック済
            Boolean result2 = page._CheckAppNetworkKey();   //アプリケーションネットワークキー チャンネル番号チェック

            if (!result1 || !result2)
            {
                return false;
            }

            //private ssid チェック成功の場合、チャンネル番号をchチャンネルの制限リストと対比する
            Boolean SSIDNetworkKeyCheck = page.ManualSSIDCheckBox.IsChecked.Value;//プライベートSSIDネットワーク 手動登録チェック
            int ch = 0;
            // Manual SSID entry: the channel comes from the first combo item whose SSID equals the
            // typed text; with no match ch stays 0.
            if (SSIDNetworkKeyCheck)
            {
                string ssidValue = page.SSIDTextBox.Text;
                foreach (var ssidCh in page.SSIDComboBox.Items)
                {
                    if (((SSID_NetworkKey.SSIDCh)ssidCh).ssidValue.Equals(ssidValue))
                    {
                        ch = int.Parse(((SSID_NetworkKey.SSIDCh)ssidCh).ssidKey);
                        break;
                    }
                }
            }
            else
            {
                SSID_NetworkKey.SSIDCh SSIDCh = (SSID_NetworkKey.SSIDCh)page.SSIDComboBox.SelectedItem;
                ch = Convert.ToInt32(SSIDCh.ssidKey);
            }

            Boolean ChErr = false;
            // Channel 0 is accepted without the list check. Any other channel must be 1 to 11; for
            // example, channel 13 shows the channel error and keeps the user here.
            if (ch.ToString().Equals("0"))
            {
                return true;
            }
            if (!channelCheck24.Contains(ch.ToString()))
            {
                ChErr = true;
            }

            //チャンネルリストに不備の場合、エラーメッセージを表示する
            if (ChErr)
            {
                new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.ChannelErrContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Allowed channel numbers, kept as strings to match ch.ToString().
        /// </summary>
        string[] channelCheck24 = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11" };

        private bool _SaveIPAddress()
        {
            var page = (IPAddress)this.inputFrame.Content;
            // The DHCP choice is written to the spec even when later checks fail; nextButton_Click
            // reads it right after to choose step 9 or 10.
            _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled = (page.DHCPEnabledYESRadioButton.IsChecked.Value ? "YES" : "NO");

            if (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "NO")
            {
                // All three checks run, so every invalid field reports its error, not just the
                // first.
                bool check1 = page.CheckIPAddress();
                bool check2 = page.CheckSubnetMask();
                bool check3 = page.CheckDefaultGateway();
                if (!check1 || !check2 || !check3)
                    return false;
            }

            return true;
        }

        private bool _SaveDNSServer()
        {
            var page = (DNSServer)this.inputFrame.Content;
            // Same pattern as _SaveIPAddress: the choice is stored as "YES" or "NO", and the
            // server fields are checked only for "NO".
            _CardSpec.WLSDMonitorSetting.DNS_Enabled = (page.DNSEnabledYESRadioButton.IsChecked.Value ? "YES" : "NO");

            if (_CardSpec.WLSDMonitorSetting.DNS_Enabled == "NO")
            {
                bool check1 = page.CheckPreferdDNSServer();
                bool check2 = page.CheckAlternateDNSServer();
                if (!check1 || !check2)
                    return false;
            }

            return true;
        }

        private bool _SaveCardDescription()
        {
            var page = (CardDescription)this.inputFrame.Content;
            page.cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            page.departmentCodeTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            page.departmentDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The department code counts only in advanced mode with the divide-by-department
            // setting on, the only case where that field is in use.
            if (Validation.GetHasError(page.cardDescriptionTextBox) || (_IsAdvancedMode && _CardSettings.IsDevideByDepartment && Validation.GetHasError(page.departmentCodeTextBox)))
                return false;

            return true;
        }

        private void _SaveXML()
        {
            if (_CardSpec.WLSDMonitorSetting.DepartmentCode == 0/*設置先を表示するのが表示モクモードの場合は、"0"で渡ってくるのでここで空文字を設定する*/)
            {
                _CardSpec.WLSDMonitorSetting.DepartmentDescription = String.Empty;
            }
            // The card is always set to transfer into SureFile's import folder, which
            // nextButton_Click created just before.
            _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = true;
            _CardSpec.WLSDMonitorSetting.DestinationFolderPath = this._SureFile.ImportFolderPath;
            // "N" formats the GUID as 32 hex digits without hyphens; the first 16 become APPINFO,
            // so every saved card gets a new value.
            string uuid = Guid.NewGuid().ToString("N").Substring(0, 16);
            _CardSpec.WLSDCardSetting.CONFIG.APPINFO = uuid;
            _CardSpec.WLSDMonitorSetting.Equipment_Type = "0";
            _CardSpec.WLSDMonitorSetting.Equipment_WPS = "0";

            // This runs before _ExecuteWriter, which hands the writer the card's spec file path
            // built from MacAddress. Save encrypts the network key in this object; the plain key is
            // put back, as the writers do, for the next try when the writer can't be started.
            var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            _CardSpec.Save();
            _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
            // The card is registered and given its status entry only after the spec file is
            // written.
            _CardSettings.AddCard(_CardSpec);
            _CardSpec.AddCardStatus();
        }

        private bool _ExecuteWriter()
        {
            // WLSDWriter.exe is looked up next to the entry assembly.
            string writerExe = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\WLSDWriter.exe";
            string writerArg = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + _CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            Process writer = new Process();
            writer.StartInfo.FileName = writerExe;
            // Arguments are the quoted spec path, which may contain spaces, and a screen position
            // 10 pixels left of and below the main window's saved top-left corner.
            writer.StartInfo.Arguments = $"{"\"" + writerArg + "\""} {Properties.Settings.Default.MainWindow_Left - 10} {Properties.Settings.Default.MainWindow_Top + 10}";

            try
            {
                if (!(writer.Start()))
                {
                    var errMsg = new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) };
                    errMsg.ShowDialog();
                    if (errMsg.Result == MessageBoxResult.OK)
                        return false;
                }
                // Blocks the UI thread until the writer exits. A nonzero exit code removes the
                // spec and the registration, yet the method still returns true and the wizard
                // closes.
                writer.WaitForExit();
                if (writer.ExitCode != 0)
                {
                    _CardSpec.Delete();
                    _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                }
                writer.Close();
                writer.Dispose();
                return true;
            }
            catch
            {
                // Any exception, such as from a missing executable, removes the spec and
                // registration and returns false so the wizard stays open.
                new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                _CardSpec.Delete();
                _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                return false;
            }
        }

        private bool _IsExistMacAddress(string target)
        {
            // Compares the target with every registered card, case-sensitively; on a match it
            // shows the duplicate error itself, so callers only need to return.
            foreach (Card card in _CardSettings.CardList)
            {
                if (target.Equals(card.MacAddress))
                {
                    new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.CheckNewMacAddressErrContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                    return true;
                }
            }

            return false;
        }

        private bool _CheckWritable(string path)
        {
            bool isWritableDrive = false;
            // Writability is tested by creating and then deleting a small file at the drive root.
            string TestFilePath = path + @"\.dat";
            try
            {
                try
                {
                    File.Create(TestFilePath).Close();
                    isWritableDrive = true;
                }
                catch (IOException)
                {
                    // IOException means not writable; any other exception, including one from the
                    // delete in finally, is caught by the outer handler and also yields false.
                    isWritableDrive = false;
                }
                finally
                {
                    if (File.Exists(TestFilePath))
                    {
                        File.Delete(TestFilePath);
                    }
                }
                return isWritableDrive;
            }
            catch
            {
                return false;
            }
        }

        private bool _CheckMacAddressFile()
        {
            string MacAddress = string.Empty;
            // DriveInfo.Name ends with a backslash, e.g. E:\, so this gives E:\SD_WLAN and then
            // E:\SD_WLAN\MAC.TXT.
            string AddFileDirectory = _SelectDrive.Name + @"SD_WLAN";
            string AddFilePath = AddFileDirectory + @"\MAC.TXT";

            if (!Directory.Exists(AddFileDirectory))
            {
                return false;
            }

            if (!File.Exists(AddFilePath))
            {
                return false;
            }

            using (var file = new StreamReader(AddFilePath))
            {
                MacAddress = file.ReadToEnd();
                file.Close();
            }

            // 先頭の"000"を削除
            while (MacAddress.Length > 12 && MacAddress[0] == '0')
                MacAddress = MacAddress.Substring(1);

            // Leading zeros are stripped only while the text is longer than 12, e.g.
            // "0001122334455" (13 characters) becomes "001122334455". The text is not trimmed, so
            // a line break counts toward the length, and any result not exactly 12 long fails.
            if (MacAddress.Length != 12)
            {
                return false;
            }

            // Written to the spec only on success; _LoadMacAddress then checks it against the
            // registered cards.
            _CardSpec.WLSDMonitorSetting.MacAddress = MacAddress;

            return true;
        }

        /// <summary>
        /// Raised after a commit whose writer process ran to completion.
        /// </summary>
        public event UpdateEventHandler UpdateEvent;
        public delegate void UpdateEventHandler(object sender, EventArgs e);

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Close triggers Window_Closing, which deletes the pause file.
            Close();
        }
    }
}
