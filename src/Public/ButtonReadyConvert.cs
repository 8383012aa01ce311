/*
 * Turns an exam's status and ID, bound together in WPF, into a button label whose wording depends
 * on whether the logged-in user selects that exam's paper. Convert scans the courses in
 * OAuthUserInfo.O_Course for the exam, compares its PaperSelectUserID with
 * OAuthUserInfo.MyUser.UserID, then maps the status to a label. GetText and GetTextGoOn run the
 * same permission check over the user's PID entries for the current school and differ only in the
 * label they return when it passes. All three read the shared static OAuthUserInfo state, so that
 * state must be filled before any binding is evaluated. ConvertBack throws, so the converter only
 * works one way.
 */
using TelroNor.OAuth;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using TelroNor.Model;
using System.Net.Http;
using TelroNor.Public;
using TelroNor.Common;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using TransCommand;

namespace TelroNor.Public
{
    public class ButtonReadyConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two bound values, or values not yet resolved, skip the lookup and yield the
            // default label.
            if (values != null && values.Length > 1 && values[0] is ExamStatus && values[1] != null)
            {
                var status = (ExamStatus)values[0];
                var examID = values[1].ToString();
                var isOK = false; //是否出卷人

                // The loop stops at the first course whose exam list holds the ID; if no course
                // does, isOK stays false and the labels for other users are used.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    var courseExams = OAuthUserInfo.O_Course[i].exam;
                    var exam = courseExams.Where(p => p.ID == examID).FirstOrDefault(); //当前正在操作的考试
                    if (exam != null)
                    {
                        int index = OAuthUserInfo.O_Course[i].exam.IndexOf(exam); //是当前的哪个考试
                        var selectUserID = OAuthUserInfo.O_Course[i].exam[index].PaperSelectUserID; //获得当前正在操作考试的考卷选择者ID

                        isOK = (OAuthUserInfo.MyUser.UserID.Equals(selectUserID));
                        break;
                    }
                }

                // Statuses other than the four listed fall through to the default label below; for
                // example 已开考 gives 查看详情 to the paper selector and 已经开始考试 to anyone else.
                switch (status)
                {
                    case ExamStatus.待开考: if (!isOK) return "未开始考试"; else return "出卷(进行中)"; break; //待开考的考试
                    case ExamStatus.等下考: case ExamStatus.正开考: if (!isOK) return "出卷进行中"; else return "出卷(进行中)"; break; //正开考和将开考的考试。不再区分等候开考和正开考
                    case ExamStatus.已开考: if (!isOK) return "已经开始考试"; else return "查看详情"; break; //已经开始考试的考试
                }
            }
            return "出卷进行中";
        }

        /// <summary>
        /// Returns 查看详情 when the user is a school administrator, or when some course holds an exam
        /// with the user's SSID that lists the user and the user has a PID entry for that course's
        /// ClassID; otherwise the given default comes back.
        /// </summary>
        public string GetTextGoOn(string delfaultText)
        {
            var currentUser = OAuthUserInfo.MyUser;
            var myUserIDList = currentUser.PID;
            if (myUserIDList != null)
            {
                // Only entries for the user's current school count; when none match, the result is
                // an empty list rather than null.
                myUserIDList = myUserIDList.Where(p => p.SchoolID == OAuthUserInfo.MyUser.SchoolID).ToList(); //获取登录用户的UserGroupID集合
                // SingleOrDefault throws if two or more entries are school administrators, and the
                // lookups below throw the same way on two or more matches.
                var schoolAdmin = myUserIDList.Where(p => p.UserGroup == UserGroup.校管理员).SingleOrDefault();//查询是否是校管理员
                if (schoolAdmin != null) //有校管理员权限
                {
                    return "查看详情";
                }
                if (myUserIDList != null)
                {
                    for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                    {
                        // Courses are checked in order and the first one that grants access
                        // returns; a course without an exam for the user's SSID is skipped.
                        var exam = OAuthUserInfo.O_Course[i].exam.Where(p => p.SSID == currentUser.SSID).SingleOrDefault();
                        if (exam != null)
                        {
                            var UserInExam = exam.user.Where(p => p.UserID == currentUser.UserID).SingleOrDefault();
                            if (UserInExam != null)
                            {
                                var listClassMaster = myUserIDList.Where(p => p.ClassID == OAuthUserInfo.O_Course[i].ClassID).SingleOrDefault();
                                if (listClassMaster != null)
                                {
                                    return "查看详情";
                                }
                                var listCourseMaster = myUserIDList.Where(p => p.ClassID == exam.ID).SingleOrDefault();
                                if (listCourseMaster != null)
                                {
                                    return "查看详情";
                                }
                            }
                        }

                    }
                }
            }
            return delfaultText;
        }

        /// <summary>
        /// Same check as GetTextGoOn, but success yields 出卷(进行中); a school administrator, for
        /// instance, gets that label whatever the courses hold.
        /// </summary>
        public string GetText(string delfaultText)
        {
            var currentUser = OAuthUserInfo.MyUser;
            var myUserIDList = currentUser.PID;
            if (myUserIDList != null)
            {
                myUserIDList = myUserIDList.Where(p => p.SchoolID == OAuthUserInfo.MyUser.SchoolID).ToList(); //获取登录用户的UserGroupID集合
                var schoolAdmin = myUserIDList.Where(p => p.UserGroup == UserGroup.校管理员).SingleOrDefault();//查询是否是校管理员
                if (schoolAdmin != null) //有校管理员权限
                {
                    return "出卷(进行中)";
                }
                if (myUserIDList != null)
                {
                    for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                    {
                        var exam = OAuthUserInfo.O_Course[i].exam.Where(p => p.SSID == currentUser.SSID).SingleOrDefault();
                        if (exam != null)
                        {
                            var UserInExam = exam.user.Where(p => p.UserID == currentUser.UserID).SingleOrDefault();
                            if (UserInExam != null)
                            {
                                var listClassMaster = myUserIDList.Where(p => p.ClassID == OAuthUserInfo.O_Course[i].ClassID).SingleOrDefault();
                                if (listClassMaster != null)
                                {
                                    return "出卷(进行中)";
                                }
                                var listCourseMaster = myUserIDList.Where(p => p.ClassID == exam.ID).SingleOrDefault();
                                if (listCourseMaster != null)
                                {
                                    return "出卷(进行中)";
                                }
                            }
                        }

                    }
                }
            }
            return delfaultText;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
