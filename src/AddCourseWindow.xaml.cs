/*
 * Creates a course from the name typed in. Save checks the name, locks itself and sends the
 * trimmed name with the user's school over the shared socket; AddCourseResultUpdate later turns
 * the message green and unlocks Save. While the window is open it sits in
 * PublicProperty.GlobalWindows under its type name: Loaded adds it and Closed removes it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using MahApps.Metro.Controls;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// AddCourseWindow.xaml 的交互逻辑: creates a course; the server answers with 发布班级详情,
    /// which reaches AddCourseResultUpdate.
    /// </summary>
    public partial class AddCourseWindow : MetroWindow
    {
        public AddCourseWindow()
        {
            this.InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;

            this.Loaded += AddCourseWindow_Loaded;
            this.Closed += AddCourseWindow_Closed;
        }

        private void AddCourseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The key is the type name, "AddCourseWindow", and the entry stays until the Closed
            // handler removes it.
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
        }

        private void AddCourseWindow_Closed(object sender, EventArgs e)
        {
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.txtMsg.Text = "";
            // Any failure message below shows in red; AddCourseResultUpdate switches the colour to
            // green on success.
            this.txtMsg.Foreground = new SolidColorBrush(Colors.Red);

            // A name of only spaces fails here too, so the Trim below never yields an empty course
            // name.
            if (string.IsNullOrWhiteSpace(this.txtCourseName.Text))
            {
                this.txtMsg.Text = "学科名称不能为空！";
                this.txtCourseName.Focus();
                return;
            }

            // Save stays disabled until the server's reply comes back.
            this.btnSave.IsEnabled = false;
            this.btnSave.Content = "正在保存...";
            Course course = new Course();
            course.ClassName = this.txtCourseName.Text.Trim();
            course.SchoolID = OAuthUserInfo.MyUser.SchoolID;

            byte[] buffer = MyClientSocket.CreateCommand<Course>(UserCommand.发布班级详情, course);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// 发布班级详情: shows the created course and lets Save be used again.
        /// </summary>
        public void AddCourseResultUpdate(O_Course oc, Course c)
        {
            this.txtMsg.Foreground = new SolidColorBrush(Colors.Green);
            // The name shown comes from the server's answer, not from the text box.
            this.txtMsg.Text = "学科“" + oc.ClassName + "”创建成功！";
            this.btnSave.Content = "保存";
            this.btnSave.IsEnabled = true;
        }
    }
}
