/*
 * Validates the four-part preferred and alternate DNS server entries on a wizard page and, on
 * success, copies them into the card settings shared through AddEyeSpecialMain.CardSpec, which is
 * also the page's binding source. Each public check hides that group's error markers, then runs
 * _CheckBoxes over the group's four text boxes. _CheckBoxes stops at the first failing box and
 * reports it through a CheckResult. The public check then shows that box's marker and the message,
 * or writes all four strings into the settings. Keystrokes that are not digits are rejected before
 * they reach a box.
 */
namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WLSDManagerLib.Properties;

    /// <summary>
    /// DNSServer.xaml の相互作用ロジック
    /// </summary>
    public partial class DNSServer : Page
    {
        /// <summary>
        /// Carries the outcome of one group check: which box failed first (noErr when none did) and
        /// the message to show for it.
        /// </summary>
        private class CheckResult
        {
            /// <summary>
            /// Each member from box1 to box4 names the text box, in order, that failed; a result
            /// names only one box.
            /// </summary>
            public enum Box
            {
                noErr,
                box1,
                box2,
                box3,
                box4
            }

            /// <summary>
            /// A new result starts as a pass, so _CheckBoxes returns it unchanged when every box is
            /// valid.
            /// </summary>
            public Box ResultBox = Box.noErr;
            public string ResultMess = string.Empty;
        }

        #region Fileds

        #region Validation Messages

        /// <summary>
        /// The messages are built once per page; the digit counts 1 and 3 are fixed here and are
        /// not taken from the min and max passed to _CheckBox.
        /// </summary>
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);
        #endregion // Validation Messages

        #endregion // Fileds

        /// <summary>
        /// Binds the page to the shared card settings object, the same object that the checks below
        /// write into.
        /// </summary>
        public DNSServer()
        {
            InitializeComponent();

            this.DataContext = AddEyeSpecialMain.CardSpec;
        }
        // プライマリ DNS サーバー のチェック
        public bool CheckPreferdDNSServer()
        {
            bool res = false;

            // チェック結果の初期表示
            this.ErrMessPreferdDNSServer.Visibility = Visibility.Collapsed;
            // Reset every marker first, so a box flagged by an earlier failed check does not stay
            // flagged once it is corrected.
            this.ErrFlgPreferdDNSServer1.Visibility = Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer2.Visibility = Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer3.Visibility = Visibility.Collapsed;
            this.ErrFlgPreferdDNSServer4.Visibility = Visibility.Collapsed;

            // チェック
            CheckResult result = this._CheckBoxes(this.preferdDNSServer1TextBox.Text, this.preferdDNSServer2TextBox.Text,
                                                  this.preferdDNSServer3TextBox.Text, this.preferdDNSServer4TextBox.Text,
                                                  1, 3);

            // The four parts are written only when all of them pass, so a failed check leaves the
            // stored preferred server unchanged.
            if (result.ResultBox == CheckResult.Box.noErr)
            {
                // エラーなし
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[0] = this.preferdDNSServer1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[1] = this.preferdDNSServer2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[2] = this.preferdDNSServer3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[3] = this.preferdDNSServer4TextBox.Text;
                res = true;
            }
            else
            {
                // どれかのボックスでエラー発生
                switch (result.ResultBox)
                {
                    // Only the first failing box is flagged; later boxes are not checked until
                    // this one passes.
                    case CheckResult.Box.box1:
                        this.ErrFlgPreferdDNSServer1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgPreferdDNSServer2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgPreferdDNSServer3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgPreferdDNSServer4.Visibility = Visibility.Visible;
                        break;
                }

                // The single message line shows why the flagged box failed.
                this.ErrMessPreferdDNSServer.Visibility = Visibility.Visible;
                this.ErrMessPreferdDNSServer.Text = result.ResultMess;
                res = false;
            }

            return res;
        }
        // セカンダリ DNS サーバー のチェック
        public bool CheckAlternateDNSServer()
        {
            bool res = false;

            // チェック結果の初期表示
            this.ErrMessAlternateDNSServer.Visibility = Visibility.Collapsed;
            // Same reset as the preferred check, applied to the alternate group's markers.
            this.ErrFlgAlternateDNSServer1.Visibility = Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer2.Visibility = Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer3.Visibility = Visibility.Collapsed;
            this.ErrFlgAlternateDNSServer4.Visibility = Visibility.Collapsed;

            // チェック
            CheckResult result = this._CheckBoxes(this.alternateDNSServer1TextBox.Text, this.alternateDNSServer2TextBox.Text,
                                                  this.alternateDNSServer3TextBox.Text, this.alternateDNSServer4TextBox.Text,
                                                  0, 3);

            // Min is 0 here, so empty boxes pass: "" clears the length checks and _CheckNum reads
            // it as "0". An empty alternate server is therefore stored as four empty strings.
            if (result.ResultBox == CheckResult.Box.noErr)
            {
                // エラーなし
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[0] = this.alternateDNSServer1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[1] = this.alternateDNSServer2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[2] = this.alternateDNSServer3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[3] = this.alternateDNSServer4TextBox.Text;
                res = true;
            }
            else
            {
                // どれかのボックスでエラー発生
                switch (result.ResultBox)
                {
                    case CheckResult.Box.box1:
                        this.ErrFlgAlternateDNSServer1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgAlternateDNSServer2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgAlternateDNSServer3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgAlternateDNSServer4.Visibility = Visibility.Visible;
                        break;
                }

                // The message replaces whatever text the alternate error line showed before.
                this.ErrMessAlternateDNSServer.Visibility = Visibility.Visible;
                this.ErrMessAlternateDNSServer.Text = result.ResultMess;
                res = false;
            }

            return res;
        }
        // 複数のボックスのチェック
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            string checkRes = string.Empty;
            CheckResult res = new CheckResult();

            // Boxes are checked in order from 1 to 4, and each check returns at once on an error;
            // for example "10", "300", "x" fails at box2 and box3 is never checked.
            checkRes = _CheckBox(box1, min, max);
            if (checkRes != string.Empty)
            {
                // エラーあり
                res.ResultBox = CheckResult.Box.box1;
                res.ResultMess = checkRes;
                return res;
            }
            checkRes = _CheckBox(box2, min, max);
            if (checkRes != string.Empty)
            {
                // エラーあり
                res.ResultBox = CheckResult.Box.box2;
                res.ResultMess  = checkRes;
                return res;
            }
            checkRes = _CheckBox(box3, min, max);
            if (checkRes != string.Empty)
            {
                // エラーあり
                res.ResultBox = CheckResult.Box.box3;
                res.ResultMess = checkRes;
                return res;
            }
            checkRes = _CheckBox(box4, min, max);
            if (checkRes != string.Empty)
            {
                // エラーあり
                res.ResultBox = CheckResult.Box.box4;
                res.ResultMess = checkRes;
                return res;
            }
            // どのボックスもエラーなし
            return res;
        }
        // ひとつのボックスのチェック
        private string _CheckBox(string box, int min, int max)
        {
            // The order decides the message: for "1234" the length check fails first, so the
            // maximum-digit message is shown rather than the numeric one.
            if (!_CheckMim(box, min))
            {
                return _MinMess;
            }
            // The maximum is counted in characters, so "0255" fails here even though its value is
            // in range.
            if (!_CheckMax(box, max))
            {
                return _MaxMess;
            }
            // The numeric check runs last, so "256" passes both length checks and fails here with
            // the only-numbers message.
            if (!_CheckNum(box))
            {
                return _OnlyNumMess;
            }
            return string.Empty;
        }
        // 最小桁数のチェック
        private bool _CheckMim(string val, int min)
        {
            // With min 0 this check can never fail, since no length is below zero.
            if (val.Length < min)
            {
                return false;
            }
            return true;
        }
        // 最大桁数のチェック
        private bool _CheckMax(string val, int max)
        {
            if (val.Length > max)
            {
                return false;
            }
            return true;
        }
        // 数値のチェック
        private bool _CheckNum(string val)
        {
            // An empty string is treated as 0, so an empty box passes; only the minimum-length
            // check can reject it.
            string numVal = "0";

            if (val.Length > 0)
            {
                numVal = val;
            }
            // The value must parse as an int and be at most 255; for example "255" passes and
            // "256" fails.
            if (int.TryParse(numVal, out int res) && res <= 255)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        // キー入力制限
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks text input unless the incoming text contains a digit; setting Handled to true
            // keeps the text out of the box.
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }
    }
}
