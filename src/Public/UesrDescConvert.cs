/*
 * Builds a display string by putting "UserDesc" in front of the value's text, so 5 becomes
 * "UserDesc5". Null and the value "UserDescNothing" both give an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelroNor.Public
{
    public class UesrDescConvert : IValueConverter
    {
        // Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string contentValue = value.ToString();
                // string.Equals is ordinal and case-sensitive, so "userdescnothing" still gets the
                // prefix.
                if (!contentValue.Equals("UserDescNothing"))
                    return "UserDesc" + contentValue;
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
