/*
 * Same as the date-only converter but appends 24-hour time, so a value at 14:05 ends in " 14:05".
 * Non-DateTime values give empty text, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RiskAssessmentApp.Converters
{
    public class DateTimeWithTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString(Constants.DateFormat + " HH:mm", CultureInfo.InvariantCulture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
