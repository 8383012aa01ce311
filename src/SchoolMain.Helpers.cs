using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelroNor.ChatRichTextBox;
using TelroNor.Classes;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑: the members the reply handlers and the other pieces call.
    /// </summary>
    public partial class SchoolMain : MetroWindow
    {
        /// <summary>The members listViewMain shows after a class-leader transfer.</summary>
        private ObservableCollection<User> listUser = new ObservableCollection<User>();

        /// <summary>Every group of the school: its own and those of its exams.</summary>
        private List<string> groupsList
        {
            get
            {
                return new[] { OAuthUserInfo.CurrentSchool.GroupID }.Concat(OAuthUserInfo.O_Course.SelectMany(c => c.exam).Where(e => e.GroupIDsList != null).SelectMany(e => e.GroupIDsList)).Distinct().ToList();
            }
        }

        /// <summary>开始试卷: keeps the started paper on its exam and opens the exam page.</summary>
        public void NetExamPaper(TransCommand.Examination exam)
        {
            TransMessageProcess.ReadyForOneExamOK(exam, this, null);
            O_Course course = OAuthUserInfo.O_Course.Where(p => p.ID == exam.SchoolCourseID).SingleOrDefault();
            O_Examination o_Exam = course.exam.Where(p => p.ID == exam.ID).SingleOrDefault();
            ExamWindow examWindow = new ExamWindow("view", o_Exam, course);
            examWindow.Show();
        }

        /// <summary>
        /// 设置指定试卷之后返回: the exam of the reply takes the chosen paper and the user who chose
        /// it, then the paper title and the ready button are redrawn.
        /// </summary>
        public void RefreshTestPaper(TransCommand.Examination exam)
        {
            foreach (O_Examination o_Exam in OAuthUserInfo.O_Course.SelectMany(c => c.exam).Where(e => e.ID == exam.ID))
            {
                o_Exam.Paper = exam.Paper;
                o_Exam.PaperSelectUserID = exam.PaperSelectUserID;
            }
            spPaperTitle.DataContext = null;
            spPaperTitle.DataContext = OAuthUserInfo.MyUser;
            BtnReady.DataContext = null;
            BtnReady.DataContext = OAuthUserInfo.MyUser;
        }

        public async void ShowMessageBox(string title, string text)
        {
            await this.ShowMessageAsync(title, text, MessageDialogStyle.Affirmative);
        }

        public void ShowMessageBox(MessageInfoList mil)
        {
            ShowMessageBox("提示", ReturnMessageInfoList.dic[mil]);
        }

        /// <summary>
        /// A role of the user was removed: his entry in the school's list (the 成员 list, where 撤
        /// is picked) and his exam entries take the server's copy.
        /// </summary>
        public void DelRoleResult(User user)
        {
            int index = OAuthUserInfo.CurrentSchool.users.IndexOf(OAuthUserInfo.CurrentSchool.users.FirstOrDefault(u => u.UserID == user.UserID));
            if (index >= 0)
                OAuthUserInfo.CurrentSchool.users[index] = user;
            TransMessageProcess.UserBeRemove(NetPublicFuncation.Proto_ObjectToBytes(user));
        }

        public void DelRoleResult(byte[] data)
        {
            DelRoleResult(NetPublicFuncation.Proto_BytesToObject<User>(data));
        }

        /// <summary>A role was granted to the user: he is listed again with his new roles.</summary>
        public void AddRoleResult(User user)
        {
            TransMessageProcess.SchoolPermissionChange(NetPublicFuncation.Proto_ObjectToBytes(user), this);
        }

        /// <summary>
        /// A user was forced offline: the current user sees the exit animation and the notice and
        /// leaves; any other user is taken off the tree.
        /// </summary>
        public void KillSchoolUser(User user)
        {
            if (user.UserID == OAuthUserInfo.MyUser.UserID)
            {
                KillUserDialog();
                ShowReLoginAndClose();
                return;
            }
            PublicFunction.DeleteUserTreeViewItem(user.UserID);
            PublicFunction.UpdateSchoolUserCount(this);
        }

        /// <summary>The course was deleted: its node goes and its users return to the school.</summary>
        public void DelCource(O_Course course)
        {
            TransMessageProcess.DeleteCourse(NetPublicFuncation.Proto_ObjectToBytes(course.ClassID));
        }

        /// <summary>The exam was deleted: it leaves its course and its users return to the school.</summary>
        public void DelExamRes(string examId)
        {
            O_Examination exam = OAuthUserInfo.O_Course.SelectMany(c => c.exam).FirstOrDefault(e => e.ID == examId);
            if (exam != null)
                TransMessageProcess.DeleteExam(NetPublicFuncation.Proto_ObjectToBytes(exam.SSID));
        }

        /// <summary>The menu entry of the courses; it opens their flyout.</summary>
        public MenuItem GetCourseMenu(ObservableCollection<O_Course> courses)
        {
            MenuItem menu = new MenuItem { Header = string.Join("、", courses.Select(c => c.ClassName)), Tag = courses };
            menu.Click += (s, e) => OpenTaggedFlyout(courses);
            return menu;
        }

        /// <summary>The flyout of the courses: each course with its exams.</summary>
        public Flyout GetCourseControl(ObservableCollection<O_Course> courses)
        {
            StackPanel panel = new StackPanel();
            foreach (O_Course course in courses)
            {
                panel.Children.Add(new TextBlock { Text = course.ClassName, FontWeight = FontWeights.Bold });
                panel.Children.Add(new ListBox { ItemsSource = course.exam, DisplayMemberPath = "ExaminationName" });
            }
            return new Flyout { Header = string.Join("、", courses.Select(c => c.ClassName)), Tag = courses, Position = Position.Right, Width = 300, Content = panel };
        }

        /// <summary>The area of the course's newest exam: its name and its members.</summary>
        public FrameworkElement GetExamGrid(ObservableCollection<O_Course> courses, int index)
        {
            O_Examination exam = courses[index].exam[0];
            return new StackPanel
            {
                Margin = new Thickness(0, 0, 0, 8),
                Children =
                {
                    new TextBlock { Text = courses[index].ClassName + " - " + exam.ExaminationName, FontWeight = FontWeights.Bold },
                    new ListBox { ItemsSource = exam.user, DisplayMemberPath = "NickName" }
                }
            };
        }

        /// <summary>The menu entry of a member who joined; it opens his flyout.</summary>
        public MenuItem GetUserMenu(User user)
        {
            MenuItem menu = new MenuItem { Header = string.IsNullOrEmpty(user.NickName) ? user.UserName : user.NickName, Tag = user };
            menu.Click += (s, e) => OpenTaggedFlyout(user);
            return menu;
        }

        /// <summary>The flyout of a member: his account, name and status.</summary>
        public Flyout GetUserFlyouts(User user)
        {
            StackPanel panel = new StackPanel
            {
                Children =
                {
                    new TextBlock { Text = "账号：" + user.UserName },
                    new TextBlock { Text = "昵称：" + user.NickName },
                    new TextBlock { Text = "状态：" + user.UserLocalStatus }
                }
            };
            return new Flyout { Header = string.IsNullOrEmpty(user.NickName) ? user.UserName : user.NickName, Tag = user, Position = Position.Right, Width = 260, Content = panel };
        }

        /// <summary>Opens the flyout made for the object and closes the others.</summary>
        private void OpenTaggedFlyout(object tag)
        {
            foreach (Flyout flyout in flyoutsControl.Items.OfType<Flyout>())
                flyout.IsOpen = flyout.Tag == tag;
        }

        /// <summary>Whether the member is the current member.</summary>
        private bool IsExamUserMatch(User user)
        {
            return user.MemberID == OAuthUserInfo.MyUser.MemberID;
        }

        private bool IsSchoolUserMatch(User user)
        {
            return user.MemberID == OAuthUserInfo.MyUser.MemberID;
        }

        /// <summary>
        /// Runs a tree-menu entry: 展开/收起 (OpName Expand/Expanded) open or close the node, every
        /// other entry goes to the PermissionName switch of TreeMenuEntry_Click.
        /// </summary>
        private void OperateTreeItem(Model.Permission per, TreeViewItem item)
        {
            if (per.OpName == "Expand" || per.OpName == "Expanded")
            {
                item.IsExpanded = per.OpName == "Expand";
                return;
            }
            TreeMenuEntry_Click(item, new RoutedEventArgs(MenuItem.ClickEvent, new MenuItem { Header = per }));
        }

        private void ExamForeAndAnswerWindow_Closing(object sender, CancelEventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        private void AnsweringWindow_Closing(object sender, CancelEventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        /// <summary>Shows the control in the left flyout over the message tab.</summary>
        private void OpenFlyout(MetroTabItem tab, object content, bool extend = true)
        {
            tab.IsSelected = true;
            internalLeftWindow.Header = tab.Header;
            internalLeftWindow.Content = content;
            internalLeftWindow.Width = extend ? Math.Max(360, ActualWidth / 2) : 360;
            internalLeftWindow.IsOpen = true;
        }

        /// <summary>Writes a notice about the user into the group message box.</summary>
        private void WriteUserNotice(string text, string userID)
        {
            RichTextBoxRealization.AddToMySelf(txtGroupMessageList, text.Replace("<br>", Environment.NewLine));
        }

        /// <summary>
        /// Moves the user's role in the group from one group role to another (adds it when he had
        /// none) and redraws the member list. After 转让班主任 has rebuilt the list nothing is
        /// selected any more, and there is no user to change.
        /// </summary>
        private void ChangePermission(User user, string groupID, int classIndex, UserGroup from, UserGroup to)
        {
            if (user == null)
                return;
            if (user.PID == null)
                user.PID = new List<SchoolGroupPermission>();
            List<SchoolGroupPermission> roles = user.PID.Where(p => p.JGID != null && p.JGID.GID == groupID && p.UserGroup == from).ToList();
            if (roles.Count == 0)
                user.PID.Add(new SchoolGroupPermission { SchoolID = OAuthUserInfo.CurrentSchool.ID, ClassID = user.ExamID, UserGroup = to, JGID = new JoinGroup { GID = groupID } });
            roles.ForEach(p => p.UserGroup = to);
            listViewMain.Items.Refresh();
        }

        /// <summary>
        /// Fills the 更多 menu with one entry per main-function permission ID (entry ID - 1), each
        /// off until Main_Permi finds the user holds it.
        /// </summary>
        private void FillMoreMenu()
        {
            List<Model.Permission> permissions = SchoolResourse.DownloadPermission.ToList();
            int last = permissions.Select(p => p.ID).DefaultIfEmpty(0).Max();
            for (int id = 1; id <= last; id++)
            {
                Model.Permission permission = permissions.FirstOrDefault(p => p.ID == id);
                button_gd.ContextMenu.Items.Add(new MenuItem { Header = permission == null ? id.ToString() : permission.PermissionName, IsEnabled = false });
            }
        }

        private async void btnTransViewCreate_Click(object sender, RoutedEventArgs e)
        {
            await this.HideMetroDialogAsync((BaseMetroDialog)Resources["TransView"]);
            if (!PublicFunction.GlobalWindowIsExists(typeof(AddCourseWindow).Name))
                new AddCourseWindow().ShowDialog();
        }

        private async void btnTransViewCancel_Click(object sender, RoutedEventArgs e)
        {
            await this.HideMetroDialogAsync((BaseMetroDialog)Resources["TransView"]);
        }

        /// <summary>私信: sends the text to the member selected in the list.</summary>
        private async void btnUserInputSend_Click(object sender, RoutedEventArgs e)
        {
            BaseMetroDialog dialog = (BaseMetroDialog)Resources["UserInputDialog"];
            RichTextBox input = TreeHelper.FindChild<RichTextBox>(dialog, "rtbUserInput");
            User user = listViewMain.SelectedValue as User;
            SendUserMessage message = new SendUserMessage
            {
                ID = Guid.NewGuid().ToString(),
                FromUserID = OAuthUserInfo.MyUser.UserID,
                ToUserID = user.UserID,
                MessageContent = RichTextBoxRealization.GetSendMessageContent(input, OAuthUserInfo.MyUser.UserID, AppCommon.Font),
                SendDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            byte[] cmd = MyClientSocket.CreateCommand(UserCommand.发送单独信息, message);
            MyClientSocket.ws.Send(cmd, 0, cmd.Length);
            input.Document.Blocks.Clear();
            await this.HideMetroDialogAsync(dialog);
        }

        private async void btnUserInputCancel_Click(object sender, RoutedEventArgs e)
        {
            await this.HideMetroDialogAsync((BaseMetroDialog)Resources["UserInputDialog"]);
        }
    }
}
