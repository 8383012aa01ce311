/*
 * Provides the school settings window, which works with the server through socket commands built
 * from the current user or school. On load it registers itself and binds to the current school,
 * and each list, once loaded, requests its own data: the blacklist or user permissions. Save sends
 * an UpdateSchool command built from a copy of the current school plus the form's interval and
 * announcement. Context menus send blacklist removal and role change commands for the selected
 * row. A logo goes from file picker to the ImageDealer crop event, which stores CurBitMap and
 * enables upload, then a PNG POST, and finally the returned path is stored and the school info is
 * sent again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// SchoolSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolSetting
    {
        /// <summary>
        /// Holds the latest cropped image from ImageDealer_OnCutImaging, and UploadButton_Click
        /// encodes it. It is null until a crop arrives, and the upload button stays disabled until
        /// then.
        /// </summary>
        BitmapSource CurBitMap;
        /// <summary>
        /// 构造函数
        /// </summary>
        public SchoolSetting()
        {
            InitializeComponent();
            Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            ShowIconOnTitleBar = false;
            Loaded += SchoolSetting_Loaded;
            Closed += SchoolSetting_Closed;
            // The requests are sent from each list's Loaded event, so data is asked for only once
            // that list exists.
            lvBlackList.Loaded += lvBlackList_Loaded;
            lvPermissionManager.Loaded += lvPermissionManager_Loaded;
        }

        void lvBlackList_Loaded(object sender, RoutedEventArgs e)
        {
            byte[] buffer = MyClientSocket.CreateCommand(UserCommand.GetSchoolBlackList,OAuthUserInfo.MyUser);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }
        void lvPermissionManager_Loaded(object sender, RoutedEventArgs e)
        {
            byte[] buffer = MyClientSocket.CreateCommand(UserCommand.GetSchoolUserPermission, OAuthUserInfo.MyUser);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// 当窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SchoolSetting_Closed(object sender, EventArgs e)
        {
            // Removes the entry under the same type-name key that SchoolSetting_Loaded added.
            PublicProperty.GlobalWindows.Remove(GetType().Name);
        }
        /// <summary>
        /// 当窗口加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SchoolSetting_Loaded(object sender, RoutedEventArgs e)
        {
            // 窗口加载完毕
            PublicProperty.GlobalWindows.Add(GetType().Name, this);
            // Bindings in the window read the current school directly.
            DataContext = OAuthUserInfo.CurrentSchool;
            ImageDealer.Visibility = Visibility.Hidden;
            UploadButton.IsEnabled = false;
        }
        /// <summary>
        /// 发送学校信息
        /// </summary>
        public void SendSchoolInfo()
        {
            // The JSON round trip produces a separate School object, so the edits below do not
            // change OAuthUserInfo.CurrentSchool itself.
            School schoolInfo = JsonConvert.DeserializeObject<School>(JsonConvert.SerializeObject(OAuthUserInfo.CurrentSchool));
            // Convert.ToInt32 rounds a fractional value to the nearest integer, with halves going
            // to even, so 2.5 becomes 2.
            schoolInfo.SendTimeInterval = Convert.ToInt32(numericSendTimeInterval.Value);
            schoolInfo.Announcement = txtAnnouncement.Text;
            byte[] buffer = MyClientSocket.CreateCommand(UserCommand.UpdateSchool, schoolInfo);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SendSchoolInfo();
            // The window closes right after sending and does not wait for any reply.
            Close(); 
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close(); 
        }
        /// <summary>
        /// 删除黑名单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvBlackListContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The row acted on is the list's current selection.
            SchoolBlackUser blackUser = lvBlackList.SelectedValue as SchoolBlackUser;
            byte[] buffer = MyClientSocket.CreateCommand(UserCommand.RemoveSchoolBlackUser, blackUser);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// 撤消权限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvPermissionManagerContextMenu_Click(object sender, RoutedEventArgs e)
        {
            SchoolUserPermission sup = lvPermissionManager.SelectedValue as SchoolUserPermission;
            // With no permission row selected, nothing is sent.
            if (sup == null)
                return;
            User u = sup.user;
            // The role change names the user together with the group and class taken from the
            // selected permission entry.
            PromoteRole pr = new PromoteRole();
            pr.UserID = u.UserID;
            pr.Group = sup.sgp.UserGroup;
            pr.ClassID = sup.sgp.ClassID;
            byte[] buffer = MyClientSocket.CreateCommand(UserCommand.ChangelAssistant, pr);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// 上传Logo到服务器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled for the whole await, so a second upload cannot start.
            UploadButton.IsEnabled = false;
            UploadButton.Content = "上传中";
            byte[] logoBytes = PublicFunction.ConvertImageToByteArray(CurBitMap, ImageFormat.Png);
            string res = await OAuthFunc.PostObject(URLConfig.Dic_URL["unhandler"], "POST", logoBytes);
            // The server replies with the stored logo path. An empty reply, or "UploadError",
            // leaves the button disabled and labelled "上传中".
            if (!string.IsNullOrWhiteSpace(res) && !res.Equals("UploadError"))
            {
                // LogoPath is set before SendSchoolInfo, so the copy it sends carries the new
                // path.
                OAuthUserInfo.CurrentSchool.LogoPath = res;
                UploadButton.Content = "刷新显示";
                UploadButton.IsEnabled = true;
                SendSchoolInfo();
                e.Handled = true;
            }
        }

        private void btnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "图像 (*.png,*.jpg,*.jpeg,*.bmp,*.tiff)| *.png;*.jpg;*.jpeg;*.bmp;*.tiff";
             var result = dialog.ShowDialog();
             // ShowDialog returns a nullable bool, and only a true result (OK) loads the file,
             // while cancel or null is treated as false.
             if (result.HasValue ? result.Value : false)
             {
                 ImageDealer.BitSource = new BitmapImage(new Uri(dialog.FileName));
            }
        }

        private void ImageDealer_OnCutImaging(object sender, RoutedEventArgs e)
        {
            // The check compares exact types, so only a plain RoutedEventArgs is handled and
            // arguments of derived types are ignored.
            if (e != null && e.GetType() == typeof(RoutedEventArgs))
            {
                // The cropped bitmap arrives in OriginalSource. A null value hides the dealer and
                // leaves the upload button as it was.
                CurBitMap = (BitmapSource)e.OriginalSource;
                if (CurBitMap == null)
                {
                    ImageDealer.Visibility = Visibility.Hidden;
                }
                else
                {
                    ImageDealer.Visibility = Visibility.Visible;
                    // A non-null crop is previewed in img72 and makes the upload available.
                    img72.Source = CurBitMap;
                    UploadButton.IsEnabled = true;
                }
            }
        }
    }
}
