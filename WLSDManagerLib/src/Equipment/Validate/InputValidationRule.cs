/*
 * WPF validation rule that checks a bound text value against optional limits: emptiness, length
 * bounds, integer range, digits only, a letters-digits-hyphen set and hexadecimal digits. The
 * checks run in a fixed order and the first failure returns its localized message. A value that
 * breaks several rules therefore reports only the earliest one.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace WLSDManagerLib.Equipment.Validate
{
    public class InputValidationRule : ValidationRule
    {
        /// <summary>
        /// Max and Min bound the character count, while MaxValue and MinValue bound the value of an
        /// integer input. A Max or MaxValue of 0 means no upper bound.
        /// </summary>
        public double Max { get; set; }
        public double Min { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public bool OnlyEng { get; set; }
        public bool OnlyNum { get; set; }
        public bool OnlyHexadecimal { get; set; }
        public bool NotEmpty { get; set; }

        public InputValidationRule()
        {
            Max = 0;
            Min = 0;
            MaxValue = 0;
            MinValue = 0;
            OnlyEng = false;
            OnlyNum = false;
            OnlyHexadecimal = false;
            NotEmpty = false;
        }

        public InputValidationRule(double max = 0, double min = 0, double maxValue = 0, double minValue = 0, bool onlyEng = false, bool onlyNum = false, bool onlyHexadecimal = false, bool notEmpty = false)
        {
            Max = max;
            Min = min;
            MaxValue = maxValue;
            MinValue = minValue;
            OnlyEng = onlyEng;
            OnlyNum = onlyNum;
            OnlyHexadecimal = onlyHexadecimal;
            NotEmpty = notEmpty;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                if (NotEmpty)
                {
                    var messageNot = Properties.Resources.ValidationRule_NotEmpty;
                    return new ValidationResult(false, messageNot);
                }

                // When NotEmpty is off, a null value is treated as an empty string, so the later
                // checks still run on it.
                value = string.Empty;
            }

            //入力文字列
            var str = value.ToString();

            // An empty string that is allowed still meets the length check, where any Min above 0
            // fails it. It also meets the OnlyNum check, since it is not an integer.
            if (String.IsNullOrEmpty(str))
            {
                if (NotEmpty)
                {
                    var messageNot = Properties.Resources.ValidationRule_NotEmpty;
                    return new ValidationResult(false, messageNot);
                }
            }

            // 文字数有効性
            var nCharCount = str.Length;
            if (Min > nCharCount)
            {
                string format = string.Empty;
                // Equal Min and Max select the exact-length message: with both set to 4, "abc"
                // reports that 4 characters are required.
                if (Min == Max)
                    format = string.Format(Properties.Resources.ValidationRule_Digit, Min.ToString());
                else
                    format = string.Format(Properties.Resources.ValidationRule_MinValue_Digit, Min.ToString());
                return new ValidationResult(false, format);
            }
            else if(Max != 0.0 && Max < nCharCount)
            {
                string format = string.Empty;
                if (Max == Min)
                    format = string.Format(Properties.Resources.ValidationRule_Digit, Max.ToString());
                else
                    format = string.Format(Properties.Resources.ValidationRule_MaxValue_Digit, Max.ToString());
                return new ValidationResult(false, format);
            }

            int nResult = 0;
            // Only text that Int32.TryParse accepts gets range checks. "3.5", or a value beyond
            // the int range, counts as non-numeric: it fails OnlyNum and skips MinValue and
            // MaxValue.
            if (Int32.TryParse(str, out nResult))
            {
                //数値
                if (MinValue > nResult)
                {
                    //最低値より小さい場合
                    string format = string.Format(Properties.Resources.ValidationRule_MinValue, MinValue.ToString());
                    return new ValidationResult(false, format);
                }
                // MinValue has no zero exemption, so at its default of 0 a negative integer such
                // as "-5" has already failed above.
                if (MaxValue != 0.0 && MaxValue < nResult)
                {
                    //最大値より大きい場合
                    string format = string.Format(Properties.Resources.ValidationRule_MaxValue, MaxValue.ToString());
                    return new ValidationResult(false, format);
                }
            }
            else
            {
                //数値でない
                if (OnlyNum)
                {
                    var message = Properties.Resources.ValidationRule_OnlyNum;
                    return new ValidationResult(false, message);
                }
            }

            //ASCII文字チェック "[^\x00-\x7F]+" では日本語も通過する
            if (Regex.IsMatch(str, "[^a-zA-Z0-9-]"))
            {
                // The pattern flags anything other than ASCII letters, digits and hyphen. "abc-12"
                // passes, while a space or "_" fails.
                if (OnlyEng)
                {
                    var message = Properties.Resources.ValidationRule_OnlyEng;
                    return new ValidationResult(false, message);
                }
            }

            //16進数
            if (Regex.IsMatch(str, "[^a-fA-F0-9]"))
            {
                // Only 0-9, a-f and A-F pass. "1A2f" is accepted and "0x1A" fails on "x". An empty
                // string passes both character checks.
                if (OnlyHexadecimal)
                {
                    var message = Properties.Resources.ValidationRule_OnlyHexadecimal;
                    return new ValidationResult(false, message);
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
