/*
 * Edits a card's MAC address, name, SSID and network key, then replaces the card's stored files
 * and runs an external writer program to apply them. The constructor loads the card file named
 * after the given MAC and the shared card settings. The window keeps a pause file while it is
 * open. The key box shows only asterisks while its TextChanged handler keeps the real key. On OK,
 * _Update validates, old files are backed up and replaced, and _ExecuteWriter runs the writer,
 * restoring backups if it fails; only success raises UpdateEvent and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using WLSDMonitor.Common;
using WLSDMonitor.Forms.Control;
using WLSDMonitor.Forms.Model.Card;
using WLSDMonitor.Forms.ViewModel;
using WLSDMonitor.Properties;
using WLSDManagerLib.WLSDCard;
using WLSDManagerLib.WLSDCard.Common;
using WLSDManagerLib.WLSDCard.Utility;

namespace WLSDMonitor.Forms.View
{
    /// <summary>
    /// SettingMacAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingMacAddress : Window
    {
        /// <summary>
        /// Card being edited; it is also the DataContext, so the bound controls write into this
        /// object.
        /// </summary>
        private WLSDCardSpec _CardSpec = null;


        private WLSDCardSettings _CardSettings = null;

        /// <summary>
        /// Path of the card file the dialog was opened for, named after the MAC it was opened with;
        /// OK reloads this file to take the backup.
        /// </summary>
        private string _SettingFile = string.Empty;

        /// <summary>
        /// パスワード文字列
        /// </summary>
        private string networkKey = string.Empty;

        /// <summary>
        /// パスワード削除フラグ
        /// </summary>
        private bool _RemoveFlg = false;

        /// <summary>
        /// パスワード入力フラグ
        /// </summary>
        private bool _InsertFlg = false;

        /// <summary>信号停止ファイルパス</summary>
        private string _PauseFilePath { get; set; }

        /// <summary>
        /// 更新通知デリゲート
        /// </summary>
        public delegate void UpdateEventHandler(object sender, EventArgs e);

        /// <summary>
        /// 更新通知イベント
        /// </summary>
        public event UpdateEventHandler UpdateEvent;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="selectedMacAddress"></param>
        public SettingMacAddress(string selectedMacAddress)
        {
            InitializeComponent();
            // Same path pattern as the writer argument built in _ExecuteWriter, so both name one
            // file when the MAC is unchanged.
            this._SettingFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + selectedMacAddress + ".xml";
            this._CardSpec = WLSDCardSpec.Load(this._SettingFile);
            this._CardSettings = WLSDCardSettings.Load();
            // The pause file exists from Loaded until Closing; both a cancel and the close after a
            // successful OK pass through Closing.
            this._PauseFilePath = WLSDDefine.FetchDefSetting();
            this.Loaded += Window_Loaded;
            this.Closing += Window_Closing;

            this._Init();
        }

        //信号停止ファイル作成
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WLSDDefine.CreatePauseFile(this._PauseFilePath);
        }

        //信号停止ファイル削除
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WLSDDefine.DeletePauseFile(this._PauseFilePath);
        }

        /// <summary>
        /// SSIDチェックボックスがオンになった時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void isAutoNameCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            //*********** 機器種類ごとに変更
            if (this._CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
            {
                // Only the text box changes here; the value reaches APPNAME when _Update pushes
                // the binding on OK.
                this.APPNAMETextBox.Text = "c5" + this._CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
            else
            {
                this.APPNAMETextBox.Text = "wl" + this._CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
            }
        }

        /// <summary>
        /// textboxに入力された文字が制限にかかるか
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text that contains no digit.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }

        /// <summary>
        /// OKボタンが押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._Update())
            {
                // Backups come from fresh loads of the files on disk rather than from the edited
                // objects, so they hold the state before this dialog's changes, and bkMAC is the
                // MAC the card is stored under now.
                WLSDCardSettings bkCardSettings = WLSDCardSettings.Load();
                WLSDCardSpec bkCardSpec = WLSDCardSpec.Load(_SettingFile);
                string bkMAC = bkCardSpec.WLSDMonitorSetting.MacAddress;

                //カードファイルをバックアップ
                bkCardSpec.CreateBuckUp();
                bkCardSettings.CreateBuckUp();

                //カードファイルを削除
                bkCardSpec.Delete();
                // The card is removed under its stored MAC and added back from the edited spec, so
                // a changed MAC does not leave the old entry behind.
                this._CardSettings.DeleteCard(bkMAC);

                //画面の値を追加
                this._CardSettings.AddCard(this._CardSpec);

                //アプリケーション情報を書き換え
                string APPINFO = System.Guid.NewGuid().ToString("N").Substring(0, 16);
                // The "N" format gives 32 hex digits without hyphens and the first 16 become a new
                // APPINFO on every OK, e.g. a GUID 0f8fad5b-d9cb-469f-a165-70867728950e yields
                // "0f8fad5bd9cb469f".
                this._CardSpec.WLSDCardSetting.CONFIG.APPINFO = APPINFO;

                //カードファイルを保存
                // Save encrypts the network key in this object; the plain key is put back for the
                // next OK when the writer fails and the window stays open.
                var key = this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;
                this._CardSpec.Save();
                this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = key;

                // The writer runs against the file just saved; when it fails, _ExecuteWriter
                // restores the backups and the window stays open with the edited values.
                if (_ExecuteWriter(bkCardSpec, bkCardSettings))
                {
                    // Raised only after the writer has exited with code 0.
                    UpdateEvent(this, new EventArgs());
                    this.Close();
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void _Init()
        {

            // Fills the key box from the stored key before the DataContext is set.
            APPNETWORKKEYTextBox.Text = this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY;

            //*********** 機器種類ごとに変更
            if (this._CardSpec.WLSDMonitorSetting.IsAutoName)
            {
                if (this._CardSpec.WLSDMonitorSetting.Equipment_Type == "1")
                {
                    // With auto naming on, APPNAME is rebuilt from the prefix and the lower-cased
                    // MAC when the dialog opens; equipment type "1" uses "c5" and every other type
                    // uses "wl".
                    this._CardSpec.WLSDCardSetting.CONFIG.APPNAME = "c5" + this._CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
                else
                {
                    this._CardSpec.WLSDCardSetting.CONFIG.APPNAME = "wl" + this._CardSpec.WLSDMonitorSetting.MacAddress.ToLower();
                }
            }

            // Set last so the bindings read APPNAME after the auto-name rebuild above.
            this.DataContext = this._CardSpec;
        }

        /// <summary>
        /// 描いた内容を設定内容に反映する
        /// </summary>
        /// <returns></returns>
        private bool _Update()
        {
            // Pushes the four bound controls into _CardSpec; the network key is not pushed here
            // because TextChanged already writes it to the config.
            this.macAddressTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.isAutoNameCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            this.APPNAMETextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            this.APPSSIDTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            //APP設定のNetworkKeyチェック(Bigenner)
            bool check = _CheckAppNetworkKey();

            // _CheckAppNetworkKey has already run, so its error marker is updated even when
            // another field also has an error.
            if (Validation.GetHasError(macAddressTextBox) ||
                Validation.GetHasError(APPNAMETextBox) ||
                Validation.GetHasError(APPSSIDTextBox)||
                !check)
                return false;

            return true;
        }

        /// <summary>
        /// Writerの実行
        /// </summary>
        private bool _ExecuteWriter(WLSDCardSpec bkCardSpec, WLSDCardSettings bkCardSettings)
        {
            bool result = false;
            // Both writer programs are looked up in the entry assembly's folder; equipment type
            // "1" uses the second executable.
            string CurrentAssembly = Assembly.GetEntryAssembly().Location;
            string WLSDWriter = System.IO.Path.GetDirectoryName(CurrentAssembly) + @"\WLSDWriter.exe";
            string pathCardSettingFile = WLSDDefine.CurrentDocFolder + "\\CardSpecFolder\\" + this._CardSpec.WLSDMonitorSetting.MacAddress + ".xml";

            string eqType = bkCardSpec.WLSDMonitorSetting.Equipment_Type;
            if(eqType == "1")
            {
                WLSDWriter = System.IO.Path.GetDirectoryName(CurrentAssembly) + @"\WLSDEyeSpecialWriter.exe";
            }

            Process p = new Process();
            p.StartInfo.FileName = WLSDWriter;
            // Arguments are the quoted card file path and a position offset from the main window,
            // e.g. Left 100 and Top 50 give "...\card.xml" 90 60.
            p.StartInfo.Arguments = string.Format("{0} {1} {2}", "\"" + pathCardSettingFile + "\"", Properties.Settings.Default.MainWindow_Left - 10, Properties.Settings.Default.MainWindow_Top + 10);
            try
            {
                // Start returns false when no new process was started; the user is then shown the
                // writer error message.
                bool boot = p.Start();

                //WLSDWriterが起動できなかった場合の処理
                if (!boot)
                {
                    MessageBox mes = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, global::WLSDMonitor.Common.CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, 2);
                    mes.Owner = Window.GetWindow(this);
                    mes.ShowDialog();
                    if (mes.Result == MessageBoxResult.OK) { return false; }
                }

                // Blocks the UI thread until the writer exits; its exit code then decides between
                // success and rollback.
                p.WaitForExit();

                //終了コードが失敗であれば退避ファイルに置き換える。
                if (p.ExitCode != 0)
                {
                    // On failure the new card entry and both new files are removed, the backups
                    // restored, and the restored card passed to changePropertyWrite with false.
                    this._CardSettings.DeleteCard(this._CardSpec.WLSDMonitorSetting.MacAddress);
                    this._CardSpec.Delete();
                    this._CardSettings.Delete();

                    bkCardSpec.Restore();
                    bkCardSettings.Restore();
                    bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);
                }
                else 
                {
                    result = true;
                }

                // Backups are deleted after both a successful and a failed run once the writer has
                // exited.
                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                p.Close();
                p.Dispose();

                return result;
            }
            catch
            {
                // Any exception while starting or waiting on the process gets the same rollback as
                // a non-zero exit code, followed by an error message.
                this._CardSettings.DeleteCard(this._CardSpec.WLSDMonitorSetting.MacAddress);
                this._CardSpec.Delete();
                this._CardSettings.Delete();

                bkCardSpec.Restore();
                bkCardSettings.Restore();
                bkCardSettings.changePropertyWrite(bkCardSpec.WLSDMonitorSetting.MacAddress, false);

                bkCardSpec.DeleteBuckUp();
                bkCardSettings.DeleteBuckUp();

                MessageBox mes1 = new MessageBox(string.Format(Properties.Resources.ErrMsgTitleContent, global::WLSDMonitor.Common.CurrentAssembly.Title), Properties.Resources.WLSDWriterExeErrContent, false, 2);
                mes1.Owner = Window.GetWindow(this);
                mes1.ShowDialog();

                return false;
            }

        }



        /// <summary>
        /// APP設定のNetworkKey変更イベントハンドラ(bigenner)
        /// </summary>
        /// <param name="e"></param>
        private void APPNETWORKKEYTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 1文字消したときの処理
            if (_RemoveFlg)
            {
                // Skips the event raised by the removal assignment below, so the box's own edit is
                // not taken as the user deleting key characters.
                _RemoveFlg = false;
                return;
            }

            // 1文字入力したときの処理
            if (_InsertFlg)
            {
                // Skips the event raised by inserting the asterisks, so they are not taken as
                // typed key characters.
                _InsertFlg = false;
                return;
            }

            // 文字数の変化を監視
            int caretIndex = this.APPNETWORKKEYTextBox.CaretIndex;
            string addText = String.Empty;
            foreach (TextChange text in e.Changes)
            {
                // 1文字消したとき
                if (text.RemovedLength > 0)
                {
                    // Removal is applied at the offset of the change, which matches the removed
                    // range; removing the whole length or more clears the
                    // key.
                    networkKey = (text.RemovedLength < networkKey.Length) ?
                                     this.networkKey.Remove(text.Offset, text.RemovedLength) : String.Empty;
                }

                // 1文字入力したとき
                if (text.AddedLength > 0)
                {
                    // 入力した文字の取り出し
                    caretIndex = this.APPNETWORKKEYTextBox.CaretIndex - text.AddedLength;

                    // Example: with key "abcdefgh" shown as eight asterisks, typing "x" at the end
                    // leaves the caret at 9, so the change starts at 9 - 1 = 8.
                    if (caretIndex < 0) caretIndex = 0;

                    // At this point the typed text is still plain in the box, so the new
                    // characters are read from there.
                    addText = this.APPNETWORKKEYTextBox.Text.Substring(caretIndex, text.AddedLength);

                    // Inserted into the real key at the same offset, e.g. "abcdefgh" becomes
                    // "abcdefghx".
                    networkKey = this.networkKey.Insert(caretIndex, addText);

                    // networkKeyに取り出した文字を格納したので重複を防ぐため追加した文字を一度削除
                    _RemoveFlg = true;
                    // _RemoveFlg is set before this assignment because setting Text raises
                    // TextChanged again at once.
                    this.APPNETWORKKEYTextBox.Text = APPNETWORKKEYTextBox.Text.Remove(caretIndex, text.AddedLength);

                    // 伏せ字にして出力
                    _InsertFlg = true;
                    // Puts back as many asterisks as characters were typed, keeping one asterisk
                    // per key character.
                    this.APPNETWORKKEYTextBox.Text = this.APPNETWORKKEYTextBox.Text.Insert(caretIndex, String.Empty.PadRight(text.AddedLength, '*'));

                    // Setting Text moves the caret, so it is placed back just after the inserted
                    // asterisks.
                    this.APPNETWORKKEYTextBox.CaretIndex = caretIndex + text.AddedLength;
                }
            }
            // カードスペックにパスワードを格納
            this._CardSpec.WLSDCardSetting.CONFIG.APPNETWORKKEY = networkKey;
        }

        /// <summary> networkKeyチェック処理
        /// </summary>
        /// <returns></returns>
        public bool _CheckAppNetworkKey()
        {
            // Clears the previous error marker first; each failing check sets its own tooltip and
            // shows the marker, and the first check that fails decides the message.
            this.APPNETWORKKEYTextBox.ToolTip = null;
            this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Hidden;

            // 未入力チェック
            if (String.IsNullOrEmpty(networkKey))
            {
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_NotEmpty;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // 最小値チェック
            if (networkKey.Length < 8)
            {
                // Accepted length is 8 to 63 characters inclusive.
                this.APPNETWORKKEYTextBox.ToolTip = String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue, 8);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // 最大値チェック
            if (networkKey.Length > 63)
            {
                this.APPNETWORKKEYTextBox.ToolTip = String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue, 63);
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // フォーマットチェック
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            // A key passes only if Shift_JIS encodes each character in one byte; a full-width
            // character makes the byte count exceed the character count.
            int byteSize = enc.GetByteCount(networkKey);

            if (byteSize != networkKey.Length)
            {
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }

            // 半角スペースチェック
            if (Regex.IsMatch(networkKey, @"[^\S]"))
            {
                // [^\S] matches any whitespace character, including a half-width space.
                this.APPNETWORKKEYTextBox.ToolTip = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyEngSym;
                this.ErrFlgAPPNETWORKKEY.Visibility = Visibility.Visible;
                return false;
            }
            return true;
        }

    }
}
