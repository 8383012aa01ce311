/*
 * Handles a notice that a user has joined an exam room. It decodes the user, finds the first
 * course whose exam has the same SSID, and places the user in that exam's user list by role. Users
 * with an administrator role in the current school go first, class members go next, exam-room
 * members follow those, and everyone else goes last. If the user is the local user, their session
 * fields are updated. If the school main window is open, its user list and group message pane are
 * refreshed.
 */
using System;
using TransCommand;
using System.Collections.ObjectModel;
using System.Windows;
using TelroNor.Other;
using TelroNor.OAuth;
using System.Windows.Controls;
using TelroNor.ChatRichTextBox;
using System.Linq;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        #region  有新学员登录系统
        /// <summary>
        ///  有新学员登录系统
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void User(byte[] DataBytes)
        {
            // Runs for each user who joins an exam room; it does not check whether the
            // user is already listed before adding them.
            var u = NetPublicFuncation.Proto_BytesToObject<TransCommand.User>(DataBytes);
            // Clears any tree view entry for this user ID before the user is placed in a room
            // list.
            TelroNor.Other.PublicFunction.DeleteUserTreeViewItem(u.UserID);

            ObservableCollection<TransCommand.User> users = null;
            foreach (var item in OAuthUserInfo.O_Course)
            {
                // SingleOrDefault gives null when no exam in this course matches, and throws if
                // two exams share the SSID.
                var iexam = item.exam.Where(p => p.SSID == u.SSID).SingleOrDefault();
                // A null iexam gives -1 here as long as the exam list holds no null entries, so
                // courses without the room are skipped.
                int index = item.exam.IndexOf(iexam);
                if (index > -1)
                {
                    // The first user to arrive creates the list, so no ordering is needed.
                    if (item.exam[index].user == null)
                    {
                        var roomUsers = new ObservableCollection<TransCommand.User>();
                        roomUsers.Add(u);
                        item.exam[index].user = roomUsers;
                    }
                    else
                    {
                        if (u.PID != null)
                        {
                            // Only roles in the current school decide placement, so CurrentSchool
                            // must be set before this runs.
                            var schoolRoles = u.PID.Where(p => p.SchoolID == OAuthUserInfo.CurrentSchool.ID).ToList();
                            var adminRoles = schoolRoles.Where(p => p.UserGroup == UserGroup.Administrator).ToList();
                            // An administrator of the current school always goes to the very
                            // front, even ahead of earlier administrators.
                            if (adminRoles.Count > 0)
                            {
                                item.exam[index].user.Insert(0, u);
                            }
                            else
                            {
                                var classRoles = schoolRoles.Where(p => p.ClassID == item.ClassID).ToList();
                                if (classRoles.Count > 0)
                                {
                                    if (item.exam[index].user.Count > 0)
                                    {
                                        // A head user with no roles is taken as an ordinary user,
                                        // so the class member goes in front of them.
                                        if (item.exam[index].user[0].PID == null)
                                        {
                                            item.exam[index].user.Insert(0, u);
                                        }
                                        else
                                        {
                                            // TakeWhile stops at the first user without an
                                            // administrator role in any school. For example,
                                            // [admin, admin, student, admin] gives 2.
                                            var headAdmins = item.exam[index].user.TakeWhile(o => o.PID != null && o.PID.Any(p => p.UserGroup == UserGroup.Administrator)).ToList();
                                            if (headAdmins.Count > 0)
                                            {
                                                // The administrators at the head keep their places, so
                                                // the class member goes right after them.
                                                item.exam[index].user.Insert(headAdmins.Count, u);
                                            }
                                            else
                                            {
                                                item.exam[index].user.Insert(0, u);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        item.exam[index].user.Insert(0, u);
                                    }
                                }
                                else
                                {
                                    // This branch catches users whose role ClassID equals the
                                    // exam's own ID rather than the course's class.
                                    var roomRoles = schoolRoles.Where(p => p.ClassID == item.exam[index].ID).ToList();
                                    if (roomRoles.Count > 0)
                                    {
                                        if (item.exam[index].user.Count > 0)
                                        {
                                            var membersWithRoles =
                                                item.exam[index].user.Where(
                                                    p => p.PID != null).ToList();
                                            // Unlike the head scan above, this counts matching
                                            // users anywhere in the list. Distinct counts a user
                                            // with two matching roles once. For example, [admin,
                                            // classMember, s1] gives 2, so the new user goes at
                                            // index 2.
                                            var leadMembers = (from ous in membersWithRoles
                                                            from p in ous.PID
                                                            where p.UserGroup == UserGroup.Administrator || p.ClassID == item.ClassID
                                                            select ous).Distinct().ToList();
                                            if (leadMembers.Count > 0)
                                            {
                                                item.exam[index].user.Insert(leadMembers.Count, u);
                                            }
                                            else
                                            {
                                                item.exam[index].user.Insert(0, u);
                                            }
                                        }
                                        else
                                        {
                                            item.exam[index].user.Insert(0, u);
                                        }
                                    }
                                    else
                                    {
                                        // A user with roles, but none that match, is appended at
                                        // the end.
                                        item.exam[index].user.Add(u);

                                    }
                                }
                            }
                        }
                        else
                        {
                            // A user with no roles at all is always appended at the end.
                            item.exam[index].user.Add(u);
                        }
                    }
                    // users stays null when no course holds the exam. The break keeps the user out
                    // of later courses.
                    users = item.exam[index].user;
                    break;
                }
            }

            //加进用户登录状态
            if (u.UserID.Equals(TelroNor.OAuth.OAuthUserInfo.MyUser.UserID))
            {
                // These fields are copied before the window update, so the ExamID check below sees
                // the new value. For the local user, that check always passes.
                TelroNor.OAuth.OAuthUserInfo.MyUser.SSID = u.SSID;
                TelroNor.OAuth.OAuthUserInfo.MyUser.ExamID = u.ExamID;
                TelroNor.OAuth.OAuthUserInfo.MyUser.ExamStatus = u.ExamStatus;
            }

            if (PublicFunction.GlobalWindowIsExists("SchoolMain"))
            {
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];
                ListView lvUser = (ListView)schoolMain.FindName("lvUser");
                if (u.UserID.Equals(OAuthUserInfo.MyUser.UserID))
                {
                    // Only the local user's own arrival rebinds the list view, and users may be
                    // null here.
                    lvUser.ItemsSource = users;
                }
                if (u.ExamID.Equals(OAuthUserInfo.MyUser.ExamID))
                {
                    // An empty nickname falls back to the user name in the join notice.
                    var nickname = string.IsNullOrEmpty(u.NickName) ? u.UserName : u.NickName;
                    RichTextBoxRealization.AddToMySelf(schoolMain.txtGroupMessageList, nickname + " 已进入考场");
                }
            }
        }//function end
        #endregion
    }
}
