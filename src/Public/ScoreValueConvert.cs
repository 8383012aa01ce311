/*
 * One-way WPF converter that turns an ExamScoreInfo into a percentage string with two decimals. It
 * gives the error share when no converter parameter is bound and the right share otherwise.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace TelroNor.Public
{
    public class ScoreValueConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                TransCommand.ExamScoreInfo scoreInfo = value as TransCommand.ExamScoreInfo;

                int allCount = scoreInfo.ErrorTopicCount + scoreInfo.RightTopicCount;

                // With no answered topics, returns 0.00% instead of dividing by zero.
                if (allCount == 0)
                {
                    return "0.00%";
                }
                else
                {
                    // Example: 3 wrong and 7 right give allCount 10, so a null parameter yields
                    // 30.00%, and any non-null parameter, whatever its value, yields 70.00%.
                    if (parameter == null)
                    {
                        double Error = (System.Convert.ToDouble(scoreInfo.ErrorTopicCount) / (System.Convert.ToDouble(allCount)) * 100);
                        return (Error.ToString("0.00")+"%");
                    }
                    else
                    {
                        return (System.Convert.ToDouble(scoreInfo.RightTopicCount) / (System.Convert.ToDouble(allCount)) * 100).ToString("0.00") + "%";
                    }
                }
            }
            else
            {
                return "0.00%";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
