/*
 * Checks four-part DNS server address entries on a WPF wizard page. When every part passes, it
 * copies them into the shared card settings object held by AddEyeSpecialMain.CardSpec, which is
 * also the page's data context. CheckPreferdDNSServer and CheckAlternateDNSServer each hide their
 * error markers and run _CheckBoxes over their four text boxes. They then either store the texts
 * or show the marker and message for the first box that fails. _CheckBox applies a minimum-length
 * test, a maximum-length test and a 0–255 numeric test in that order, so only one message is
 * reported at a time. A preview-input handler rejects typed text that contains no digit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using WLSDManagerLib;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// DNSServer.xaml の相互作用ロジック
    /// </summary>
    public partial class DNSServer : Page
    {
        /// <summary>
        /// Result of checking the four boxes: ResultBox names the first box that failed (noErr when
        /// all pass) and ResultMess holds that box's message. A new instance starts as noErr with
        /// an empty message.
        /// </summary>
        class CheckResult
        {
            public enum Box {noErr = 0, box1, box2, box3, box4};
            public Box ResultBox = Box.noErr;
            public string ResultMess = string.Empty;
        };

        /// <summary>
        /// The messages are built once per page instance; the 1 and 3 formatted in below match the
        /// minimum and maximum lengths that CheckPreferdDNSServer passes to _CheckBoxes.
        /// </summary>
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);


        public DNSServer()
        {
            InitializeComponent();

            // The data context is the shared CardSpec, so any bindings on the page resolve against
            // the same object that the check methods write into.
            this.DataContext = AddEyeSpecialMain.CardSpec;
        }

        public bool CheckPreferdDNSServer()
        {
            bool ret = false;

            // All markers are hidden first, so a passing check clears errors left from an earlier
            // failed attempt and a failing check shows only the current box.
            ErrMessPreferdDNSServer.Visibility = Visibility.Hidden;
            ErrFlgPreferdDNSServer1.Visibility = Visibility.Hidden;
            ErrFlgPreferdDNSServer2.Visibility = Visibility.Hidden;
            ErrFlgPreferdDNSServer3.Visibility = Visibility.Hidden;
            ErrFlgPreferdDNSServer4.Visibility = Visibility.Hidden;

            // Preferred parts must be 1 to 3 characters long, so an empty box fails; e.g. parts
            // "192","168","","1" fail at box3 with _MinMess and nothing is stored.
            CheckResult result = _CheckBoxes(preferdDNSServer1TextBox.Text, preferdDNSServer2TextBox.Text, preferdDNSServer3TextBox.Text, preferdDNSServer4TextBox.Text, 1, 3);
            if (result.ResultBox == CheckResult.Box.noErr)
            {
                // Settings are written only after all four parts pass, so a failed check leaves
                // the previously stored address unchanged.
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[0] = preferdDNSServer1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[1] = preferdDNSServer2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[2] = preferdDNSServer3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Preferred_DNS_Server[3] = preferdDNSServer4TextBox.Text;
                ret = true;
            }
            else
            {
                // Only one box is flagged, because _CheckBoxes returns as soon as one box fails.
                switch (result.ResultBox)
                {
                case CheckResult.Box.box1:  ErrFlgPreferdDNSServer1.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box2:  ErrFlgPreferdDNSServer2.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box3:  ErrFlgPreferdDNSServer3.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box4:  ErrFlgPreferdDNSServer4.Visibility = Visibility.Visible; break;
                }
                ErrMessPreferdDNSServer.Visibility = Visibility.Visible;
                ErrMessPreferdDNSServer.Text =  result.ResultMess;
                ret = false;
            }

            return ret;
        }

        public bool CheckAlternateDNSServer()
        {
            bool ret = false;

            ErrMessAlternateDNSServer.Visibility = Visibility.Hidden;
            ErrFlgAlternateDNSServer1.Visibility = Visibility.Hidden;
            ErrFlgAlternateDNSServer2.Visibility = Visibility.Hidden;
            ErrFlgAlternateDNSServer3.Visibility = Visibility.Hidden;
            ErrFlgAlternateDNSServer4.Visibility = Visibility.Hidden;

            // With a minimum of 0, alternate parts may be left empty; _CheckNum treats empty text
            // as 0, so four empty boxes pass and empty strings are stored.
            CheckResult result = _CheckBoxes(alternateDNSServer1TextBox.Text, alternateDNSServer2TextBox.Text, alternateDNSServer3TextBox.Text, alternateDNSServer4TextBox.Text, 0, 3);
            if (result.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[0] = alternateDNSServer1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[1] = alternateDNSServer2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[2] = alternateDNSServer3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Alternate_DNS_Server[3] = alternateDNSServer4TextBox.Text;
                ret = true;
            }
            else
            {
                switch (result.ResultBox)
                {
                case CheckResult.Box.box1: ErrFlgAlternateDNSServer1.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box2: ErrFlgAlternateDNSServer2.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box3: ErrFlgAlternateDNSServer3.Visibility = Visibility.Visible; break;
                case CheckResult.Box.box4: ErrFlgAlternateDNSServer4.Visibility = Visibility.Visible; break;
                }
                ErrMessAlternateDNSServer.Visibility = Visibility.Visible;
                ErrMessAlternateDNSServer.Text =  result.ResultMess;
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Checks boxes 1 to 4 in order and returns at the first non-empty message, so later boxes
        /// are not examined; an empty message from _CheckBox means the box passed.
        /// </summary>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            string buf = string.Empty;
            CheckResult ret = new CheckResult();

            buf = _CheckBox(box1, min, max);
            if (buf != string.Empty)
            {
                ret.ResultBox = CheckResult.Box.box1;
                ret.ResultMess = buf;
                return ret;
            }
            buf = _CheckBox(box2, min, max);
            if (buf != string.Empty)
            {
                ret.ResultBox = CheckResult.Box.box2;
                ret.ResultMess = buf;
                return ret;
            }
            buf = _CheckBox(box3, min, max);
            if (buf != string.Empty)
            {
                ret.ResultBox = CheckResult.Box.box3;
                ret.ResultMess = buf;
                return ret;
            }
            buf = _CheckBox(box4, min, max);
            if (buf != string.Empty)
            {
                ret.ResultBox = CheckResult.Box.box4;
                ret.ResultMess = buf;
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Returns the message for the first test that fails, or string.Empty when all three pass.
        /// Because of this order, "1234" reports _MaxMess before any range check, while "300"
        /// passes both length tests and then fails _CheckNum with _OnlyNumMess.
        /// </summary>
        private string _CheckBox(string box, int min, int max)
        {
            if (!_CheckMim(box, min))
                return _MinMess;
            if (!_CheckMax(box, max))
                return _MaxMess;
            if (!_CheckNum(box))
                return _OnlyNumMess;
            return string.Empty;
        }

        /// <summary>
        /// Tests length only; val must be non-null because Length is read directly.
        /// </summary>
        private bool _CheckMim(string val, int min)
        {
            int valLen = val.Length;
            if (valLen < min)
                return false;

            return true;
        }
        private bool _CheckMax(string val, int max)
        {
            int valLen = val.Length;
            if (valLen  > max)
                return false;

            return true;
        }
        /// <summary>
        /// Treats empty text as "0", then requires int.TryParse to succeed and the value to be at
        /// most 255; e.g. "255" passes, while "256" and "a1" fail.
        /// </summary>
        private bool _CheckNum(string val)
        {
            string str = "0";
            if (val.Length > 0)
                str = val;

            int num;
            if (int.TryParse(str, out num) && num <= 255)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Marks the input as handled, which blocks it, unless the typed text contains at least one
        /// digit; for single keystrokes this lets only 0–9 through.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }
    }
}
