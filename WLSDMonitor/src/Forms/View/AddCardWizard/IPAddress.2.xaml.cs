/*
 * Validates the four-box IP address, subnet mask and default gateway fields of a wizard page. When
 * all four boxes of a field pass, it writes their text into the shared card settings that the page
 * binds to. Each public Check method hides its field's error marks and runs _CheckBoxes, which
 * tests the boxes left to right through _CheckBox and stops at the first failure. The method then
 * either stores the values or shows the failing box's mark and message. Typed input is filtered to
 * digits before it reaches the boxes.
 */
namespace WLSDMonitor.Forms.View.AddCardWizard
{
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// IPAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class IPAddress : Page
    {
        /// <summary>
        /// The three messages are built once per page, and the digit counts 1 and 3 are formatted
        /// in here, so they do not follow the min and max later passed to _CheckBoxes.
        /// </summary>
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;

        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);

        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);

        /// <summary>
        /// 結果保持用
        /// </summary>
        class CheckResult
        {
            /// <summary>
            /// Names which of the four boxes failed first; noErr means all passed.
            /// </summary>
            public enum Box
            {
                noErr,
                box1,
                box2,
                box3,
                box4
            };

            /// <summary>
            /// Starts at noErr with an empty message, so a result that _CheckBoxes returns
            /// untouched reads as success.
            /// </summary>
            public Box ResultBox = Box.noErr;

            public string ResultMess = string.Empty;
        }

        /// <summary>
        /// センサー登録ウィザード、IPアドレスページのコンストラクタ
        /// </summary>
        public IPAddress()
        {
            this.InitializeComponent();
            // Binds the page to the wizard's shared card spec, the same object the Check methods
            // write into.
            this.DataContext = AddCardMain.CardSpec;
        }

        /// <summary>
        /// IPアドレスフィールドの入力チェック
        /// </summary>
        /// <returns></returns>
        public bool CheckIPAddress()
        {
            bool result = false;

            // Clears marks left by an earlier run first, so only the current failure is shown;
            // Hidden keeps the layout space of the message and marks.
            this.ErrMessIPAddress.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress1.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress2.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress3.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress4.Visibility = Visibility.Hidden;

            // Each octet must be 1 to 3 characters long and parse as an integer. The value must
            // be in the range 0 to 255.
            CheckResult checkResult = _CheckBoxes(this.IPAddress1TextBox.Text, this.IPAddress2TextBox.Text, this.IPAddress3TextBox.Text, this.IPAddress4TextBox.Text, 1, 3);

            // Settings are written only when all four boxes pass; on failure the stored address
            // keeps its previous values.
            if (checkResult.ResultBox == CheckResult.Box.noErr)
            {
                // The raw text is stored, so "010" stays "010", because the check only parses it
                // and does not normalise it.
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[0] = this.IPAddress1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[1] = this.IPAddress2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[2] = this.IPAddress3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[3] = this.IPAddress4TextBox.Text;

                result = true;
            }
            else
            {
                // Only one mark is ever shown, because _CheckBoxes stops at the first failing box;
                // with boxes 2 and 4 bad, only box 2 is flagged.
                switch (checkResult.ResultBox)
                {
                    case CheckResult.Box.box1:
                        this.ErrFlgIPAddress1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgIPAddress2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgIPAddress3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgIPAddress4.Visibility = Visibility.Visible;
                        break;
                }

                this.ErrMessIPAddress.Visibility = Visibility.Visible;
                this.ErrMessIPAddress.Text = checkResult.ResultMess;

                result = false;
            }

            return result;
        }

        /// <summary>
        /// サブネットマスクフィールドの入力チェック
        /// </summary>
        /// <returns></returns>
        public bool CheckSubnetMask()
        {
            // Same flow as CheckIPAddress, on the subnet mask boxes and into Subnet_Mask; each box
            // is checked on its own and the four are not checked against each other.
            bool result = false;

            this.ErrMessSubnetMask.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask1.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask2.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask3.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask4.Visibility = Visibility.Hidden;

            // Same rule as the IP address: 1 to 3 characters per box.
            CheckResult checkResult = _CheckBoxes(this.subnetMask1TextBox.Text, this.subnetMask2TextBox.Text, this.subnetMask3TextBox.Text, this.subnetMask4TextBox.Text, 1, 3);

            if (checkResult.ResultBox == CheckResult.Box.noErr)
            {
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[0] = this.subnetMask1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[1] = this.subnetMask2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[2] = this.subnetMask3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[3] = this.subnetMask4TextBox.Text;

                result = true;
            }
            else
            {
                switch (checkResult.ResultBox)
                {
                    case CheckResult.Box.box1:
                        this.ErrFlgSubnetMask1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgSubnetMask2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgSubnetMask3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgSubnetMask4.Visibility = Visibility.Visible;
                        break;
                }

                this.ErrMessSubnetMask.Visibility = Visibility.Visible;
                this.ErrMessSubnetMask.Text = checkResult.ResultMess;

                result = false;
            }

            return result;
        }

        /// <summary>
        /// デフォルトゲートウェイアドレスフィールドの入力チェック
        /// </summary>
        /// <returns></returns>
        public bool CheckDefaultGateway()
        {
            // Same flow again for the gateway, but with a minimum length of 0.
            bool result = false;

            this.ErrMessDefaultGateway.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway1.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway2.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway3.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway4.Visibility = Visibility.Hidden;

            // A minimum of 0 lets boxes stay empty: _CheckNum reads an empty box as 0, so four
            // empty boxes pass and four empty strings are stored.
            CheckResult checkResult = _CheckBoxes(this.defaultGateway1TextBox.Text, this.defaultGateway2TextBox.Text, this.defaultGateway3TextBox.Text, this.defaultGateway4TextBox.Text, 0, 3);

            if (checkResult.ResultBox == CheckResult.Box.noErr)
            {
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[0] = this.defaultGateway1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[1] = this.defaultGateway2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[2] = this.defaultGateway3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[3] = this.defaultGateway4TextBox.Text;

                result = true;
            }
            else
            {
                switch (checkResult.ResultBox)
                {
                    case CheckResult.Box.box1:
                        this.ErrFlgDefaultGateway1.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box2:
                        this.ErrFlgDefaultGateway2.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box3:
                        this.ErrFlgDefaultGateway3.Visibility = Visibility.Visible;
                        break;
                    case CheckResult.Box.box4:
                        this.ErrFlgDefaultGateway4.Visibility = Visibility.Visible;
                        break;
                }

                this.ErrMessDefaultGateway.Visibility = Visibility.Visible;
                this.ErrMessDefaultGateway.Text = checkResult.ResultMess;

                result = false;
            }

            return result;
        }

        /// <summary>
        /// 文字数チェック
        /// </summary>
        /// <param name="box1"></param>
        /// <param name="box2"></param>
        /// <param name="box3"></param>
        /// <param name="box4"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            // Checks box1 through box4 in order and returns at the first message found, tagged
            // with the box that produced it; if none fails, the fresh CheckResult with noErr is
            // returned.
            string result = string.Empty;

            CheckResult checkResult = new CheckResult();

            result = _CheckBox(box1, min, max);

            // An empty string from _CheckBox means the box passed.
            if (result != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box1;
                checkResult.ResultMess = result;
                return checkResult;
            }

            result = _CheckBox(box2, min, max);

            if (result != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box2;
                checkResult.ResultMess = result;
                return checkResult;
            }

            result = _CheckBox(box3, min, max);

            if (result != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box3;
                checkResult.ResultMess = result;
                return checkResult;
            }

            result = _CheckBox(box4, min, max);

            if (result != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box4;
                checkResult.ResultMess = result;
                return checkResult;
            }

            return checkResult;
        }

        /// <summary>
        /// 文字数チェック
        /// </summary>
        /// <param name="box"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private string _CheckBox(string box, int min, int max)
        {
            // Length is tested before the number, so "1234" reports the maximum-length message and
            // "" with min 1 reports the minimum-length message, never the numeric one.
            if (!_CheckMim(box, min))
                return this._MinMess;

            if (!_CheckMax(box, max))
                return this._MaxMess;

            // Out-of-range values share the numeric message; "256" parses but exceeds 255 and
            // returns _OnlyNumMess.
            if (!_CheckNum(box))
                return this._OnlyNumMess;

            return string.Empty;
        }

        /// <summary>
        /// 長さチェック（最小値）
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        private bool _CheckMim(string val, int min)
        {
            int count = val.Length;

            if (count < min)
                return false;

            return true;
        }

        /// <summary>
        /// 長さチェック（最大値）
        /// </summary>
        /// <param name="val"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private bool _CheckMax(string val, int max)
        {
            int count = val.Length;

            // Counts characters, not value: "007" has length 3 and passes a max of 3.
            if (count > max)
                return false;

            return true;
        }

        /// <summary>
        /// 数値チェック
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool _CheckNum(string val)
        {
            // An empty value is tested as "0", so rejecting emptiness is left to the length check.
            string cval = "0";

            if (val.Length > 0)
                cval = val;

            // TryParse fails on text that is not a whole number; together with the range test,
            // this accepts only 0 to 255.
            if (int.TryParse(cval, out int num) && num >= 0 && num <= 255)
                return true;

            return false;
        }

        /// <summary>
        /// TextBoxへの文字入力時、0-9以外はカットする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text; text with no digit in it is dropped,
            // and text containing a digit passes on to the box.
            e.Handled = !new System.Text.RegularExpressions.Regex("[0-9]").IsMatch(e.Text);
        }
    }
}
