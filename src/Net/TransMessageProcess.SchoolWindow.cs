/*
 * Handles two incoming messages for the school exam window: one builds and shows the window from a
 * decoded snapshot, the other applies one user's permission change to that open window. Both
 * decode their bytes with Proto_BytesToObject. They share the static OAuthUserInfo state: the
 * loader fills O_Course, O_Exam and CurrentSchool, and the permission handler reads CurrentSchool
 * and edits CurrentSchool.users, the same collection the school tree node displays. The loader
 * therefore has to run before any permission change arrives.
 */
using TelroNor.Other;
using TelroNor.OAuth;
using TelroNor.Public;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TransCommand;
using System.Windows.Input;
using System.Windows.Data;
using Newtonsoft.Json;
namespace TelroNor.Net
{
    /// <summary>
    /// 网络传输处理
    /// </summary>
    public static partial class TransMessageProcess
    {
        /// <summary>
        /// 载入校园考试界面
        /// </summary>
        /// <param name="DataBytes"></param>
        internal static void LoadSchoolExamClient(byte[] DataBytes)
        {
            //关闭登录界面
            if (PublicFunction.GlobalWindowIsExists("UserLogin"))
            {
                // The login window is closed before the snapshot is decoded, so it is gone even if
                // building the school window fails.
                PublicProperty.GlobalWindows["UserLogin"].Close();
            }
            //转换网络传输发送过来的字节数组到class对象
            SchoolExamUser suite = NetPublicFuncation.Proto_BytesToObject<SchoolExamUser>(DataBytes);
            // Serializing the wire objects to JSON and deserializing them as O_Course and
            // O_Examination copies same-named fields into the client types; the strings are only
            // used in the non-null branches.
            string ExamiList = JsonConvert.SerializeObject(suite.exam);
            string ExamClassList = JsonConvert.SerializeObject(suite.examclass);
            if (suite.examclass != null)
            {
                OAuthUserInfo.O_Course = new ObservableCollection<O_Course>(JsonConvert.DeserializeObject<List<O_Course>>(ExamClassList));
            }
            else
            {
                OAuthUserInfo.O_Course = new ObservableCollection<O_Course>();
            }
            if (suite.exam != null)
            {
                OAuthUserInfo.O_Exam = new ObservableCollection<O_Examination>(JsonConvert.DeserializeObject<List<O_Examination>>(ExamiList));

            }
            else
            {
                OAuthUserInfo.O_Exam = new ObservableCollection<O_Examination>();
            }
            OAuthUserInfo.CurrentSchool = JsonConvert.DeserializeObject<O_School>(JsonConvert.SerializeObject(suite.school));//位置序列化反序列化
            SchoolMain SchoolWindow = new SchoolMain();
            if (suite.user != null && OAuthUserInfo.O_Exam != null)
            {
                for (int i = 0; i < OAuthUserInfo.O_Exam.Count; i++)
                {
                    // Each exam gets the users whose SSID equals its own; for example, users with
                    // SSIDs 0, 3 and 3 give an exam with SSID 3 two users.
                    List<User> _UserList = suite.user.Where(p => p.SSID == OAuthUserInfo.O_Exam[i].SSID).ToList();
                    OAuthUserInfo.O_Exam[i].user = new ObservableCollection<TransCommand.User>(_UserList);
                }
            }
            if (OAuthUserInfo.O_Exam != null && OAuthUserInfo.O_Course != null)
            {
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    // Courses pick up their exams by ClassID after the exams already hold their
                    // users; an exam whose ClassID matches no course sits under no course node.
                    List<O_Examination> _ExamList = OAuthUserInfo.O_Exam.Where(p => p.ClassID == OAuthUserInfo.O_Course[i].ClassID).ToList();
                    OAuthUserInfo.O_Course[i].exam = new ObservableCollection<O_Examination>(_ExamList);
                }
            }
            // 创建TemplateSelector
            SchoolTemplateSelector templateSelector = new SchoolTemplateSelector();
            // 第一级－学校/企业/部门
            TreeViewItem schoolItem = new TreeViewItem();
            //员工统计
            if (suite.user != null)
            {
                // OnlineUserCount counts every user in the snapshot, but only users with SSID 0
                // become children of the school node; the rest appear under their exams.
                OAuthUserInfo.CurrentSchool.OnlineUserCount = suite.user.Count;
                OAuthUserInfo.CurrentSchool.users = new ObservableCollection<User>(suite.user.Where(p => p.SSID == 0).ToList());
            }
            else
            {
                OAuthUserInfo.CurrentSchool.users = new ObservableCollection<User>();
            }
            // Binding to this ObservableCollection means the inserts and adds in
            // SchoolPermissionChange show up in the tree.
            schoolItem.ItemsSource = OAuthUserInfo.CurrentSchool.users;
            schoolItem.ItemTemplateSelector = templateSelector;
            // 第一级的Header
            schoolItem.Header = OAuthUserInfo.CurrentSchool;
            schoolItem.HeaderTemplateSelector = templateSelector;
            // 保存
            TreeView tvSchool = SchoolWindow.FindName("tvSchool") as TreeView;
            tvSchool.Items.Add(schoolItem);
            // 第二级-课程
            if (OAuthUserInfo.O_Course!=null)
            {
                // Each course is added as a top-level sibling of the school node, with its exams
                // as children.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    TreeViewItem Item = new TreeViewItem();

                    Item.HeaderTemplateSelector = templateSelector;
                    Item.DataContext = OAuthUserInfo.O_Course[i];
                    Item.ItemsSource = OAuthUserInfo.O_Course[i].exam;
                    Item.ItemTemplateSelector = templateSelector;
                    // The header is the course itself, so the template selector picks the course
                    // template and the handlers read it back as an O_Course.
                    Item.Header = OAuthUserInfo.O_Course[i];
                    tvSchool.Items.Add(Item);
                }
            }
            // Items[0] is the school node because it was added first.
            TreeViewItem First = (SchoolWindow.tvSchool.Items[0] as TreeViewItem);
            First.IsSelected = true;
            First.IsExpanded = true;
            SchoolWindow.Show();
        }
        /// <summary>
        /// 群组权限变更
        /// </summary>
        /// <param name="DataBytes"></param>
        internal static void SchoolPermissionChange(byte[] DataBytes, SchoolMain sm)
        {
            // Null bytes are ignored entirely.
            if (DataBytes != null)
            {
                User item = NetPublicFuncation.Proto_BytesToObject<User>(DataBytes);
                // The user's old tree entry is passed to DeleteUserTreeViewItem before the decoded
                // copy is added back below, so a change moves the entry instead of duplicating it.
                PublicFunction.DeleteUserTreeViewItem(item.UserID);
                if (OAuthUserInfo.MyUser.UserID == item.UserID)
                {
                    // MyUser gets the new SSID, ExamID, SID, SchoolID and PID so the administrator
                    // check further down reads the updated permissions.
                    OAuthUserInfo.MyUser.SSID = item.SSID;
                    OAuthUserInfo.MyUser.ExamID = item.ExamID;
                    OAuthUserInfo.MyUser.SID = item.SID;
                    OAuthUserInfo.MyUser.SchoolID = item.SchoolID;
                    OAuthUserInfo.MyUser.PID = item.PID;
                }
                List<SchoolGroupPermission> pidSchoolList;
                List<SchoolGroupPermission> pidList;
                // Users who are administrators of the current school go to the front of the list,
                // and everyone else goes to the end; entries for other schools don't count. A null
                // PID is replaced with an empty list so the Any call below can read it.
                if (item.PID != null)
                {
                    pidSchoolList = item.PID.Where(p => p.SchoolID == OAuthUserInfo.CurrentSchool.ID).ToList();
                    pidList = pidSchoolList.Where(p => p.UserGroup == UserGroup.系统管理员).ToList();
                    if (pidList.Count > 0)
                    {
                        OAuthUserInfo.CurrentSchool.users.Insert(0, item);
                    }
                    else
                    {
                        OAuthUserInfo.CurrentSchool.users.Add(item);
                    }
                }
                else
                {
                    item.PID = new List<SchoolGroupPermission>();
                    OAuthUserInfo.CurrentSchool.users.Add(item);
                }
                // The count is refreshed after the list has changed.
                PublicFunction.UpdateSchoolUserCount(sm);
                //人员权限变更为超级管理员
                ListView propertyList = (ListView)sm.FindName("tvProperty");
                // Only a change to the local user rebinds the tvProperty list to the school's
                // users.
                if (item.UserID.Equals(OAuthUserInfo.MyUser.UserID))
                {
                    propertyList.ItemsSource = OAuthUserInfo.CurrentSchool.users;
                }
                // The notice goes to the group message box when the user shares the local user's
                // ExamID and is an administrator of this school; the name falls back to UserName
                // when NickName is empty.
                if (item.ExamID.Equals(OAuthUserInfo.MyUser.ExamID) && item.PID.Any(p => p.SchoolID == OAuthUserInfo.CurrentSchool.ID && p.UserGroup == UserGroup.系统管理员))
                {
                    string name = string.IsNullOrEmpty(item.NickName) ? item.UserName : item.NickName;
                    ChatRichTextBox.RichTextBoxRealization.AddToMySelf(sm.txtGroupMessageList, name + ",等级变更通知，您的权限变为超级管理员。");
                }
                if (OAuthUserInfo.MyUser.PID != null)
                {
                    // Only an administrator entry for the current school keeps the settings open;
                    // one in another school does not.
                    SchoolGroupPermission SchoolPermission = OAuthUserInfo.MyUser.PID.Where(p => p.SchoolID == OAuthUserInfo.CurrentSchool.ID && p.UserGroup == UserGroup.系统管理员).FirstOrDefault();
                    // Without such an entry, the settings button is hidden, the head-picture click
                    // handler is detached and the cursor is reset; nothing here shows them again.
                    if (SchoolPermission == null)
                    {
                        sm.btnSchoolSetting.Visibility = System.Windows.Visibility.Hidden;
                        sm.ImgHeadPic.MouseUp -= sm.ImgHeadPic_MouseUp;
                        sm.ImgHeadPic.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
                else
                {
                    // A null PID counts the same as having no administrator entry.
                    sm.btnSchoolSetting.Visibility = System.Windows.Visibility.Hidden;
                    sm.ImgHeadPic.MouseUp -= sm.ImgHeadPic_MouseUp;
                    sm.ImgHeadPic.Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
        }
    }
}
