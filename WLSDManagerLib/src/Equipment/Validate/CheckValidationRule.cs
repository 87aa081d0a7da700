/*
 * WPF validation rule that passes only when the bound value is true and otherwise returns the
 * localized check message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace WLSDManagerLib.Equipment.Validate
{
    /// <summary>
    /// チェックボタンのバリデーション
    /// </summary>
    public class CheckValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Unboxing needs a bool, so null or another type throws instead of failing validation.
            if (!(bool)value)
            {
                var message = Properties.Resources.ValidationRule_Check;
                return new ValidationResult(false, message);
            }

            return ValidationResult.ValidResult;
        }
    }
}
