/*
 * Static helpers for a WPF client: they move the database path under My Documents on Vista and
 * later, query an update service and map its reply to a code, check the shared window dictionaries
 * for an open window, and keep the school and exam user lists and the window title in step with
 * the current school. They also search the visual and logical trees for controls of a given type,
 * and convert images between BitmapImage, BitmapSource, System.Drawing.Bitmap and byte arrays.
 * Every member is static and reads or changes state held in PublicProperty and
 * OAuth.OAuthUserInfo, so callers must have loaded that state first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Interop;
using TelroNor.Other;

namespace TelroNor.Other
{
    /// <summary>
    /// Holds no instance state; every helper acts on its arguments or on the static PublicProperty
    /// and OAuth.OAuthUserInfo data.
    /// </summary>
    public class PublicFunction
    {
        /// <summary>
        /// Frees a GDI object handle; BitmapToBitmapSource calls it to release the HBITMAP made by
        /// GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Vista及以上平台将数据库路径改到My Documents
        /// </summary>
        public static string GetDBPath(string dbpath)
        {
            // Vista is Windows version 6.0, so any later Windows compares greater than or equal to
            // it.
            Version vista = new Version(6, 0);
            //如果不低于Vista则修改数据库存储路径到My Documents
            if (Environment.OSVersion.Version.CompareTo(vista) >= 0)
            {
                // Substring(3) drops a drive prefix such as "D:\", so "D:\db\a.mdb" becomes My
                // Documents plus the fixed subfolder plus "db\a.mdb"; a path shorter than three
                // characters throws here.
                dbpath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\琼记\" + dbpath.Substring(3);
            }
            return dbpath;
        }

        /// <summary>
        /// 更新程序
        /// </summary>
        public static int UpdateApplication(bool isClose)
        {
            // The running assembly's version is sent to the update service, whose reply decides
            // the return code.
            Version TempVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            string updateInfo = TempVersion.ToString();
            UpdateFunc.Update u = new UpdateFunc.Update();
            updateInfo = u.CheckUpdate(updateInfo);
            // An empty reply means no update and returns 0.
            if (!updateInfo.Equals(""))
            {                
                // RemoveEmptyEntries drops empty fields, so in "a||force" the "force" moves to
                // index 1, the length check fails and the method returns 2.
                string[] updateFields = updateInfo.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (updateFields.Length > 2)
                {
                    // A third field of exactly "force" returns 1 without creating the cache
                    // folder; for example "1.2|notes|force" gives 1.
                    if (updateFields[2].Equals("force"))
                    {
                        return 1;
                    }
                }
                
                // Any other non-empty reply makes sure the Update.cache folder exists under the
                // startup path and returns 2.
                string path = PublicProperty.WelvidexStartupPath + "\\Update.cache";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);                  
                }
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Starts the process and returns at once without waiting for it or reading its exit code.
        /// </summary>
        public static void RunExec(string FileName, string args)
        {
            //使用ProcessStartInfo类
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(FileName);
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;//设置启动动作
            startInfo.Arguments = args;//设置启动参数
            //启动
            System.Diagnostics.Process.Start(startInfo);
        }

        /// <summary>
        /// 判断窗口是否已经打开
        /// </summary>
        public static bool GlobalWindowIsExists(string WindowName)
        {
            // When no key matches, SingleOrDefault yields the default pair whose Value is null, so
            // the result is false; a matching key whose Value is null also reads as false.
            if (PublicProperty.GlobalWindows.SingleOrDefault(p => p.Key == WindowName).Value != null)
            {
                return true;
            }
            return false;
        }

        public static bool ChatWindowIsExists(string WindowName)
        {
            if (PublicProperty.UserChatWindows.SingleOrDefault(p => p.Key == WindowName).Value != null)
            {
                return true;
            }
            return false;
        }

        public static bool UserInfoWindowIsExists(string WindowName)
        {
            if (PublicProperty.UserInfoWindows.SingleOrDefault(p => p.Key == WindowName).Value != null)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// The online count adds the users of every exam in every course to the school's own users,
        /// so a user listed in two exams counts twice; exams with 3 and 2 users plus 5 school users
        /// give 10.
        /// </summary>
        public static void UpdateSchoolUserCount(SchoolMain sm)
        {
           
            List<TelroNor.OAuth.O_Course> TempOcourse = OAuth.OAuthUserInfo.O_Course.ToList();
            int count = 0;
            TempOcourse.ForEach(p => p.exam.ToList().ForEach(e => count += e.user.Count));
            OAuth.OAuthUserInfo.CurrentSchool.OnlineUserCount = (count + OAuth.OAuthUserInfo.CurrentSchool.users.Count);
            // The title shows school name, SID in brackets, online count and shared count, in that
            // order.
            string TempTitle = string.Format("{0}({1}) 在线人数：{2} 分享总数：{3}", OAuth.OAuthUserInfo.CurrentSchool.SchoolName, OAuth.OAuthUserInfo.CurrentSchool.SID, OAuth.OAuthUserInfo.CurrentSchool.OnlineUserCount, OAuth.OAuthUserInfo.CurrentSchool.SharedCount);
            sm.Title = TempTitle;
        }

        /// <summary>
        /// 成员上下线后，刷新课程下各考试名单的在线标记
        /// </summary>
        public static void CourseListLocalStatusHandle(SchoolMain sm, System.Collections.ObjectModel.ObservableCollection<OAuth.O_Course> courses)
        {
            // The exam lists hold their own User objects; each takes the online mark of the same
            // user in the school's list, and the views showing the list are redrawn. The school's
            // list, whose Users do not notify, is redrawn as well.
            foreach (OAuth.O_Course course in courses)
            {
                if (course.exam == null)
                    continue;
                foreach (OAuth.O_Examination exam in course.exam)
                {
                    if (exam.user == null)
                        continue;
                    foreach (TransCommand.User u in exam.user)
                    {
                        // Users are matched by UserID and the first match wins; exam users with no
                        // match in the school list keep their current status.
                        TransCommand.User su = OAuth.OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == u.UserID).FirstOrDefault();
                        if (su != null)
                        {
                            u.UserLocalStatus = su.UserLocalStatus;
                            u.UserStatus = su.UserStatus;
                        }
                    }
                    System.Windows.Data.CollectionViewSource.GetDefaultView(exam.user).Refresh();
                }
            }
            System.Windows.Data.CollectionViewSource.GetDefaultView(OAuth.OAuthUserInfo.CurrentSchool.users).Refresh();
        }

        /// <summary>
        /// 表格右键菜单中标记用户所选的课程
        /// </summary>
        public static void GridMarkChangeByUserSelect(SchoolMain sm, MenuItem menu)
        {
            // Picking a course entry checks it and clears the mark on the other entries.
            menu.IsCheckable = true;
            menu.Click += delegate
            {
                foreach (object item in sm.grid.ContextMenu.Items)
                {
                    // Entries that are not MenuItems or are not checkable are left unchanged; the
                    // comparison is by reference, so only the clicked entry stays checked.
                    MenuItem other = item as MenuItem;
                    if (other != null && other.IsCheckable)
                        other.IsChecked = other == menu;
                }
            };
        }

        /// <summary>
        /// 好友列表
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<TransCommand.UserFriend> GetFriends()
        {
            // The new collection copies the list's references: adding or removing here does not
            // change lFirend, but the UserFriend objects are shared.
            return new System.Collections.ObjectModel.ObservableCollection<TransCommand.UserFriend>(OAuth.OAuthUserInfo.lFirend);
        }

        public static void DeleteUserTreeViewItem(string UserID)
        {
            // Nothing is removed, not even from the exam lists, while the school user list is
            // null.
            if (OAuth.OAuthUserInfo.CurrentSchool.users != null)
            {
                // SingleOrDefault throws if the school list holds the same UserID more than once.
                TransCommand.User TempTreeViewUser = OAuth.OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == UserID).SingleOrDefault();

                //删除学校树列表
                if(TempTreeViewUser != null)
                {
                    OAuth.OAuthUserInfo.CurrentSchool.users.Remove(TempTreeViewUser);
                }                          
            
                //删除考场树列表
                if (OAuth.OAuthUserInfo.O_Course != null)
                {
                    // Each course's exams are scanned, so the user is removed from every exam list
                    // that contains them; null exam or user lists are skipped.
                    for (int i = 0; i < OAuth.OAuthUserInfo.O_Course.Count;i++)
                    {
                        if (OAuth.OAuthUserInfo.O_Course[i].exam != null)
                        {
                            for (int d = 0; d < OAuth.OAuthUserInfo.O_Course[i].exam.Count; d++)
                            {
                                if (OAuth.OAuthUserInfo.O_Course[i].exam[d].user != null)
                                {
                                    TransCommand.User TempUser = OAuth.OAuthUserInfo.O_Course[i].exam[d].user.Where(p => p.UserID == UserID).SingleOrDefault();
                                    if (TempUser != null)
                                    {
                                        OAuth.OAuthUserInfo.O_Course[i].exam[d].user.Remove(TempUser);
                                    }
                                }                                                    
                            }                        
                        }  
                    }               
                }                               
            }
        }
        /// <summary>     
        /// 广度优先查找窗口         
        /// </summary>       
        /// <typeparam name="T">FrameworkElement</typeparam>       
        /// <param name="obj">依赖对象</param>     
        /// <param name="name">控件名称</param>      
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();
            // Each child is checked before its own descendants are searched, and only then does
            // the loop move to the next sibling, so matches come back in that order.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                // A null or empty name matches every element of type T; otherwise Name must match
                // exactly.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child, name));
            }
            return childList;
        }
        /// <summary>
        /// Only direct logical children are examined, with no recursion into deeper levels.
        /// </summary>
        public static List<T> GetChilds<T>(DependencyObject obj) where T : FrameworkElement
        {
            System.Collections.IEnumerable children = LogicalTreeHelper.GetChildren(obj);
            List<T> list = new List<T>();
            foreach (object child in children)
            {
                if (child is T)
                {
                    list.Add((T)child);
                }
            }

            return list;
        }

        /// <summary>
        /// 判断是否是整数
        /// </summary>
        public static bool isNumberic(string _string)
        {
            // Null or empty input is not a number; there is no sign or separator, so "12" passes
            // while "-5" and "1.5" fail.
            if (string.IsNullOrEmpty(_string)) return false;
            foreach (Char c in _string)
            {
                // Char.IsDigit also accepts Unicode decimal digits other than 0 to 9.
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;

        }

        /// <summary>
        /// 将BitmapImage转换为二进制字节流
        /// </summary>
        /// <param name="bmp">bitmap图片</param>
        /// <returns>bate流</returns>
        public static byte[] BitmapImageToByteArray(BitmapImage bmp)
        {
            byte[] byteArray = null;
            try
            {
                // Only images built from a stream carry StreamSource; one loaded from a UriSource
                // gives null here and the method returns null.
                Stream stream = bmp.StreamSource;
                if (stream != null && stream.Length > 0)
                {
                    //设置当前位置
                    stream.Position = 0;
                    using (BinaryReader br = new BinaryReader(stream))
                    {
                        byteArray = br.ReadBytes((int)stream.Length);
                    }
                }
            }
            catch
            {
            }
            // Any exception while reading is swallowed, so callers see null both for failure and
            // for no stream.
            return byteArray;
        }

        /// <summary>
        /// 将二进制数据转换为BitmapImage
        /// </summary>
        /// <param name="byteArray">二进制数据</param>
        /// <returns>bitmap图片</returns>
        public static BitmapImage ByteArrayToBitmapImage(byte[] byteArray)
        {
            BitmapImage bmp = null;
            try
            {
                bmp = new BitmapImage();
                bmp.BeginInit();
                // A null array makes the MemoryStream constructor throw, which the catch turns
                // into a null result.
                bmp.StreamSource = new MemoryStream(byteArray);
                bmp.EndInit();
            }
            catch
            {
                bmp = null;
            }
            return bmp;
        }

        public static ImageSource BitmapFromUri(Uri source)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = source;
            // OnLoad reads the whole image during EndInit, so the source file is not kept open
            // afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            return bitmap;
        }

        

        public static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a GDI handle that the finally block frees whether conversion
            // succeeds or fails.
            var bitmapData = bitmap.GetHbitmap();

            try
            {
                var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    bitmapData,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                return source;
            }
            catch (Exception)
            {

                // A failed conversion returns null instead of throwing.
                return null;
            }
            finally
            {
                DeleteObject(bitmapData);
            }
        }

        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // RawFormat keeps the bitmap's original encoding in the stream.
                bitmap.Save(memoryStream, bitmap.RawFormat);

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                // OnLoad is needed because the stream is disposed when the using block ends; the
                // image must hold its pixels before then.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, so it can be passed to other threads.
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }

        //将bitmapsource 转为byte[]

        public static byte[] ConvertImageToByteArray(BitmapSource imageToConvert, TelroNor.Other.ImageFormat formatOfImage)
        {
            try
            {
                byte[] ReturnImageArray;

                using (MemoryStream ms = new MemoryStream())
                {
                    // Save is an extension taking TelroNor.Other.ImageFormat, not the
                    // System.Drawing.Imaging type of the same name.
                    imageToConvert.Save(ms, formatOfImage);
                    ReturnImageArray = ms.ToArray();
                }
                return ReturnImageArray;
            }
            catch (Exception)
            {

                // Any exception is rethrown with its original stack trace.
                throw;
            }
        }

        //bitmapsource 转bit[]流
        public static byte[] ReadImageMemory(BitmapSource bitmapSource)
        {
            // Always encodes as a single JPEG frame, whatever the source format.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            MemoryStream stream = new MemoryStream();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(stream);
            // ToArray returns only the written length, not the unused end of the internal buffer.
            byte[] EncodedArray = stream.ToArray();
            stream.Close();
            return EncodedArray;
        }

        //bitmapsource 转bitmapimage
        public static BitmapImage BitmapSourceConvertBitmapImage(BitmapSource bitmapSource)
        {
            // Encodes as a single PNG frame, whose compression is lossless.
            var encoder = new PngBitmapEncoder();
            var memoryStream = new MemoryStream();
            var bitmapImage = new BitmapImage();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            encoder.Save(memoryStream);

            bitmapImage.BeginInit();
            // The new MemoryStream wraps the encoder's byte array, so closing memoryStream below
            // does not take that data away from the image.
            bitmapImage.StreamSource = new MemoryStream(memoryStream.GetBuffer());
            // DelayCreation defers decoding until the image is first used.
            bitmapImage.CreateOptions = BitmapCreateOptions.DelayCreation;
            bitmapImage.EndInit();

            memoryStream.Close();

            return bitmapImage;
        }
    }

}
