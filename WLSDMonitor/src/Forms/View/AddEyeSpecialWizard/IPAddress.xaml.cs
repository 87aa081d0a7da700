/*
 * Validates the three four-box address groups on this wizard page (IP address, subnet mask,
 * default gateway) and copies them into AddEyeSpecialMain.CardSpec, which is also the page's data
 * context. Each public Check method first hides its old error marks, then hands its four box texts
 * to _CheckBoxes, which tests them in order with _CheckBox and stops at the first box that fails.
 * On success the box texts are written into the matching CONFIG array and true is returned. On
 * failure nothing is written, the failing box's flag and the message are shown, and false is
 * returned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDManagerLib.Properties;
using Page = System.Windows.Controls.Page;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// IPAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class IPAddress : Page
    {
        // 結果用クラス
        class CheckResult
        {
            /// <summary>
            /// Names which of the four boxes failed. box1 to box4 match the 1 to 4 suffixes of the
            /// ErrFlg controls, and noErr is the enum's default value, so a freshly created
            /// CheckResult means success.
            /// </summary>
            public enum Box
            {
                noErr = 0,
                box1 = 1,
                box2 = 2,
                box3 = 3,
                box4 = 4
            };

            public Box ResultBox;
            public string ResultMess = string.Empty;
        }

        /// <summary>
        /// The three error texts are formatted once, when the page is built, with the digit counts
        /// 1 and 3. They are returned as they are, whatever min and max _CheckBox is given.
        /// </summary>
        string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        string _MinMess = System.String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        string _MaxMess = System.String.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);

        public IPAddress()
        {
            InitializeComponent();
            // The Check methods write into this same CardSpec instance, so accepted values end up
            // in the object the page is bound to.
            this.DataContext = AddEyeSpecialMain.CardSpec;
        }

        // IPアドレス
        public bool CheckIPAddress()
        {
            var ret = false;

            // Every mark is hidden before checking so that marks from an earlier failed call do
            // not remain. At most one flag is shown again, because _CheckBoxes stops at the first
            // bad box.
            ErrMessIPAddress.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgIPAddress1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress4.Visibility = System.Windows.Visibility.Hidden;
            var result = _CheckBoxes(IPAddress1TextBox.Text, IPAddress2TextBox.Text, IPAddress3TextBox.Text, IPAddress4TextBox.Text, 1, 3);

            // Example: the boxes "192", "168", "1", "300" pass the length checks, but 300 exceeds
            // 255 in _CheckNum. ResultBox is then box4, ErrFlgIPAddress4 and the only-numbers
            // message are shown, and IP_Address is left unchanged.
            if (result.ResultBox == CheckResult.Box.noErr)
            {
                // The box text is stored as typed, so "007" is kept as "007", not as 7.
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[0] = IPAddress1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[1] = IPAddress2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[2] = IPAddress3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[3] = IPAddress4TextBox.Text;

                ret = true;
            }
            else
            {
                switch (result.ResultBox)
                {
                    case CheckResult.Box.box1:
                        ErrFlgIPAddress1.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        ErrFlgIPAddress2.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        ErrFlgIPAddress3.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        ErrFlgIPAddress4.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                ErrMessIPAddress.Visibility = System.Windows.Visibility.Visible;
                // ResultMess is one of the three field messages, chosen in _CheckBox.
                ErrMessIPAddress.Text = result.ResultMess;
                ret = false;
            }

            return ret;
        }

        // サブネットマスク
        public bool CheckSubnetMask()
        {
            var ret = false;

            ErrMessSubnetMask.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgSubnetMask1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask4.Visibility = System.Windows.Visibility.Hidden;
            // These are the same limits as for the IP address: each subnet box needs one to three
            // characters and a value from 0 to 255.
            var result = _CheckBoxes(subnetMask1TextBox.Text, subnetMask2TextBox.Text, subnetMask3TextBox.Text, subnetMask4TextBox.Text, 1, 3);

            if (result.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[0] = subnetMask1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[1] = subnetMask2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[2] = subnetMask3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[3] = subnetMask4TextBox.Text;

                ret = true;
            }
            else
            {
                switch (result.ResultBox)
                {
                    case CheckResult.Box.box1:
                        ErrFlgSubnetMask1.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        ErrFlgSubnetMask2.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        ErrFlgSubnetMask3.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        ErrFlgSubnetMask4.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                ErrMessSubnetMask.Visibility = System.Windows.Visibility.Visible;
                ErrMessSubnetMask.Text = result.ResultMess;
                ret = false;
            }

            return ret;
        }

        // デフォルトゲートウエイ
        public bool CheckDefaultGateway()
        {
            var ret = false;

            ErrMessDefaultGateway.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgDefaultGateway1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway4.Visibility = System.Windows.Visibility.Hidden;
            // The minimum length is 0 here, unlike the other two groups. An empty gateway box
            // passes the length check and _CheckNum reads it as 0, so four empty boxes give noErr
            // and four empty strings are stored.
            var result = _CheckBoxes(defaultGateway1TextBox.Text, defaultGateway2TextBox.Text, defaultGateway3TextBox.Text, defaultGateway4TextBox.Text, 0, 3);

            if (result.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[0] = defaultGateway1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[1] = defaultGateway2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[2] = defaultGateway3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[3] = defaultGateway4TextBox.Text;

                ret = true;
            }
            else
            {
                switch (result.ResultBox)
                {
                    case CheckResult.Box.box1:
                        ErrFlgDefaultGateway1.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        ErrFlgDefaultGateway2.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        ErrFlgDefaultGateway3.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        ErrFlgDefaultGateway4.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                ErrMessDefaultGateway.Visibility = System.Windows.Visibility.Visible;
                ErrMessDefaultGateway.Text = result.ResultMess;
                ret = false;
            }

            return ret;
        }

        // 4つのボックスをチェック
        // box1 box2 box3 box4 : チェックするボックスの入力文字
        // min max : ボックスの入力文字数 max >= length >= min
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            var res = string.Empty;
            // ResultBox starts as noErr and ResultMess as empty, and that is what is returned when
            // all four boxes pass.
            var result = new CheckResult();

            // A non-empty string from _CheckBox means failure. The box number and that message are
            // returned at once, and the later boxes are not checked.
            res = _CheckBox(box1, min, max);
            if (res != string.Empty)
            {
                result.ResultBox = CheckResult.Box.box1;
                result.ResultMess = res;
                return result;
            }

            res = _CheckBox(box2, min, max);
            if (res != string.Empty)
            {
                result.ResultBox = CheckResult.Box.box2;
                result.ResultMess = res;
                return result;
            }


            res = _CheckBox(box3, min, max);
            if (res != string.Empty)
            {
                result.ResultBox = CheckResult.Box.box3;
                result.ResultMess = res;
                return result;
            }

            res = _CheckBox(box4, min, max);
            if (res != string.Empty)
            {
                result.ResultBox = CheckResult.Box.box4;
                result.ResultMess = res;
                return result;
            }

            return result;
        }

        // 単体でチェック
        private string _CheckBox(string box, int min, int max)
        {
            // Order matters: length is tested before the value, so a four-digit entry such as
            // "1000" reports the maximum-length message rather than the numeric one.
            if (!_CheckMim(box, min))
            {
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

            return string.Empty;
        }


        // Min無いかチェック
        // false : NG
        // true : OK
        private bool _CheckMim(string val, int min)
        {
            // With min 1 only an empty string fails; with min 0 nothing fails.
            if (val.Length < min)
            {
                return false;
            }

            return true;
        }

        // Max無いかチェック
        // false : NG
        // true : OK
        private bool _CheckMax(string val, int max)
        {
            if (val.Length > max)
            {
                return false;
            }

            return true;
        }

        // 数値チェック
        // false : NG
        // true : OK
        private bool _CheckNum(string val)
        {
            var checkStr = "0";

            // An empty value is replaced by "0" and so passes. Only the gateway group can reach
            // here with an empty box, since the other groups fail the minimum-length test first.
            if (val.Length > 0)
            {
                checkStr = val;
            }

            int ret;
            // Only plain digits are accepted, with no sign or white space, and the value must fit
            // in one octet (0 to 255).
            if (int.TryParse(checkStr, NumberStyles.None, CultureInfo.InvariantCulture, out ret) && ret <= 255)
            {
                return true;
            }

            return false;
        }



        // 数字チェック用
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            // Setting Handled to true drops the typed text. The pattern is not anchored, so a
            // composition is kept if it contains any digit; _CheckNum is still what rejects
            // non-digits at check time.
            e.Handled = !regex.IsMatch(e.Text);
        }
    }
}
