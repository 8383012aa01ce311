/*
 * Decodes binary frames that arrive on the WebSocket and sends each one to a handler chosen by its
 * command code. TransProcess reads the outer CommandData, passes its still-encoded Data payload
 * on, and discards any exception raised during the dispatch. Most handlers decode the payload into
 * a transport type and put it into a small update or reply object. If the target window is
 * registered in PublicProperty.GlobalWindows, they then run that object's Run on the window's
 * dispatcher with a blocking Invoke. The allowed-message handlers instead change the session state
 * held in OAuthUserInfo directly, on the receiving thread.
 */
namespace TelroNor.Net
{
    using MahApps.Metro;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using TelroNor;
    using TelroNor.OAuth;
    using TelroNor.Other;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using TransCommand;
    using WebSocket4Net;

    public static partial class TransMessageProcess
    {
        /// <summary>
        /// Entry point for each binary frame. CMD picks the case, and each handler decodes Data
        /// into its own type, so a code must always pair with the payload type its handler expects.
        /// A code that matches no case leaves the switch, and the frame is ignored.
        /// </summary>
        public static void TransProcess(WebSocket ws, byte[] bytes)
        {
            // Any exception lands in the empty catch below, so a bad frame ends with no message
            // and no reply. That includes exceptions from decoding, from a handler, or from a
            // delegate run through Dispatcher.Invoke, which rethrows on the calling thread.
            try
            {
                CommandData data = NetPublicFuncation.Proto_BytesToObject<CommandData>(bytes);
                byte[] objData = data.Data;
                switch (data.CMD)
                {
                    case UserCommand.查询学校拥有者:
                        GetSchoolUsers(objData, ws);
                        return;

                    // 创建学校 and 申请加入指定学校 share UserJoinSchool, so both replies must carry the
                    // payload that handler decodes.
                    case UserCommand.创建学校:
                        UserJoinSchool(objData, ws);
                        return;

                    case UserCommand.申请加入指定学校:
                        UserJoinSchool(objData, ws);
                        return;

                    case UserCommand.教师主动退出学校:
                        UserExitSchoolResult(objData, ws);
                        return;

                    case UserCommand.踢出班级:
                        UserExitResult(objData, ws);
                        return;

                    case UserCommand.班级已经被删除:
                        // These message-box cases decode no payload. MessageBox.Show is modal and
                        // holds this call until the user closes the box.
                        MessageBox.Show(EncryptedStrings.Get(0x5d1a));
                        return;

                    case UserCommand.踢出班级异常:
                        MessageBox.Show(EncryptedStrings.Get(0x5d28));
                        return;

                    case UserCommand.用户群发消息:
                        JoinGroupResult(objData, ws);
                        return;

                    case UserCommand.删除试卷:
                        DelExamResult(objData, ws);
                        return;

                    case UserCommand.删除试卷成绩:
                        DelCourceResult(objData, ws);
                        return;

                    case UserCommand.查询好友:
                        GetFirendResult(objData, ws);
                        return;

                    case UserCommand.增加自己的粉丝:
                        AddFans(objData, ws);
                        return;

                    case UserCommand.增加好友:
                        AddFirend(objData, ws);
                        return;

                    case UserCommand.关注所有者:
                        AddAttention(objData, ws);
                        return;

                    case UserCommand.删除指定关注:
                        DeleteFirend(objData, ws);
                        return;

                    case UserCommand.删除学校关注:
                        DeleteSchoolAttention(objData, ws);
                        return;

                    case UserCommand.删除指定历史:
                        DeleteUserHistory(objData, ws);
                        return;

                    case UserCommand.关注学校:
                        AttentionSchool(objData, ws);
                        return;

                    case UserCommand.解除黑名单:
                        FirendBlackList(objData, ws);
                        return;

                    case UserCommand.发送单独信息:
                        UserMessageResult(objData, ws);
                        return;

                    case UserCommand.发送讨论组信息:
                        GroupTextMessageResult(objData, ws);
                        return;

                    case UserCommand.发布班级详情:
                        AddSchoolClassResult(objData, ws);
                        return;

                    case UserCommand.修改学校配置:
                        SchoolSetting(objData, ws);
                        return;

                    case UserCommand.查询所有权限:
                        GetSchoolAllRole(objData, ws);
                        return;

                    case UserCommand.获取所有黑名单:
                        GetSchoolBlackUser(objData, ws);
                        return;

                    case UserCommand.删除指定黑名单:
                        DeleteSchoolBlackUser(objData, ws);
                        return;

                    case UserCommand.添加试卷返回:
                        AddExamResult(objData, ws);
                        return;

                    case UserCommand.开始试卷:
                        StartExamResult(objData, ws);
                        return;

                    case UserCommand.用户状态改变:
                        UserExamStatusChange(objData, ws);
                        return;

                    case UserCommand.修改用户资料:
                        UpdateUserInfo(objData, ws);
                        return;

                    case UserCommand.强制在线用户下线:
                        KillSchoolUser(objData, ws);
                        return;

                    case UserCommand.班级已经被删除关闭:
                        MessageBox.Show(EncryptedStrings.Get(0x5d3a));
                        // The socket is closed only after the box is dismissed, so the connection
                        // stays open while the message is on screen.
                        ws.Close();
                        return;

                    case UserCommand.学校添加权限:
                        AddRoleResult(objData, ws);
                        return;

                    case UserCommand.设置指定试卷之后返回:
                        SetExamPaperResult(objData, ws);
                        return;

                    case UserCommand.解除经验绑定:
                        DelRoleResult(objData, ws);
                        return;

                    case UserCommand.开启科目私信返回:
                        AllowedExamMessage(objData, ws);
                        return;

                    case UserCommand.开启用户用户私信返回:
                        AllowedUserMessage(objData, ws);
                        return;

                    case UserCommand.科目变换返回:
                        ShowReturnMessage(objData, ws);
                        return;

                    case UserCommand.发布通知给学生:
                        SendSchoolTask(objData, ws);
                        return;

                    case UserCommand.用戶修改成绩:
                        UpdateUserExamInfo(objData, ws);
                        return;

                    case UserCommand.终止考试广播:
                        StopExam(objData, ws);
                        return;

                    case UserCommand.获取考试信息:
                        GetExamInfo(objData, ws);
                        return;

                    case UserCommand.分享功能:
                        ShareSite(objData, ws);
                        return;

                    case UserCommand.修改考试题库用户:
                        UpdateExamSelectPaperUser(objData, ws);
                        return;

                    // Replies to the requests of the same code. Handlers that build windows or
                    // change bound lists without their own dispatcher call run on the UI thread.
                    case UserCommand.LOGIN:
                        // Invoke is synchronous: the receiving thread waits here until
                        // UserGrantLogin returns on the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() => UserGrantLogin(objData)));
                        return;

                    case UserCommand.EnterExam:
                        Application.Current.Dispatcher.Invoke(new Action(() => LoadSchoolExamClient(objData)));
                        return;

                    // One message per member of the exam room.
                    case UserCommand.QueryUserByExamination:
                    case UserCommand.GET_EXAMINATION_USERS:
                    case UserCommand.TransferUser:
                        // All three codes are decoded by User, so their payloads must share one
                        // shape.
                        Application.Current.Dispatcher.Invoke(new Action(() => User(objData)));
                        return;

                    case UserCommand.POST_USER_EXAMINATION_PERMISSION:
                        Application.Current.Dispatcher.Invoke(new Action(() => SendUserModify(objData)));
                        return;

                    // 关闭考试 drops the member's exam permissions: like 开通考试, his entries take the
                    // server's copy.
                    case UserCommand.DELETE_USER_EXAMINATION_PERMISSION:
                        Application.Current.Dispatcher.Invoke(new Action(() => SendUserModify(objData)));
                        return;

                    case UserCommand.COURSE_SENDTOROOM_REQUEST:
                        // Unlike the dispatched cases, UserEnterClass and, further down,
                        // ModifyUserNickName run straight on the receiving thread.
                        UserEnterClass(objData);
                        return;

                    // 撤 removes the member's school-wide role, as 解除经验绑定 reports a removed role.
                    case UserCommand.UnSetJob:
                        DelRoleResult(objData, ws);
                        return;

                    case UserCommand.DeleteUser:
                        Application.Current.Dispatcher.Invoke(new Action(() => DeletePerson(objData)));
                        return;

                    case UserCommand.DELETE_USER_NICK:
                        ModifyUserNickName(objData);
                        return;

                    case UserCommand.PreviewExaminationPaper:
                        // The payload is decoded here instead of in a handler. The window is
                        // fetched by a literal key with no GlobalWindowIsExists check, and the
                        // event args passed are a new, empty instance.
                        ReceiveExamMsg(NetPublicFuncation.Proto_BytesToObject<TransCommand.Examination>(objData), PublicProperty.GlobalWindows["SchoolMain"], new WS_Net.ReturnMessageEventArgs());
                        return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reached by 修改考试题库用户. The update gets the exam in two forms: the decoded transport object
        /// and an O_Examination copy of it.
        /// </summary>
        private static void UpdateExamSelectPaperUser(byte[] ObjData, WebSocket ws)
        {
            ExamSelectPaperUserUpdate update = new ExamSelectPaperUserUpdate();
            update.exam = NetPublicFuncation.Proto_BytesToObject<TransCommand.Examination>(ObjData);
            // The O_Examination copy is made by a JSON round trip. The transport object is
            // serialized and read back as the other type, so values carry over by matching
            // property names, and a property with no counterpart is dropped.
            update.o_exam = JsonConvert.DeserializeObject<O_Examination>(JsonConvert.SerializeObject(update.exam));
            // If the window stored under 0x5d86 (cast to SchoolMain) is not registered, the
            // decoded exam is discarded, and nothing else keeps it.
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
            {
                SchoolMain sWin = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                // Invoke with an empty argument array runs Run synchronously on that window's
                // thread before this handler returns.
                sWin.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        /// <summary>
        /// Hands the decoded school and the school window to the update. Run executes on that
        /// window's own dispatcher.
        /// </summary>
        private static void ShareSite(byte[] ObjData, WebSocket ws)
        {
            ShareSiteUpdate update = new ShareSiteUpdate();
            update.s = NetPublicFuncation.Proto_BytesToObject<TransCommand.School>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
            {
                update.sm = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                update.sm.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        private static void GetExamInfo(byte[] ObjData, WebSocket ws)
        {
            // The payload is a list of MainExamInfoGroup. The reply object only carries it to the
            // window update.
            ExamInfoReply reply = new ExamInfoReply();
            reply.Data = NetPublicFuncation.Proto_BytesToObject<List<MainExamInfoGroup>>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d9e)))
            {
                // The window update reaches the decoded data through Reply and the window through
                // gWin.
                ExamInfoWindowUpdate windowUpdate = new ExamInfoWindowUpdate();
                windowUpdate.Reply = reply;
                windowUpdate.gWin = (Welvidex_Main) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d9e)];
                windowUpdate.gWin.Dispatcher.Invoke(new ThreadStart(windowUpdate.Run), new object[0]);
            }
        }

        /// <summary>
        /// Decodes an Examination and, when the window under 0x5db8 (cast to ExamWindow) is
        /// registered, runs AbortExamUpdate.Run on its dispatcher. Without that window, the frame
        /// has no effect.
        /// </summary>
        private static void AbortExam(byte[] ObjData, WebSocket ws)
        {
            AbortExamUpdate update = new AbortExamUpdate();
            update.exam = NetPublicFuncation.Proto_BytesToObject<TransCommand.Examination>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5db8)))
            {
                ExamWindow eWin = (ExamWindow) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5db8)];
                eWin.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        private static void StopExam(byte[] ObjData, WebSocket ws)
        {
            // Reached by 终止考试广播. The decoded exam goes into the reply instead of straight into the
            // window update.
            StopExamReply reply = new StopExamReply();
            reply.exam = NetPublicFuncation.Proto_BytesToObject<TransCommand.Examination>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5db8)))
            {
                // Uses the same Reply pattern as GetExamInfo: the window update reads the exam
                // from the reply and runs on the exam window's dispatcher.
                StopExamWindowUpdate windowUpdate = new StopExamWindowUpdate();
                windowUpdate.Reply = reply;
                windowUpdate.eWin = (ExamWindow) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5db8)];
                windowUpdate.eWin.Dispatcher.Invoke(new ThreadStart(windowUpdate.Run), new object[0]);
            }
        }

        /// <summary>
        /// Reached by 用戶修改成绩. The ExamScoreInfo payload is applied only while the exam window is
        /// registered.
        /// </summary>
        private static void UpdateUserExamInfo(byte[] ObjData, WebSocket ws)
        {
            UserExamInfoUpdate update = new UserExamInfoUpdate();
            update.esi = NetPublicFuncation.Proto_BytesToObject<ExamScoreInfo>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5db8)))
            {
                ExamWindow eWin = (ExamWindow) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5db8)];
                eWin.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        /// <summary>
        /// A status change reaches up to three places. For the signed-in user, the session copy in
        /// OAuthUserInfo.MyUser is updated; for anyone else, the window under 0x5d9e gets
        /// UpdateMainWindow instead. The school window then gets UpdateSchoolMain whenever it is
        /// open. Example: the signed-in user turns 作答中 with both windows open. MyUser takes the new
        /// ExamID, SSID and status, OwnExamStatusSchoolUpdate.Run runs on the school window, then
        /// UpdateSchoolMain runs there too, and the 0x5d9e window is not touched.
        /// </summary>
        private static void UserExamStatusChange(byte[] ObjData, WebSocket ws)
        {
            UserExamStatusUpdate update = new UserExamStatusUpdate();
            update.u = NetPublicFuncation.Proto_BytesToObject<User>(ObjData);
            if (OAuthUserInfo.MyUser.UserID == update.u.UserID)
            {
                // Only these three fields are copied; the rest of MyUser keeps its local values.
                // They are set before any dispatched run, so those runs already see the new state.
                OAuthUserInfo.MyUser.ExamID = update.u.ExamID;
                OAuthUserInfo.MyUser.SSID = update.u.SSID;
                OAuthUserInfo.MyUser.ExamStatus = update.u.ExamStatus;
                // Only 作答中 triggers the extra school-window run. Other statuses for the signed-in
                // user just update MyUser and then reach UpdateSchoolMain below.
                if ((update.u.ExamStatus == ExamStatus.作答中) && PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
                {
                    OwnExamStatusSchoolUpdate schoolUpdate = new OwnExamStatusSchoolUpdate();
                    schoolUpdate.StatusUpdate = update;
                    schoolUpdate.SchoolMain = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                    schoolUpdate.SchoolMain.Dispatcher.Invoke(new ThreadStart(schoolUpdate.Run), new object[0]);
                }
            }
            else if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d9e)))
            {
                Window gWin = PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d9e)];
                gWin.Dispatcher.Invoke(new ThreadStart(update.UpdateMainWindow), new object[0]);
            }
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
            {
                SchoolMain sWin = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                sWin.Dispatcher.Invoke(new ThreadStart(update.UpdateSchoolMain), new object[0]);
            }
        }

        private static void SendSchoolTask(byte[] ObjData, WebSocket ws)
        {
            // Reached by 发布通知给学生.
            SchoolTaskUpdate update = new SchoolTaskUpdate();
            update.tp = NetPublicFuncation.Proto_BytesToObject<TaskPaper>(ObjData);
            // The task is written by DBOperation.AddSchoolTask before any window is touched, so it
            // stays stored even if the window step then throws into the catch in TransProcess.
            DBOperation.AddSchoolTask(update.tp, false);
            Window gWin = PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d9e)];
            gWin.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
        }

        private static void DeleteSchoolBlackUser(byte[] ObjData, WebSocket ws)
        {
            DeleteSchoolBlackUserUpdate update = new DeleteSchoolBlackUserUpdate();
            // The update receives the raw payload bytes, not a decoded object. It runs on the
            // window under key 240, which is cast to SchoolSetting.
            update.ObjData = ObjData;
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(240)))
            {
                SchoolSetting ss = (SchoolSetting) PublicProperty.GlobalWindows[EncryptedStrings.Get(240)];
                ss.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        private static void GetSchoolBlackUser(byte[] ObjData, WebSocket ws)
        {
            SchoolBlackUserReply reply = new SchoolBlackUserReply();
            reply.result = NetPublicFuncation.Proto_BytesToObject<List<TransCommand.SchoolBlackUser>>(ObjData);
            // Only a null decode result stops here; an empty list still reaches the window as an
            // empty reply. If the settings window is not registered, the built update is dropped.
            if (reply.result != null)
            {
                SchoolBlackUserWindowUpdate windowUpdate = new SchoolBlackUserWindowUpdate();
                windowUpdate.Reply = reply;
                if (!PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(240)))
                {
                    return;
                }
                windowUpdate.ss = (SchoolSetting) PublicProperty.GlobalWindows[EncryptedStrings.Get(240)];
                windowUpdate.ss.Dispatcher.Invoke(new ThreadStart(windowUpdate.Run), new object[0]);
            }
        }

        private static void GetSchoolAllRole(byte[] ObjData, WebSocket ws)
        {
            SchoolAllRoleReply reply = new SchoolAllRoleReply();
            reply.result = NetPublicFuncation.Proto_BytesToObject<List<TransCommand.SchoolUserPermission>>(ObjData);
            // Same flow as GetSchoolBlackUser, but with a list of SchoolUserPermission: null is
            // skipped, and an empty list is still delivered.
            if (reply.result != null)
            {
                SchoolAllRoleWindowUpdate windowUpdate = new SchoolAllRoleWindowUpdate();
                windowUpdate.Reply = reply;
                if (!PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(240)))
                {
                    return;
                }
                windowUpdate.ss = (SchoolSetting) PublicProperty.GlobalWindows[EncryptedStrings.Get(240)];
                windowUpdate.ss.Dispatcher.Invoke(new ThreadStart(windowUpdate.Run), new object[0]);
            }
        }

        private static void SchoolSetting(byte[] ObjData, WebSocket ws)
        {
            SchoolSettingUpdate update = new SchoolSettingUpdate();
            // Reached by 修改学校配置. The decoded School is applied on the school window only, and
            // dropped if that window is closed.
            update.s = NetPublicFuncation.Proto_BytesToObject<TransCommand.School>(ObjData);
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
            {
                SchoolMain sWin = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                sWin.Dispatcher.Invoke(new ThreadStart(update.Run), new object[0]);
            }
        }

        private static void AttentionSchool(byte[] ObjData, WebSocket ws)
        {
            AttentionSchoolUpdate update = new AttentionSchoolUpdate();
            // Like DeleteSchoolBlackUser, the update gets the raw payload bytes.
            update.ObjData = ObjData;
            // Both windows must be open. Run executes on the main window's dispatcher but also
            // uses the SchoolMain held by the update.
            if (PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d9e)) && PublicFunction.GlobalWindowIsExists(EncryptedStrings.Get(0x5d86)))
            {
                Window gWin = PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d9e)];
                update.SchoolMain = (SchoolMain) PublicProperty.GlobalWindows[EncryptedStrings.Get(0x5d86)];
                gWin.Dispatcher.Invoke(new ThreadStart(update.Run), null);
            }
        }

        /// <summary>
        /// Adds or removes one allowed-message entry in the session state, with no dispatcher call.
        /// Flag chooses add or remove. An ExamID equal to the text of Guid.Empty targets the
        /// school-wide list in OAuthUserInfo.CurrentSchool; any other ExamID targets that exam
        /// inside OAuthUserInfo.O_Course. Example: Flag false with an exam's ID finds that exam and
        /// removes the entry whose MessageID text matches. If the exam has no list yet, nothing
        /// changes.
        /// </summary>
        private static void AllowedUserMessage(byte[] ObjData, WebSocket ws)
        {
            TransCommand.AllowedUserMessage uam = NetPublicFuncation.Proto_BytesToObject<TransCommand.AllowedUserMessage>(ObjData);
            if (uam.Flag)
            {
                // ExamID is compared as text with Guid.Empty's default ToString form, so only that
                // exact spelling selects the school-wide branch. Any other spelling goes to the
                // exam search.
                if (Guid.Empty.ToString().Equals(uam.ExamID))
                {
                    if (OAuthUserInfo.CurrentSchool.AllowedMessageList == null)
                    {
                        OAuthUserInfo.CurrentSchool.AllowedMessageList = new ObservableCollection<TransCommand.AllowedUserMessage>();
                    }
                    // There is no duplicate check. A repeated add stores a second entry, and a
                    // later removal then finds two matches, where SingleOrDefault throws into the
                    // catch in TransProcess.
                    OAuthUserInfo.CurrentSchool.AllowedMessageList.Add(uam);
                    return;
                }
                // The search stops at the first course whose exam list holds the ID. If no course
                // holds it, the message is dropped. Within one course, two exams with the same ID
                // make SingleOrDefault throw.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    O_Examination exam = OAuthUserInfo.O_Course[i].exam.Where<O_Examination>(item => item.ExamId.Equals(uam.ExamID)).SingleOrDefault<O_Examination>();
                    if (exam != null)
                    {
                        int index = OAuthUserInfo.O_Course[i].exam.IndexOf(exam);
                        if (exam.AllowedMessageList == null)
                        {
                            OAuthUserInfo.O_Course[i].exam[index].AllowedMessageList = new ObservableCollection<TransCommand.AllowedUserMessage>();
                        }
                        OAuthUserInfo.O_Course[i].exam[index].AllowedMessageList.Add(uam);
                        return;
                    }
                }
            }
            else if (Guid.Empty.ToString().Equals(uam.ExamID))
            {
                if (OAuthUserInfo.CurrentSchool.AllowedMessageList != null)
                {
                    // If no entry matches, message is null. Remove then finds nothing and returns
                    // false, leaving the list unchanged.
                    TransCommand.AllowedUserMessage message = OAuthUserInfo.CurrentSchool.AllowedMessageList.Where<TransCommand.AllowedUserMessage>(k => k.MessageID.ToString().Equals(uam.MessageID)).SingleOrDefault<TransCommand.AllowedUserMessage>();
                    OAuthUserInfo.CurrentSchool.AllowedMessageList.Remove(message);
                }
            }
            else
            {
                for (int j = 0; j < OAuthUserInfo.O_Course.Count; j++)
                {
                    O_Examination exam = OAuthUserInfo.O_Course[j].exam.Where<O_Examination>(item => item.ExamId.Equals(uam.ExamID)).SingleOrDefault<O_Examination>();
                    if (exam != null)
                    {
                        int index = OAuthUserInfo.O_Course[j].exam.IndexOf(exam);
                        // An exam without a list has nothing to remove, so the method ends here.
                        if (exam.AllowedMessageList == null)
                        {
                            return;
                        }
                        TransCommand.AllowedUserMessage message = exam.AllowedMessageList.Where<TransCommand.AllowedUserMessage>(k => k.MessageID.ToString().Equals(uam.MessageID)).SingleOrDefault<TransCommand.AllowedUserMessage>();
                        OAuthUserInfo.O_Course[j].exam[index].AllowedMessageList.Remove(message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the allowed-message flag either on the current school or on an exam, chosen by the
        /// same Guid.Empty text test as AllowedUserMessage. Unlike that method, this exam loop has
        /// no early return, so every course holding an exam with that ID gets the flag. If none
        /// holds it, nothing changes.
        /// </summary>
        private static void AllowedExamMessage(byte[] ObjData, WebSocket ws)
        {
            TransCommand.AllowedExamMessage aem = NetPublicFuncation.Proto_BytesToObject<TransCommand.AllowedExamMessage>(ObjData);
            if (Guid.Empty.ToString().Equals(aem.ExamID))
            {
                OAuthUserInfo.CurrentSchool.AllowedMessage = aem.IsAllowed;
            }
            else
            {
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    O_Examination exam = OAuthUserInfo.O_Course[i].exam.Where<O_Examination>(item => item.ExamId.Equals(aem.ExamID)).SingleOrDefault<O_Examination>();
                    if (exam != null)
                    {
                        int index = OAuthUserInfo.O_Course[i].exam.IndexOf(exam);
                        OAuthUserInfo.O_Course[i].exam[index].AllowedMessage = aem.IsAllowed;
                    }
                }
            }
        }
    }
}
