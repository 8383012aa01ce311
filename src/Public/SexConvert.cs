/*
 * Two-way mapping chosen by parameter. With "1", a numeric code becomes a label: 1 or null gives 男
 * and anything else gives 女. Otherwise a bool becomes 1 (true or null) or 0. ConvertBack returns
 * the value unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelroNor.Public
{
    public class SexConvert : IValueConverter
    {
       

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be non-null, since ToString is called on it.
            if (parameter.ToString() == "1")
            {   
                if (value == null)
                {
                    return "男";
                }
                // Accepts numbers or numeric strings, so "2" gives 女.
                if (System.Convert.ToInt32(value) != 1)
                {
                    return "女";
                }
                return "男";
            }
            else
            {
                // In this mode the value must be a bool for the cast to succeed.
                if (value == null || (bool)value)
                {
                    return 1;
                }
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
