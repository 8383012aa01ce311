/*
 * Handles clicks in the school tree's context menu by acting on the permission name stored in the
 * clicked menu item's header, applied to whatever is selected in tvSchool. Depending on the case,
 * it opens a window (only if no instance is already registered), asks for confirmation in a Metro
 * message dialog, expands or collapses the tree, or builds a command with
 * Net.MyClientSocket.CreateCommand and sends the whole buffer over the shared socket. The target
 * object is either the selected value itself or the header of the selected TreeViewItem, depending
 * on the case. A few cases hand off to this window's button handlers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TelroNor
{
    public partial class SchoolMain : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// The handler is async void so it can await Metro dialogs without blocking the UI thread.
        /// A permission name that matches no case does nothing, because the switch has no default.
        /// </summary>
        async void TreeMenuEntry_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the MenuItem actually clicked, even inside a submenu, whereas
            // sender is the element the handler is attached to. The header is expected to hold a
            // Model.Permission.
            var permission = (e.OriginalSource as MenuItem).Header as Model.Permission;
            // These are the Yes/No button texts and the window's own dialog colour scheme. Only
            // the cases that ask for confirmation use them.
            MahApps.Metro.Controls.Dialogs.MetroDialogSettings dialogSettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings
            {
                AffirmativeButtonText = "是",
                NegativeButtonText = "否",
                ColorScheme = this.MetroDialogOptions.ColorScheme
            };
            switch (permission.PermissionName)
            {
                case "创建学科":
                    {
                        // The existing-window check uses the type name as the key, so only one
                        // AddCourseWindow can be open. ShowDialog is modal, so this handler waits
                        // here until the window closes.
                        if(!Other.PublicFunction.GlobalWindowIsExists(typeof(AddCourseWindow).Name))
                        {
                            AddCourseWindow add = new AddCourseWindow();
                            add.ShowDialog();
                        }
                        break;
                    }
                case "创建考试":
                    {
                        // Here the selected value must be a TreeViewItem whose header is a course.
                        // If the header is something else, course is null and no window opens.
                        var course = (tvSchool.SelectedValue as TreeViewItem).Header as OAuth.O_Course;
                        if (course != null && !Other.PublicFunction.GlobalWindowIsExists(typeof(AddExamWindow).Name))
                        {
                            // The null second argument starts a new exam. The edit case below
                            // passes the selected exam in this position.
                            AddExamWindow add = new AddExamWindow(course, null);
                            add.ShowDialog();
                        }
                        break;
                    }
                case "修改考试":
                    {
                        var exam = tvSchool.SelectedValue as OAuth.O_Examination;
                        // The course is the header of the parent of the tree item that holds the
                        // selected exam, which is found through TreeViewTools.
                        var course = (Other.TreeViewTools.GetParentItem(Other.TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedValue)).Header as OAuth.O_Course);
                        if (exam != null && course != null && !Other.PublicFunction.GlobalWindowIsExists(typeof(AddExamWindow).Name))
                        {
                            AddExamWindow add = new AddExamWindow(course, exam);
                            add.ShowDialog();
                        }
                        break;
                    }
                case "开通考试":
                    {
                        var user = tvSchool.SelectedValue as TransCommand.User;
                        // Only the user's ID is sent, and no confirmation is asked. The closing
                        // case below differs only in the command.
                        var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.POST_USER_EXAMINATION_PERMISSION, user.UserID);
                        Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        break;
                    }
                case "关闭考试":
                    {
                        var user = tvSchool.SelectedValue as TransCommand.User;
                        var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DELETE_USER_EXAMINATION_PERMISSION, user.UserID);
                        Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        break;
                    }
                case "打印准考证":
                    {
                        var exam = tvSchool.SelectedValue as OAuth.O_Examination;

                        // The command is sent only when the user picks the affirmative button. Any
                        // other result, including closing the dialog, sends nothing.
                        if (MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative == await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "确认", "确认要删除 " + exam.ExaminationName + " 吗？", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative, dialogSettings))
                        {
                            var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DOWN_EXAMID, exam.ID);
                            Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        }
                        break;
                    }
                case "删除考试":
                    {
                        var corus = (tvSchool.SelectedValue as TreeViewItem).Header as OAuth.O_Course;
                        // The prompt shows the course's ClassName, but the command carries its ID.
                        if (MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative == await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this,"确认", "确认要删除 " + corus.ClassName+" 吗？",MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative, dialogSettings))
                        {
                            var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DELETE_CLASSID, corus.ID);
                            Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        }
                        break;
                    }
                case "刷新":
                    {
                        // Refresh requests exam users only when needed. If the exam has no user
                        // list yet, the request is sent. Otherwise it is sent only when no entry
                        // satisfies IsExamUserMatch; for example, one matching entry means nothing
                        // is sent. SingleOrDefault throws if two or more entries match.
                        if (tvSchool.SelectedValue is OAuth.O_Examination)
                        {
                            var exam = tvSchool.SelectedValue as OAuth.O_Examination;
                            if (exam.user != null)
                            {
                                var existing = exam.user.Where(IsExamUserMatch).SingleOrDefault();
                                if (existing == null)
                                {
                                    var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.GET_EXAMINATION_USERS, exam.SSID);
                                    Net.MyClientSocket.ws.Send(data, 0, data.Length);
                                }
                            }
                            else
                            {
                                var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.GET_EXAMINATION_USERS, exam.SSID);
                                Net.MyClientSocket.ws.Send(data, 0, data.Length);
                            }
                        }
                        else
                        {
                            // For any other selection, the selected TreeViewItem's header must be
                            // a school. The school user list is requested only when no user
                            // matches IsSchoolUserMatch, and the current user object is sent as
                            // the payload.
                            var school = (tvSchool.SelectedValue as TreeViewItem).Header as OAuth.O_School;
                            var existing = school.users.Where(IsSchoolUserMatch).SingleOrDefault();
                            if (existing == null)
                            {
                                var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.GET_SCHOOL_USERS, OAuth.OAuthUserInfo.MyUser);
                                Net.MyClientSocket.ws.Send(data, 0, data.Length);
                            }
                        }
                        break;
                    }
                case "创建学校管理员":
                    {
                        // The plain and "2" variants of each role case pass the same user group
                        // and differ only in the command given to CreateRole.
                        CreateRole(tvSchool.SelectedValue, TransCommand.UserGroup.ADMIN, TransCommand.UserCommand.CREATE_USER);
                        break;
                    }
                case "创建学校管理员2":
                    {
                        CreateRole(tvSchool.SelectedValue, TransCommand.UserGroup.ADMIN, TransCommand.UserCommand.POST_SCHOOLS_IDS);
                        break;
                    }
                case "创建班级管理员":
                    {
                        CreateRole(tvSchool.SelectedValue, TransCommand.UserGroup.MASTER, TransCommand.UserCommand.CREATE_USER);
                        break;
                    }
                case "创建班级管理员2":
                    {
                        CreateRole(tvSchool.SelectedValue, TransCommand.UserGroup.MASTER, TransCommand.UserCommand.POST_SCHOOLS_IDS);
                        break;
                    }
                case "创建班级":
                    {
                        // The dialog is taken from the window's resources under the key TransView.
                        // The cast throws if that resource is not a BaseMetroDialog.
                        var dialog = (MahApps.Metro.Controls.Dialogs.BaseMetroDialog)Resources["TransView"];
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMetroDialogAsync(this,dialog);
                        break;
                    }
                case "删除用户(账号)":
                    {
                        var user = tvSchool.SelectedValue as TransCommand.User;
                        if (MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative == await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "确认", "确认要删除 " + user.NickName + " 用户吗？", MahApps.Metro.Controls.Dialogs.MessageDialogStyle.AffirmativeAndNegative, dialogSettings))
                        {
                            // Unlike the other user commands here, this one sends the whole user
                            // object rather than its UserID.
                            var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DELETE_USER_NICK, user);
                            Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        }
                        break;
                    }
                case "全部展开":
                    {
                        // ExpandAll takes the tree and a flag, and the collapse case passes false.
                        Other.TreeViewTools.ExpandAll(tvSchool, true);
                        break;
                    }
                case "全部折叠":
                    {
                        Other.TreeViewTools.ExpandAll(tvSchool, false);
                        break;
                    }
                case "自动布局":
                case "自动布局2":
                    {
                        // Both layout labels share this body and send the whole selected user
                        // object.
                        var stu = tvSchool.SelectedValue as TransCommand.User;
                        var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.COURSE_SENDTOROOM_REQUEST, stu);
                        Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        break;
                    }
                case "手工布局":
                case "手工布局2":
                    {
                        // If an exam is selected, its ID is sent; otherwise Guid.Empty as a string
                        // is sent in its place.
                        if (tvSchool.SelectedValue is OAuth.O_Examination)
                        {
                            var exam = tvSchool.SelectedValue as OAuth.O_Examination;
                            var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.OPEN_ARRANGEMENTPLAN, exam.ID);
                            Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        }
                        else
                        {
                            var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.OPEN_ARRANGEMENTPLAN, Guid.Empty.ToString());
                            Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        }
                        break;
                    }
                case "考卷设置":
                    {
                        if (!Other.PublicFunction.GlobalWindowIsExists(typeof(PaperSetingWindow).Name))
                        {
                            // Unlike the edit-exam case, this course is the header of the item
                            // holding the selected value itself, not its parent.
                            var course = (Other.TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedValue).Header as OAuth.O_Course);
                            // The window is built and shown through the dispatcher of the
                            // SchoolMain instance registered in GlobalWindows, so it belongs to
                            // that window's thread. Show is non-modal, so the handler continues at
                            // once.
                            Other.PublicProperty.GlobalWindows[typeof(SchoolMain).Name].Dispatcher.Invoke(new ThreadStart(() => {
                                PaperSetingWindow papaerSeting = new PaperSetingWindow(course);
                                papaerSeting.Show();
                            }));
                        }
                        else
                            Other.PublicProperty.GlobalWindows[typeof(PaperSetingWindow).Name].Activate();
                        break;
                    }
                // 关注 sends what the main window's friend menu sends for a user (取消关注 below ends the
                // user's own follow, as 取消好友 there), 禁言 and 允许发言 the school-wide ban and its
                // lifting, as the member list sends them.
                case "关注":
                case "禁言":
                case "允许发言":
                    {
                        var user = tvSchool.SelectedValue as TransCommand.User;
                        // The nested conditional maps 关注 to NewAttention and 禁言 to Muted, and
                        // sends Unmute for the only remaining label, 允许发言.
                        int command = permission.PermissionName == "关注" ? TransCommand.UserCommand.NewAttention : permission.PermissionName == "禁言" ? TransCommand.UserCommand.Muted : TransCommand.UserCommand.Unmute;
                        var data = Net.MyClientSocket.CreateCommand(command, user.UserID);
                        Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        break;
                    }
                case "取消关注":
                    {
                        var user = tvSchool.SelectedValue as TransCommand.User;
                        // The payload is a DeleteFirend object with the selected user's ID and
                        // Flag set to 1, not a bare ID.
                        var data = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DeleteFirend, new TransCommand.DeleteFirend { ToUserID = user.UserID, Flag = 1 });
                        Net.MyClientSocket.ws.Send(data, 0, data.Length);
                        break;
                    }
                // The ban in the exam above the member: the 考试禁言 and 解除考试禁言 buttons.
                case "十":
                    {
                        // The same sender and event arguments are passed on unchanged, so that
                        // handler runs as if its own button had been clicked.
                        btnAllowedOk_Click(sender, e);
                        break;
                    }
                case "解":
                    {
                        // This mirrors the case above, using the cancel handler.
                        btnAllowedCancel_Click(sender, e);
                        break;
                    }
            }
        }
    }
}
