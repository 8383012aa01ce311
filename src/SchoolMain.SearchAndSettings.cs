/*
 * Handles the left-pane person search, the school settings menu and the opening of child windows
 * for the main school window. A search looks first among the current school's users and then among
 * the users listed under each course's exams. The first match is selected in tvSchool and its
 * ancestors are expanded: one level for a school user, and two for an exam user, matching the
 * course, exam and user nesting the query walks. Child windows are kept under a key in
 * Other.PublicProperty.GlobalWindows, so an existing window is activated instead of a second one
 * being created. The search button and the search box swap visibility: clicking shows and focuses
 * the box, and losing focus hides it again.
 */
using TelroNor.ChatRichTextBox;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using WS_Net;
using Xilium.CefGlue.WPF;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolMain : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// 左侧搜索我自己
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchSelf_Click(object sender, RoutedEventArgs e)
        {
            //在学校下面搜索我自己
            TransCommand.User user = OAuth.OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == OAuth.OAuthUserInfo.MyUser.UserID).SingleOrDefault();
            // SingleOrDefault throws if the school lists the same UserID more than once. A null
            // result means the user is not in the school, so the exam search below runs instead.
            if (user != null)
            {
                Other.TreeViewTools.SelectObject(tvSchool, user, true);
                TreeViewItem item = Other.TreeViewTools.GetItemFromObject(tvSchool, user);
                Other.TreeViewTools.GetParentItem(item).IsExpanded = true;
                // Returning here lets a school match take priority, so the exam lists are never
                // searched once the user is found in the school.
                return;
            }
            //在考试中搜索我自己
            TransCommand.User myUser = (from c in OAuth.OAuthUserInfo.O_Course
                                        from exam in c.exams
                                        from u in exam.userinfos
                                        where u.UserID == OAuth.OAuthUserInfo.MyUser.UserID
                                        select u).FirstOrDefault();
            // A user added to a further exam (授权添加考生) is listed in more than one; the first
            // listing is selected.
            if (myUser != null)
            {
                Other.TreeViewTools.SelectObject(tvSchool, myUser, true);
                // The item is looked up from tvSchool.SelectedValue rather than from myUser, so
                // this relies on SelectObject having just made myUser the selected value.
                TreeViewItem item = Other.TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedValue);
                TreeViewItem parent = Other.TreeViewTools.GetParentItem(item);
                TreeViewItem GrandPa = Other.TreeViewTools.GetParentItem(parent);
                // Both the exam node and the course node above it are expanded, because the user
                // row sits two levels below a top-level node.
                parent.IsExpanded = true;
                GrandPa.IsExpanded = true;
            }
        }

        /// <summary>
        /// 左侧搜索输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchUser_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Visibility = Visibility.Visible;
            // Focus is given straight away so the user can type at once; when focus later leaves
            // the box, the LostKeyboardFocus handler collapses it and brings the button back.
            txtSearch.Focus();
            btnSearchUser.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 搜索输入框失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            txtSearch.Visibility = Visibility.Collapsed;
            btnSearchUser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 搜索框键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter runs a search; every other key is ignored. Contains is case-sensitive,
            // and empty text matches every name, so pressing Enter on an empty box selects the
            // first school user.
            if (e.Key == Key.Enter)
            {
                //在学校下面搜索人员
                var users = OAuth.OAuthUserInfo.CurrentSchool.users.Where(p => p.UserName.Contains(txtSearch.Text)).ToList();
                if (users.Count > 0)
                {
                    // When several names match, only the first one in the school list's order is
                    // selected. For example, typing "li" with matches at positions 3 and 7 selects
                    // the user at position 3.
                    Other.TreeViewTools.SelectObject(tvSchool, users[0], true);
                    TreeViewItem item = Other.TreeViewTools.GetItemFromObject(tvSchool, users[0]);
                    Other.TreeViewTools.GetParentItem(item).IsExpanded = true;
                    return;
                }
                //在考试中搜索人员
                List<TransCommand.User> myUsers = (from c in OAuth.OAuthUserInfo.O_Course
                                                   from exam in c.exams
                                                   from u in exam.userinfos
                                                   where u.UserName.Contains(txtSearch.Text)
                                                   select u).ToList();
                // Exam users are searched only when no school user's name matched, and again only
                // the first match is shown.
                if (myUsers.Count > 0)
                {
                    Other.TreeViewTools.SelectObject(tvSchool, myUsers[0], true);

                    TreeViewItem item = Other.TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedValue);
                    TreeViewItem parent = Other.TreeViewTools.GetParentItem(item);
                    TreeViewItem GrandPa = Other.TreeViewTools.GetParentItem(parent);
                    parent.IsExpanded = true;
                    GrandPa.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// 学校设置菜单单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void contentMenuSchool_Click(object sender, RoutedEventArgs e)
        {
            var m = e.OriginalSource as MenuItem;
            // The action is chosen by the menu item's exact header text, so renaming a header in
            // the markup silently sends it to the default branch.
            switch (m.Header.ToString())
            {
                case "学校设置":
                    if (!Other.PublicFunction.GlobalWindowIsExists("SchoolSetting"))
                    {
                        SchoolSetting school = new SchoolSetting();
                        school.Show();
                    }
                    else
                        Other.PublicProperty.GlobalWindows["SchoolSetting"].Activate();
                    break;
                case "更新学校信息":
                    Net.TransMessageProcess.MessageProcess_Code_SetSchool();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化时移除设置按钮的右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSchoolSetting_Initialized(object sender, EventArgs e)
        {
            // With the context menu removed at start-up, a right-click on the button opens
            // nothing; the same menu is opened on left-click instead.
            btnSchoolSetting.ContextMenu = null;
        }

        /// <summary>
        /// 设置按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSchoolSetting_Click(object sender, RoutedEventArgs e)
        {
            // PlacementTarget is set before IsOpen so the popup is positioned against the settings
            // button rather than wherever the mouse is.
            contentMenuSchool.PlacementTarget = btnSchoolSetting;
            contentMenuSchool.IsOpen = true;
        }

        /// <summary>
        /// 选择考卷点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkSelectPaper_Click(object sender, RoutedEventArgs e)
        {
            if (!Other.PublicFunction.GlobalWindowIsExists("SelectPaper"))
            {
                // Finds the course whose exams include the exam ID stored on the current user;
                // that course is passed to the paper selector.
                var groups = from c in OAuth.OAuthUserInfo.O_Course
                             from exam in c.exams
                             where exam.ID == OAuth.OAuthUserInfo.MyUser.ExamID
                             select c;
                // SingleOrDefault throws if more than one course contains an exam with the
                // user's ExamID; with no match the click does nothing.
                var course = groups.SingleOrDefault();
                if (course == null)
                    return;
                SelectPaper selectPaper = new SelectPaper(course);
                // ShowDialog blocks this handler until the paper selector closes, unlike the
                // settings and share windows, which use non-blocking Show.
                selectPaper.ShowDialog();
            }
            else
                Other.PublicProperty.GlobalWindows["SelectPaper"].Activate();
        }

        /// <summary>
        /// 学校图片鼠标弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ImgHeadPic_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Shares the single-instance logic of the 学校设置 menu entry, so clicking the school
            // picture and choosing that menu item lead to the same window.
            if (!Other.PublicFunction.GlobalWindowIsExists("SchoolSetting"))
            {
                SchoolSetting school = new SchoolSetting();
                school.Show();
            }
            else
                Other.PublicProperty.GlobalWindows["SchoolSetting"].Activate();
        }

        /// <summary>
        /// 共享屏幕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnShared_Click(object sender, RoutedEventArgs e)
        {
            // Same single-instance pattern with the condition reversed: an existing ShareWindow is
            // brought forward, otherwise a new one is shown without blocking.
            if (Other.PublicFunction.GlobalWindowIsExists("ShareWindow"))
                Other.PublicProperty.GlobalWindows["ShareWindow"].Activate();
            else
            {
                ShareWindow share = new ShareWindow();
                share.Show();
            }
        }
    }
}
