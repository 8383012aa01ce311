using System;
using System.Linq;
using System.Windows.Data;
using TelroNor.Model;
using TransCommand;
using TelroNor.Other;
using System.Windows;
using Newtonsoft.Json;
using TelroNor.OAuth;

namespace TelroNor.Public
{
    //好友头像转换器
    /// <summary>
    /// FirendHeadPicConvert类是一个值转换器，主要是出来好友的头像，如果好友的头像为空则会根据好友性别显示默认头像。
    /// 包含convert和convertback方法，主要是convert方法搜索传进来的数据中包含的缩略头像链接
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class FirendHeadPicConvert : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">根据尺寸传入不同的标识符</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null input yields null, so the binding falls back to its own null handling instead
            // of showing a default avatar.
            if (value != null)
            {
                // The cast throws InvalidCastException if the binding source is not a User.
                User user = (User)value;
                if (!String.IsNullOrEmpty(user.HeadPic))
                {
                    // HeadPic holds JSON with per-size paths; a malformed string makes
                    // DeserializeObject throw, and the text "null" gives a null tempPath.
                    ImagePathInfo tempPath = JsonConvert.DeserializeObject<ImagePathInfo>(user.HeadPic);
                    // A missing ConverterParameter makes parameter.ToString() throw, so every
                    // binding must pass a size.
                    switch (parameter.ToString())
                    {
                        case "16":
                            return tempPath.HeadPic_16;
                        case "32":
                            return tempPath.HeadPic_32;
                        case "45":
                            return tempPath.HeadPic_45;
                        case "72":
                            return tempPath.HeadPic_72;
                        // Any unlisted size, including "82", falls back to the 45 pixel link.
                        default:
                            return tempPath.HeadPic_45;
                    }
                }
                // Without stored avatar data the result is a key built from the sex value, e.g.
                // Sex 1 gives "sex_1", which the view must resolve to a default image.
                return "sex_" + user.Sex;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    //试卷时间转换器
    /// <summary>
    /// 获取试卷时间转换器
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class PaperTimeConvert : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">传入一个ExamID</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "-1" and the empty Guid string mean no exam is bound, so nothing is shown.
            if (value != null && !value.Equals("-1") && !value.Equals(Guid.Empty.ToString()))
            {
                string examID = value.ToString();
                //通过考试ID获取考试试卷，以此获取度秒
                O_Examination examination = (from c in OAuthUserInfo.O_Course
                                             from exam in c.exam
                                             where exam.ID == examID
                                             select exam).SingleOrDefault();
                if (examination == null || examination.Paper == null)
                {
                    return "";
                }
                else
                {
                    // ExamTime is divided by 60 to show minutes; with integer division 5400 gives
                    // 90 and 90 gives 1, dropping any remainder.
                    return "考试时间:" + examination.Paper.ExamTime / 60 + "分钟";
                }

            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats the current school's title with its SID and online count; the bound value only gates
    /// null.
    /// </summary>
    public class SchoolTitleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The text comes from OAuthUserInfo.CurrentSchool, not the bound value, so it
            // refreshes only when the binding re-evaluates.
            string Title = string.Format("{0} [ {1} ] - 在线{2}人", OAuthUserInfo.CurrentSchool.SchoolName, OAuthUserInfo.CurrentSchool.SID, OAuthUserInfo.CurrentSchool.OnlineUserCount);
            return Title;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
