/*
 * Edits the stored settings of one card, picked by the MAC address given to the window, and passes
 * them to an external writer program. The constructor loads the card's spec XML and the shared
 * card settings, and _Init binds the spec as DataContext. A pause file exists from Loaded until
 * Closing. On OK, _Update pushes and validates the bound inputs, backups of the on-disk spec and
 * settings are made, the card is registered again, the spec is saved, and _ExecuteWriter runs the
 * writer on that XML, restoring the backups if it fails. The network key box shows asterisks,
 * while APPNETWORKKEYTextBox_TextChanged keeps the typed key in networkKey for
 * _CheckAppNetworkKey.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WLSDManagerLib.WLSDCard;
using Windows = System.Windows;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// SettingMacAddressAdvanced.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingMacAddressAdvanced : Windows.Window
    {
        /// <summary>
        /// Path from WLSDDefine.FetchDefSetting; the pause file there is created in Window_Loaded
        /// and deleted in Window_Closing.
        /// </summary>
        private string _PauseFilePath { get; set; }
        private WLSDCardSpec _CardSpec;
        private WLSDCardSettings _CardSettings;
#pragma warning disable IDE1006 // 命名スタイル
        /// <summary>
        /// Spec XML of the MAC passed to the constructor. It is read once for editing and again in
        /// OKButton_Click to build the backup copy.
        /// </summary>
        private string _SettingFile = string.Empty;
#pragma warning restore IDE1006 // 命名スタイル
        /// <summary>
        /// Set just before the masking handler removes the typed characters itself, so the
        /// TextChanged raised by that removal is skipped once.
        /// </summary>
        private bool _RemoveFlg;
        /// <summary>
        /// Set just before the masking handler inserts the asterisks, so the TextChanged raised by
        /// that insert is skipped once.
        /// </summary>
        private bool _InsertFlg;
        public delegate void UpdateEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised only after the writer ends with exit code 0, just before the log is written and
        /// the window closes.
        /// </summary>
        public event UpdateEventHandler UpdateEvent;
        /// <summary>
        /// Unmasked network key as typed; the text box holds only asterisks of the same length.
        /// </summary>
        private string networkKey = string.Empty;

        public SettingMacAddressAdvanced(string selectedMacAddress)
        {
            InitializeComponent();
            // For MAC "A1B2C3" this gives CurrentDocFolder + "\CardSpecFolder\A1B2C3.xml".
            _SettingFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + selectedMacAddress + ".xml";
            _CardSpec = WLSDCardSpec.Load(_SettingFile);
            _CardSettings = WLSDCardSettings.Load();
            _PauseFilePath = WLSDDefine.FetchDefSetting();

            Loaded += Window_Loaded;
            Closing += Window_Closing;

            // Must run after the loads above, since it reads _CardSpec and binds it.
            _Init();
        }

        /// <summary>
        /// ウィンドウがロードされたときに動く処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(_PauseFilePath);
        }

        /// <summary>
        /// ウィンドウが閉じられたときに動く処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(_PauseFilePath);
        }

        #region Event
        /// <summary>
        /// クライアントアプリ名自動チェックボックスをチェックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isAutoNameCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Builds the name from a prefix and the lower-cased MAC: "A1B2C3" gives "c5a1b2c3"
            // when Equipment_Type is "1", else "wla1b2c3". _Init uses the same rule.
            if (_CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                this.APPNAMETextBox.Text = "c5" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
            else
            {
                this.APPNAMETextBox.Text = "wl" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
        }

        /// <summary>
        /// IPアドレス自動割当有効チェックボックスをチェックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DHCPEnabledYESRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing automatic IP also selects automatic DNS, so the DNS address fields are not
            // validated by _Update.
            this.DNSEnabledYESRadioButton.IsChecked = true;
            this.DNSEnabledNORadioButton.IsChecked = false;
        }

        /// <summary>
        /// IPアドレス入力ボックスに数値以外の入力を制限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The input is rejected unless it holds a digit, so a single typed character gets
            // through only if it is 0 to 9.
            var regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// OKボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved or backed up when a bound field or the network key fails
            // validation.
            if (_Update())
            {
                //戻り作成
                WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
                // These reloads read the files as they are on disk, before this edit, so they
                // serve as the backup to restore.
                WLSDCardSpec bkCardSpec = WLSDCardSpec.Load(_SettingFile);
                // The MAC as stored, which may differ from the edited MAC in _CardSpec.
                string bkMacAddress = bkCardSpec.WLSDMonitorSetting.MacAddress;
                bkCardSpec.CreateBuckUp();
                bkCardSettings.CreateBuckUp();
                // The old spec file is deleted and the card is re-registered under the edited
                // data, so a changed MAC leaves no entry under the old one.
                bkCardSpec.Delete();
                _CardSettings.DeleteCard(bkMacAddress);
                _CardSettings.AddCard(_CardSpec);

                //アプリケーション情報CD取得
                string guid = Guid.NewGuid().ToString("N").Substring(0, 16);
                // Format "N" gives 32 hex digits without hyphens; the first 16 become APPINFO, so
                // each OK stores a new value.
                _CardSpec.WLSDCardSetting.CONFIG.APPINFO = guid;

                // The spec must be saved before the writer runs, since the writer reads this XML
                // file. Save encrypts the network key in this object; the plain key is put back, as
                // the writers do, for the next OK when the writer fails and the window stays open.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;

                //書き込み実行
                if (_ExecuteWriter(bkCardSpec, bkCardSettings))
                {
                    // The update is announced only on writer success; on failure the window stays
                    // open with the edited values.
                    UpdateEvent(this, new EventArgs());
                    _CardSpec.WriteLog();
                    Close();
                }
            }
        }

        /// <summary>
        /// キャンセルボタンをクリックしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region Function
        /// <summary>
        /// データ構造体をバインドする。
        /// </summary>
        private void _Init()
        {
            // A value other than "YES" or "NO" leaves both buttons of that pair unchecked.
            this.DHCPEnabledYESRadioButton.IsChecked = _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "YES" ? true : false;
            this.DHCPEnabledNORadioButton.IsChecked = _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "NO" ? true : false;
            this.DNSEnabledYESRadioButton.IsChecked = _CardSpec.WLSDMonitorSetting.DNS_Enabled == "YES" ? true : false;
            this.DNSEnabledNORadioButton.IsChecked = _CardSpec.WLSDMonitorSetting.DNS_Enabled == "NO" ? true : false;
            // networkKey starts empty, so the key check passes only if the key assigned here
            // reaches networkKey through APPNETWORKKEYTextBox_TextChanged.
            this.APPNETWORKKEYTextBox.Text = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            // The automatic name is written into the model before DataContext is set, so the bound
            // name box shows it from the start.
            if (_CardSpec.WLSDMonitorSetting.IsAutoName)
            {
                if (_CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    _CardSpec.WLSDCardSetting.CONFIG.APPNAME = "c5" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
                else
                {
                    _CardSpec.WLSDCardSetting.CONFIG.APPNAME = "wl" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
            }

            DataContext = _CardSpec;
        }

        /// <summary>
        /// 入力データを反映する。
        /// </summary>
        private bool _Update()
        {
            //クライアントアプリ名
            this.macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Pushing each binding to the source runs its validation rules and sets
            // Validation.HasError on the box.
            this.isAutoNameCheckBox.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateSource();
            this.APPNAMETextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            //接続先SSID
            this.APPSSIDTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            //接続先認証キー
            bool retNetworkKey = _CheckAppNetworkKey();

            // The name, SSID and key are checked before the address fields are pushed; any error
            // here returns at once.
            if (Validation.GetHasError(this.macAddressTextBox)
                || Validation.GetHasError(this.APPNAMETextBox)
                || Validation.GetHasError(this.APPSSIDTextBox)
                || !retNetworkKey
                )
            {
                return false;
            }

            //IP アドレス
            this.IPAddress1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // The address fields are pushed into the model whether or not DHCP is on; their errors
            // count only in the branch below.
            this.IPAddress2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.IPAddress3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.IPAddress4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            //サブネットマスク
            this.subnetMask1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            //デフォルトゲートウェイ
            this.defaultGateway1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // With DHCP on, invalid IP, mask or gateway text does not block saving.
            if (this.DHCPEnabledNORadioButton.IsChecked.Value)
            {
                if (Validation.GetHasError(this.IPAddress1TextBox)
                    || Validation.GetHasError(this.IPAddress2TextBox)
                    || Validation.GetHasError(this.IPAddress3TextBox)
                    || Validation.GetHasError(this.IPAddress4TextBox)
                    || Validation.GetHasError(this.subnetMask1TextBox)
                    || Validation.GetHasError(this.subnetMask2TextBox)
                    || Validation.GetHasError(this.subnetMask3TextBox)
                    || Validation.GetHasError(this.subnetMask4TextBox)
                    || Validation.GetHasError(this.defaultGateway1TextBox)
                    || Validation.GetHasError(this.defaultGateway2TextBox)
                    || Validation.GetHasError(this.defaultGateway3TextBox)
                    || Validation.GetHasError(this.defaultGateway4TextBox)
                    )
                {
                    return false;
                }
            }

            //優先DNSサーバー
            this.preferdDNSServer1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            //代替DNSサーバー
            this.alternateDNSServer1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // Likewise, the DNS server fields block saving only when automatic DNS is off.
            if (this.DNSEnabledNORadioButton.IsChecked.Value)
            {
                if (Validation.GetHasError(this.preferdDNSServer1TextBox)
                    || Validation.GetHasError(this.preferdDNSServer2TextBox)
                    || Validation.GetHasError(this.preferdDNSServer3TextBox)
                    || Validation.GetHasError(this.preferdDNSServer4TextBox)
                    || Validation.GetHasError(this.alternateDNSServer1TextBox)
                    || Validation.GetHasError(this.alternateDNSServer2TextBox)
                    || Validation.GetHasError(this.alternateDNSServer3TextBox)
                    || Validation.GetHasError(this.alternateDNSServer4TextBox)
                    )
                {
                    return false;
                }
            }

            // The radio states are written into the model only after every check has passed.
            _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled = this.DHCPEnabledYESRadioButton.IsChecked.Value ? "YES" : "NO";
            _CardSpec.WLSDMonitorSetting.DNS_Enabled = this.DNSEnabledYESRadioButton.IsChecked.Value ? "YES" : "NO";

            return true;
        }

        /// <summary>
        /// 書き込み実行
        /// </summary>
        private bool _ExecuteWriter(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            bool blRet = false;

            string targetPath = Assembly.GetEntryAssembly().Location;
            // The writer is looked for in the folder of the entry assembly.
            string writerPath = System.IO.Path.GetDirectoryName(targetPath) + "\\WLSDWriter.exe";
            // Built from the edited MAC, so it names the file that _CardSpec.Save just wrote, even
            // if the MAC changed.
            string settingFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + _CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            // The writer is picked by the stored Equipment_Type of the backup, not by the edited
            // spec.
            if (bkCardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                // 特注用WLSDWriter
                writerPath = System.IO.Path.GetDirectoryName(targetPath) + "\\WLSDEyeSpecialWriter.exe";
            }
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.FileName = writerPath;
            // Arguments are the quoted spec path and a position offset from the main window: Left
            // 200 and Top 100 give "... 190 110".
            p.StartInfo.Arguments = string.Format("{0} {1} {2}", "\"" + settingFile + "\""
                , Properties.Settings.Default.MainWindow_Left - 10
                , Properties.Settings.Default.MainWindow_Top + 10);

            try
            {
                // When no process is started, an error is shown.
                if (!p.Start())
                {
                    MessageBox errorMessageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, Common.ComDefines.MsgKindErr) { Owner = Windows.Window.GetWindow(this) };
                    errorMessageBox.ShowDialog();
                    // On OK the method returns false here, before the exit code is read and before
                    // the backups are restored or deleted.
                    if (errorMessageBox.Result == MessageBoxResult.OK) { return blRet; }
                }

                p.WaitForExit();
                // Only exit code 0 counts as success; any other code restores the backups without
                // a message.
                if (p.ExitCode != 0)
                {
                    _RestoreBackups(bkCardSpec, bkCardSettings);
                }
                else
                {
                    blRet = true;
                }

                // Both backup copies are dropped whichever way the writer ended, after any restore
                // above.
                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                p.Close();
                p.Dispose();

                return blRet;
            }
            catch
            {
                // Any exception while starting or waiting for the writer, such as a missing
                // executable, leads here: the backups are restored and deleted and an error is
                // shown.
                _RestoreBackups(bkCardSpec, bkCardSettings);


                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                MessageBox errorMessageBox = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, Common.ComDefines.MsgKindErr) { Owner = Windows.Window.GetWindow(this) };
                errorMessageBox.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// Drops the new records and puts both backups back; the card under the stored MAC is
        /// marked as not written.
        /// </summary>
        private void _RestoreBackups(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            // Removes the entry under the edited MAC first, then deletes the new spec and settings
            // before putting the backups back.
            _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
            _CardSpec.Delete();
            _CardSettings.Delete();

            bkCardSpec.Restore();
            bkCardSettings.Restore();
            // The restored card is looked up by its stored MAC and marked as not written.
            bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);
        }

        /// <summary>
        /// ネットワークキーのTextChangedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void APPNETWORKKEYTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The programmatic removal below raises TextChanged again; this returns and clears the
            // flag so that event is not taken as typing.
            if (_RemoveFlg)
            {
                _RemoveFlg = false;
                return;
            }
            if (_InsertFlg)
            {
                _InsertFlg = false;
                return;
            }

            // Only used when text was added; it is recomputed there from the caret and the added
            // length.
            int caretIdx = this.APPNETWORKKEYTextBox.CaretIndex;
            string addedChar = string.Empty;

            foreach (TextChange change in e.Changes)
            {
                if (change.RemovedLength > 0)
                {
                    // A removal at least as long as the key clears it, for example select-all and
                    // delete.
                    if (change.RemovedLength >= networkKey.Length)
                    {
                        networkKey = string.Empty;
                    }
                    else
                    {
                        // The removed range starts at the offset reported by the change.
                        networkKey = networkKey.Remove(change.Offset, change.RemovedLength);
                    }
                }

                // A paste over a selection arrives as one change with both removed and added
                // lengths, so the removal above runs first.
                if (change.AddedLength > 0)
                {
                    // The caret sits after the new text, so this gives its start. With networkKey
                    // "abc", box "***" and "d" typed, the box is "***d", the caret 4 and the start
                    // 3.
                    caretIdx = this.APPNETWORKKEYTextBox.CaretIndex - change.AddedLength;
                    if (caretIdx < 0)
                    {
                        caretIdx = 0;
                    }

                    addedChar = this.APPNETWORKKEYTextBox.Text.Substring(caretIdx, change.AddedLength);
                    networkKey = networkKey.Insert(caretIdx, addedChar);
                    // Each of the two Text assignments below raises its own TextChanged, so each
                    // flag is set just before its assignment.
                    _RemoveFlg = true;
                    this.APPNETWORKKEYTextBox.Text = this.APPNETWORKKEYTextBox.Text.Remove(caretIdx, change.AddedLength);
                    _InsertFlg = true;
                    // Continuing the example: the "d" goes into networkKey as "abcd", the box
                    // becomes "****", and the caret is put back to 4.
                    this.APPNETWORKKEYTextBox.Text = this.APPNETWORKKEYTextBox.Text.Insert(caretIdx, string.Empty.PadRight(change.AddedLength, '*'));
                    this.APPNETWORKKEYTextBox.CaretIndex = caretIdx + change.AddedLength;
                }
            }
            // The model key follows every typed change, so the model holds the plain key until
            // _CardSpec.Save.
            _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }

        /// <summary>
        /// 接続先認証キーチェック
        /// </summary>
        /// <returns></returns>
        public bool _CheckAppNetworkKey()
        {
            // The error marks are cleared first, so a key that now passes shows no old error.
            this.APPNETWORKKEYTextBox.ToolTip = null;
            this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;
            // Checks run in order and the first failure sets its message; an empty key is reported
            // before its length.
            if (string.IsNullOrEmpty(networkKey))
            {
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            else if (networkKey.Length < 8)
            {
                this.APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            else if (networkKey.Length > 63)
            {
                this.APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue, 63);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            else if (Encoding.GetEncoding("Shift_JIS").GetByteCount(networkKey) != networkKey.Length)
            {
                // Any character taking two bytes in Shift_JIS, such as a full-width letter, makes
                // the byte count exceed the length. Half-width katakana are one byte, so they pass
                // this test.
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            else if (Regex.IsMatch(networkKey, @"[^\S]"))
            {
                // [^\S] matches any whitespace character, so "abc def12", length 9, fails here.
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// bool値インバーターコンバーター
    /// </summary>
    public class CBoolNegativeConverter : IValueConverter
    {
        //bool値を反対にして返す  
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true for any value that is not a bool, null included; true gives false and
            // false gives true.
            return !(value is bool) || !(bool)value;
        }

        //反対のbool値を返した値を、もとの値に戻す  
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same rule, so a converted value negated again gives back the original bool.
            return !(value is bool) || !(bool)value;
        }
    }
}
