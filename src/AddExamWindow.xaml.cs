/*
 * Lets a user add an exam to a course, or view an existing exam read-only. On load, the course
 * combo box is filled from the user's permissions for the current school. School administrators
 * see every course. A non-administrator viewing an exam sees only that exam's course name, and
 * other users see the courses their permissions point to. Save checks the name and SSID, sends a
 * NEW_EXAM command over the shared client socket and disables itself until NetCallback or
 * AddExamResultUpdate reports the outcome and re-enables it. Four SSID handlers work together to
 * keep that box numeric.
 */
using MahApps.Metro.Controls;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// AddExamWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddExamWindow : MetroWindow
    {
        /// <summary>
        /// Course to preselect in the combo box; only the two-argument constructor sets it.
        /// </summary>
        O_Course oc;
        /// <summary>
        /// Exam being shown; when it is non-null the window opens in read-only edit mode.
        /// </summary>
        O_Examination Exam;

        public AddExamWindow()
        {
            this.InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);

            this.ShowIconOnTitleBar = false;

            this.Loaded += AddExamWindow_Loaded;
            this.Closed += AddExamWindow_Closed;
        }


        /// <summary>
        /// Opens the window with a course already chosen and, when exam is non-null, shows that
        /// exam without letting it be saved.
        /// </summary>
        public AddExamWindow(O_Course oc, O_Examination exam)
        {
            this.InitializeComponent();

            this.oc = oc;
            this.Exam = exam;

            this.Loaded += AddExamWindow_Loaded;
            this.Closed += AddExamWindow_Closed;
        }

        private void AddExamWindow_Closed(object sender, EventArgs e)
        {
            // Undoes the registration made on Loaded, using the same type-name key.
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        private void AddExamWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);

            List<SchoolGroupPermission> spList = OAuthUserInfo.MyUser.PID;

            // Only permissions for the user's current school count; entries for other schools are
            // dropped here.
            spList = spList.Where(p => p.SchoolID == OAuthUserInfo.MyUser.SchoolID).ToList();



            if (spList != null)
            {
                // SingleOrDefault expects at most one administrator entry for the school and
                // throws if there are more.
                SchoolGroupPermission sp = spList.Where(p => p.UserGroup == UserGroup.OP_ADMIN).SingleOrDefault();

                if (sp != null)
                {
                    this.cbCourseList.ItemsSource = OAuthUserInfo.O_Course;
                    this.cbCourseList.DisplayMemberPath = "ClassName";
                    this.cbCourseList.SelectedValuePath = "ClassID";
                    this.cbCourseList.SelectedValue = this.oc.ClassID;
                }
                else if (Exam != null)
                {
                    // A non-administrator viewing an exam gets the course name as a plain string
                    // item, so no SelectedValuePath binding applies to this list.
                    cbCourseList.Items.Add(oc.ClassName);
                    cbCourseList.SelectedIndex = 0;
                }
                else
                {
                    List<O_Course> ocList = new List<O_Course>();

                    foreach (var item in spList)
                    {
                        // Each remaining permission contributes the course whose ClassID matches
                        // its own; a permission with no matching course adds null to the list.
                        ocList.Add(OAuthUserInfo.O_Course.Where(p => p.ClassID == item.ClassID).SingleOrDefault());
                    }

                    this.cbCourseList.ItemsSource = ocList;
                    this.cbCourseList.DisplayMemberPath = "ClassName";
                    this.cbCourseList.SelectedValuePath = "ClassID";
                    this.cbCourseList.SelectedValue = this.oc.ClassID;
                }
            }
            else
            {
                cbCourseList.Items.Add(oc.ClassName);
                cbCourseList.SelectedIndex = 0;
            }

            // Edit mode hides Save and locks every input, so the window only displays the exam.
            if (Exam!=null)
            {
                this.Title = "编辑考试";
                this.btnSave.Visibility = Visibility.Collapsed;
                this.txtExamName.IsReadOnly = true;
                this.txtExamSSID.IsReadOnly = true;
                this.cbCourseList.IsEnabled = false;

                txtExamName.Text = Exam.ExaminationName;
                txtExamSSID.Text = Exam.SSID.ToString();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.txtMsg.Text = "";
            this.txtMsg.Foreground = new SolidColorBrush(Colors.Red);

            if (string.IsNullOrWhiteSpace(this.txtExamName.Text))
            {
                this.txtMsg.Text = "考试名称不能为空！";
                this.txtExamName.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(this.txtExamSSID.Text))
            {
                this.txtMsg.Text = "SSID为系统快速确认，请勿留空。通常为全班学生数！";
                this.txtExamSSID.Focus();
                return;
            }

            // The blank check above guarantees at least one character here; an entry such as 012
            // is refused.
            if (this.txtExamSSID.Text.Substring(0, 1).Equals("0"))
            {
                this.txtMsg.Text = "SSID禁止以0开头！";
                this.txtExamSSID.Focus();
                return;
            }

            // The typing and paste filters keep the text numeric, yet ten or more digits can still
            // be too large for an SSID.
            int ssid;
            if (!int.TryParse(this.txtExamSSID.Text, out ssid))
            {
                // int.MaxValue is 2147483647, so 2147483648 gets past the digit filters but fails
                // TryParse and ends up here.
                this.txtMsg.Text = "SSID过大！";
                this.txtExamSSID.Focus();
                return;
            }

            // Save stays disabled after sending; the server's reply turns it back on.
            this.btnSave.IsEnabled = false;
            this.btnSave.Content = "正在保存...";
            Examination newExam = new Examination();
            newExam.ExaminationName = this.txtExamName.Text.Trim();
            // ClassID comes through SelectedValuePath, while the school course ID needs the
            // selected O_Course object itself.
            newExam.ClassID = this.cbCourseList.SelectedValue.ToString();
            newExam.SchoolCourseID = (this.cbCourseList.SelectedItem as O_Course).ID;
            newExam.SchoolID = OAuthUserInfo.MyUser.SchoolID;
            newExam.SSID = ssid;

            byte[] buffer = MyClientSocket.CreateCommand<Examination>(UserCommand.NEW_EXAM, newExam);
            // The reply is not awaited; the outcome arrives later through one of the two public
            // methods below.
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);

        }

        /// <summary>
        /// 服务器未能添加考试: shows the server's reason as a failure and lets Save be used again.
        /// </summary>
        public void NetCallback(TelroNor.NetCallback callback)
        {
            this.txtMsg.Foreground = new SolidColorBrush(Colors.Red);
            this.txtMsg.Text = callback.Info;
            this.btnSave.Content = "保存";
            this.btnSave.IsEnabled = true;
        }

        /// <summary>
        /// 添加试卷返回: shows the saved exam and lets Save be used again.
        /// </summary>
        public void AddExamResultUpdate(Examination exam)
        {
            this.txtMsg.Foreground = new SolidColorBrush(Colors.Green);
            this.txtMsg.Text = "考试“" + exam.ExaminationName + "”保存成功！";
            this.btnSave.Content = "保存";
            this.btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Space arrives as a key press rather than as text input, so PreviewTextInput alone would
        /// let it through.
        /// </summary>
        private void txtExamSSID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Prevent Space
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void txtExamSSID_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks each typed fragment that PublicFunction.isNumberic rejects; other input goes
            // through unchanged.
            if (!PublicFunction.isNumberic(e.Text))
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        private void txtExamSSID_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste is cancelled unless it carries string data that passes the same numeric
            // check used for typing.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));

                if (!PublicFunction.isNumberic(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Last check after any change. Only the first recorded change is inspected. If the whole
        /// text no longer parses as a double, the inserted span is cut out and the caret goes back
        /// to where it began. For example, if 12 becomes 12x with the change at offset 2, parsing
        /// fails and Remove(2, 1) restores 12 with the caret at 2.
        /// </summary>
        private void txtExamSSID_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            var changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);

            int offset = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                double num = 0;
                if (!Double.TryParse(textbox.Text, out num))
                {
                    //Text is not a number, delete last entry
                    textbox.Text = textbox.Text.Remove(offset, changes[0].AddedLength);
                    textbox.Select(offset, 0);
                }
            }
        }
    }
}
