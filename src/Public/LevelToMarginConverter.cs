/*
 * Turns an integer level into a left indent of 15 units per level for one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelroNor.Public
{
    public class LevelToMarginConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Level 2 gives Thickness(30, 0, 0, 0); a value that is not a boxed int throws on the
            // cast.
            return new Thickness((int)o * 15, 0, 0, 0);
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so two-way bindings can't use this converter.
            throw new NotSupportedException();
        }
    }
}
