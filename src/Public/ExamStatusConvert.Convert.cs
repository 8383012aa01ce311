using System;
using System.Windows.Data;
using TransCommand;

namespace TelroNor.Public
{
    //考试状态显示文字转换器
    public partial class ExamStatusConvert : IValueConverter
    {
        /// <summary>
        /// The four states the enter button knows get their text; other states show their own name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((ExamStatus)value)
            {
                case ExamStatus.None:
                    return "未开始";
                case ExamStatus.Ready:
                    return "准备中";
                case ExamStatus.Start:
                    return "考试中";
                case ExamStatus.Finish:
                    return "评卷中";
                default:
                    return value.ToString();
            }
        }
    }
}
