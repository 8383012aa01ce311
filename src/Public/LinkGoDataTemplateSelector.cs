/*
 * Two WPF binding helpers for user display. The template selector shows UserSchoolList items with
 * a school-history template and anything else with a default one. The converter turns a User into
 * a name brush by reading only that user's permission entries for the logged-in user's school:
 * purple for a school admin, then blue or green from the first matching course, otherwise black.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;
using TelroNor.OAuth;
using TransCommand;
namespace TelroNor.Public
{
    public class SchoolHistoryTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The resource dictionary is loaded from the pack URI again on every call; a missing
            // key makes the as-cast return null.
            ResourceDictionary r = new ResourceDictionary { Source = new Uri("/TelroNor;component/Resources.xaml", UriKind.RelativeOrAbsolute) };
            if (item != null && item is UserSchoolList)
            {
                return r["SchoolHistoryTemplateKey"] as DataTemplate;
            }
            else
            {
                return r["DefaultHistoryTemplateKey"] as DataTemplate;
            }
        }
    }

    public class UserNickNameConvert : IValueConverter
    {
        
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                User user = value as User;
                var permissions = user.PID;
                if (permissions != null)
                {
                    // Permissions from other schools are dropped; SingleOrDefault throws if more
                    // than one Admin entry remains.
                    permissions = permissions.Where(p => p.SchoolID == OAuthUserInfo.MyUser.SchoolID).ToList();
                    #region 学校管理员
                    var schoolAdmin = permissions.Where(p => p.UserGroup == UserGroup.Admin).SingleOrDefault();
                    if (schoolAdmin != null)
                    {
                        return new SolidColorBrush(Colors.Purple);
                    }
                    #endregion

                    #region 班级管理员
                    if(permissions!=null)
                    for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                    {
                        // For each course, look for the exam with this user's SSID that also lists
                        // the user; the first course meeting this returns a colour, later courses
                        // are not checked.
                        var exam=OAuthUserInfo.O_Course[i].exam.Where(p=>p.SSID==user.SSID).SingleOrDefault();
                        if (exam != null)
                        {
                            var myuser = exam.user.Where(p => p.UserID == user.UserID).SingleOrDefault();
                            if (myuser != null)
                            {
                                // The class check comes before the exam check, so an entry for the
                                // course's class yields blue even if green would also match.
                                var classAdmin = permissions.Where(p => p.ClassID == OAuthUserInfo.O_Course[i].ClassID).SingleOrDefault();
                                if (classAdmin != null)
                                {
                                    return new SolidColorBrush(Colors.Blue);
                                }
                                // Green means a permission whose ClassID equals the exam's ID.
                                var examAdmin = permissions.Where(p => p.ClassID == exam.ID).SingleOrDefault();
                                if (examAdmin != null)
                                {
                                    return new SolidColorBrush(Colors.Green);
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            //普通黑色
            return new SolidColorBrush(Colors.Black);
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must be one-way; writing back throws.
            throw new NotSupportedException();
        }
    }
}
