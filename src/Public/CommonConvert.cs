/*
 * WPF one-way converters that turn bound data into display text or images. An area id becomes a
 * "province city county" string built by walking parent ids up the area table. A user's or a
 * school's picture field becomes a downloaded bitmap, or a bundled default picture. An exam
 * status, together with an exam id and a user id, becomes a pack URI for a status icon. The area
 * and exam converters read shared application state on every call: the configuration database
 * helper and the signed-in user's course list.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using TransCommand;

namespace TelroNor.Public
{
    /// <summary>
    /// 通过id获取地区名称
    /// </summary>
    public class AreasConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return string.Empty;
            //获取全部地区
            var SourceDataAreas = Other.PublicProperty.ConfigDBHelper.ExecuteDataSet(TransCommand.SQlLText.GetAllAreas, CommandType.Text).Tables[0].AsEnumerable().ToList();
            var id = System.Convert.ToInt32(value);
            //查询地区的关联
            var County = SourceDataAreas.Where(p => System.Convert.ToInt32(p["Area_ID"]) == id).Select(p => new Model.Areas { Area_ID = System.Convert.ToInt32(p["Area_ID"]), Parent_ID = System.Convert.ToInt32(p["Parent_ID"]), Area_Name = p["Area_Name"].ToString() }).SingleOrDefault();
            if (County == null) return string.Empty;
            var City = SourceDataAreas.Where(p => System.Convert.ToInt32(p["Area_ID"]) == System.Convert.ToInt32(County.Parent_ID)).Select(p => new Model.Areas { Area_ID = System.Convert.ToInt32(p["Area_ID"]), Parent_ID = System.Convert.ToInt32(p["Parent_ID"]), Area_Name = p["Area_Name"].ToString() }).SingleOrDefault();
            // The city's Parent_ID leads to the province, giving three levels; the province's own
            // Parent_ID is not read.
            var Province = SourceDataAreas.Where(p => System.Convert.ToInt32(p["Area_ID"]) == System.Convert.ToInt32(City.Parent_ID)).Select(p => new Model.Areas { Area_ID = System.Convert.ToInt32(p["Area_ID"]), Area_Name = p["Area_Name"].ToString() }).SingleOrDefault();

            //返回结果
            var result = string.Format(" {0} {1} {2} ", Province.Area_Name, City.Area_Name, County.Area_Name);
            // Padded with a space at each end, e.g. areas A, B, C give " A B C ".
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 将用户信息对象转换为用户头像
    /// </summary>
    public class UserHeadConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // HeadPic holds JSON that is deserialized into ImagePathInfo; its HeadPic_32 URL
                // is the picture that gets fetched.
                var user = value as User;
                if (!string.IsNullOrWhiteSpace(user.HeadPic))
                {
                    var headpicImage = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.ImagePathInfo>(user.HeadPic.ToString());
                    // DownloadData blocks the caller until all the bytes arrive, so the binding
                    // waits for the network.
                    System.Net.WebClient client = new System.Net.WebClient();
                    BitmapImage image = null;
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(client.DownloadData(headpicImage.HeadPic_32)))
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad makes EndInit read the whole stream at once, so the image stays
                        // usable after the using block disposes the stream.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                    }
                    return image;
                }
                else if (user.Sex != true)
                {
                    // Any Sex value other than true gets the female default picture; only true
                    // reaches the male default below.
                    return Other.PublicFunction.BitmapToBitmapImage(Properties.Resources.defalutHead_woman45);
                }
                else
                {
                    return Other.PublicFunction.BitmapToBitmapImage(Properties.Resources.defalutHead_man45);
                }
            }
            else
            {
                // A null binding value falls back to the male default picture.
                return Other.PublicFunction.BitmapToBitmapImage(Properties.Resources.defalutHead_man45);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 将学校Header转换为图片
    /// </summary>
    public class SchoolIconConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any non-blank text is taken as ImagePathInfo JSON, and its HeadPic_32 URL is
                // downloaded the same way as the user head picture; blank or null input gives the
                // bundled logo.
                if (!string.IsNullOrWhiteSpace(value.ToString()))
                {
                    var headpicImage = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.ImagePathInfo>(value.ToString());
                    System.Net.WebClient client = new System.Net.WebClient();
                    BitmapImage image = null;
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(client.DownloadData(headpicImage.HeadPic_32)))
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = stream;
                        image.EndInit();
                    }
                    return image;
                }
                else
                {
                    return Other.PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
                }
            }
            else
            {
                return Other.PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 根据作业状态和用户眼睛选择是否显示状态
    /// </summary>
    public class ListViewExamStatusConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least three values: the status, the exam id and a user id. An unset
            // status, meaning the binding is not resolved yet, skips to the closed icon at the
            // end.
            if (values != null && values.Length > 2 && values[0] != DependencyProperty.UnsetValue)
            {
                // The cast throws if values[0] is not an ExamStatus.
                var status = (ExamStatus)values[0];
                var examID = values[1].ToString();
                var userOpenExam = false;

                // Searches each course's exams for this id and stops at the first course that has
                // it; if no course has it, userOpenExam stays false.
                for (int i = 0; i < TelroNor.OAuth.OAuthUserInfo.O_Course.Count; i++)
                {
                    var exam = TelroNor.OAuth.OAuthUserInfo.O_Course[i].exam.Where(p => p.ID == examID).FirstOrDefault();
                    if (exam != null)
                    {
                        var index = TelroNor.OAuth.OAuthUserInfo.O_Course[i].exam.IndexOf(exam);
                        var userID = TelroNor.OAuth.OAuthUserInfo.O_Course[i].exam[index].PaperSelectUserID;
                        // object.Equals on the boxed binding value needs both the same type and
                        // the same value, e.g. the string "5" never equals the int 5.
                        userOpenExam = values[2].Equals(userID);
                        break;
                    }
                }

                // UnOpen and Ok ignore the user. IsOpen and AllowReopen show the open icon only to
                // the user who selected the paper; other users see the closed icon or the no-open
                // icon respectively.
                switch (status)
                {
                    case ExamStatus.UnOpen:
                        return "pack://application:,,,/Resources/icon_close.png";
                    case ExamStatus.IsOpen:
                        if (userOpenExam)
                        {
                            return "pack://application:,,,/Resources/icon_open.png";
                        }
                        else
                        {
                            return "pack://application:,,,/Resources/icon_close.png";
                        }
                    case ExamStatus.AllowReopen:
                        if (userOpenExam)
                        {
                            return "pack://application:,,,/Resources/icon_open.png";
                        }
                        else
                        {
                            return "pack://application:,,,/Resources/icon_no_open.png";
                        }
                    case ExamStatus.Ok:
                        return "pack://application:,,,/Resources/icon_chk_1.png";
                    default:
                        break;
                }
            }
            // Any other status, fewer than three values or an unset status ends here with the
            // closed icon.
            return "pack://application:,,,/Resources/icon_close.png";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
