/*
 * Value converter for WPF bindings whose reverse direction is unsupported: ConvertBack always
 * throws NotSupportedException, so bindings must not write back.
 */
using TelroNor.Net;
using System;
using System.Windows.Data;
using TransCommand;

namespace TelroNor.Public
{
    public partial class ExamStatusConvert : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
