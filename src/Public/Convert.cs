/*
 * WPF value converters for bindings. These prefix an ID for display, turn a school's unread
 * homework count from the local database into a badge value or visibility, and pick a head-picture
 * path for an exam score entry. ConvertBack in each converter throws, so they only support one-way
 * bindings.
 */
using Newtonsoft.Json;
using TelroNor.Model;
using TelroNor.Other;
using System;
using System.Windows;
using System.Windows.Data;
using TransCommand;

namespace TelroNor.Public
{
    /// <summary>
    /// 学生姓名ID值改成“ID：”
    /// </summary>
    public class UserSSIDConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Null input and the value "1000" both display as an empty string; any other value gets
        /// the "ID：" prefix, e.g. 2045 becomes "ID：2045".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                String result = value.ToString();
                if (!result.Equals("1000"))//银行家
                {
                    return "ID：" + result;
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 作业数量显示
    /// </summary>
    public class SchoolTaskCountConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is taken as a school ID and must be non-null. Each evaluation runs a
            // database count query.
            int result = DBOperation.GetSchoolTaskCount(value.ToString());//作业数量
            // Any converter parameter switches the output to a Visibility: Hidden for zero unread
            // papers, Visible otherwise.
            if (parameter != null)
            {
                return result == 0 ? Visibility.Hidden : Visibility.Visible;//显示提示，
            }
            // Without a parameter the count is capped for display: 150 returns the string "99+",
            // while 7 returns the int 7.
            if (result > 99)
            {
                return "99+";
            }
            else
            {
                return result;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 显示学生的头像转换
    /// </summary>
    public class ExamScoreHeadConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The bound value must be an ExamScoreInfo; any other type makes the cast throw.
            ExamScoreInfo esi = (ExamScoreInfo)value;
            if (!String.IsNullOrEmpty(esi.HeadPic))
            {
                // HeadPic holds JSON with one picture path per size, and the parameter chooses
                // which one is returned.
                ImagePathInfo ipi = JsonConvert.DeserializeObject<ImagePathInfo>(esi.HeadPic);
                // The parameter must be non-null when HeadPic is set. Any value other than 16, 32,
                // 45 or 72 falls back to the 45 size.
                switch (parameter.ToString())
                {
                    case "16":
                        return ipi.HeadPic_16;
                    case "32":
                        return ipi.HeadPic_32;
                    case "45":
                        return ipi.HeadPic_45;
                    case "72":
                        return ipi.HeadPic_72;
                    default:
                        return ipi.HeadPic_45;
                  
                }
            }
            else
            {
                // With no head picture, the path is built by appending Sex to the application's
                // pack URI root.
                return "pack://application:,,,/"+esi.Sex;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
