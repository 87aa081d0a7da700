/*
 * Runs the wizard that registers a new device. A frame steps through nine pages, and each Next
 * click validates the current page, copies its input into the static card spec and picks the next
 * page from the index and the chosen mode. The static properties let the page classes share that
 * spec and the card list with this window. On the last page it checks the import target, saves the
 * spec, adds the card, then starts WLSDEyeSpecialWriter.exe and waits for it before raising
 * UpdateEvent and closing. An empty pause file exists from load until the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using WLSDManagerLib.WLSDCard;
using WLSDMonitor.Common;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// AddEyeSpecialMain.xaml の相互作用ロジック
    /// </summary>
    public partial class AddEyeSpecialMain : Window
    {
        /// <summary>
        /// Page URIs are built from this prefix, and the handlers find the current page by looking
        /// up CurrentSource in _UriList, so every navigated source must equal one of these URIs.
        /// </summary>
        private const string dir = @"WLSDMonitor;component/Forms/View/AddEyeSpecialWizard/";
        private NavigationService _Navi;
        private bool _IsAdvancedMode { get; set; }
        /// <summary>
        /// Static, so the page classes can reach them through the public properties; the
        /// constructor replaces them, so opening another wizard discards the previous one's values.
        /// </summary>
        private static WLSDCardSpec _CardSpec { get; set; }
        private static WLSDCardSettings _CardSettings { get; set; }
        private static bool _AutoMacAddress { get; set; }
        private static bool _ConnectMode { get; set; }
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

        public static bool ConnectMode
        {
            get { return _ConnectMode; }
            set { _ConnectMode = value; }
        }

        /// <summary>
        /// Index i here matches index i in the outline and description lists, and the switch in
        /// nextButton_Click hard-codes these positions, so all three lists and the switch must
        /// change together.
        /// </summary>
        private List<Uri> _UriList = new List<Uri>()
        {
            new Uri(dir + @"Start.xaml", UriKind.Relative),
            new Uri(dir + @"Check.xaml", UriKind.Relative),
            new Uri(dir + @"ChooseConnect.xaml", UriKind.Relative),
            new Uri(dir + @"MacAddress.xaml", UriKind.Relative),
            new Uri(dir + @"SSID_NetworkKey.xaml", UriKind.Relative),
            new Uri(dir + @"IPAddress.xaml", UriKind.Relative),
            new Uri(dir + @"DNSServer.xaml", UriKind.Relative),
            new Uri(dir + @"EncryptedCommunicationSettings.xaml", UriKind.Relative),
            new Uri(dir + @"MachineDescription.xaml", UriKind.Relative)
        };

        private List<string> _OutlineContentList = new List<string>()
        {
            Properties.Resources.AddEyeSpecialWizardOutlineContent_Start,
            Properties.Resources.AddEyeSpecialWizardOutlineContent_Check,
            Properties.Resources.AddEyeSpecialWizardOutlineContent_ChooseConnect,
            Properties.Resources.AddEyeSpecialWizardOutlineContent_MacAddress,
            Properties.Resources.AddCardWizardOutlineContent_SSID_NetworkKey,
            Properties.Resources.AddCardWizardOutlineContent_IPAddress,
            Properties.Resources.AddCardWizardOutlineContent_DNSServer,
            Properties.Resources.AddEyeSpecialWizardOutlineContent_HttpSelected,
            Properties.Resources.AddEyeSpecialWizardOutlineContent_MachineDescription,
        };

        /// <summary>
        /// The Start description is picked once, when the window is constructed, according to
        /// whether advanced mode may be shown.
        /// </summary>
        private List<string> _DescriptionContentList = new List<string>()
        {
            (StartupOptionState.DispAdvancedMode() ? Properties.Resources.AddEyeSpecialWizardDescriptionContent_Start_DispAdvanceMode : Properties.Resources.AddEyeSpecialWizardDescriptionContent_Start),
            Properties.Resources.AddEyeSpecialWizardDescriptionContent_Check,
            Properties.Resources.AddEyeSpecialWizardDescriptionContent_ChooseConnect,
            Properties.Resources.AddEyeSpecialWizardDescriptionContent_MacAddress,
            Properties.Resources.AddCardWizardDescriptionContent_SSID_NetworkKey,
            Properties.Resources.AddCardWizardDescriptionContent_IPAddress,
            Properties.Resources.AddCardWizardDescriptionContent_DNSServer,
            Properties.Resources.AddEyeSpecialWizardDescriptionContent_HttpSelected,
            Properties.Resources.AddEyeSpecialWizardDescriptionContent_MachineDescription,
        };

        private string _PauseFilePath { get; set; }

        public AddEyeSpecialMain()
        {
            InitializeComponent();

            this._Navi = inputFrame.NavigationService;
            _CardSpec = new WLSDCardSpec();
            _CardSettings = WLSDCardSettings.Load();
            this._SureFile = new SureFileCheck();
            // No step reads the MAC address from the device, so it is always typed in.
            _AutoMacAddress = false;
            // Stays false unless the ChooseConnect page's simple-mode button is checked.
            _ConnectMode = false;

            // Only the path is resolved here; the file is created on Loaded.
            this._PauseFilePath = WLSDDefine.FetchDefSetting();

            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(this._PauseFilePath);
        }

        /// <summary>
        /// Runs on every close path, whether commit, Back on the first page or Cancel, so the pause
        /// file never outlives the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(this._PauseFilePath);
        }

        private void inputFrame_Loaded(object sender, RoutedEventArgs e)
        {
            this._Navi.Navigate(_UriList[0]);
        }

        private void inputFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Requires the frame's source to be one of _UriList, since -1 would index out of range
            // in the lookups below.
            int index = _UriList.IndexOf(_Navi.CurrentSource);
            this.outlineLabel.Content = _OutlineContentList[index];
            this.descriptionTextBlock.Text = _DescriptionContentList[index];

            // On the last page Next becomes the commit button, and the outline switches to the
            // simple wording.
            if (index == _UriList.Count - 1)
            {
                this.nextButton.Content = Properties.Resources.CommitButtonContent;

                // [設置先区分を設ける]のチェックを外している場合
                if (!_CardSettings.IsDevideByDepartment)
                {
                    this.outlineLabel.Content = Properties.Resources.AddEyeSpecialWizardOutlineContent_MachineDescription_Simple;
                }
            }
            else
            {
                this.nextButton.Content = Properties.Resources.NextButtonContent;
            }
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _UriList.IndexOf(_Navi.CurrentSource);
            // Stays 0 for the last page, where the commit branch runs instead of navigation.
            int moveId = 0;

            // Simple mode skips IPAddress (5) and DNSServer (6).
            switch (index)
            {
                case 0:
                    this._SaveMode();
                    moveId = 1;
                    break;
                case 1:
                    // A false result keeps the wizard on the current page so its validation errors
                    // stay visible; every page check below works the same way.
                    if (!this._IsCheck())
                        return;
                    moveId = 2;
                    break;
                case 2:
                    this._SaveConnectMode();
                    moveId = 3;
                    break;
                case 3:
                    if (!this._SaveMacAddress())
                        return;
                    moveId = 4;
                    break;
                case 4:
                    if (!this._SaveSSIDNetworkKey())
                        return;
                    // Advanced mode goes on to IPAddress (5); simple mode jumps straight to the
                    // encryption page (7).
                    moveId = this._IsAdvancedMode ? 5 : 7;
                    break;
                case 5:
                    if (!this._SaveIPAddress())
                        return;
                    // The DNS page is shown only with a static address.
                    moveId = (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "YES") ? 7 : 6;
                    break;
                case 6:
                    if (!this._SaveDNSServer())
                        return;
                    moveId = 7;
                    break;
                case 7:
                    this._SaveEncryptedCommunication();
                    moveId = 8;
                    break;
                case 8:
                    if (!this._SaveMachineDescription())
                        return;
                    // The last page only validates here; saving happens in the commit branch
                    // below.
                    break;
            }

            // Commit order: the import-folder check must pass before anything is saved, then the
            // spec is saved and the card added, then the writer runs; UpdateEvent and closing
            // follow only when _ExecuteWriter returns true.
            if (index == _UriList.Count - 1)
            {
                //sureファイルの確認
                if (this._SureFile.checkSureFireInstalled() == Common.ComDefines.SureFileCheckOK)
                {
                    // Created if missing because _SaveXML makes it the destination folder.
                    if (!System.IO.Directory.Exists(_SureFile.ImportFolderPath))
                    {
                        System.IO.Directory.CreateDirectory(_SureFile.ImportFolderPath);
                    }
                }
                else
                {
                    // Nothing is saved and the wizard stays on the last page.
                    new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.SureFileCheckFalseContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                    return;
                }

                this._SaveXML();
                if (this._ExecuteWriter())
                {
                    // Invoked without a null check, so the owner must subscribe before the user
                    // can commit.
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

        private void backButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int index = _UriList.IndexOf(_Navi.CurrentSource);

            // On the first page, or when the source isn't in _UriList (-1), Back closes the wizard
            // instead of navigating.
            if (index <= 0)
            {
                this.Close();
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
            // Without the advanced-mode startup option, the radio button is ignored and simple
            // mode is forced.
            if (StartupOptionState.DispAdvancedMode())
                _IsAdvancedMode = (bool)page.advancedModeRadioButton.IsChecked;
            else
                _IsAdvancedMode = false;
        }

        private bool _IsCheck()
        {
            var page = (Check)this.inputFrame.Content;
            // UpdateSource pushes each box's value through its binding so the validation rules run
            // now; Validation.GetHasError then reports their result.
            page.connectedToNetworkCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            page.SSIDNetworkKeyCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            return !Validation.GetHasError(page.connectedToNetworkCheckBox) && !Validation.GetHasError(page.SSIDNetworkKeyCheckBox);
        }

        private void _SaveConnectMode()
        {
            var page = (ChooseConnect)this.inputFrame.Content;
            _ConnectMode = page.simpleModeRadioButton.IsChecked == true;
        }

        private bool _SaveMacAddress()
        {
            var page = (MacAddress)this.inputFrame.Content;
            // Colons are removed, e.g. "0A:1B" becomes "0A1B", and the text is written back before
            // validation so the binding checks and stores the colon-free form.
            var macAddress = page.macAddressTextBox.Text.Replace(":", "");
            page.macAddressTextBox.Text = macAddress;
            page.macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (Validation.GetHasError(page.macAddressTextBox))
                return false;

            // Compares against the MacAddress of each registered card with exact, case-sensitive
            // equality, and shows its own error message.
            if (this._IsExistMacAddress(macAddress))
                return false;

            return true;
        }

        private bool _SaveSSIDNetworkKey()
        {
            var page = (SSID_NetworkKey)this.inputFrame.Content;
            // Both checks run before being combined, rather than short-circuiting, so each field
            // shows its own error at once.
            Boolean result1 = page._CheckSSID();
            Boolean result2 = page._CheckAppNetworkKey();

            return result1 && result2;
        }

        private bool _SaveIPAddress()
        {
            var page = (IPAddress)this.inputFrame.Content;
            // Stored as the string "YES" or "NO"; nextButton_Click reads this value to decide
            // whether the DNS page follows.
            _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled = (page.DHCPEnabledYESRadioButton.IsChecked.Value ? "YES" : "NO");

            if (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "NO")
            {
                // Static-address fields are checked only when DHCP is off, and all three run
                // before the result is tested so each field reports its error.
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
            // Same pattern as the IP page: "NO" requires both server addresses to pass, and both
            // checks run so both can show errors.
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

        private void _SaveEncryptedCommunication()
        {
            var page = (EncryptedCommunicationSettings)this.inputFrame.Content;
            // Only an explicit true enables encryption; an unset (null) radio state counts as
            // false.
            _CardSpec.WLSDMonitorSetting.IsEncryptedCommunication = page.enablencryptionRadioButton.IsChecked == true;
        }

        private bool _SaveMachineDescription()
        {
            var page = (MachineDescription)this.inputFrame.Content;
            page.cardDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            if (Validation.GetHasError(page.cardDescriptionTextBox))
                return false;

            int code;
            // The code is 0 when department division is off or the text isn't an integer, e.g.
            // "12" gives 12 but "1a" gives 0; _SaveXML then clears the description for code 0.
            _CardSpec.WLSDMonitorSetting.DepartmentCode = (_CardSettings.IsDevideByDepartment && int.TryParse(page.departmentCodeTextBox.Text, out code)) ? code : 0;
            _CardSpec.WLSDMonitorSetting.DepartmentDescription = page.departmentDescriptionTextBox.Text;
            return true;
        }

        private void _SaveXML()
        {
            if (_CardSpec.WLSDMonitorSetting.DepartmentCode == 0)
            {
                _CardSpec.WLSDMonitorSetting.DepartmentDescription = String.Empty;
            }
            // Every card registered here transfers to the _SureFile import folder, which the
            // commit branch has already made sure exists.
            _CardSpec.WLSDMonitorSetting.IsTransferToSureFile = true;
            _CardSpec.WLSDMonitorSetting.DestinationFolderPath = this._SureFile.ImportFolderPath;
            // A new GUID as 32 hex digits without hyphens, cut to its first 16, becomes the card's
            // APPINFO value.
            string uuid = Guid.NewGuid().ToString("N").Substring(0, 16);
            _CardSpec.WLSDCardSetting.CONFIG.APPINFO = uuid;
            _CardSpec.WLSDMonitorSetting.Equipment_Type = "1";
            _CardSpec.WLSDMonitorSetting.Equipment_WPS = "0";

            // Save encrypts the network key in this object; the plain key is put back, as the
            // writers do, for the next try when the writer can't be started.
            var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            _CardSpec.Save();
            _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
            // The card is added to the list and its status entry created only after the spec is
            // saved; _ExecuteWriter removes the spec and the list entry again if the writer fails.
            _CardSettings.AddCard(_CardSpec);
            _CardSpec.AddCardStatus();
        }

        private bool _ExecuteWriter()
        {
            // The writer is expected beside the entry assembly's executable.
            string writerExe = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\WLSDEyeSpecialWriter.exe";
            // Names the spec file by the card's MacAddress under CurrentDocFolder's
            // CardSpecFolder.
            string writerArg = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + _CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            Process writer = new Process();
            writer.StartInfo.FileName = writerExe;
            // The path is wrapped in quotes so spaces survive argument splitting; the two numbers
            // are the saved main-window left and top, shifted by -10 and +10.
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
                // This blocks the UI thread until the writer exits. A nonzero exit removes the
                // saved spec and the card entry.
                writer.WaitForExit();
                if (writer.ExitCode != 0)
                {
                    _CardSpec.Delete();
                    _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                }
                writer.Close();
                writer.Dispose();
                // True is returned even after a nonzero exit code, so the window still raises
                // UpdateEvent and closes once the spec has been removed.
                return true;
            }
            catch
            {
                // Any exception while starting or waiting, such as a missing executable, shows the
                // error, removes the saved spec and card entry, and keeps the wizard open.
                new MessageBox(String.Format(Properties.Resources.ErrMsgTitleContent, CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, MessageBoxType.Error) { Owner = Window.GetWindow(this) }.ShowDialog();
                _CardSpec.Delete();
                _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                return false;
            }
        }

        private bool _IsExistMacAddress(string target)
        {
            // Stops at the first match and shows the duplicate error before returning true.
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

        /// <summary>
        /// Raised once, after the writer has run, so the owner can refresh its card list.
        /// </summary>
        public event UpdateEventHandler UpdateEvent;
        public delegate void UpdateEventHandler(object sender, EventArgs e);

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing through Cancel saves nothing; the Closing handler still removes the pause
            // file.
            Close();
        }
    }
}
