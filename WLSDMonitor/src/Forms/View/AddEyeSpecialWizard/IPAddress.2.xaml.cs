/*
 * Validates the four octet boxes of the IP address, subnet mask and default gateway on this wizard
 * page and copies them into the shared card settings. Each public check method hides its error
 * indicators, passes the four box texts to _CheckBoxes, and then either writes all four texts into
 * the matching CONFIG array or shows the error flag for one box plus the message. _CheckBoxes runs
 * _CheckBox on the boxes in order 1 to 4 and stops at the first box that fails. Within a box, the
 * length limits are tested before the parse and 0–255 range test. Typed input that contains no
 * digit is dropped before it reaches the boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using WLSDManagerLib.Properties;

namespace WLSDMonitor.Forms.View.AddEyeSpecialWizard
{
    /// <summary>
    /// IPAddress.xaml の相互作用ロジック
    /// </summary>
    public partial class IPAddress : Page
    {
        // エラーメッセージ文字列
        private string _OnlyNumMess = WLSDManagerLib.Properties.Resources.ValidationRule_OnlyNum;
        /// <summary>
        /// Both messages are formatted once, with the fixed limits 1 and 3, so they match the min
        /// and max passed by the IP address and subnet mask checks; changing those arguments does
        /// not update these texts.
        /// </summary>
        private string _MinMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MinValue_Digit, 1);
        private string _MaxMess = string.Format(WLSDManagerLib.Properties.Resources.ValidationRule_MaxValue_Digit, 3);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IPAddress()
        {
            // InitializeComponent must run first so the named boxes and error markers exist before
            // any check method touches them.
            InitializeComponent();

            // The page binds to the shared AddEyeSpecialMain.CardSpec object, and the check
            // methods write into that same object's WLSDCardSetting.CONFIG, so values stored here
            // are visible to every other page using CardSpec.
            this.DataContext = AddEyeSpecialMain.CardSpec;
        }
        /// <summary>
        /// IPアドレスのチェック。
        /// </summary>
        /// <returns>
        /// <para>false : エラー</para>
        /// <para>true  : 正</para>
        /// </returns>
        public bool CheckIPAddress()
        {
            bool bRetVal = false;

            // The message and all four flags are hidden before each check, so indicators from an
            // earlier failed attempt disappear once the input is corrected; without this a stale
            // flag would stay visible.
            ErrMessIPAddress.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgIPAddress1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgIPAddress4.Visibility = System.Windows.Visibility.Hidden;


            // Minimum length 1 makes an empty octet an error here; digit count, parseability and
            // the octet upper limit of 255 are checked.
            CheckResult cr = _CheckBoxes(IPAddress1TextBox.Text
                , IPAddress2TextBox.Text
                , IPAddress3TextBox.Text
                , IPAddress4TextBox.Text
                , 1, 3);

            // The CONFIG array is updated only when all four boxes pass, so a failed check never
            // leaves a partly written address; the raw box text is stored, for example "192",
            // "168", "1", "10".
            if (cr.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[0] = IPAddress1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[1] = IPAddress2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[2] = IPAddress3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.IP_Address[3] = IPAddress4TextBox.Text;

                bRetVal = true;
            }
            else
            {
                // Only one flag can be shown because _CheckBoxes reports just the first failing
                // box; for example, if boxes 2 and 4 are both bad, only ErrFlgIPAddress2 appears.
                switch (cr.ResultBox)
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

                // The message text is the one returned by _CheckBox for the failing box, so it
                // names the kind of failure but not which box failed.
                ErrMessIPAddress.Visibility = System.Windows.Visibility.Visible;
                ErrMessIPAddress.Text = cr.ResultMess;

                bRetVal = false;
            }

            return bRetVal;
        }
        /// <summary>
        /// サブネットマスクのチェック。
        /// </summary>
        /// <returns>
        /// <para>false : エラー</para>
        /// <para>true  : 正</para>
        /// </returns>
        public bool CheckSubnetMask()
        {
            bool bRetVal = false;

            ErrMessSubnetMask.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgSubnetMask1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgSubnetMask4.Visibility = System.Windows.Visibility.Hidden;


            // Subnet mask boxes get the same rules as the IP address: each octet is checked on its
            // own for 1 to 3 characters and a parsed value up to 255.
            CheckResult cr = _CheckBoxes(subnetMask1TextBox.Text
                , subnetMask2TextBox.Text
                , subnetMask3TextBox.Text
                , subnetMask4TextBox.Text
                , 1, 3);

            if (cr.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[0] = subnetMask1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[1] = subnetMask2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[2] = subnetMask3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Subnet_Mask[3] = subnetMask4TextBox.Text;

                bRetVal = true;
            }
            else
            {
                switch (cr.ResultBox)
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
                ErrMessSubnetMask.Text = cr.ResultMess;

                bRetVal = false;
            }

            return bRetVal;
        }
        /// <summary>
        /// デフォルトゲートウェイのチェック。
        /// </summary>
        /// <returns>
        /// <para>false : エラー</para>
        /// <para>true  : 正</para>
        /// </returns>
        public bool CheckDefaultGateway()
        {
            bool bRetVal = false;

            ErrMessDefaultGateway.Visibility = System.Windows.Visibility.Hidden;

            ErrFlgDefaultGateway1.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway2.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway3.Visibility = System.Windows.Visibility.Hidden;
            ErrFlgDefaultGateway4.Visibility = System.Windows.Visibility.Hidden;


            // A minimum of 0 lets gateway boxes be empty, because _CheckMim can never fail when
            // min is 0 and _CheckNum treats an empty box as "0"; an empty box therefore passes and
            // is stored as an empty string, not as "0".
            CheckResult cr = _CheckBoxes(defaultGateway1TextBox.Text
                , defaultGateway2TextBox.Text
                , defaultGateway3TextBox.Text
                , defaultGateway4TextBox.Text
                , 0, 3);

            // As with the other checks, all four gateway texts are written together and only after
            // every box has passed.
            if (cr.ResultBox == CheckResult.Box.noErr)
            {
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[0] = defaultGateway1TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[1] = defaultGateway2TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[2] = defaultGateway3TextBox.Text;
                AddEyeSpecialMain.CardSpec.WLSDCardSetting.CONFIG.Default_Gateway[3] = defaultGateway4TextBox.Text;
                bRetVal = true;
            }
            else
            {
                switch (cr.ResultBox)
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
                ErrMessDefaultGateway.Text = cr.ResultMess;

                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// 各BOXのチェックを実施。
        /// </summary>
        /// <param name="box1">BOX1の文字列</param>
        /// <param name="box2">BOX2の文字列</param>
        /// <param name="box3">BOX3の文字列</param>
        /// <param name="box4">BOX4の文字列</param>
        /// <param name="min">有効桁数の下限</param>
        /// <param name="max">有効桁数の上限</param>
        /// <returns>エラーチェックステータス</returns>
        private CheckResult _CheckBoxes(string box1, string box2, string box3, string box4, int min, int max)
        {
            string sRetVal = string.Empty;
            // A new CheckResult starts as noErr with an empty message, so returning it unchanged
            // at the end means every box passed.
            CheckResult cr = new CheckResult();

            // The first failing box returns immediately with its Box value and message, and later
            // boxes are not checked; this early exit is what limits the caller to one error flag.
            sRetVal = _CheckBox(box1, min, max);

            if (sRetVal != string.Empty)
            {
                cr.ResultBox = CheckResult.Box.box1;
                cr.ResultMess = sRetVal;

                return cr;
            }

            sRetVal = _CheckBox(box2, min, max);

            if (sRetVal != string.Empty)
            {
                cr.ResultBox = CheckResult.Box.box2;
                cr.ResultMess = sRetVal;

                return cr;
            }

            sRetVal = _CheckBox(box3, min, max);

            if (sRetVal != string.Empty)
            {
                cr.ResultBox = CheckResult.Box.box3;
                cr.ResultMess = sRetVal;

                return cr;
            }

            sRetVal = _CheckBox(box4, min, max);

            if (sRetVal != string.Empty)
            {
                cr.ResultBox = CheckResult.Box.box4;
                cr.ResultMess = sRetVal;

                return cr;
            }

            // Reached only when all four boxes returned an empty message.
            return cr;
        }
        /// <summary>
        /// 各BOXのチェックを実施。
        /// </summary>
        /// <param name="box">BOXの文字列</param>
        /// <param name="min">有効桁数の下限</param>
        /// <param name="max">有効桁数の上限</param>
        /// <returns>（正常：Empty）エラーメッセージ文字列</returns>
        private string _CheckBox(string box, int min, int max)
        {
            // The order of tests decides which message is shown: "1234" fails the length maximum
            // and gets _MaxMess before parsing is tried, "" with min 1 gets _MinMess, and "300"
            // passes both length tests but fails the range in _CheckNum and gets _OnlyNumMess.
            if (!_CheckMim(box, min))
                return _MinMess;

            if (!_CheckMax(box, max))
                return _MaxMess;

            if (!_CheckNum(box))
                return _OnlyNumMess;

            return string.Empty;
        }

        /// <summary>
        /// エラーチェック用のクラス。
        /// </summary>
        private class CheckResult
        {
            /// <summary>
            /// BOX種別。
            /// </summary>
            public enum Box
            {
                /// <summary>
                /// noErr is 0 and is the field default, so a fresh result means success; box1 to
                /// box4 identify which of the four boxes failed.
                /// </summary>
                noErr = 0,
                box1 = 1,
                box2 = 2,
                box3 = 3,
                box4 = 4,
            };

            /// <summary>
            /// プロパティ : BOX種別
            /// </summary>
            public Box ResultBox = Box.noErr;
            /// <summary>
            /// プロパティ : エラーメッセージ文字列
            /// </summary>
            public string ResultMess = string.Empty;
        }

        /// <summary>
        /// 文字列を整数変換時に、最小桁をチェックする。
        /// </summary>
        /// <param name="val">確認対象の文字列</param>
        /// <param name="min">有効桁数の下限</param>
        /// <returns></returns>
        private bool _CheckMim(string val, int min)
        {
            // 文字数を取得
            int iStrSize = val.Length;

            // 最小値チェック
            if (iStrSize < min)
                return false;

            // Length is measured in characters, not in parsed digits, so with min 0 this test
            // always passes.
            return true;
        }
        /// <summary>
        /// 文字列を整数変換時に、最大桁をチェックする。
        /// </summary>
        /// <param name="val">確認対象の文字列</param>
        /// <param name="max">有効桁数の上限</param>
        /// <returns></returns>
        private bool _CheckMax(string val, int max)
        {
            // 文字数を取得
            int iStrSize = val.Length;

            // 最大値チェック
            if (iStrSize > max)
                return false;

            // A length of 3 is the longest allowed, which is enough for any value up to 255;
            // longer text fails here before parsing.
            return true;
        }

        /// <summary>
        /// 整数変換の可否をチェックする。
        /// </summary>
        /// <param name="val">確認対象の文字列</param>
        /// <returns></returns>
        private bool _CheckNum(string val)
        {
            // 空欄時には0に変換
            string sChkTarget = "0";
            // Mapping empty text to "0" lets empty boxes, which are allowed when min is 0, pass
            // the parse and range test.
            if (val.Length > 0)
                sChkTarget = val;

            int result;

            // The value must parse as an int and be at most 255: "255" passes and "256" fails; a
            // failure here returns _OnlyNumMess for both unparsable text and values out of range.
            if (int.TryParse(sChkTarget, out result) && result <= 255)
                return true;
            else
                return false;
        }
        

        #region イベント

        /// <summary>
        /// PreviewTextInputイベント
        /// POINT : 半角数字のみ入力可能とする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled is set to true when the typed text contains no ASCII digit, which stops that
            // input from reaching the box; digit input is passed through.
            e.Handled = !new Regex("[0-9]").IsMatch(e.Text);
        }
        #endregion
    }
}
