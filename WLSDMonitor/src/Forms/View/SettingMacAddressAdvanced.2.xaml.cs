/*
 * Edits the advanced settings of one card, loaded from a per-MAC XML file, in a WPF window whose
 * DataContext is that card's spec object. On OK, the bound text boxes are pushed into the spec and
 * validated. The current files on disk are then backed up, and the card entry in the shared
 * settings is replaced with the edited spec, which is saved. An external writer executable is then
 * run and awaited; a non-zero exit code or an exception restores the backups. The network key box
 * shows only asterisks, while the typed characters are kept in a private string that is validated
 * and copied into the spec.
 */
using WLSDManagerLib.WLSDCard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// SettingMacAddressAdvanced.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingMacAddressAdvanced : System.Windows.Window
    {
        /// <summary>
        /// Signature of the notification raised after a successful save-and-write, just before the
        /// window closes.
        /// </summary>
        public delegate void UpdateEventHandler(object sender, EventArgs e);
        public event UpdateEventHandler UpdateEvent;
        /// <summary>
        /// Path returned by WLSDDefine.FetchDefSetting; a pause file is created there when the
        /// window loads and deleted when it closes.
        /// </summary>
        private string _PauseFilePath { get; set; }
        /// <summary>
        /// Spec being edited; it is the binding source for the window's controls and is saved on
        /// OK.
        /// </summary>
        private WLSDCardSpec _CardSpec = null;
        private WLSDCardSettings _CardSettings = null;
        /// <summary>
        /// Path of the spec file for the MAC address passed to the constructor; OK reloads it from
        /// disk to take the backup, so the backup holds the pre-edit values.
        /// </summary>
        private string _SettingFile = string.Empty;
        /// <summary>
        /// Unmasked network key; the text box itself holds only '*' characters, so validation and
        /// the spec read this string instead.
        /// </summary>
        private string networkKey = string.Empty;
        /// <summary>
        /// Set just before the handler removes the typed characters from the text box, so the
        /// TextChanged raised by that assignment returns at once and is not treated as user input.
        /// </summary>
        private bool _RemoveFlg = false;
        /// <summary>
        /// Same guard for the second assignment, which inserts the asterisks; each flag is cleared
        /// by the one nested call it suppresses.
        /// </summary>
        private bool _InsertFlg = false;

        /// <summary>
        /// コンストラクタ：デフォルト表示。
        /// </summary>
        public SettingMacAddressAdvanced(string selectedMacAddress)
        {
            InitializeComponent();
            // For example, MAC "0A1B" gives <CurrentDocFolder>\CardSpecFolder\0A1B.xml.
            _SettingFile = WLSDDefine.CurrentDocFolder + @"\CardSpecFolder\" + selectedMacAddress + ".xml";
            _CardSpec = WLSDCardSpec.Load(_SettingFile);
            _CardSettings = WLSDCardSettings.Load();
            _PauseFilePath = WLSDDefine.FetchDefSetting();

            // The handlers are attached here rather than in XAML; the pause file exists only
            // between Loaded and Closing.
            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;

            // Runs after both loads because _Init reads _CardSpec and finally assigns it as
            // DataContext.
            _Init();
        }

        /// <summary>
        /// ポーズ影響停止
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(_PauseFilePath);
        }

        /// <summary>
        /// ポーズ影響停止解除
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(_PauseFilePath);
        }

        /// <summary>
        /// 「アプリケーション名を自動生成する」チェック操作イベント
        /// </summary>
        private void isAutoNameCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Same naming rule as _Init: the prefix depends on whether Equipment_Type is "1",
            // followed by the lower-cased MAC, e.g. "0A1B" gives "wl0a1b" for any other type.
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
        /// 「DHCPクライアント機能（YES）」チェック操作イベント
        /// </summary>
        private void DHCPEnabledYESRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Turning DHCP on forces the DNS choice back to YES; the DNS address boxes are
            // validated only when DNS NO is checked.
            this.DNSEnabledYESRadioButton.IsChecked = true;
            this.DNSEnabledNORadioButton.IsChecked = false;
        }

        /// <summary>
        /// IPアドレスの入力を制御する
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]"); //数値のみ
            // Handled = true cancels the typed text, so a keystroke such as "a" never reaches the
            // box.
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// 「OK」ボタンを押した場合の処理
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // _Update returns false when any checked field has a validation error; nothing is
            // backed up or written in that case and the window stays open.
            if (_Update())
            {
                //現在の設定ファイルのバックアップを作成 2013/03/25 Ver2.3
                WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
                // Loaded fresh from _SettingFile, not taken from _CardSpec, so the backup and
                // bkMacAddress reflect the file before this edit, even if the MAC box was changed.
                WLSDCardSpec bkCardSpec = WLSDCardSpec.Load(_SettingFile);
                string bkMacAddress = bkCardSpec.WLSDMonitorSetting.MacAddress;
                bkCardSpec.CreateBuckUp();
                bkCardSettings.CreateBuckUp();

                //変更操作前のカード情報の設定ファイルを削除
                bkCardSpec.Delete();

                //WLSDCardSettings.xml内の以下のカード情報を削除し、
                _CardSettings.DeleteCard(bkMacAddress);
                //WLSDCardSpec.xmlをWLSDCardSettings.xmlに追加。
                _CardSettings.AddCard(_CardSpec);


                //書き込み操作時にランダム文字列を生成しセットしておく。
                string rand = System.Guid.NewGuid().ToString("N").Substring(0, 16);
                // GUID "N" format is 32 hex digits; the first 16 are kept, e.g. "3f2a9c...". A new
                // value is made on every OK.
                _CardSpec.WLSDCardSetting.CONFIG.APPINFO = rand;

                //++ START 2012/03/01 ＦＷバージョン判定廃止対応 ++
                // Save encrypts the network key in this object; the plain key is put back for the
                // next OK when the writer fails and the window stays open.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;
                //++ END 2012/03/01 ＦＷバージョン判定廃止対応 ++

                if (_ExecuteWriter(bkCardSpec, bkCardSettings))
                {
                    //カード情報設定更新完了時のイベントを記載
                    UpdateEvent(this, new EventArgs());
                    // Reached only when the writer exited with code 0; on failure the window
                    // remains open with the edited values.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 「キャンセル」ボタンを押した場合の処理
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 画面クラスを初期化する
        /// </summary>
        private void _Init()
        {
            //DHCP判定
            this.DHCPEnabledYESRadioButton.IsChecked = (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "YES") ? true : false;
            // Each radio button is set from its own string comparison; if the stored value is
            // neither "YES" nor "NO", neither button is checked.
            this.DHCPEnabledNORadioButton.IsChecked = (_CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled == "NO") ? true : false;

            //DNS判定
            this.DNSEnabledYESRadioButton.IsChecked = (_CardSpec.WLSDMonitorSetting.DNS_Enabled == "YES") ? true : false;
            this.DNSEnabledNORadioButton.IsChecked = (_CardSpec.WLSDMonitorSetting.DNS_Enabled == "NO") ? true : false;

            //アプリケーションキー
            //Ver.2.1 2011/12/15 アプリケーションキーに任意の値をセットできるように修正
            this.APPNETWORKKEYTextBox.Text = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;

            // When auto-naming is on, the stored APPNAME is overwritten before binding, so the box
            // shows the generated name rather than the saved one.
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

            // Set last so that bindings read the APPNAME value adjusted above.
            this.DataContext = _CardSpec;
        }

        /// <summary>
        /// 「OK」ボタン押下時のデータ格納処理
        /// </summary>
        private bool _Update()
        {
            //TextBoxのバインディング更新
            this.macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // UpdateSource copies each control's value into the bound _CardSpec property and runs
            // that binding's validation rules, so Validation.GetHasError below reflects the
            // current text.
            this.isAutoNameCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            this.APPNAMETextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.APPSSIDTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Called before the combined test so the network key's tooltip and error marker are
            // refreshed even when another field already fails; the key is not bound and is
            // validated by hand.
            bool isNetworkKeyValid = _CheckAppNetworkKey();
            if (!(!Validation.GetHasError(this.macAddressTextBox)
                && !Validation.GetHasError(this.APPNAMETextBox)
                && !Validation.GetHasError(this.APPSSIDTextBox)
                && isNetworkKeyValid)
               )
            {
                // Returning here leaves the IP and DNS boxes unpushed, so the spec keeps their
                // previous values.
                return false;
            }

            //入力チェック
            this.IPAddress1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // All twelve address boxes are pushed regardless of the DHCP choice, so their text
            // always reaches the spec, but their errors block OK only when DHCP is off.
            this.IPAddress2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.IPAddress3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.IPAddress4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            this.subnetMask1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.subnetMask4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            this.defaultGateway1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.defaultGateway4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // The cast assumes IsChecked is not null; both radio buttons are unchecked only when
            // the stored DHCP value is neither "YES" nor "NO".
            if ((bool)this.DHCPEnabledNORadioButton.IsChecked)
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

            // The DNS boxes are pushed unconditionally; their errors count only when DNS NO is
            // checked.
            this.preferdDNSServer1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.preferdDNSServer4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            this.alternateDNSServer1TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer2TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer3TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.alternateDNSServer4TextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            if ((bool)this.DNSEnabledNORadioButton.IsChecked)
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

            // The radio buttons are not bound for these two values; they are stored as the strings
            // "YES"/"NO" only after every check has passed.
            _CardSpec.WLSDCardSetting.CONFIG.DHCP_Enabled = (bool)DHCPEnabledYESRadioButton.IsChecked ? "YES" : "NO";
            _CardSpec.WLSDMonitorSetting.DNS_Enabled = (bool)DNSEnabledYESRadioButton.IsChecked ? "YES" : "NO";

            return true;
        }

        /// <summary>
        /// 書き込み処理を実行する
        /// </summary>
        private bool _ExecuteWriter(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            bool isWriteCard = false;

            //2013/06/21 D端子からの書き込みプロセスの起動をスイッチさせて、使い分ける。
            string ASMPath = System.Reflection.Assembly.GetEntryAssembly().Location;
            // The writer is looked up next to the entry assembly, not in the current working
            // directory.
            string ExePath = System.IO.Path.GetDirectoryName(ASMPath) + "\\WLSDWriter.exe";

            //WLSDCardSpec.xmlのパスをWLSDWriter.exeに渡す
            string WLSDCardSpecPath = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + _CardSpec.WLSDMonitorSetting.MacAddress + ".xml";

            // The equipment type comes from the pre-edit backup, not the edited spec; "1" selects
            // the alternative executable below.
            string setType = bkCardSpec.WLSDMonitorSetting.Equipment_Type;

            if (setType == "1")
            {
                //2013/06/21 D端子からのWEB-Eye書き込み処理
                ExePath = System.IO.Path.GetDirectoryName(ASMPath) + "\\WLSDEyeSpecialWriter.exe";
            }

            //アプリケーションの実行
            Process exe = new Process();
            // The arguments are the quoted spec path plus a position offset from the saved main
            // window, e.g. Left 200 and Top 100 give "<path>" 190 110.
            exe.StartInfo.FileName = ExePath;
            //WLSDCardSpec.xmlのパスをWLSDWriter.exeに渡す
            exe.StartInfo.Arguments = string.Format("\"{0}\" {1} {2}",
                                                    WLSDCardSpecPath,
                                                    global::WLSDMonitor.Properties.Settings.Default.MainWindow_Left - 10,
                                                    global::WLSDMonitor.Properties.Settings.Default.MainWindow_Top + 10);

            try
            {
                // Start runs the executable by file name; a missing file throws and is handled by
                // the catch below.
                bool isSuccess = exe.Start();

                if (!isSuccess)
                {
                    // メッセージ内容：書き込み処理の実行に失敗しました。
                    MessageBox messageBoxCtrl = new MessageBox(string.Format(global::WLSDMonitor.Properties.Resources.ErrMsgTitleContent, WLSDMonitor.Common.CurrentAssembly.Title),
                                                               global::WLSDMonitor.Properties.Resources.WLSDWriterExeErrContent,
                                                               false,
                                                               2);
                    messageBoxCtrl.Owner = Window.GetWindow(this);
                    messageBoxCtrl.ShowDialog();

                    if (messageBoxCtrl.Result == MessageBoxResult.OK)
                    {
                        // Assigns and returns false; this return is reached only when the dialog
                        // result is OK.
                        return isWriteCard = false;
                    }
                }

                //終了待ち
                exe.WaitForExit();

                //WLSDWriter.exe終了コード判定
                if (exe.ExitCode != 0)
                {
                    //ロールバック処理
                    _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                    // The rollback first removes the entry and file written under the new MAC,
                    // then deletes the settings file before both backups are restored.
                    _CardSpec.Delete();

                    _CardSettings.Delete();

                    bkCardSpec.Restore();
                    bkCardSettings.Restore();

                    // Called on the restored settings with the pre-edit MAC and false.
                    bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);
                }
                else
                {
                    isWriteCard = true;
                }

                //変更操作前のカード情報の設定ファイルを削除
                bkCardSpec.DeleteBuckUp();
                // The backups are removed on both success and rollback, once they are no longer
                // needed.
                bkCardSettings.DeleteBuckUp();

                exe.Close();
                exe.Dispose();

                // True only for exit code 0; OKButton_Click closes the window only in that case.
                return isWriteCard;
            }
            catch
            {
                //ロールバック処理
                _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
                // Same rollback as for a non-zero exit code, followed by the same error dialog;
                // the backups are deleted here as well because the normal path is skipped.
                _CardSpec.Delete();
                _CardSettings.Delete();
                bkCardSpec.Restore();
                bkCardSettings.Restore();
                bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);
                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                // メッセージ内容：書き込み処理の実行に失敗しました。
                MessageBox messageBoxCtrl = new MessageBox(string.Format(global::WLSDMonitor.Properties.Resources.ErrMsgTitleContent, WLSDMonitor.Common.CurrentAssembly.Title),
                                                           global::WLSDMonitor.Properties.Resources.WLSDWriterExeErrContent,
                                                           false,
                                                           2);
                messageBoxCtrl.Owner = Window.GetWindow(this);
                messageBoxCtrl.ShowDialog();

                return isWriteCard = false;
            }
        }

        /// <summary>
        /// ネットワークパスワードのマスキング処理
        /// 貼り付けの場合は、貼り付けを抑止する。
        /// </summary>
        private void APPNETWORKKEYTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // These early returns absorb the TextChanged events raised by this handler's own two
            // Text assignments further down.
            if (_RemoveFlg == true)
            {
                _RemoveFlg = false;
                return;
            }

            if (_InsertFlg == true)
            {
                _InsertFlg = false;
                return;
            }

            // Seeds iPos for the loop; each added change recomputes it from the caret.
            int iPos = this.APPNETWORKKEYTextBox.CaretIndex;
            String sText = "";

            //編集された文字列の分のデータを更新
            foreach (TextChange change in e.Changes)
            {
                //削除分を特定して削除
                if (change.RemovedLength > 0)
                {
                    // Removing at least the whole stored length clears the key; otherwise the same
                    // span is cut from networkKey, e.g. "abcd" with offset 1 and length 1 gives
                    // "acd".
                    if (change.RemovedLength >= networkKey.Length)
                        networkKey = string.Empty;
                    else
                        networkKey = networkKey.Remove(change.Offset, change.RemovedLength);
                }

                //追加分を特定して追加
                if (change.AddedLength > 0)
                {
                    //挿入された位置を基に挿入したテキストを読み取り、そのテキストで保存分を更新
                    iPos = this.APPNETWORKKEYTextBox.CaretIndex - change.AddedLength;
                    // The caret minus the added length can go negative, e.g. caret 0 with 8 added
                    // characters gives -8, so the position is clamped to 0.
                    if (iPos < 0) iPos = 0;

                    // The box still holds the real characters at this point, e.g. stored "abc",
                    // box "***d", caret 4: iPos 3, sText "d", networkKey becomes "abcd".
                    sText = this.APPNETWORKKEYTextBox.Text.Substring(iPos, change.AddedLength);
                    networkKey = networkKey.Insert(iPos, sText);

                    //文字をマスキング
                    _RemoveFlg = true;
                    // The typed characters are replaced by the same number of asterisks in two
                    // assignments, each raising a nested TextChanged that one flag suppresses;
                    // "***d" becomes "***" and then "****".
                    this.APPNETWORKKEYTextBox.Text = this.APPNETWORKKEYTextBox.Text.Remove(iPos, change.AddedLength);
                    _InsertFlg = true;
                    this.APPNETWORKKEYTextBox.Text = this.APPNETWORKKEYTextBox.Text.Insert(iPos, "".PadRight(change.AddedLength, '*'));

                    //キャレット位置を自分で調整
                    this.APPNETWORKKEYTextBox.CaretIndex = iPos + change.AddedLength;
                }
            }

            // The spec receives the plain key on every text change; the box itself keeps only
            // asterisks.
            _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }

        /// <summary>
        /// ネットワークキーの入力チェック
        /// </summary>
        public bool _CheckAppNetworkKey()
        {
            // Clears any earlier error first, so only the first failing check below sets the
            // tooltip and marker.
            this.APPNETWORKKEYTextBox.ToolTip = null;
            this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;

            //未入力チェック
            if (string.IsNullOrEmpty(networkKey))
            {
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            //文字数チェック
            if (networkKey.Length < 8)
            {
                // Valid lengths run from 8 to 63 inclusive: 7 characters fail here and 64 fail the
                // next check.
                this.APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            //文字数チェック
            if (networkKey.Length > 63)
            {
                this.APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue, 63);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            //全角文字チェック
            Encoding encoding = Encoding.GetEncoding("Shift_JIS");
            // Each character that encodes to one Shift_JIS byte adds one to the count, so a
            // double-byte character makes the count exceed the length, e.g. two full-width
            // characters give 4 bytes against length 2.
            int byteCount = encoding.GetByteCount(networkKey);
            if (byteCount != networkKey.Length)
            {
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            //スペース文字チェック
            if (Regex.IsMatch(networkKey, @"[^\S]"))
            {
                // [^\S] matches any whitespace character, so a key containing a space or tab is
                // rejected with the same message as the encoding check.
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// 論理値または論理値Nullableの論理否定を行うクラスです。
    /// </summary>
    public class CBoolNegativeConverter : IValueConverter
    {
        /// <summary>
        /// 論理値の論理否定を行う。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Gives true unless the value is the boolean true: null, false or a non-bool value all
            // give true, and true gives false.
            return !((value is bool) && (bool)value);
        }

        /// <summary>
        /// ConvertBack。
        /// Convertの逆変換
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Uses the same expression as Convert, so converting back simply negates again, with
            // non-bool values also giving true.
            return !((value is bool) && (bool)value);
        }
    }
}
