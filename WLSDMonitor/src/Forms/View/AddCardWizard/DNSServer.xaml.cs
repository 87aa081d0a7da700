/*
 * Wizard page that validates the preferred and alternate DNS server addresses, each typed as four
 * separate boxes, and on success copies the box texts into the shared AddCardMain.CardSpec
 * configuration arrays. Each public check first hides its error markers, then runs _CheckBoxes
 * over its four texts. It then either stores all four texts or flags the first failing box and
 * shows that box's message. _CheckBoxes stops at the first box _CheckBox rejects; _CheckBox tests
 * minimum length, then maximum length, then a numeric value up to 255, and returns an empty string
 * when all pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using WLSDManagerLib;
using System.Windows.Threading;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// Interaction logic for DNSServer.xaml
    /// </summary>
    public partial class DNSServer : Page
    {
        #region Field
        /// <summary>
        /// These are the messages _CheckBox returns. The minimum and maximum texts are formatted
        /// once with 1 and 3, the bounds the preferred-server check passes, so they stay fixed
        /// whatever min and max _CheckBox receives.
        /// </summary>
        string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);

        /// <summary> チェック結果を格納 </summary>
        private class CheckResult
        {
            /// <summary> チェック結果のボックス </summary>
            public Box ResultBox;
            /// <summary> チェック結果のメッセージ </summary>
            public string ResultMess = string.Empty;
            /// <summary> チェック結果のボックス </summary>
            public enum Box
            {
                //noErr=エラーが発生していない場合
                noErr,
                //box1=1つ目のテキストボックスが原因
                box1,
                //box2=2つ目のテキストボックスが原因
                box2,
                //box3=3つ目のテキストボックスが原因
                box3,
                //box4=4つ目のテキストボックスが原因
                box4
            }
        }
        #endregion

        #region Constructor
        /// <summary> 構築初期化 </summary>
        public DNSServer()
        {
            InitializeComponent();
            // Binds to the shared AddCardMain.CardSpec, the object whose configuration arrays the
            // check methods fill.
            this.DataContext = AddCardMain.CardSpec;
        }
        #endregion

        #region Method
        // "優先DNSサーバー"のテキストボックスに入力された文字をチェックし、格納、エラー表示をするメソッド  
        public bool CheckPreferdDNSServer()
        {
            //返り値にtrue=OKと返すためにfalseを入れて初期化する
            bool ret = false;

            //エラー表示を全部非表示にする
            this.ErrMessPreferdDNSServer.Visibility = System.Windows.Visibility.Collapsed;
            // Clearing every marker first means a rerun after an earlier failure shows only the
            // current result; at most one flag is turned back on below.
            this.ErrFlgPreferdDNSServer1.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer2.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer3.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer4.Visibility = System.Windows.Visibility.Collapsed;

            //このページのテキストボックスのテキストがすべて正常か変数に入れる
            CheckResult res = _CheckBoxes(
                this.preferdDNSServer1TextBox.Text,
                this.preferdDNSServer2TextBox.Text,
                this.preferdDNSServer3TextBox.Text,
                this.preferdDNSServer4TextBox.Text,
                1, 3);

            //正常だったらデータを入れる
            if (res.ResultBox == CheckResult.Box.noErr)
            {
                // Stores the texts exactly as typed, one octet per index 0 to 3, so
                // "192","168","001","010" keeps its leading zeros. These writes happen only after
                // all four boxes pass, so this method never leaves the array partly updated.
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[0] = this.preferdDNSServer1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[1] = this.preferdDNSServer2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[2] = this.preferdDNSServer3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[3] = this.preferdDNSServer4TextBox.Text;

                ret = true;
            }
            else
            {
                //エラーメッセージを表示
                switch (res.ResultBox)
                {
                    // Only the box _CheckBoxes stopped at is flagged; later boxes were not
                    // checked. For example, errors in boxes 2 and 4 flag box 2 alone.
                    case CheckResult.Box.box1:
                        this.ErrFlgPreferdDNSServer1.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgPreferdDNSServer2.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgPreferdDNSServer3.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgPreferdDNSServer4.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
                //具体的なエラーメッセージ
                this.ErrMessPreferdDNSServer.Visibility = System.Windows.Visibility.Visible;
                // The text matches the first failing test for that box: too short, too long, or
                // not a number up to 255.
                this.ErrMessPreferdDNSServer.Text = res.ResultMess;
                ret = false;
            }
            // True is returned only after all four values were stored.
            return ret;
        }

        // "代替DNSサーバー"のテキストボックスに入力された文字をチェックし、格納、エラー表示をするメソッド  
        public bool CheckAlternateDNSServer()
        {
            //返り値にtrue=OKと返すためにfalseを入れて初期化する
            bool ret = false;

            //エラー表示を全部非表示にする
            this.ErrMessAlternateDNSServer.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer1.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer2.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer3.Visibility = System.Windows.Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer4.Visibility = System.Windows.Visibility.Collapsed;

            //このページのテキストボックスのテキストがすべて正常か変数に入れる
            CheckResult res = _CheckBoxes(
                this.alternateDNSServer1TextBox.Text,
                this.alternateDNSServer2TextBox.Text,
                this.alternateDNSServer3TextBox.Text,
                this.alternateDNSServer4TextBox.Text,
                0, 3);

            //正常だったらデータを入れる
            if (res.ResultBox == CheckResult.Box.noErr)
            {
                // Because this check passes min 0, empty boxes pass both the length and numeric
                // tests. An all-empty entry is therefore accepted, and four empty strings are
                // stored here.
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[0] = this.alternateDNSServer1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[1] = this.alternateDNSServer2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[2] = this.alternateDNSServer3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[3] = this.alternateDNSServer4TextBox.Text;

                ret = true;
            }
            else
            {
                //エラーフラグを立てる
                switch (res.ResultBox)
                {
                    //エラーフラグを立ててエラーメッセージを表示
                    case CheckResult.Box.box1:
                        // As with the preferred server, only the first rejected box is flagged.
                        this.ErrFlgAlternateDNSServer1.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgAlternateDNSServer2.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgAlternateDNSServer3.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgAlternateDNSServer4.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
                //具体的なエラーメッセージ
                this.ErrMessAlternateDNSServer.Visibility = System.Windows.Visibility.Visible;
                this.ErrMessAlternateDNSServer.Text = res.ResultMess;
                ret = false;
            }
            return ret;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// テキストボックスを4つ受けて、min,maxで記載したようにチェック結果を返す
        /// </summary>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4,
             int min, int max)
        {
            //一時格納用変数
            string tempErrMess = string.Empty;
            // A fresh CheckResult has ResultBox noErr, the enum's first and default value, and an
            // empty message. The final return relies on this when no box fails.
            CheckResult res = new CheckResult();

            //１個目のボックスをチェック
            tempErrMess = _CheckBox(box1, min, max);
            // An empty string from _CheckBox means the box passed; any other text is the error
            // message, and the first failure ends the scan.
            if (tempErrMess != string.Empty)
            {
                res.ResultBox = CheckResult.Box.box1;
                res.ResultMess = tempErrMess;
                return res;
            }

            //２個目のボックスをチェック
            tempErrMess = _CheckBox(box2, min, max);
            if (tempErrMess != string.Empty)
            {
                res.ResultBox = CheckResult.Box.box2;
                res.ResultMess = tempErrMess;
                return res;
            }

            //３個目のボックスをチェック
            tempErrMess = _CheckBox(box3, min, max);
            if (tempErrMess != string.Empty)
            {
                res.ResultBox = CheckResult.Box.box3;
                res.ResultMess = tempErrMess;
                return res;
            }

            //４個目のボックスをチェック
            tempErrMess = _CheckBox(box4, min, max);
            if (tempErrMess != string.Empty)
            {
                res.ResultBox = CheckResult.Box.box4;
                res.ResultMess = tempErrMess;
                return res;
            }

            //すべて終わったらnoErrをRETURN
            return res;

        }

        /// <summary>
        /// テキストボックスを1つ受けて、minとmaxで記載したようにチェックしてその結果を返す
        /// </summary>
        private string _CheckBox(string box, int min, int max)
        {
            //チェック項目順は文字が短すぎないか、長すぎないか、数値以外が入っていないか
            if (!_CheckMim(box, min))
            {
                // The tests run in this order, so each input gets one message. With min 1 and max
                // 3, "" gives the minimum message, "1234" gives the maximum message, and "abc" or
                // "300" gives the numbers-only message.
                return _MinMess;
            }

            if (!_CheckMax(box, max))
            {
                return _MaxMess;
            }

            if (!_CheckNum(box))
            {
                return _OnlyNumMess;
            }

            //上記のすべてをクリアしたら文字はOK
            return string.Empty;
        }


        /// <summary>
        /// テキストボックスの文字列を取って最小値を超えているかをチェックする
        /// </summary>
        /// <param name="val">チェックしたい文字列</param>
        /// <param name="min">チェックしたい最小値</param>
        /// <returns>OKならtrue</returns>
        private bool _CheckMim(string val, int min)
        {
            // Length counts characters, not digits; with min 0 this test always passes.
            if (val.Length < min)
                return false;
            return true;
        }

        /// <summary>
        /// テキストボックスの文字列を取って最大値を超えているかをチェックする
        /// </summary>
        /// <param name="val">チェックしたい文字列</param>
        /// <param name="max">チェックしたい最大値</param>
        /// <returns>OKならtrue</returns>
        private bool _CheckMax(string val, int max)
        {
            if (val.Length > max)
                return false;
            return true;
        }


        /// <summary>
        /// 文字列が数字なのかを確認する
        /// </summary>
        /// <param name="val">チェックしたい文字列</param>
        private bool _CheckNum(string val)
        {
            //変換後の数値
            int parsedValue;
            //文字が空だったらバグが発生する為
            string val2 = "0";
            // An empty box is parsed as "0", so it passes here; only the length minimum can reject
            // empty input.
            if (val.Length > 0)
            {
                val2 = val;
            }

            // The text must parse as an int no greater than 255: "255" passes, "256" fails.
            if (int.TryParse(val2, out parsedValue) && parsedValue <= 255)
            {
                //変換できたらOK
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 数値チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            // Setting Handled to true cancels the keystroke. IsMatch succeeds when a digit appears
            // anywhere in e.Text, so only input with no digit at all is refused.
            e.Handled = !regex.IsMatch(e.Text);
        }

    }
}
