/*
 * Inverts a boolean for WPF bindings in both directions; any non-bool value, including null,
 * counts as false and so yields true.
 */
using System;
using System.Windows.Data;

namespace WLSDMonitor.Forms.View.AddCardWizard
{
    public class CBoolNegativeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
