/*
 * Dialog that edits a card's MAC address, app name, SSID and network key, then runs an external
 * writer program to apply them, rolling back the stored files if the writer fails. The card spec
 * is read from an XML file named after the MAC, and a pause file exists from Loaded until Closing.
 * The network key box shows only asterisks, while networkKey keeps the real characters and mirrors
 * them into CONFIG.APPNETWORKKEY. On OK, validated input replaces the old spec file and card
 * entry, and a fresh APPINFO is set and saved. _ExecuteWriter then runs the writer, restoring the
 * backups taken beforehand on a nonzero exit code or an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDManagerLib.WLSDCard;

namespace WLSDMonitor.Forms.View
{
    public partial class SettingMacAddress : Window
    {
        WLSDCardSpec _CardSpec;
        WLSDCardSettings _CardSettings;
        /// <summary>
        /// Set just before this handler assigns the box text itself, so the TextChanged raised by
        /// that assignment returns at once instead of being treated as user input.
        /// </summary>
        bool _RemoveFlg = false;
        /// <summary>
        /// Same guard for the second assignment, which inserts the asterisks; the two nested
        /// TextChanged calls clear the two flags in that order.
        /// </summary>
        bool _InsertFlg = false;
        /// <summary>
        /// Raised only after the writer exits with code 0.
        /// </summary>
        public event UpdateEventHandler UpdateEvent;

        #region プロパティ
        /// <summary>
        /// Path returned by FetchDefSetting; the pause file there is created on Loaded and deleted
        /// on Closing.
        /// </summary>
        private string _PauseFilePath { get; set; }
        #endregion プロパティ

        #region 変数
        string _SettingFile = string.Empty;
        /// <summary>
        /// Real network key as typed, while the box holds the same number of asterisks;
        /// _CheckAppNetworkKey validates this field, not the box.
        /// </summary>
        string networkKey = string.Empty;
        #endregion 変数

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="selectedMacAddress">MacAddress</param>
        public SettingMacAddress(string selectedMacAddress)
        {
            InitializeComponent();
            // Spec file for the MAC the window was opened with. The reloads in OKButton_Click read
            // this path, so they get the pre-edit state even if the MAC box was changed.
            _SettingFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + selectedMacAddress + ".xml";
            _CardSpec = WLSDCardSpec.Load(_SettingFile);
            _CardSettings = WLSDCardSettings.Load();
            _PauseFilePath = WLSDDefine.FetchDefSetting();

            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;
            _Init();
        }

        #endregion コンストラクタ
        #region イベント処理
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(_PauseFilePath);
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(_PauseFilePath);
        }
        private void isAutoNameCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                // For example, MAC 0A1B2C3D4E5F gives c50a1b2c3d4e5f; other equipment types get
                // the wl prefix instead.
                APPNAMETextBox.Text = "c5" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
            else
            {
                APPNAMETextBox.Text = "wl" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
        }

        ///<summary>
        ///数値入力チェック処理
        ///</summary>
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Handled=true drops the input unless it holds a digit.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }
        ///<summary>
        ///「OK」が左クリックされた場合の処理
        ///</summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            bool ret = false;
            if (_Update())
            {
                // These fresh copies from disk capture the state before this edit and are the
                // backups restored if the writer fails.
                WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
                WLSDCardSpec bkCardSpec = WLSDCardSpec.Load(_SettingFile);
                // The MAC may have been edited in the form, so the old entry is removed under the
                // MAC read from the saved file.
                string prevMacadrress = bkCardSpec.WLSDMonitorSetting.MacAddress;
                //バックアップファイル生成
                bkCardSpec.CreateBuckUp();
                bkCardSettings.CreateBuckUp();

                // 該当設定保存
                //前仕様設定削除
                bkCardSpec.Delete();
                _CardSettings.DeleteCard(prevMacadrress);
                _CardSettings.AddCard(_CardSpec);
                // Format N gives 32 hex digits without hyphens; the first 16 become a new APPINFO
                // on every OK.
                string appInfo = Guid.NewGuid().ToString("N").Substring(0, 16);
                _CardSpec.WLSDCardSetting.CONFIG.APPINFO = appInfo;
                //設定ファイル保存
                // Save encrypts the network key in this object; the plain key is put back, as the
                // writers do, for the next OK when the writer fails and the window stays open.
                var key = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                _CardSpec.Save();
                _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;

                // The backups are passed in so _ExecuteWriter can restore them; the window closes
                // only when it returns true.
                ret = _ExecuteWriter(bkCardSpec, bkCardSettings);
                if (ret)
                {
                    UpdateEvent(this, new EventArgs());

                    _CardSpec.WriteLog();

                    Close();
                }
            }
        }

        ///<summary>
        ///「Cancel」が左クリックされた場合の処理
        ///</summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion イベント処理

        #region プライベートメソッド

        #region 初期表示メソッド
        ///<summary>
        ///コントロールの初期表示
        ///</summary>
        private void _Init()
        {
            // The key is placed in the box directly and is not among the bindings pushed in
            // _Update. networkKey and CONFIG.APPNETWORKKEY are kept in step by
            // APPNETWORKKEYTextBox_TextChanged.
            APPNETWORKKEYTextBox.Text = _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
            if (_CardSpec.WLSDMonitorSetting.IsAutoName)
            {
                if (_CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    // With auto naming on, APPNAME is derived from the MAC, and is set before
                    // DataContext so the box shows the derived name; a custom name is kept.
                    _CardSpec.WLSDCardSetting.CONFIG.APPNAME = "c5" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
                else
                {
                    _CardSpec.WLSDCardSetting.CONFIG.APPNAME = "wl" + _CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
            }
            this.DataContext = _CardSpec;
        }
        #endregion 初期表示メソッド

        #region 入力チェックメソッド
        private bool _Update()
        {
            // UIバインディングのバインディンググループに入力　設定
            macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Pushes the four bound boxes; the key is checked separately because it is not pushed
            // through a binding.
            isAutoNameCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            APPNAMETextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            APPSSIDTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Runs before the error test, so the key's tooltip and error mark are refreshed even
            // when another box already fails.
            bool appNetWorkKey = _CheckAppNetworkKey();

            // エラー場合は、以降の処理しない
            if (macAddressTextBox.GetValue(Validation.HasErrorProperty).Equals(true)
                || APPNAMETextBox.GetValue(Validation.HasErrorProperty).Equals(true)
                || APPSSIDTextBox.GetValue(Validation.HasErrorProperty).Equals(true)
                || !(appNetWorkKey))
            {
                return false;
            }
            return true;
        }
        #endregion 入力チェックメソッド

        #region インポート wlsdwriter
        /// <summary>
        /// WLSDWriter起動メソッド
        /// </summary>
        /// <param name="bkCardSpec">退避した仕様ファイル（異常終了時リストア用）</param>
        /// <param name="bkCardSettings">退避した設定ファイル（異常終了時リストア用）</param>
        /// <returns></returns>
        private bool _ExecuteWriter(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            bool ret = false;
            string currentPath = Assembly.GetEntryAssembly().Location;
            // The writer is expected next to the running executable.
            string exeName = Path.GetDirectoryName(currentPath) + "\\WLSDWriter.exe";
            string selectedFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + _CardSpec.WLSDMonitorSetting.MacAddress + ".xml";
            if (bkCardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                // Type "1" selects the other writer; the type is read from the backup, that is,
                // the spec as saved before this edit.
                exeName = Path.GetDirectoryName(currentPath) + "\\WLSDEyeSpecialWriter.exe";
            }
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = exeName;
            // Arguments are the quoted spec path, then the main window's left minus 10 and top
            // plus 10; for example, a window at 100,50 gives the quoted path followed by 90 60.
            proc.StartInfo.Arguments = string.Format("{0} {1} {2}", "\"" + selectedFile + "\"", global::WLSDMonitor.Properties.Settings.Default.MainWindow_Left - 10, global::WLSDMonitor.Properties.Settings.Default.MainWindow_Top + 10);

            try
            {
                // A false from Start shows the error box, which returns false when the user
                // answers OK.
                if (!proc.Start())
                {
                    MessageBox messageBoxDialog = new MessageBox(string.Format(global::WLSDMonitor.Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), global::WLSDMonitor.Properties.Resources.WLSDWriterExeErrContent, false, Common.ComDefines.MsgKindErr);
                    messageBoxDialog.Owner = Window.GetWindow(this);
                    messageBoxDialog.ShowDialog();

                    if (messageBoxDialog.Result == MessageBoxResult.OK)
                    {
                        return ret;
                    }
                }
                // Blocks the UI thread until the writer exits.
                proc.WaitForExit();
                // WLSDWriterの戻り値（ExitCode)
                // 0：正常終了　0以外：異常終了
                if (proc.ExitCode != 0)
                {
                    // Any nonzero exit code rolls back; once the writer has finished, the backups
                    // are deleted on both outcomes.
                    _RestoreBackups(bkCardSpec, bkCardSettings);
                }
                else
                {
                    //書込み成功時の変更点
                    ret = true;
                }
                // バックアップ削除
                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();
                proc.Close();
                proc.Dispose();
                return ret;
            }
            catch
            {
                // An exception from starting or waiting on the process gets the same rollback and
                // backup cleanup, followed by an error box.
                _RestoreBackups(bkCardSpec, bkCardSettings);
                // バックアップ削除
                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();
                MessageBox messageBoxDialog = new MessageBox(string.Format(global::WLSDMonitor.Properties.Resources.ErrMsgTitleContent, Common.CurrentAssembly.Title), global::WLSDMonitor.Properties.Resources.WLSDWriterExeErrContent, false, Common.ComDefines.MsgKindErr);
                messageBoxDialog.Owner = Window.GetWindow(this);
                messageBoxDialog.ShowDialog();

                return false;
            }
        }

        /// <summary>
        /// 設定ファイル、仕様ファイルの削除とバックアップの復元
        /// </summary>
        private void _RestoreBackups(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            // Removes the entry under the current, possibly edited, MAC and deletes the newly
            // written spec and settings files before the backups are copied back.
            // changePropertyWrite then runs with false for the old MAC.
            _CardSettings.DeleteCard(_CardSpec.WLSDMonitorSetting.MacAddress);
            _CardSpec.Delete();
            _CardSettings.Delete();
            bkCardSpec.Restore();
            bkCardSettings.Restore();
            bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);
        }
        #endregion インポート wlsdwriter

        /// <summary>
        /// Textboxから入力可能なキーを抜粋する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void APPNETWORKKEYTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 削除のフラグが立っていたら、下ろす。（Textの変更が必要無いため）
            if (_RemoveFlg)
            {
                _RemoveFlg = false;
                return;
            }
            // 入力のフラグが立っていたら、下ろす。（Textの変更が必要無いため）
            if (_InsertFlg)
            {
                _InsertFlg = false;
                return;
            }

            //キャレットの位置取得（Remove、Insert、キャレット移動に使用する）
            int index = APPNETWORKKEYTextBox.CaretIndex;

            // Laststringは入力された文字列の確認に使用する。
            //（Textboxからの入力文字列削除後に入力内容を確認しようにも確認する文字列が無いため、下記の動作を先に行い入力内容を確認した後にTextboxから削除する）。
            string lastString = string.Empty;

            // Each change is applied to networkKey: removed ranges first, then the added text,
            // which is read out of the box before it is masked.
            foreach (var chng in e.Changes)
            {
                if (chng.RemovedLength > 0)
                {
                    // 外部プロパティから入力されたすべての文字列を削除した場合クリアのみを行う（クリアせずにRemoveを行うと、例外が生じる）。
                    if (chng.RemovedLength >= networkKey.Length)
                    {
                        // Removing at least as many characters as the key holds empties it, for
                        // example selecting all 10 asterisks and deleting them.
                        networkKey = string.Empty;
                    }
                    // External引数（プロパティ）へのRemove。
                    else
                    {
                        // Uses the change offset as the start of the removed range.
                        networkKey = networkKey.Remove(chng.Offset, chng.RemovedLength);
                    }
                }
                if (chng.AddedLength > 0)
                {
                    // The caret sits after the added text, so subtracting its length gives where
                    // that text starts. For example, key abc shown as ***, with d typed at the
                    // end, gives caret 4, index 3, networkKey abcd and box ****.
                    index = APPNETWORKKEYTextBox.CaretIndex - chng.AddedLength;
                    // キャレットがtextboxの左端（何も入力していない状態）になったら、Indexを0にリセット
                    // 上記のリセットを行わないとExceptionが生じる。
                    if (index < 0)
                    {
                        // When text arrives with the caret at 0, such as text set from code, 10
                        // added characters give -10, which is clamped so Substring reads from the
                        // start.
                        index = 0;
                    }
                    lastString = APPNETWORKKEYTextBox.Text.Substring(index, chng.AddedLength);
                    // External引数（プロパティ）へのInsert。
                    networkKey = networkKey.Insert(index, lastString);
                    //リムーブ、インサートフラグを立てる。
                    _RemoveFlg = true;
                    // 入力したパスワードを*に変更するため残す文字列をTextboxから削除する。
                    APPNETWORKKEYTextBox.Text = APPNETWORKKEYTextBox.Text.Remove(index, chng.AddedLength);
                    _InsertFlg = true;
                    // Replaces the real characters with the same count of '*', so the box never
                    // shows the key.
                    APPNETWORKKEYTextBox.Text = APPNETWORKKEYTextBox.Text.Insert(index, string.Empty.PadRight(chng.AddedLength, '*'));
                    //キャレット位置の変更を行う。
                    APPNETWORKKEYTextBox.CaretIndex = index + chng.AddedLength;
                }
            }
            // Copies the key into the card after every user edit, so Save in OKButton_Click sees
            // the plain key.
            _CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }
        /// <summary>
        /// Checks networkKey, not the box text, in this order: not empty, 8 to 63 characters, one
        /// Shift_JIS byte per character, no whitespace. The first failure sets its tooltip message
        /// and shows the error mark; both are cleared at the start of each call.
        /// </summary>
        public bool _CheckAppNetworkKey() {
            APPNETWORKKEYTextBox.ToolTip = null;
            ErrFlgAPPNETWORKKEY.Visibility=Visibility.Hidden;
            // 入力値が空の場合
            if (string.IsNullOrEmpty(networkKey))
            {
                APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // 最小桁数
            if (networkKey.Length < 8)
            {
                APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            // 最大桁数
            if (networkKey.Length > 63)
            {
                APPNETWORKKEYTextBox.ToolTip = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue, 63);
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // 英数小文字、記号
            if (System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(networkKey) != networkKey.Length)
            {
                // The byte count differs from the length when any character takes two bytes in
                // Shift_JIS, such as a full-width letter.
                APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // 空白チェック（0x20）
            if (Regex.IsMatch(networkKey, $"[^\\S]"))
            {
                // [^\S] matches any whitespace character, so tabs fail as well as spaces.
                APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            return true;
        }
        #endregion プライベートメソッド

        /// <summary>
        /// Signature of UpdateEvent.
        /// </summary>
        public delegate void UpdateEventHandler(object sender, EventArgs e);
    }
}
