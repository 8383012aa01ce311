/*
 * Handles messages the server pushes over the WebSocket for private chat, group chat, school
 * membership, courses and exams. Each handler decodes a protobuf payload, then uses
 * Dispatcher.Invoke to update shared state in OAuthUserInfo and the controls of a window
 * registered in PublicProperty.GlobalWindows. Most handlers return early when SchoolMain is not
 * registered. Course and exam payloads become observable view models through a JSON round trip and
 * are inserted at the front of their collections. Join and exit handlers flip a user's status in
 * CurrentSchool.User, then refresh the course status display.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

using TelroNor.HandyControlEx;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        /// <summary>
        /// Handles a private message: decodes SendUserMessage and stores it with
        /// DBOperation.AddMessage, passing true when the sender's chat window is open and false
        /// otherwise. It then either writes the message into that window or surfaces the sender in
        /// ChatListWindow. The catch rethrows unchanged, so any decode, JSON or window failure
        /// reaches the caller.
        /// </summary>
        public static void UserMessageResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            try
            {
                var sum = NetPublicFuncation.Proto_BytesToObject<SendUserMessage>(DataBytes);
                // The JSON parse runs before AddMessage, so malformed message content throws here
                // and the message is never stored.
                var lmc = JsonConvert.DeserializeObject<List<ChatRichTextBox.MessageContent>>(sum.MessageContent);

                if (PublicFunction.ChatWindowIsExists(sum.FromUserID))
                {
                    //聊天已打开
                    DBOperation.AddMessage(sum, true);
                    // UserChatWindows is keyed by the sender's user ID; the cast expects the
                    // stored window to be a ChatWindow.
                    ChatWindow cWin = (ChatWindow)PublicProperty.UserChatWindows[sum.FromUserID];
                    //窗口置顶
                    cWin.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                    {
                        // Invoke blocks this thread until the delegate has run on the window's UI
                        // thread, where WPF requires its controls to be used.
                        cWin.Activate();

                        ChatRichTextBox.MessageContent mc = new ChatRichTextBox.MessageContent();
                        mc.msgType = ChatRichTextBox.MessageType.Text;
                        // The header line shows the sender's name as the chat's title shows it for
                        // that friend, styled as a time run.
                        mc.messageContent = cWin.Title;
                        cWin.txt.AppendText(mc, ChatRichTextBox.SelfDefineRun.SelfDefineRunType.time, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left);
                        cWin.txt.AppendText("\r\n", ChatRichTextBox.SelfDefineRun.SelfDefineRunType.time, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left, 2);
                        // The body is appended as the plain text of the raw JSON string via
                        // ToPlainText, not as the parsed parts; GroupTextMessageResult appends
                        // each part instead.
                        cWin.txt.AppendText(sum.MessageContent.ToPlainText(), ChatRichTextBox.SelfDefineRun.SelfDefineRunType.other, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left);
                        cWin.txt.AppendText("\r\n", ChatRichTextBox.SelfDefineRun.SelfDefineRunType.other, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left);
                        // Scrolling after the appends keeps the newest message in view.
                        cWin.txt.ScrollToEnd();
                    }));

                }
                else
                {
                    DBOperation.AddMessage(sum, false);

                    //聊天未打开
                    Window gWin = PublicProperty.GlobalWindows["ChatListWindow"];
                    gWin.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                    {
                        gWin.Activate();

                        ChatListWindow chat_list = (ChatListWindow)gWin;
                        // Only a sender found in O_Friend is surfaced; a message from anyone else
                        // is stored but shows nothing. SingleOrDefault throws if two friends share
                        // the ID.
                        var user = OAuthUserInfo.O_Friend.AsParallel().Where(r => r.UserID.Equals(sum.FromUserID)).SingleOrDefault();
                        if (user != null)
                        {
                            // The Contains checks stop repeat messages from one sender from adding
                            // the friend again. A WPF element can have only one parent, so adding
                            // the same UserPoints element to gridRight twice would throw.
                            if (!chat_list.friendList.Items.Contains(user))
                                chat_list.friendList.Items.Add(user);
                            if (!chat_list.gridRight.Children.Contains(PublicProperty.UserPoints[sum.FromUserID]))
                                chat_list.gridRight.Children.Add(PublicProperty.UserPoints[sum.FromUserID]);
                        }

                    }));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 用户退出服务器
        /// </summary>
        /// <param name="DataBytes"></param>
        /// <param name="ws"></param>
        public static void UserExitResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            // The payload is decoded before the window check, so a malformed payload throws even
            // when no school window is open.
            User u = NetPublicFuncation.Proto_BytesToObject<User>(DataBytes);
            if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                return;
            SchoolMain sm = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];
            sm.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
            {
                // Users are matched by UserID; an exit for a user not in CurrentSchool.User
                // changes no status.
                var us = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserID == u.UserID).FirstOrDefault();

                if (us != null)
                {
                    int idx = OAuthUserInfo.CurrentSchool.User.IndexOf(us);
                    // "离线" and 0 are the offline pair of values; UserJoinSchool writes "在线" and 1
                    // for online.
                    OAuthUserInfo.CurrentSchool.User[idx].UserLocalStatus = "离线";
                    OAuthUserInfo.CurrentSchool.User[idx].UserStatus = 0;
                }

                // The status display is refreshed for every course, whether or not a user matched.
                PublicFunction.CourseListLocalStatusHandle(sm, OAuthUserInfo.O_Course);
            }));
        }

        /// <summary>
        /// Same as UserExitResult, but also recounts the school's users. The user stays in
        /// CurrentSchool.User and is only marked offline.
        /// </summary>
        public static void UserExitSchoolResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            var u = NetPublicFuncation.Proto_BytesToObject<User>(DataBytes);
            if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                return;
            SchoolMain sm = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];
            sm.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                {
                    var us = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserID == u.UserID).FirstOrDefault();
                    if (us != null)
                    {
                        int idx = OAuthUserInfo.CurrentSchool.User.IndexOf(us);
                        OAuthUserInfo.CurrentSchool.User[idx].UserLocalStatus = "离线";
                        OAuthUserInfo.CurrentSchool.User[idx].UserStatus = 0;
                    }

                    // The count is recomputed before the course refresh.
                    PublicFunction.UpdateSchoolUserCount(sm);
                    PublicFunction.CourseListLocalStatusHandle(sm, OAuthUserInfo.O_Course);
                }));
        }

        public static void GroupTextMessageResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            var sgm = NetPublicFuncation.Proto_BytesToObject<SendGroupMessage>(DataBytes);
            // Group messages whose sender is the current user are dropped, so the client never
            // renders its own messages a second time from the server.
            if (sgm.FromUserID.Equals(OAuthUserInfo.MyUser.UserID))
                return;
            if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                return;
            SchoolMain sm = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];

            // The content is parsed before switching to the UI thread, so a JSON failure throws on
            // the caller's thread and nothing is appended.
            var lmc = JsonConvert.DeserializeObject<List<ChatRichTextBox.MessageContent>>(sgm.MessageContent);

            sm.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
             {
                 ChatRichTextBox.MessageContent mc = new ChatRichTextBox.MessageContent();
                 mc.msgType = ChatRichTextBox.MessageType.Text;
                 // The header line shows the school name from txtSchoolName rather than the
                 // sender.
                 mc.messageContent = sm.txtSchoolName.Text;
                 sm.txtGroupMessageList.AppendText(mc, ChatRichTextBox.SelfDefineRun.SelfDefineRunType.time, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left);

                 sm.txtGroupMessageList.AppendText("\r\n", ChatRichTextBox.SelfDefineRun.SelfDefineRunType.time, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left, 2);

                 foreach (var r in lmc)
                 {
                     // Each part goes through the MessageContent overload, so the parts keep their
                     // own message types instead of being flattened to text.
                     sm.txtGroupMessageList.AppendText(r);
                 }
                 sm.txtGroupMessageList.AppendText("\r\n", ChatRichTextBox.SelfDefineRun.SelfDefineRunType.other, ChatRichTextBox.SelfDefineRun.SelfDefineRunAlignment.Left);
                 sm.txtGroupMessageList.ScrollToEnd();
             }));
        }

        /// <summary>
        /// 用户加入服务器
        /// </summary>
        public static void JoinGroupResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            // JoinGroupResult and GetSchoolUsers expect ChatListWindow to be registered; the
            // lookup throws if it is not.
            Window gWin = PublicProperty.GlobalWindows["ChatListWindow"];
            // Joining a group shows the tab control and hides the no-friends panel.
            gWin.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
            {
                ChatListWindow chat_list = (ChatListWindow)gWin;
                chat_list.tabControl.Visibility = System.Windows.Visibility.Visible;
                chat_list.gridNoFriends.Visibility = System.Windows.Visibility.Collapsed;


                // A Random seeded with the constant 10 produces the same sequence each time it is
                // created, so bgNumber has the same value on every call. Next(1, 5) returns a
                // value from 1 to 4.
                Random ran = new Random(10);
                var bgNumber =  ran.Next(1, 5);
                // The pack URI loads a resource image named from the number, for example
                // Images/Bg3.png when bgNumber is 3.
                chat_list.group_img.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/Bg" + bgNumber + ".png"));
            }));
            
        }

        /// <summary>
        /// Handles a newly added course: a null decode does nothing. Otherwise an open
        /// AddCourseWindow is told the result, then SchoolMain gets the course in its list, context
        /// menu and flyouts.
        /// </summary>
        public static void AddSchoolClassResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            var c = NetPublicFuncation.Proto_BytesToObject<Course>(DataBytes);
            if (c != null)
            {
                if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                    return;
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];

                // Serializing the Course and reading it back as O_Course copies the properties
                // whose names match. exam is set to an empty collection so later exam inserts have
                // a target.
                var oc = JsonConvert.DeserializeObject<O_Course>(
                    JsonConvert.SerializeObject(c));
                oc.exam = new System.Collections.ObjectModel.ObservableCollection<O_Examination>();


                if (PublicFunction.GlobalWindowIsExists("AddCourseWindow"))
                {
                    AddCourseWindow winCourse = (AddCourseWindow)PublicProperty.GlobalWindows["AddCourseWindow"];
                    winCourse.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                    {
                        // The add window receives both the converted O_Course and the decoded
                        // Course.
                        winCourse.AddCourseResultUpdate(oc, c);
                    }));
                }

                schoolMain.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                {
                    schoolMain.Activate();

                    // The Course is serialized as a one-element array and read back as a list;
                    // newCourses[0] is then the new course.
                    var newCourses = JsonConvert.DeserializeObject<List<O_Course>>(
                         JsonConvert.SerializeObject(new[] { c }));
                    // newCourses[0] is a second O_Course built from the same Course. The list
                    // entry and its menu are therefore distinct from the oc given to
                    // AddCourseWindow.
                    newCourses[0].exam = new System.Collections.ObjectModel.ObservableCollection<O_Examination>();
                    // Inserting at index 0 keeps the newest course first in O_Course.
                    OAuthUserInfo.O_Course.Insert(0, newCourses[0]);

                    var menu = schoolMain.GetCourseMenu(new ObservableCollection<O_Course>(newCourses));
                    var flyouts = schoolMain.GetCourseControl(new ObservableCollection<O_Course>(newCourses));
                    // The course menu and flyout go in at index 1, after the first existing item.
                    // UserJoinSchool inserts user menus at index 0, which pushes earlier items
                    // down.
                    schoolMain.grid.ContextMenu.Items.Insert(1, menu);
                    schoolMain.flyoutsControl.Items.Insert(1, flyouts);
                    PublicFunction.GridMarkChangeByUserSelect(schoolMain, menu);

                    PublicFunction.UpdateSchoolUserCount(schoolMain);
                    // Only the new course is passed here, so the status refresh covers that course
                    // alone.
                    PublicFunction.CourseListLocalStatusHandle(schoolMain,
                        new ObservableCollection<O_Course>(newCourses));
                }));
            }
        }

        /// <summary>
        /// Handles a newly added exam: a null decode does nothing. An open AddExamWindow is
        /// notified, then the exam is attached to the course whose ID equals e.CourseID and a grid
        /// for it is added to SchoolMain.
        /// </summary>
        public static void AddExamResult(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            var e = NetPublicFuncation.Proto_BytesToObject<Examination>(DataBytes);
            if (e != null)
            {
                if (PublicFunction.GlobalWindowIsExists("AddExamWindow"))
                {
                    AddExamWindow winExam = (AddExamWindow)PublicProperty.GlobalWindows["AddExamWindow"];
                    if(winExam != null)
                    winExam.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                    {
                        winExam.AddExamResultUpdate(e);
                    }));
                }

                if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                    return;
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];

                schoolMain.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
                {
                    // Every course whose ID matches gets its own O_Examination and grid; a
                    // CourseID with no match adds nothing.
                    for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                    {
                        if (OAuthUserInfo.O_Course[i].ID == e.CourseID)
                        {
                            // When the IsLightThemeDictionary resource is missing or false, the
                            // exam is converted with ColorConverter and SampleFile is copied
                            // explicitly. Otherwise a plain round trip is used and SampleFile is
                            // left as the conversion set it.
                            if (System.Windows.Application.Current.Resources["IsLightThemeDictionary"] == null ||
                            ((bool)System.Windows.Application.Current.Resources["IsLightThemeDictionary"]) == false)
                            {
                                var oe = JsonConvert.DeserializeObject<O_Examination>(JsonConvert.SerializeObject(e), new ColorConverter());
                                oe.IsExam = false;
                                oe.User = new ObservableCollection<User>();

                                oe.selectUser = new List<User>();
                                // The empty list made above is replaced by the school users whose
                                // UserGroup is "老师".
                                oe.selectUser = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserGroup.Equals("老师")).ToList();
                                // PaperSelectUser is looked up only for a non-empty ID; if no
                                // school user has that ID, it stays null.
                                if(oe.PaperSelectUserID != "")
                                   oe.PaperSelectUser = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserID.Equals(oe.PaperSelectUserID)).FirstOrDefault();

                                oe.SampleFile = e.SampleFile;
                                // Inserting at index 0 puts the new exam first in the course's
                                // exam collection.
                                OAuthUserInfo.O_Course[i].exam.Insert(0, oe);

                                // GetExamGrid receives the whole course list plus index i; the
                                // resulting grid is added at the end of flyoutAreaGrid.
                                var area = schoolMain.GetExamGrid(OAuthUserInfo.O_Course, i);
                                schoolMain.flyoutAreaGrid.Items.Add(area);
                                
                            }
                            else
                            {
                                var oe = JsonConvert.DeserializeObject<O_Examination>(JsonConvert.SerializeObject(e));

                                oe.IsExam = false;
                                oe.User = new ObservableCollection<User>();

                                oe.selectUser = new List<User>();
                                oe.selectUser = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserGroup.Equals("老师")).ToList();
                                if (oe.PaperSelectUserID != "")
                                    oe.PaperSelectUser = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserID.Equals(oe.PaperSelectUserID)).FirstOrDefault();

                                OAuthUserInfo.O_Course[i].exam.Insert(0, oe);

                                var area = schoolMain.GetExamGrid(OAuthUserInfo.O_Course, i);
                                schoolMain.flyoutAreaGrid.Items.Add(area);
                                
                            }
                        }
                    }
                    // Course status is refreshed once for all courses after the loop, even if no
                    // course matched.
                    PublicFunction.CourseListLocalStatusHandle(schoolMain, OAuthUserInfo.O_Course);
                }));
            }


        }

        /// <summary>
        /// 获取学校用户状态
        /// </summary>
        public static void GetSchoolUsers(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            // Each call counts one school's user update and rebuilds the friend list and status
            // points from PublicFunction.GetFriends.
            Window gWin = PublicProperty.GlobalWindows["ChatListWindow"];
            gWin.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
            {
                gWin.Activate();

                ChatListWindow chat_list = (ChatListWindow)gWin;
                // The UDP send happens only on the call where the counter reaches schoolCount
                // exactly. For example, with schoolCount 3 it fires on the third call and not on
                // any later one.
                chat_list.schoolUpdatedCount++;
                if(chat_list.schoolUpdatedCount == chat_list.schoolCount)
                {
                    UDPserver.SendToHost(new System.Net.IPEndPoint(new System.Net.IPAddress(UDPserver.headerIPAddress),
                            UDPserver.SendPort), System.Text.UTF8Encoding.Default.GetBytes(OAuthUserInfo.CurrentSchool.SchoolIP));
                }
                // Both collections are cleared before rebuilding. This removes stale friends and
                // detaches each UserPoints element so it can be added again without a parent
                // conflict.
                chat_list.friendList.Items.Clear();
                chat_list.gridRight.Children.Clear();
                OAuthUserInfo.O_Friend = PublicFunction.GetFriends();
                // An empty friend list shows gridNoFriends instead of the tabs. Hidden keeps each
                // element's layout space, unlike the Collapsed used in JoinGroupResult.
                if (OAuthUserInfo.O_Friend.Count != 0)
                {
                    chat_list.tabControl.Visibility = System.Windows.Visibility.Visible;
                    chat_list.gridNoFriends.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    chat_list.gridNoFriends.Visibility = System.Windows.Visibility.Visible;
                    chat_list.tabControl.Visibility = System.Windows.Visibility.Hidden;
                }

                foreach (var item in OAuthUserInfo.O_Friend)
                {
                    chat_list.friendList.Items.Add(item);
                    // Every friend needs an entry in UserPoints, or this lookup fails.
                    chat_list.gridRight.Children.Add(PublicProperty.UserPoints[item.UserID]);
                }
            }), null);
        }


        /// <summary>
        /// 用户加入服务器
        /// </summary>
        public static void UserJoinSchool(Byte[] DataBytes, WebSocket4Net.WebSocket ws)
        {
            // Handles a user coming online: a known user is marked online. An unknown user is
            // appended to CurrentSchool.User and given a context menu item, a flyout and a new
            // user count.
            var u = NetPublicFuncation.Proto_BytesToObject<User>(DataBytes);
            if (PublicFunction.GlobalWindowIsExists("SchoolMain") == false)
                return;
            SchoolMain sm = (SchoolMain)PublicProperty.GlobalWindows["SchoolMain"];
            sm.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate
            {
                var us = OAuthUserInfo.CurrentSchool.User.Where(r => r.UserID == u.UserID).FirstOrDefault();

                if (us != null)
                {
                    int idx = OAuthUserInfo.CurrentSchool.User.IndexOf(us);
                    OAuthUserInfo.CurrentSchool.User[idx].UserLocalStatus = "在线";
                    OAuthUserInfo.CurrentSchool.User[idx].UserStatus = 1;
                }
                else
                {
                    OAuthUserInfo.CurrentSchool.User.Add(u);
                    var menu = sm.GetUserMenu(u);
                    var flyouts = sm.GetUserFlyouts(u);
                    // User menus go at index 0, ahead of the course menus that
                    // AddSchoolClassResult places at index 1. Flyouts are appended at the end.
                    sm.grid.ContextMenu.Items.Insert(0, menu);
                    sm.flyoutsControl.Items.Add(flyouts);
                    // The count changes only when a new user is added; a status change alone
                    // leaves it as it is.
                    PublicFunction.UpdateSchoolUserCount(sm);
                }

                // As in the exit handlers, the status display is refreshed for all courses.
                PublicFunction.CourseListLocalStatusHandle(sm, OAuthUserInfo.O_Course);
            }));
        }
    }
}
