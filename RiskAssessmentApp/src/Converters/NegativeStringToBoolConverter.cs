using System;
using System.Globalization;
using Xamarin.Forms;

namespace RiskAssessmentApp.Converters
{
    /// <summary>
    /// True for a text with content, false for a null or blank one.
    /// </summary>
    public class NegativeStringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
