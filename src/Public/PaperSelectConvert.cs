/*
 * Converts an examination ID into a Visibility. It scans the courses in OAuthUserInfo.O_Course in
 * order, and at the first exam whose ID equals the value's string form it shows the element only
 * when that exam's PaperSelectUserID matches OAuthUserInfo.MyUser.UserID. A null value or no match
 * gives Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TelroNor.OAuth;

namespace TelroNor.Public
{
    public class PaperSelectConvert : IValueConverter
    {
        // Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                //查询个人搜藏试卷匹配考试
                IEnumerable<O_Examination> source = from p in OAuthUserInfo.O_Course[i].exam
                                                    where p.ID == value.ToString()
                                                    select p;
                O_Examination examination = source.FirstOrDefault<O_Examination>();
                if (examination != null)
                {
                    // IndexOf locates the object the query just returned, so exam[idx] is that
                    // same examination. A match in an earlier course ends the loop before later
                    // courses are checked.
                    int idx = OAuthUserInfo.O_Course[i].exam.IndexOf(examination);
                    string selectUserID = OAuthUserInfo.O_Course[i].exam[idx].PaperSelectUserID;
                    // Equals is called on the user's ID, so a null PaperSelectUserID compares
                    // false and the element is collapsed.
                    bool flag = OAuthUserInfo.MyUser.UserID.Equals(selectUserID);
                    return flag ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
