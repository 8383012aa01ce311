/*
 * Applies server packets that change the client's in-memory state: school members, courses and
 * their exams, school permissions, followed schools, the friend list and chat or group messages.
 * Most handlers come in pairs, one taking raw bytes that it decodes with Proto_BytesToObject and
 * one taking a TransCommandBase whose body already holds the object in DataByteArray. All of them
 * read and edit shared collections on OAuthUserInfo and look up open windows through
 * PublicProperty.GlobalWindows, PublicProperty.AtGroupchat or PublicProperty.UserChatWindows.
 * Edits that touch a window are passed to that window's Dispatcher.Invoke, which runs them
 * synchronously on its UI thread; the other collection edits run on whatever thread calls the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TransCommand;
using TelroNor.ChatRichTextBox;
using TelroNor.Other;
using TelroNor.OAuth;
using System.Net.Http;
using System.Windows.Media;
using Newtonsoft.Json;
using TransCommand.Security;
using Color = System.Drawing.Color;
using MessageBox = System.Windows.MessageBox;
using TelroNor.WelviDexClass;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        public static void UserMessageList(byte[] DataBytes)
        {
            List<SendUserMessage> lum = NetPublicFuncation.Proto_BytesToObject<List<SendUserMessage>>(DataBytes);
        }
        /// <summary>
        /// 学司沟通服信息转发
        /// </summary>
        /// <param name="tc"></param>
        public static void ForwardDMessage(TransCommandBase tc)
        {
            // 当前已在线，进行转发
            if (tc.TransCommandHead != null)
            {
                // 离线消息
                if (tc.TransCommandHead.TransTypeStatus == TransCommandHead.TransCommandStatus.TransCommandOffline)
                {
                    // For an offline-status command, only a SendUserMessage payload is forwarded.
                    // The body is decoded again into a fresh object, marked with IsMessageOffline
                    // = true and sent to the server as ForwardDUserMessage. Any other command type
                    // with this status is not forwarded by this block.
                    if (tc.TransCommandHead.TransType == TransCommandHead.TransCommandType.SendUserMessage)
                    {
                        SendUserMessage sumt = NetPublicFuncation.Proto_BytesToObject<SendUserMessage>(tc.TransCommandBody.DataBytes);
                        sumt.IsMessageOffline = true;
                        OAuthFunc.ProtoSendServer(TransCommandHead.TransCommandType.ForwardDUserMessage,
                                sumt);
                    }
                }

                // 在线消息
                if (tc.TransCommandHead.TransTypeStatus == TransCommandHead.TransCommandStatus.TransCommandOnline)
                {
                    // Mirrors the offline branch for online status, but clears IsMessageOffline.
                    // The two status checks are separate ifs, so a command whose status is neither
                    // value skips both branches.
                    if (tc.TransCommandHead.TransType == TransCommandHead.TransCommandType.SendUserMessage)
                    {
                        SendUserMessage sumt = NetPublicFuncation.Proto_BytesToObject<SendUserMessage>(tc.TransCommandBody.DataBytes);
                        sumt.IsMessageOffline = false;
                        OAuthFunc.ProtoSendServer(TransCommandHead.TransCommandType.ForwardDUserMessage,
                            sumt);
                    }
                }
                // This check ignores TransTypeStatus. A SchoolGroupMessage is forwarded to the
                // group display whatever its status, as long as the head is present; a null head
                // means the whole method does nothing.
                if (tc.TransCommandHead.TransType == TransCommandHead.TransCommandType.SchoolGroupMessage)
                {
                    ForwardDGMessage(tc.TransCommandBody.DataBytes);
                }
            }
        }
        /// <summary>
        /// 学校群组服务转发
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void ForwardDGMessage(byte[] DataBytes)
        {
            // Logs the start time in local time before decoding, so the log entry appears even if
            // decoding then throws.
            WelvidexDebug.Debug("开始转发群组消息：" + DateTime.Now.ToString());
            SendGroupMessage sgm = NetPublicFuncation.Proto_BytesToObject<SendGroupMessage>(DataBytes);
            // Passes the decoded message to the object overload, so both entry points share the
            // same display logic.
            ForwardDGMessage(sgm);
        }
        public static void ForwardDGMessage(SendGroupMessage sgm)
        {
            // Gathers every open SchoolMain window registered in AtGroupchat under the message's
            // GroupID. When no window is registered for that group the array is empty and nothing
            // is shown.
            var result = (from p in PublicProperty.AtGroupchat
                          where p.Key.Equals(sgm.GroupID)
                          select p.Value).ToArray();
            if (result.Count() > 0)
            {
                foreach (SchoolMain gc in result)
                {
                    // Only messages whose MessageType is not Normal are appended, and Normal group
                    // messages are dropped here. The append runs on the calling thread rather than
                    // through a Dispatcher, so this overload must be called on the window's UI
                    // thread.
                    if (!sgm.MessageType.Equals(MessageTypeStatus.Normal))
                    {
                        // The content is read as JSON with Json_StringToObject rather than
                        // Proto_BytesToObject, the same as in SendSchoolGMessage.
                        List<MessageContent> lmc = NetPublicFuncation.Json_StringToObject<List<MessageContent>>(sgm.MessageContent);
                        // Appends the parsed content under the sender's nickname and ID, with a
                        // green header and the server timestamp from DateTimeNow.
                        gc.txtGroupMessageList.AppendRecvRichTextBoxEx(sgm.NickName, sgm.FromUserID,
                                        lmc, ShowTime.Server, HeaderColor.Green, sgm.DateTimeNow);
                    }
                }
            }
        }
        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void ModifyUser(byte[] DataBytes)
        {
            // 将用户对象另存为
            AttentionUser objAttentionUser = NetPublicFuncation.Proto_BytesToObject<AttentionUser>(DataBytes);

            // 检查用户列表中是否已经有此用户
            ObservableCollection<TransCommand.User> vDUser =
                OAuthUserInfo.CurrentSchool == null ? new ObservableCollection<User>() : OAuthUserInfo.CurrentSchool.users;
            // When CurrentSchool is null the lookup runs against a new empty collection, so ou
            // stays null and the Remove on CurrentSchool below is never reached. SingleOrDefault
            // throws InvalidOperationException if two school users share the UserID.
            var ou = vDUser.Where(p => p.UserID == objAttentionUser.CurrentUser.UserID).SingleOrDefault();
            if (ou != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(ou);
            }

            // 修改用户信息
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                // Walks every exam of every course looking for the same UserID. O_Course and each
                // course's exam list must be non-null, or the loop throws.
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    // Within one exam, SingleOrDefault throws if the user appears twice in that
                    // exam's list.
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == objAttentionUser.CurrentUser.UserID).SingleOrDefault();

                    //修改用户
                    if (oou != null)
                    {
                        // 移除用户
                        OAuthUserInfo.O_Course[i].exam[j].user.Remove(oou);
                        // Returns after the first exam that held the user, so the user is removed
                        // from at most one exam list across all courses. This handler only removes
                        // the user; it adds no updated copy to any list.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="tcBase"></param>
        public static void ModifyUser(TransCommandBase tcBase)
        {
            // 将用户对象另存为
            AttentionUser objAttentionUser = tcBase.TransCommandBody.DataByteArray as AttentionUser;
            

            // 检查用户列表中是否已经有此用户
            ObservableCollection<TransCommand.User> vDUser =
                OAuthUserInfo.CurrentSchool == null ? new ObservableCollection<User>() : OAuthUserInfo.CurrentSchool.users;
            // The payload is read with an as cast, so a body that is not an AttentionUser gives
            // null and this line throws NullReferenceException. Apart from that, the steps match
            // the byte overload: remove from the school list, then from the first exam that holds
            // the user.
            var ou = vDUser.Where(p => p.UserID == objAttentionUser.CurrentUser.UserID).SingleOrDefault();
            if (ou != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(ou);
            }

            // 修改用户信息
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == objAttentionUser.CurrentUser.UserID).SingleOrDefault();

                    //修改用户
                    if (oou != null)
                    {
                        // 移除用户
                        OAuthUserInfo.O_Course[i].exam[j].user.Remove(oou);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 用户进入班级打开
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void UserEnterClass(byte[] DataBytes)
        {
            // The packet is ignored unless a SchoolMain window is registered, and then even the
            // payload is not decoded.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
            {
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                // 学校班级
                if (schoolMain != null)
                {
                    // Decoding happens on the calling thread, and the decoded user is then
                    // captured by the delegate below.
                    TransCommand.User u = NetPublicFuncation.Proto_BytesToObject<TransCommand.User>(DataBytes);
                    // Invoke blocks until the delegate finishes on the SchoolMain UI thread, so
                    // every list edit in it runs on that thread before this method returns.
                    schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                    {
                        // When the user entering the class is the local user, the dialog is closed
                        // through KillUserDialog and no list is changed.
                        if (OAuthUserInfo.MyUser.UserID == u.UserID)
                        {
                            schoolMain.KillUserDialog();
                            return;
                        }

                        // 检查用户列表中是否已经有此用户
                        TransCommand.User vDUser = OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == u.UserID).SingleOrDefault();
                        // This lookup uses CurrentSchool without a null check, so CurrentSchool
                        // must be set whenever SchoolMain is open.
                        if (vDUser != null)
                        {
                            // 移除更新的用户
                            OAuthUserInfo.CurrentSchool.users.Remove(vDUser);
                        }

                        // Removes the entering user from the first exam list that holds them, the
                        // same way ModifyUser does.
                        for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                        {
                            for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                            {
                                var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == u.UserID).SingleOrDefault();

                                //修改用户
                                if (oou != null)
                                {
                                    OAuthUserInfo.O_Course[i].exam[j].user.Remove(oou);
                                    // This return leaves only the delegate; the outer method then
                                    // returns normally after Invoke.
                                    return;
                                }
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 请离班级
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void UserBeRemove(byte[] DataBytes)
        {
            // 检查用户列表中是否已经有此用户
            TransCommand.User u = NetPublicFuncation.Proto_BytesToObject<TransCommand.User>(DataBytes);

            // The permission entry is removed only while a SchoolSetting window is registered. The
            // course scan further down runs either way.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolSetting))
            {
                SchoolSetting schoolSetting = (SchoolSetting)PublicProperty.GlobalWindows[GlobalKeys.SchoolSetting];
                schoolSetting.Dispatcher.Invoke((ThreadStart)delegate
                {
                    // Runs on the SchoolSetting UI thread and finds the permission entry for this
                    // user. SingleOrDefault throws if two entries hold the same UserID, and each
                    // entry's user must be non-null.
                    SchoolUserPermission sup = OAuthUserInfo.O_SchoolUserPermission.Where(bu => bu.user.UserID == u.UserID).SingleOrDefault();
                    OAuthUserInfo.O_SchoolUserPermission.Remove(sup);

                });
            }

            // This scan runs on the calling thread, outside any Dispatcher, and replaces the
            // user's exam entry rather than removing it.
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == u.UserID).SingleOrDefault();

                    //修改用户
                    if (oou != null)
                    {
                        // IndexOf finds the position of the matched entry again so it can be
                        // overwritten in place, which keeps its order in the list.
                        int iIndex = OAuthUserInfo.O_Course[i].exam[j].user.IndexOf(oou);
                        if (iIndex > -1)
                        {
                            // A JSON round trip with Newtonsoft builds a new User with the
                            // received values, so the exam list does not hold the same instance as
                            // the decoded payload.
                            OAuthUserInfo.O_Course[i].exam[j].user[iIndex] = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(u));
                        }

                        // If the updated user is the local user, their PID is copied onto MyUser
                        // as well. Only PID is copied; the other fields of MyUser stay as they
                        // were.
                        if (u.UserID == OAuthUserInfo.MyUser.UserID)
                        {
                            OAuthUserInfo.MyUser.PID = u.PID;
                        }

                        // Stops after the first exam that held the user. Any later exam holding
                        // the same user keeps its old entry.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 请离班级
        /// </summary>
        /// <param name="tcBase"></param>
        public static void UserBeRemove(TransCommandBase tcBase)
        {
            // Unlike the byte overload, the whole method, including the course scan, sits inside
            // this window check. Without a registered SchoolSetting window nothing changes.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolSetting))
            {
                SchoolSetting schoolSetting = (SchoolSetting)PublicProperty.GlobalWindows[GlobalKeys.SchoolSetting];
                // 检查用户列表中是否已经有此用户
                TransCommand.User u = tcBase.TransCommandBody.DataByteArray as TransCommand.User;
                // A null registry entry skips only the permission removal; the course scan below
                // still runs.
                if (schoolSetting != null)
                {
                    // As in the byte overload, Invoke runs the permission removal synchronously on
                    // the SchoolSetting UI thread.
                    schoolSetting.Dispatcher.Invoke((ThreadStart)delegate
                    {
                        // As in the other overload, the removed user's permission entry goes.
                        var supb = OAuthUserInfo.O_SchoolUserPermission.Where(bu => bu.user.UserID == u.UserID).SingleOrDefault();
                        OAuthUserInfo.O_SchoolUserPermission.Remove(supb);

                    });
                }

                // Runs on the calling thread and updates the first matching exam entry with a
                // JSON-built copy of u, then syncs MyUser.PID if the user is the local one.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                    {
                        var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == u.UserID).SingleOrDefault();

                        //修改用户
                        if (oou != null)
                        {
                            int iIndex = OAuthUserInfo.O_Course[i].exam[j].user.IndexOf(oou);
                            if (iIndex > -1)
                            {
                                OAuthUserInfo.O_Course[i].exam[j].user[iIndex] = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(u));
                            }

                            if (u.UserID == OAuthUserInfo.MyUser.UserID)
                            {
                                OAuthUserInfo.MyUser.PID = u.PID;
                            }

                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 职业离开
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void UserLeaveClass(byte[] DataBytes)
        {
            // The entry is picked by the current school's ID matched against each permission
            // entry's user ClassID, and the received bytes are not decoded. CurrentSchool must be
            // non-null, and SingleOrDefault throws if more than one entry matches.
            var supb = OAuthUserInfo.O_SchoolUserPermission.Where(bu => bu.user.ClassID == OAuthUserInfo.CurrentSchool.ID).SingleOrDefault();
            // A missing entry is logged with the local time and not treated as an error.
            if (supb != null)
                OAuthUserInfo.O_SchoolUserPermission.Remove(supb);
            else
                WelvidexDebug.Debug("没有找到班级：" + DateTime.Now);
        }
        /// <summary>
        /// 职业离开
        /// </summary>
        /// <param name="tc"></param>
        public static void UserLeaveClass(TransCommandBase tc)
        {
            // Here the entry is matched by the school ID in the payload. The type test sits inside
            // the predicate, so a payload that is not a School matches no entry and only the "not
            // found" log is written.
            var supb = OAuthUserInfo.O_SchoolUserPermission.Where(bu => bu.school != null && tc.TransCommandBody.DataByteArray is School &&
                                   bu.school.ID == ((School)tc.TransCommandBody.DataByteArray).ID).SingleOrDefault();
            if (supb != null)
                OAuthUserInfo.O_SchoolUserPermission.Remove(supb);
            else
                WelvidexDebug.Debug("没有找到班级：" + DateTime.Now);
        }
        /// <summary>
        /// 删除课程
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void DeleteCourse(byte[] DataBytes)
        {
            // 检查用户列表中是否已经有此用户
            string cID = NetPublicFuncation.Proto_BytesToObject<string>(DataBytes);

            // The course is looked up by ClassID against the received string before the window
            // check. SingleOrDefault throws if two courses share that ClassID.
            O_Course course = OAuthUserInfo.O_Course.Where(p => p.ClassID == cID).SingleOrDefault();
            // In this overload every change, including removal from O_Course, happens only while a
            // SchoolMain window is registered.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
            {
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                // 学校班级
                if (schoolMain != null)
                {
                    // Invoke runs the block synchronously on the SchoolMain UI thread; an unknown
                    // ClassID leaves course null and nothing happens.
                    schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                    {
                        if (course != null)
                        {
                            if (course.exam != null)
                            {
                                // Before the course goes, each user in each of its exams is added
                                // back to CurrentSchool.users. Nothing checks whether a user is
                                // already there, so a user found in two exams is added twice.
                                foreach (O_Examination oe in course.exam)
                                {
                                    foreach (User ou in oe.user)
                                    {
                                        OAuthUserInfo.CurrentSchool.users.Add(ou);
                                    }
                                }
                            }

                            // Looks at top-level TreeView items only and removes any TreeViewItem
                            // whose Header is an O_Course with the same ID as the deleted course.
                            for (int i = 0; i < schoolMain.tvSchool.Items.Count; i++)
                            {
                                if (schoolMain.tvSchool.Items[i] is TreeViewItem)
                                {
                                    TreeViewItem tvi = schoolMain.tvSchool.Items[i] as TreeViewItem;
                                    if (tvi.Header is O_Course)
                                    {
                                        O_Course schoolC = tvi.Header as O_Course;
                                        if (schoolC.ID == course.ID)
                                        {
                                            schoolMain.tvSchool.Items.Remove(tvi);
                                        }
                                    }
                                }
                            }

                            // The course leaves O_Course last, after its users have been returned
                            // to the school list and its tree node removed.
                            OAuthUserInfo.O_Course.Remove(course);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 删除课程
        /// </summary>
        /// <param name="tc"></param>
        public static void DeleteCourse(TransCommandBase tc)
        {
            // 检查用户列表中是否已经有此用户
            if (!(tc.TransCommandBody.DataByteArray is string))
                return;
            // The guard above has already returned for a payload that is not a string, so this
            // cast cannot fail.
            string cID = (string)tc.TransCommandBody.DataByteArray;

            O_Course course = OAuthUserInfo.O_Course.Where(p => p.ClassID == cID).SingleOrDefault();
            // In this overload the course's users are returned and the course is removed whether
            // or not SchoolMain is open; only the tree update depends on the window.
            if (course != null)
            {
                // The adds to CurrentSchool.users here run on the calling thread, not through the
                // Dispatcher.
                if (course.exam != null)
                {
                    foreach (O_Examination oe in course.exam)
                    {
                        foreach (User ou in oe.user)
                        {
                            OAuthUserInfo.CurrentSchool.users.Add(ou);
                        }
                    }
                }

                if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
                {
                    SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                    // 学校班级
                    if (schoolMain != null)
                    {
                        // Only the tree item removal is marshalled to the SchoolMain UI thread,
                        // and Invoke waits for it before the course is removed below.
                        schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                        {
                            for (int i = 0; i < schoolMain.tvSchool.Items.Count; i++)
                            {
                                if (schoolMain.tvSchool.Items[i] is TreeViewItem)
                                {
                                    TreeViewItem tvi = schoolMain.tvSchool.Items[i] as TreeViewItem;
                                    if (tvi.Header is O_Course)
                                    {
                                        O_Course schoolC = tvi.Header as O_Course;
                                        if (schoolC.ID == course.ID)
                                        {
                                            schoolMain.tvSchool.Items.Remove(tvi);
                                        }
                                    }
                                }
                            }
                        });
                    }
                }

                // Removal from O_Course happens even when no SchoolMain window is registered.
                OAuthUserInfo.O_Course.Remove(course);
            }
        }
        /// <summary>
        /// 删除考试
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void DeleteExam(byte[] DataBytes)
        {
            // The exam to delete is identified by its SSID, decoded here as an int.
            int ssid = NetPublicFuncation.Proto_BytesToObject<int>(DataBytes);

            //修改课程
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                // Every course is searched with no early exit, so an exam with this SSID is
                // removed from each course that holds one. Within a single course, two exams with
                // the same SSID make SingleOrDefault throw.
                var exam = OAuthUserInfo.O_Course[i].exam.Where(p => p.SSID == ssid).SingleOrDefault();
                //修改考试
                if (exam != null)
                {
                    // The exam's users are added back to CurrentSchool.users before the exam is
                    // dropped, with no duplicate check. CurrentSchool must be non-null.
                    foreach (User u in exam.user)
                    {
                        OAuthUserInfo.CurrentSchool.users.Add(u);
                    }
                    // This removal runs after the foreach over exam.user has ended, so it does not
                    // disturb that enumeration.
                    OAuthUserInfo.O_Course[i].exam.Remove(exam);
                }
            }
        }
        /// <summary>
        /// 删除考试
        /// </summary>
        /// <param name="tc"></param>
        public static void DeleteExam(TransCommandBase tc)
        {
            // Only a boxed int passes this guard; any other payload, including null, returns with
            // no change.
            if (!(tc.TransCommandBody.DataByteArray is int))
                return;

            // Same as the byte overload: each course holding an exam with this SSID loses it, and
            // its users go back to the school list.
            int ssid = (int)tc.TransCommandBody.DataByteArray;

            //修改课程
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                var exam = OAuthUserInfo.O_Course[i].exam.Where(p => p.SSID == ssid).SingleOrDefault();
                //修改考试
                if (exam != null)
                {
                    foreach (User u in exam.user)
                    {
                        OAuthUserInfo.CurrentSchool.users.Add(u);
                    }
                    OAuthUserInfo.O_Course[i].exam.Remove(exam);
                }
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void DeletePerson(byte[] DataBytes)
        {
            // 将用户对象另存为
            AttentionUser objPerson = NetPublicFuncation.Proto_BytesToObject<AttentionUser>(DataBytes);

            // When the deleted person is the local user, the only action is closing the dialog
            // through KillUserDialog on SchoolMain's UI thread. The school and exam lists are left
            // untouched.
            if (objPerson.CurrentUser.UserID == OAuthFunc.UserID)
            {
                if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
                {
                    SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                    // 学校班级
                    if (schoolMain != null)
                    {
                        schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                        {
                            schoolMain.KillUserDialog();
                        });
                    }
                }
                // This return also covers the case where no SchoolMain is open, so deleting the
                // local user then changes nothing.
                return;
            }

            // 检查用户列表中是否已经有此用户
            ObservableCollection<TransCommand.User> vDUser = OAuthUserInfo.CurrentSchool.users;
            // CurrentSchool must be non-null here, since this overload has no fallback to an empty
            // list.
            var ou = vDUser.Where(p => p.UserID == objPerson.CurrentUser.UserID).SingleOrDefault();
            if (ou != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(ou);
            }

            //修改用户
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == objPerson.CurrentUser.UserID).SingleOrDefault();

                    //修改用户
                    if (oou != null)
                    {

                        OAuthUserInfo.O_Course[i].exam[j].user.Remove(oou);
                        // Removal stops at the first exam that holds the person; the same person
                        // in a later exam remains.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="tcBase"></param>
        public static void DeletePerson(TransCommandBase tcBase)
        {
            // 将用户对象另存为
            AttentionUser objPerson = tcBase.TransCommandBody.DataByteArray as AttentionUser;

            // The payload comes through an as cast; a body that is not an AttentionUser makes this
            // comparison throw.
            if (objPerson.CurrentUser.UserID == OAuthFunc.UserID)
            {
                if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
                {
                    SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                    // 学校班级
                    if (schoolMain != null)
                    {
                        schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                        {
                            schoolMain.KillUserDialog();
                        });
                    }
                }
                return;
            }

            // 检查用户列表中是否已经有此用户
            ObservableCollection<TransCommand.User> vDUser = OAuthUserInfo.CurrentSchool.users;
            // From here the steps match the byte overload: remove from the school list, then from
            // the first exam list that holds the person.
            var ou = vDUser.Where(p => p.UserID == objPerson.CurrentUser.UserID).SingleOrDefault();
            if (ou != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(ou);
            }

            //修改用户
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user.Where(p => p.UserID == objPerson.CurrentUser.UserID).SingleOrDefault();

                    //修改用户
                    if (oou != null)
                    {

                        OAuthUserInfo.O_Course[i].exam[j].user.Remove(oou);
                        // The return ends the scan after one removal, as in the other overload.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void DeleteCollect(byte[] DataBytes)
        {
            // The payload is a School, and only its ID is used to find the followed school to
            // drop.
            School p = NetPublicFuncation.Proto_BytesToObject<School>(DataBytes);

            // 未达到最大连接用户，添加新用户
            var us = (from m in OAuthUserInfo.SchoolAttentionList
                      where m.ID.Equals(p.ID)
                      select m).SingleOrDefault();
            // A school that is not in SchoolAttentionList is ignored. SingleOrDefault throws if
            // the list holds two entries with this ID.
            if (us != null)
            {
                OAuthUserInfo.SchoolAttentionList.Remove(us);
            }
        }
        /// <summary>
        /// 修改用户昵称
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void ModifyUserNickName(byte[] DataBytes)
        {
            // 接收修改数据
            TransCommand.User u = NetPublicFuncation.Proto_BytesToObject<TransCommand.User>(DataBytes);
            // 检查用户是否已经存在，如果存在则移除
            ModifyAndRemoveUserDialog(u);
            // The tree and count refresh below happen only while SchoolMain is registered; the
            // call above runs either way.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
            {
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                // A null registry entry ends the method after the call above has already run.
                if (schoolMain == null)
                    return;

                // On the SchoolMain UI thread, the user's tree item is deleted first and the
                // school user count is updated after it.
                schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                {
                    // 删除用户
                    PublicFunction.DeleteUserTreeViewItem(u.UserID);
                    // 更新用户数量
                    PublicFunction.UpdateSchoolUserCount(schoolMain);
                });
            }
        }
        /// <summary>
        /// 修改用户昵称
        /// </summary>
        /// <param name="tc"></param>
        public static void ModifyUserNickName(TransCommandBase tc)
        {
            // 接收修改数据
            TransCommand.User u = tc.TransCommandBody.DataByteArray as TransCommand.User;
            // 检查用户是否已经存在，如果存在则移除
            ModifyAndRemoveUserDialog(u);
            // This overload gets the user through an as cast, so a non-User payload reaches the
            // calls with null.
            if (PublicFunction.GlobalWindowIsExists(GlobalKeys.SchoolMain))
            {
                SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[GlobalKeys.SchoolMain];
                if (schoolMain == null)
                    return;

                // Same UI-thread sequence as the byte overload: delete the user's tree item, then
                // update the count.
                schoolMain.Dispatcher.Invoke((ThreadStart)delegate
                {
                    // 删除用户
                    PublicFunction.DeleteUserTreeViewItem(u.UserID);
                    // 更新用户数量
                    PublicFunction.UpdateSchoolUserCount(schoolMain);
                });
            }
        }
        /// <summary>
        /// Adds a newly followed school unless one with the same ID is already listed, so a
        /// repeated packet adds no duplicate.
        /// </summary>
        public static void UserAttentionSchool(byte[] DataBytes)
        {
            School p = NetPublicFuncation.Proto_BytesToObject<School>(DataBytes);

            // 未达到最大连接用户，添加新用户
            var us = (from m in OAuthUserInfo.SchoolAttentionList
                      where m.ID.Equals(p.ID)
                      select m).SingleOrDefault();
            // SingleOrDefault throws if the list already holds two entries with this ID.
            if (us == null)
            {
                OAuthUserInfo.SchoolAttentionList.Add(p);
            }
        }
        /// <summary>
        /// 用户登入验证
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void UserGrantLogin(byte[] DataBytes)
        {
            // Decodes the packet with the process's default encoding to look for text markers
            // before it is read as protobuf below.
            string rs = Encoding.Default.GetString(DataBytes);

            // Login counts as granted when the text has no LoginResulte marker and is not empty
            // once every GrantLogin marker is removed. For example, a packet that is exactly the
            // GrantLogin marker becomes "" after Replace and takes the failure branch.
            if (rs.IndexOf(mPackageType.LoginResulte) < 0 && !rs.Replace(mPackageType.GrantLogin, "").Equals(""))
            {
                // The login window must be registered under "UserLogin". Because this branch
                // creates and shows a window on the calling thread, it must run on the UI thread.
                UserLogin userLogin = (PublicProperty.GlobalWindows["UserLogin"] as UserLogin);
                userLogin.BtnLogin.IsEnabled = true;
                Welvidex_Main welvidex_main = new Welvidex_Main();
                // The new window is made the application's MainWindow before the login window is
                // hidden and the new window is shown.
                Application.Current.MainWindow = welvidex_main;
                userLogin.Hide();
                userLogin.IsIndeterminatePB.Visibility = Visibility.Hidden;
                welvidex_main.Show();
                // The same bytes are now decoded as a protobuf FirendInfoList to fill the session
                // state.
                FirendInfoList fil = NetPublicFuncation.Proto_BytesToObject<FirendInfoList>(DataBytes);
                // Each list that is null in the payload becomes an empty ObservableCollection, so
                // later handlers such as SendUserMessage can enumerate lFirend without a null
                // check.
                OAuthUserInfo.lFirend = fil.FirendList != null ? new ObservableCollection<TransCommand.UserFriend>(fil.FirendList) : new ObservableCollection<UserFriend>();
                OAuthUserInfo.lAttention = fil.AttentionList != null ? new ObservableCollection<UserFriend>(fil.AttentionList) : new ObservableCollection<UserFriend>();
                OAuthUserInfo.lFans = fil.FansList != null ? new ObservableCollection<UserFriend>(fil.FansList) : new ObservableCollection<UserFriend>();
                OAuthUserInfo.SchoolAttentionList = fil.UserAttentionSchoolList != null ? new ObservableCollection<TransCommand.School>(fil.UserAttentionSchoolList) : new ObservableCollection<TransCommand.School>();
                OAuthUserInfo.SchoolHistoryList = fil.UserHistorySchoolList != null ? new ObservableCollection<TransCommand.School>(fil.UserHistorySchoolList) : new ObservableCollection<TransCommand.School>();
                // MyUser is taken as sent, with no null fallback; later handlers read
                // MyUser.UserID.
                OAuthUserInfo.MyUser = fil.CurrentUser;
                // Messages that arrived with the login packet are stored one by one with
                // DBOperation.AddMessage, passing false.
                if (fil.UserMessageList != null && fil.UserMessageList.Count > 0)
                {
                    List<SendUserMessage> lum = fil.UserMessageList;
                    foreach (var sum in lum)
                    {
                        DBOperation.AddMessage(sum, false);
                    }
                }
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so this Invoke runs
                // the delegate right away on that thread.
                Dispatcher.CurrentDispatcher.Invoke((ThreadStart)delegate {
                    // The main window registers only when it has loaded, so the one constructed
                    // above is used directly.
                    Welvidex_Main qm = welvidex_main;
                    // Fills the friend list view in the new main window.
                    qm.ShowFirendList();
                    // Saves the login name, password and the two checkbox states, which are
                    // nullable bools from IsChecked.
                    DBOperation.AddUser(OAuthFunc.UserName, OAuthFunc.Password, userLogin.ckbIsAutoLogin.IsChecked, userLogin.ckbIsRemember.IsChecked);
                });
            }
            else
            {
                // Failure path: the progress bar is collapsed, which frees its layout space, the
                // error text is shown, and the login button is enabled again so the user can
                // retry.
                UserLogin userLogin = (PublicProperty.GlobalWindows["UserLogin"] as UserLogin);
                userLogin.IsIndeterminatePB.Visibility = Visibility.Collapsed;
                userLogin.LabErrorInfo.Text = "用户名或密码错误";
                userLogin.LabErrorInfo.Visibility = Visibility.Visible;
                userLogin.BtnLogin.IsEnabled = true;
            }
        }
        /// <summary>
        /// 发送群消息
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void SendSchoolGMessage(byte[] DataBytes)
        {
            // The lookup matches ForwardDGMessage, but here each append is sent to the window's
            // Dispatcher, so this handler can be called from a non-UI thread.
            SendGroupMessage sgm = NetPublicFuncation.Proto_BytesToObject<SendGroupMessage>(DataBytes);
            var result = (from p in PublicProperty.AtGroupchat
                          where p.Key.Equals(sgm.GroupID)
                          select p.Value).ToArray();
            if (result.Count() > 0)
            {
                foreach (SchoolMain schoolM in result)
                {
                    if (!sgm.MessageType.Equals(MessageTypeStatus.Normal))
                    {
                        // The content is parsed on the calling thread; only the append is
                        // marshalled to the SchoolMain UI thread.
                        List<MessageContent> lmc = NetPublicFuncation.Json_StringToObject<List<MessageContent>>(sgm.MessageContent);
                        schoolM.Dispatcher.Invoke((ThreadStart)delegate
                        {
                            schoolM.txtGroupMessageList.AppendRecvRichTextBoxEx(sgm.NickName,
                                sgm.FromUserID, lmc, ShowTime.Server, HeaderColor.Green, sgm.DateTimeNow);
                        });
                    }
                }
            }
        }
        /// <summary>
        /// 发送用户消息
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void SendUserMessage(byte[] DataBytes)
        {
            // Every step, including the friend list update, sits inside this try. Any exception is
            // logged and swallowed, so a failed display also skips the friend refresh below.
            try
            {
                SendUserMessage sum = NetPublicFuncation.Proto_BytesToObject<SendUserMessage>(DataBytes);
                // Normal messages go to AddNewWindow. Other types are shown only if a chat window
                // with the sender is already open, and are otherwise not displayed.
                if (sum.MessageType.Equals(MessageTypeStatus.Normal))
                {
                    AddNewWindow(sum);
                }
                else
                {
                    // 如果正在进行会话，接收消息
                    // 未打开不接收消息
                    if (PublicProperty.UserChatWindows.ContainsKey(sum.FromUserID))
                    {
                        // Brings the sender's existing chat window up before the message is
                        // appended.
                        PublicProperty.UserChatWindows[sum.FromUserID].Show();// 显示聊天窗口
                        if (!sum.MessageType.Equals(MessageTypeStatus.Normal))
                        {
                            // 追加消息
                            WelvidexDebug.Debug("开始接收消息：" + DateTime.Now.ToString());
                            // The controls are found by name inside the chat window; the casts
                            // throw if an element with that name has another type.
                            RichTextBox rtb = (RichTextBox)PublicProperty.UserChatWindows[sum.FromUserID].FindName("rtbMessageSend");
                            TextBlock tebDate = (TextBlock)PublicProperty.UserChatWindows[sum.FromUserID].FindName("txtTime");
                            List<MessageContent> lmc = NetPublicFuncation.Json_StringToObject<List<MessageContent>>(sum.MessageContent);
                            // The first argument passed here is the current text of the window's
                            // txtTime block, and the time shown comes from SendDateTime.
                            rtb.AppendRecvRichTextBoxEx(tebDate.Text, sum.FromUserID, lmc, ShowTime.Server, HeaderColor.Green, sum.SendDateTime);
                        }
                    }
                }

                // SingleOrDefault throws if the friend list holds the same sender twice. If the
                // sender is absent, friend is null and the next lines throw. Either way the catch
                // below logs the error and the method returns.
                var friend = OAuthUserInfo.lFirend.Where(p => p.ToUser.UserID == sum.FromUserID).SingleOrDefault();
                // Remembers the friend's position so the same object can be written back to the
                // same slot.
                int ix = OAuthUserInfo.lFirend.IndexOf(friend);
                // Builds a new string with the same characters and assigns it back, so UserID
                // keeps its value.
                char[] c = friend.ToUser.UserID.ToCharArray();
                friend.ToUser.UserID = new string(c);
                // Setting an ObservableCollection item raises a Replace CollectionChanged event,
                // even for the same object, so views bound to lFirend redraw that friend's row.
                OAuthUserInfo.lFirend[ix] = friend;
            }
            catch (Exception ex)
            {
                // Logs the exception message with the local time; the method then returns
                // normally.
                WelvidexDebug.Debug("发送用户消息：" + ex.Message + DateTime.Now.ToString());
            }
        }
        /// <summary>
        /// 保存修改
        /// </summary>
        /// <param name="DataBytes"></param>
        public static void SendUserModify(byte[] DataBytes)
        {
            // 检查用户列表中是否已经有此用户
            AttentionUser u = NetPublicFuncation.Proto_BytesToObject<AttentionUser>(DataBytes);
            // CurrentSchool must be non-null. The updated user is taken off the school's user list
            // before the exam lists are updated.
            var vDUser = OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == u.CurrentUser.UserID).SingleOrDefault();
            if (vDUser != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(vDUser);
            }

            //修改用户
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    // oou is the exam's whole user list here, not a single user.
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user;
                    // With no match, SingleOrDefault gives null and IndexOf returns -1, unless the
                    // list holds a null entry. Two entries with the same UserID make
                    // SingleOrDefault throw.
                    int index = oou.IndexOf(oou.Where(uu => uu.UserID == u.CurrentUser.UserID).SingleOrDefault());
                    if (index < 0)
                        continue;
                    // Replaces the entry in place with a JSON-built copy of CurrentUser, so the
                    // list does not share the payload's instance.
                    OAuthUserInfo.O_Course[i].exam[j].user[index] = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(u.CurrentUser));

                    // There is no return here, so every exam in every course that holds the user
                    // gets the new copy, and MyUser.PID may be set once for each such exam.
                    if (u.CurrentUser.UserID == OAuthUserInfo.MyUser.UserID)
                    {
                        OAuthUserInfo.MyUser.PID = u.CurrentUser.PID;
                    }
                }
            }
        }
        /// <summary>
        /// 保存修改
        /// </summary>
        /// <param name="tcBase"></param>
        public static void SendUserModify(TransCommandBase tcBase)
        {
            // 检查用户列表中是否已经有此用户
            AttentionUser u = tcBase.TransCommandBody.DataByteArray as AttentionUser;
            // The payload comes through an as cast; a body that is not an AttentionUser makes this
            // lookup throw before any list is changed.
            var vDUser = OAuthUserInfo.CurrentSchool.users.Where(p => p.UserID == u.CurrentUser.UserID).SingleOrDefault();
            if (vDUser != null)
            {
                // 移除更新的用户
                OAuthUserInfo.CurrentSchool.users.Remove(vDUser);
            }

            //修改用户
            for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
            {
                for (int j = 0; j < OAuthUserInfo.O_Course[i].exam.Count; j++)
                {
                    var oou = OAuthUserInfo.O_Course[i].exam[j].user;
                    // As in the byte overload, -1 means this exam does not hold the user and the
                    // scan moves on to the next exam.
                    int index = oou.IndexOf(oou.Where(uu => uu.UserID == u.CurrentUser.UserID).SingleOrDefault());
                    if (index < 0)
                        continue;
                    // Each matching exam gets its own JSON-built copy of CurrentUser, and the scan
                    // continues through all courses.
                    OAuthUserInfo.O_Course[i].exam[j].user[index] = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(u.CurrentUser));

                    if (u.CurrentUser.UserID == OAuthUserInfo.MyUser.UserID)
                    {
                        OAuthUserInfo.MyUser.PID = u.CurrentUser.PID;
                    }
                }
            }
        }
    }
}
