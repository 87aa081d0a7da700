/*
 * Validates the three dotted-quad fields of this add-card wizard page (IP address, subnet mask and
 * default gateway), each entered as four text boxes, and copies them into the shared
 * AddCardMain.CardSpec configuration only when all four parts pass. Each public Check method
 * clears its error markers and runs the four texts through _CheckBoxes, which stops at the first
 * failing box. It then either writes the texts into the matching CONFIG array or shows that box's
 * flag and the returned message. For each box, _CheckBox tests minimum length, then maximum
 * length, then the numeric range 0–255, so the first rule that fails decides the message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WLSDManagerLib;
using Resources = WLSDManagerLib.Properties.Resources;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public partial class IPAddress
    {
        /// <summary>
        /// Message returned when a box holds text that int.TryParse cannot read or that lies
        /// outside 0–255.
        /// </summary>
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        /// <summary>
        /// The minimum and maximum messages are built once with the fixed digit counts 1 and 3,
        /// whatever min and max are later passed to _CheckBox.
        /// </summary>
        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);

        public IPAddress()
        {
            InitializeComponent();

            // Binds the page to the same CardSpec instance that the Check methods write into, so
            // the bindings and the validated values share one object.
            this.DataContext = AddCardMain.CardSpec;
        }

        /// <summary>
        /// Returns true and stores all four parts in IP_Address[0..3] only when every box passes
        /// with a length of 1 to 3; on failure nothing is stored. Example: "192", "168", "300", "1"
        /// fails at box 3 with the only-number message, so only ErrFlgIPAddress3 is shown.
        /// </summary>
        public bool CheckIPAddress()
        {
            var result = false;
            // All markers are hidden first, so a flag from an earlier failed check does not stay
            // visible after the input is corrected or a different box fails.
            this.ErrMessIPAddress.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress1.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress2.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress3.Visibility = Visibility.Hidden;
            this.ErrFlgIPAddress4.Visibility = Visibility.Hidden;
            var checkResult = this._CheckBoxes(this.IPAddress1TextBox.Text, this.IPAddress2TextBox.Text, this.IPAddress3TextBox.Text, this.IPAddress4TextBox.Text, 1, 3);
            if (checkResult.ResultBox == CheckResult.Box.noErr)
            {
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[0] = this.IPAddress1TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[1] = this.IPAddress2TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[2] = this.IPAddress3TextBox.Text;
                AddCardMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[3] = this.IPAddress4TextBox.Text;
                result = true;
            }
            else
            {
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
                // The message block is shown for any failure, and exactly one box flag is set,
                // because _CheckBoxes reports only the first failing box.
                this.ErrMessIPAddress.Visibility = Visibility.Visible;
                this.ErrMessIPAddress.Text = checkResult.ResultMess;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same flow as CheckIPAddress, applied to the subnet mask boxes and Subnet_Mask[0..3], and
        /// also requiring 1 to 3 characters per box.
        /// </summary>
        public bool CheckSubnetMask()
        {
            var result = false;
            this.ErrMessSubnetMask.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask1.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask2.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask3.Visibility = Visibility.Hidden;
            this.ErrFlgSubnetMask4.Visibility = Visibility.Hidden;
            var checkResult = this._CheckBoxes(this.subnetMask1TextBox.Text, this.subnetMask2TextBox.Text, this.subnetMask3TextBox.Text, this.subnetMask4TextBox.Text, 1, 3);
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
        /// Unlike the other two checks, this one passes min as 0, so empty boxes pass: _CheckMim
        /// cannot fail, and _CheckNum reads an empty string as 0. An all-empty gateway is therefore
        /// accepted and stored as four empty strings.
        /// </summary>
        public bool CheckDefaultGateway()
        {
            var result = false;
            this.ErrMessDefaultGateway.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway1.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway2.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway3.Visibility = Visibility.Hidden;
            this.ErrFlgDefaultGateway4.Visibility = Visibility.Hidden;
            var checkResult = this._CheckBoxes(this.defaultGateway1TextBox.Text, this.defaultGateway2TextBox.Text, this.defaultGateway3TextBox.Text, this.defaultGateway4TextBox.Text, 0, 3);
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
        /// Checks the boxes in order from 1 to 4 and returns at the first non-empty message, naming
        /// that box. If all pass, it returns the fresh CheckResult unchanged, whose ResultBox
        /// defaults to noErr (value 0) and whose ResultMess is empty.
        /// </summary>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            var result_ = string.Empty;
            var checkResult = new CheckResult();
            result_ = _CheckBox(box1, min, max);
            if (result_ != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box1;
                checkResult.ResultMess = result_;
                return checkResult;
            }

            result_ = _CheckBox(box2, min, max);
            if (result_ != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box2;
                checkResult.ResultMess = result_;
                return checkResult;
            }

            result_ = _CheckBox(box3, min, max);
            if (result_ != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box3;
                checkResult.ResultMess = result_;
                return checkResult;
            }

            result_ = _CheckBox(box4, min, max);
            if (result_ != string.Empty)
            {
                checkResult.ResultBox = CheckResult.Box.box4;
                checkResult.ResultMess = result_;
                return checkResult;
            }
            return checkResult;
        }

        /// <summary>
        /// Returns an empty string on success, otherwise the message for the first failed rule.
        /// Example with max 3: "1234" returns the max-length message before the range is checked,
        /// while "256" passes both length tests and returns the only-number message.
        /// </summary>
        private string _CheckBox(string box, int min, int max)
        {
            if (!_CheckMim(box, min)) { return _MinMess; }
            if (!_CheckMax(box, max)) { return _MaxMess; }
            if (!_CheckNum(box)) { return _OnlyNumMess; }

            return string.Empty;
        }

        private bool _CheckMim(string val, int min)
        {
            if (val.Length < min) { return false; }
            return true;
        }

        private bool _CheckMax(string val, int max)
        {
            if (val.Length > max) { return false; }
            return true;
        }

        /// <summary>
        /// Accepts only text that int.TryParse reads as a number from 0 to 255; an empty box is
        /// tested as "0" and so passes.
        /// </summary>
        private bool _CheckNum(string val)
        {
            var _val = @"0";
            if (val.Length > 0) { _val = val; }
            int num;
            if (int.TryParse(_val, out num) && num >= 0 && num <= 255) { return true; }
            return false;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text, so input is kept only when it contains
            // a digit.
            e.Handled = !(new System.Text.RegularExpressions.Regex("[0-9]")).IsMatch(e.Text);
        }

        /// <summary>
        /// Result of _CheckBoxes: which box failed first and its message, where noErr means every
        /// box passed.
        /// </summary>
        private class CheckResult
        {
            public enum Box
            {
                noErr = 0,
                box1 = 1,
                box2 = 2,
                box3 = 3,
                box4 = 4
            };

            public CheckResult.Box ResultBox;

            public string ResultMess = string.Empty;
        }
    }
}
