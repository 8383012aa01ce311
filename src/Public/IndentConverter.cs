using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace TelroNor.Public
{
    /// <summary>
    /// 数据绑定转换器
    /// </summary>
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    public sealed class IndentConverter : IValueConverter
    {
        /// <summary>
        /// 缩进
        /// </summary>
        public double Indent { get; set; }

        /// <summary>
        /// 默认左边距
        /// </summary>
        public double MarginLeft { get; set; }

        #region IValueConverter 成员

        /// <summary>
        /// 返回转换值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a TreeViewItem, including null, gets a zero margin instead of
            // throwing.
            var item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);

            // The left margin grows by Indent for each level of depth; for example MarginLeft 5,
            // Indent 19 and depth 2 give a left margin of 43.
            return new Thickness(MarginLeft + Indent * item.GetDepth(), 0, 0, 0);
        }

        /// <summary>
        /// 不支持反向转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The margin cannot be mapped back to an item, so only one-way bindings are supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
