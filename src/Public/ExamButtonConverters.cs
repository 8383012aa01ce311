/*
 * WPF converters for exam buttons: one maps an exam status to tooltip text, one decides whether
 * the enter button is enabled, and one decides whether a button is shown. The enable and
 * visibility checks read the static OAuthUserInfo state, meaning the signed-in user, their
 * permission entries and the loaded course list with its exams, so that state must be filled
 * before these bindings are evaluated. All three are one-way, and their ConvertBack methods throw
 * NotSupportedException.
 */
using MahApps.Metro.Controls;
using TelroNor.OAuth;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TransCommand;

namespace TelroNor.Public
{
    //进入考试按钮ToolTip转换器
    public class EnterButtonToolTipConvert : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //获取考试状态
            var regStatus = (ExamStatus)value;
            // Ready and Start share one text and Finish has another; None and any unnamed value
            // give an empty tooltip.
            switch (regStatus)
            {
                case ExamStatus.None:
                    return "";
                case ExamStatus.Ready:
                    return "马上进入";
                case ExamStatus.Start:
                    return "马上进入";
                case ExamStatus.Finish:
                    return "评卷中";
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }

    //进入考试按钮转换器
    public class ButtonReadyIsEnabledConvert : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] is the status and values[1] the exam ID, so the MultiBinding must list
            // them in that order.
            if (values != null && values[0] is ExamStatus && values[1] != null)
            {

                //获取考试状态
                var regStatus = (ExamStatus)values[0];
                var examID = values[1].ToString();

                bool isSelector = false;

                // Scans courses in order and stops at the first exam whose ID matches the bound ID
                // as a string; if none matches, isSelector stays false.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    var courseExam = OAuthUserInfo.O_Course[i].exam;
                    var exam = courseExam.Where(p => p.ID == examID).FirstOrDefault();
                    if (exam != null)
                    {
                        var index = OAuthUserInfo.O_Course[i].exam.IndexOf(exam);
                        var userID = OAuthUserInfo.O_Course[i].exam[index].PaperSelectUserID;
                        // True only when the current user's UserID equals the exam's
                        // PaperSelectUserID.
                        isSelector = OAuthUserInfo.MyUser.UserID.Equals(userID);
                        break;
                    }
                }

                // Only Finish uses isSelector: a finished exam whose PaperSelectUserID equals the
                // current UserID gives true, any other user gets false, and every other status
                // enables the button.
                switch (regStatus)
                {
                    case ExamStatus.None:
                        return true;
                    case ExamStatus.Ready:
                        return true;
                    case ExamStatus.Start:
                        return true;
                    case ExamStatus.Finish:
                        return isSelector;

                    default:
                        return true;
                }
            }
            else
            {
                // A null values array, or values not yet resolved, leave the button enabled.
                return true;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }



    //隐藏按钮转换器
    public class ButtonHiddenConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {

                // Equals on a string compares text, so a bound string equal to this name or to
                // Guid.Empty's string form hides the button. A value that is not a string never
                // matches either.
                if (value.Equals("平均数评卷系统") || value.Equals(Guid.Empty.ToString()))
                {
                    return Visibility.Collapsed;
                }


                // The parameter's content is ignored: any non-null ConverterParameter switches to
                // the permission check, otherwise a non-null value simply gives Visible.
                if (parameter != null)
                {
                    return GetVisibility();
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns Visible at the first grant it finds, and Collapsed when the user has no
        /// permission list or no check passes.
        /// </summary>
        public Visibility GetVisibility()
        {
            var myUser = OAuthUserInfo.MyUser;//获取当前用户对象

            var permissions = OAuthUserInfo.MyUser.PID;//获取权限列表

            if (permissions != null)
            {

                //获取一个人是否是教师
                permissions = permissions.Where(p => p.SchoolID == OAuthUserInfo.MyUser.SchoolID).ToList();
                // One Teacher entry at this school is enough; a teacher may hold several.
                var teacher = permissions.Where(p => p.UserGroup == UserGroup.Teacher).FirstOrDefault();

                if (teacher != null)
                {
                    return Visibility.Visible;
                }

                if (permissions != null)
                {
                    //遍历当前考试列表
                    for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                    {
                        // SingleOrDefault throws InvalidOperationException when more than one item
                        // matches, here and in the lookups for the exam user and permission
                        // entries below.
                        var exam = OAuthUserInfo.O_Course[i].exam.Where(p => p.SSID == myUser.SSID).SingleOrDefault();
                        if (exam != null)
                        {
                            var examUser = exam.user.Where(p => p.UserID == myUser.UserID).SingleOrDefault();
                            if (examUser != null)
                            {
                                // A permission entry whose ClassID equals the course's ClassID is
                                // enough, as long as the user is listed on that exam.
                                var classPermission = permissions.Where(p => p.ClassID == OAuthUserInfo.O_Course[i].ClassID).SingleOrDefault();
                                if (classPermission != null)
                                {
                                    return Visibility.Visible;
                                }
                                // The exam ID is compared with the same ClassID field, so an entry
                                // holding this exam's ID there also makes the button visible.
                                var examPermission = permissions.Where(p => p.ClassID == exam.ID).SingleOrDefault();
                                if (examPermission != null)
                                {
                                    return Visibility.Visible;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when there is no teacher entry and no course gives a matching exam, exam
            // user and permission entry together.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();

        }
    }
}
