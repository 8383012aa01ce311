/*
 * WPF converter that shows a date string as a short date in the current culture. ConvertBack
 * returns the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelroNor.Public
{
    public class BirthdayConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null||value.Equals(""))
                return string.Empty;
            // "2001-05-03T08:00:00" is cut at 'T' to "2001-05-03", parsed, and then formatted as a
            // culture-specific short date.
            return DateTime.Parse(value.ToString().Split('T')[0]).ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
