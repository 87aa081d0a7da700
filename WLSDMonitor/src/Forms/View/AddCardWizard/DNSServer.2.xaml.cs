/*
 * Validates the four-part preferred and alternate DNS server addresses typed on this wizard page,
 * and copies them as strings into AddCardMain.CardSpec.WLSDCardSetting.CONFIG only when all four
 * parts of that address pass. CheckPreferdDNSServer and CheckAlternateDNSServer first hide their
 * error markers, then call _CheckBoxes, which tests the parts in order through _CheckBox and stops
 * at the first failure. The CheckResult it returns names the failing part and its message, and the
 * caller uses these to show one flag and the message text. The two checks differ only in the
 * minimum length: 1 for preferred, 0 for alternate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Globalization;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    /// <summary>
    /// DNSServer.xaml の相互作用ロジック
    /// </summary>
    public partial class DNSServer : Page
    {
        #region Enum
        /// <summary>
        /// Result of _CheckBoxes: ResultBox names the first failing part, or noErr, and ResultMess
        /// holds that part's message, so a fresh instance means no error with an empty message.
        /// </summary>
        private class CheckResult
        {
            public enum Box
            {
                noErr,
                box1,
                box2,
                box3,
                box4,
            }
            public Box ResultBox = Box.noErr;
            public string ResultMess = string.Empty;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public DNSServer()
        {
            InitializeComponent();
            this.DataContext = AddCardMain.CardSpec;
        }
        #endregion

        #region Error Check Message
        /// <summary>
        /// Returned by _CheckBox when a part is not plain digits or its value is above 255.
        /// </summary>
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;


        /// <summary>
        /// Formatted once when the page is created, with the digit counts 1 and 3 fixed into the
        /// text.
        /// </summary>
        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);
        #endregion

        #region Public Methods
        public bool 
            CheckPreferdDNSServer()
        {// Error Check for CheckBox and Return
            bool W_Ret = false;

            // Hiding every marker first clears any error left from an earlier call, so afterwards
            // at most one flag and one message are visible.
            ErrMessPreferdDNSServer.Visibility =
            ErrFlgPreferdDNSServer1.Visibility =
            ErrFlgPreferdDNSServer2.Visibility =
            ErrFlgPreferdDNSServer3.Visibility =
            ErrFlgPreferdDNSServer4.Visibility = Visibility.Hidden;


            // Minimum length 1 makes every part required here; for example, an empty third box
            // fails the length check and flags box3.
            var w_box = _CheckBoxes(preferdDNSServer1TextBox.Text, preferdDNSServer2TextBox.Text, preferdDNSServer3TextBox.Text, preferdDNSServer4TextBox.Text, 1, 3);

            // The settings are written only when all four parts pass; on any failure CONFIG keeps
            // its earlier values, so a partly valid address is not stored by this method.
            if (w_box.ResultBox == CheckResult.Box.noErr)
            {
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[0] = preferdDNSServer1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[1] = preferdDNSServer2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[2] = preferdDNSServer3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[3] = preferdDNSServer4TextBox.Text;

                W_Ret = true;
            }
            else
            {
                switch (w_box.ResultBox)
                {
                    case CheckResult.Box.box1:
                        ErrFlgPreferdDNSServer1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        ErrFlgPreferdDNSServer2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        ErrFlgPreferdDNSServer3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        ErrFlgPreferdDNSServer4.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
                ErrMessPreferdDNSServer.Visibility = Visibility.Visible;
                ErrMessPreferdDNSServer.Text = w_box.ResultMess;
                W_Ret = false;
            }
            return W_Ret;
        }
        public bool CheckAlternateDNSServer()
        {// Error Check for CheckBox and Return
            bool W_Ret = false;

            ErrMessAlternateDNSServer.Visibility =
            ErrFlgAlternateDNSServer1.Visibility =
            ErrFlgAlternateDNSServer2.Visibility =
            ErrFlgAlternateDNSServer3.Visibility =
            ErrFlgAlternateDNSServer4.Visibility = Visibility.Hidden;


            // Minimum length 0 lets an alternate part be empty, and _CheckNum reads an empty part
            // as 0, so four empty boxes pass and four empty strings are stored.
            var w_box = _CheckBoxes(alternateDNSServer1TextBox.Text, alternateDNSServer2TextBox.Text, alternateDNSServer3TextBox.Text, alternateDNSServer4TextBox.Text, 0, 3);

            if (w_box.ResultBox == CheckResult.Box.noErr)
            {
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[0] = alternateDNSServer1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[1] = alternateDNSServer2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[2] = alternateDNSServer3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[3] = alternateDNSServer4TextBox.Text;

                W_Ret = true;
            }
            else
            {
                switch (w_box.ResultBox)
                {
                    case CheckResult.Box.box1:
                        ErrFlgAlternateDNSServer1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        ErrFlgAlternateDNSServer2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        ErrFlgAlternateDNSServer3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        ErrFlgAlternateDNSServer4.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
                ErrMessAlternateDNSServer.Visibility = Visibility.Visible;
                ErrMessAlternateDNSServer.Text = w_box.ResultMess;
                W_Ret = false;
            }
            return W_Ret;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks the parts strictly in order from box1 to box4 and returns at the first failure,
        /// so later parts are not examined; if all pass, the result stays noErr with an empty
        /// message.
        /// </summary>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            string result = string.Empty;
            CheckResult ret = new CheckResult();
            result = _CheckBox(box1, min, max);
            if (result != string.Empty)
            {
                ret.ResultBox = CheckResult.Box.box1;
                ret.ResultMess = result;
                return ret;
            }
            else
            {
                result = _CheckBox(box2, min, max);
                if (result != string.Empty)
                {
                    ret.ResultBox = CheckResult.Box.box2;
                    ret.ResultMess = result;
                    return ret;
                }
                else
                {
                    result = _CheckBox(box3, min, max);
                    if (result != string.Empty)
                    {
                        ret.ResultBox = CheckResult.Box.box3;
                        ret.ResultMess = result;
                        return ret;
                    }
                    else
                    {
                        result = _CheckBox(box4, min, max);
                        if (result != string.Empty)
                        {
                            ret.ResultBox = CheckResult.Box.box4;
                            ret.ResultMess = result;
                            return ret;
                        }
                        else
                        return ret;
                    }
                }
            }
        }
        /// <summary>
        /// Tests run as minimum length, then maximum length, then numeric value, and the first
        /// failing test picks the message; an empty string means the part passed. Example with min
        /// 1 and max 3: "" gives _MinMess, "1234" gives _MaxMess, "256" passes both lengths but
        /// exceeds 255 and gives _OnlyNumMess, and "192" gives an empty string.
        /// </summary>
        private string _CheckBox(string box, int min, int max)
        {// Error Check for CheckBox and Return
            if (!_CheckMim(box, min))
                return _MinMess;
            else if (!_CheckMax(box, max))
                return _MaxMess;
            else if (!_CheckNum(box))
                return _OnlyNumMess;

                return string.Empty;
        }
        /// <summary>
        /// Returns false when the text is shorter than min; with min 0 it always returns true.
        /// </summary>
        private bool _CheckMim(string val, int min)
        {
            int length = val.Length;
            if (length < min)
                return false;

            return true;
        }
        /// <summary>
        /// Returns false when the text is longer than max; with max 3, "1000" fails here before its
        /// value is checked.
        /// </summary>
        private bool _CheckMax(string val, int max)
        {
            int length = val.Length;
            if (length > max)
                return false;

            return true;
        }
        private bool _CheckNum(string val)
        {
            // An empty part is parsed as "0", so it passes this check and is accepted whenever the
            // minimum length allows it.
            string vl = "0";
            if (val.Length > 0)
                vl = val;
            int num;
            // Only plain digits are accepted, with no sign or whitespace, and the value must fit
            // in one address part (0 to 255).
            if (int.TryParse(vl, NumberStyles.None, CultureInfo.InvariantCulture, out num) && num <= 255)
                return true;
            else
                return false;
        }
        #endregion

        #region Control Events
        /// <summary>
        /// 半角数字のみ入力を許可
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 半角数値以外は入力禁止
            e.Handled = !(new Regex("[0-9]").IsMatch(e.Text));
        }
        #endregion

    }
}
