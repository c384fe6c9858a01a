using System;
using System.Globalization;
using Xamarin.Forms;

namespace RiskAssessmentApp.Converters
{
    /// <summary>
    /// Passes the value through unchanged: a place to break on while a binding is looked at.
    /// </summary>
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
