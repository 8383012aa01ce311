/*
 * Handlers for incoming server messages. Each one decodes a protobuf payload with
 * Proto_BytesToObject and updates the shared OAuthUserInfo lists or PublicProperty state. It then
 * passes the result to an open window taken from PublicProperty.GlobalWindows, running that call
 * on the window's Dispatcher. Changes to friends, fans, attentions and schools are also sent to a
 * companion process through WriteToMessageExchange, which writes a MemoryMappedFileCommand as
 * length-prefixed JSON into a named memory-mapped file. Most handlers return silently when their
 * target window is not registered, and some do so before the payload is even decoded. A date check
 * and two tree-walking console dumps complete the class.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.Common;
using TelroNor.Model;
using TelroNor.OAuth;
using TelroNor.Other;
using Welvidex_Launcher;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using TransCommand;
using WebSocket4Net;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        #region 处理消息

        /// <summary>
        /// 关注班级
        /// </summary>
        private static void AddAttention(byte[] ObjData, WebSocket ws)
        {
            // When the main window is closed the handler exits before decoding, so
            // SchoolAttentionList stays unchanged and the companion is not told.
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            // Dispatcher.Invoke is synchronous: the calling network thread waits until the
            // delegate has run on the window's thread, so the shared list is only ever changed
            // there.
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                TransCommand.UserInfo user = NetPublicFuncation.Proto_BytesToObject<TransCommand.UserInfo>(ObjData);
                // Only the first school of the decoded user is recorded, so the payload must carry
                // at least one; an empty Schools collection throws here, inside the Invoke.
                OAuthUserInfo.SchoolAttentionList.Add(user.Schools[0]);
                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "addschoolattention",
                    Data = user,
                };
                // The companion gets the whole decoded user, not just the added school, and it
                // gets it after the local list has already changed.
                WriteToMessageExchange(mm);
            });
        }
        /// <summary>
        /// 添加好友/关注
        /// </summary>
        private static void AddFirend(byte[] ObjData, WebSocket ws)
        {
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                // The payload decodes to a UserFriend whose ToUser is the other party; the fan
                // check below matches on ToUser.UserID.
                UserFriend firend = NetPublicFuncation.Proto_BytesToObject<UserFriend>(ObjData);
                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "addfirend",
                    Data = firend
                };
                // The companion is told before either branch runs, so it receives the same
                // "addfirend" command whether the result is a friendship or a one-way attention.
                WriteToMessageExchange(mm);
                // A fan followed back becomes a friend; anyone else goes to 我的关注.
                if (OAuthUserInfo.lFans.Any(p => p.ToUser.UserID == firend.ToUser.UserID))
                    MessageProcess_Code_DeleteFriendsAndApplyFinished(ObjData);
                else
                    OAuthUserInfo.lAttention.Add(firend);
            });
        }
        /// <summary>
        /// 添加粉丝
        /// </summary>
        private static void AddFans(byte[] ObjData, WebSocket ws)
        {
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                // The mirror of AddFirend: here the payload is checked against lAttention rather
                // than lFans, and the raw bytes, not the decoded object, are passed on to
                // whichever helper runs.
                UserFriend fans = NetPublicFuncation.Proto_BytesToObject<UserFriend>(ObjData);
                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "addfans",
                    Data = fans
                };
                WriteToMessageExchange(mm);
                // One the user follows becomes a friend; anyone else is a new fan.
                if (OAuthUserInfo.lAttention.Any(p => p.ToUser.UserID == fans.ToUser.UserID))
                    MessageProcess_Code_DeleteFriendsAndApplyFinished(ObjData);
                else
                    MessageProcess_Code_InsertFriendsApply(ObjData);
            });
        }
        private static void DeleteUserHistory(byte[] ObjData, WebSocket ws)
        {
            // The payload is just the school ID string. It is decoded before the window check, so
            // a malformed payload throws even when the main window is closed.
            string schoolID = NetPublicFuncation.Proto_BytesToObject<string>(ObjData);
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            // The lookup runs on the calling thread, outside the Invoke. SingleOrDefault gives
            // null when no history entry has this ID and throws when two do, and a null is then
            // passed to Remove and sent as Data.
            var school = OAuthUserInfo.SchoolHistoryList.Where(s => s.ID == schoolID).SingleOrDefault();
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                OAuthUserInfo.SchoolHistoryList.Remove(school);

                // The Type strings ("Delworkhistory", "addfirend", "addfans" and the rest) are
                // what the reader matches on, so any change to their spelling or case changes
                // which action it takes.
                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "Delworkhistory",
                    Data = school,
                };
                WriteToMessageExchange(mm);
            });
        }
        private static void DeleteSchoolAttention(byte[] ObjData, WebSocket ws)
        {
            string schoolID = NetPublicFuncation.Proto_BytesToObject<string>(ObjData);
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            // The same lookup as in DeleteUserHistory, but on SchoolAttentionList: null when the
            // ID is absent, an exception when it is duplicated.
            var school = OAuthUserInfo.SchoolAttentionList.Where(s => s.ID == schoolID).SingleOrDefault();
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                OAuthUserInfo.SchoolAttentionList.Remove(school);

                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "Delschoolattention",
                    Data = school,
                };
                WriteToMessageExchange(mm);
            });
        }
        /// <summary>
        /// 拉黑
        /// </summary>
        private static void FirendBlackList(byte[] ObjData, WebSocket ws)
        {
            // The payload is only the blocked user's ID; the matching entries are found locally.
            string UserId = NetPublicFuncation.Proto_BytesToObject<string>(ObjData);
            try
            {
                //拉黑,fans 

                UserFriend fan = null;
                UserFriend firend = null;
                UserFriend attention = null;
                // Each list is checked for null before it is searched. Entries are matched on
                // their own UserID here, while AddFirend and AddFans compare ToUser.UserID; a
                // duplicate match in any list throws.
                if (OAuthUserInfo.lFans != null)
                    fan = OAuthUserInfo.lFans.Where(u => u.UserID == UserId).SingleOrDefault();
                if (OAuthUserInfo.lFirend != null)
                    firend = OAuthUserInfo.lFirend.Where(u => u.UserID == UserId).SingleOrDefault();
                if (OAuthUserInfo.lAttention != null)
                    attention = OAuthUserInfo.lAttention.Where(u => u.UserID == UserId).SingleOrDefault();

                // These lookups run before the window check, so they are done even when the
                // handler then returns without writing anything.
                if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                    return;
                Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
                mainWindow.Dispatcher.Invoke((ThreadStart)delegate
                {
                    // Unlike the other commands this one fills FData, not Data. For example, a
                    // user who is only a fan gives {"UserId": id, "Fans": {...}, "Firend": null,
                    // "Attention": null}, because each absent entry becomes a JSON null.
                    MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                    {
                        Type = "firendblacklist",
                        FData = new JObject
                        {
                            new JProperty("UserId",UserId),
                            new JProperty("Fans",fan == null ? null : JObject.FromObject(fan)),
                            new JProperty("Firend",firend == null ? null : JObject.FromObject(firend)),
                            new JProperty("Attention",attention == null ? null : JObject.FromObject(attention)),

                        }
                    };
                    // The command carries copies made by JObject.FromObject, taken before
                    // AttentionUserOK below changes the lists, so the companion sees every
                    // relation the user had.
                    WriteToMessageExchange(mm);
                });
                // The user leaves the fans, friend and attention lists, which the trees are bound to.
                AttentionUserOK(null, UserId, delegate { }, mainWindow, new WS_Net.ReturnMessageEventArgs());
            }
            catch (Exception ex)
            {
                // The error is printed and then rethrown with a bare throw, which keeps the
                // original stack trace for the caller.
                Console.WriteLine(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// 删除好友
        /// </summary>
        private static void DeleteFirend(byte[] ObjData, WebSocket ws)
        {
            // The decoded DeleteFirend is used twice: it is sent whole to the companion, then
            // passed to RemoveAttentionOK after the Invoke returns, on the calling thread.
            DeleteFirend df = NetPublicFuncation.Proto_BytesToObject<DeleteFirend>(ObjData);
            //拉黑,fans 
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main))
                return;
            Window mainWindow = PublicProperty.GlobalWindows[W.Welvidex_Main];
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate
            {
                MemoryMappedFileCommand mm = new MemoryMappedFileCommand
                {
                    Type = "deletefirend",
                    Data = df
                };
                WriteToMessageExchange(mm);
            });
            // The DeleteFirend flags move or remove the entry in the bound lists.
            RemoveAttentionOK(df, delegate { }, mainWindow, new WS_Net.ReturnMessageEventArgs());
        }
        /// <summary>
        /// 把命令以JSON写入与伴随进程共享的内存映射区，写完即释放
        /// </summary>
        private static void WriteToMessageExchange(MemoryMappedFileCommand mm)
        {
            // Newtonsoft's default settings keep null members, so a command that only sets FData
            // still writes "Data": null, and the reverse.
            string json = JsonConvert.SerializeObject(mm);
            // Every message goes to the same named shared-memory map, which the companion
            // process must already have created, otherwise OpenExisting throws. The companion
            // reads the message as a JSON command whose Type string selects the action.
            MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(@"WelvidexMessageExchangeCenter");
            MemoryMappedViewStream stream = mmf.CreateViewStream();//创建一个视图流用来写入信息，视图流不能与内存映射文件同步释放，应该写完成后再释放
            BinaryWriter binWriter = new BinaryWriter(stream);//使用二进制流写入信息
            AutoResetEvent are = new AutoResetEvent(true);
            are.WaitOne();
            MemoryMappedFileOperation.NoReadLockDataBySize(mmf);
            // The 4-byte int prefix lets the reader take the length first and then read
            // exactly that much, instead of the rest of the view. The length counts the encoded
            // bytes: a JSON of 100 ASCII and 10 Chinese characters is 120 bytes in a two-byte
            // default code page, written as the int 120 followed by those bytes.
            binWriter.Write(Encoding.Default.GetByteCount(json));//每个进程将自己所需要写入的东西前加个长度，当读取数据的时候，先读取长度，然后再根据长度读取所需要的字节。否则会出现很大的空格。
            // The bytes follow the int directly, starting at offset 0 of a fresh view. Each
            // message therefore overwrites the start of the previous one instead of being appended
            // after it.
            binWriter.Write(Encoding.Default.GetBytes(json));
            // Disposing the BinaryWriter also closes the view stream it wraps.
            binWriter.Dispose(); are.Dispose(); mmf.Dispose();//写完成后再释放视图流、事件与映射句柄
        }
        /// <summary>
        /// 修改资料
        /// </summary>
        private static void UpdateUserInfo(byte[] ObjData, WebSocket ws)
        {
            // Only area, sex, birthday and nickname are copied into MyUser; every other field of
            // the decoded User is ignored. No window is refreshed and the companion is not told.
            User user = NetPublicFuncation.Proto_BytesToObject<User>(ObjData);
            OAuthUserInfo.MyUser.AreasID = user.AreasID;
            OAuthUserInfo.MyUser.Sex = user.Sex;
            OAuthUserInfo.MyUser.Birthday = user.Birthday;
            OAuthUserInfo.MyUser.NickName = user.NickName;
        }
        /// <summary>
        /// 开始测验结果
        /// </summary>
        private static void StartExamResult(byte[] ObjData, WebSocket ws)
        {
            Examination exam = NetPublicFuncation.Proto_BytesToObject<Examination>(ObjData);
            // A null exam, or one without a Paper, is ignored completely: AttachInfo is left as it
            // is and no window is called.
            if (exam != null && exam.Paper != null)//开始测验
            {
                // AttachInfo holds an IDS as JSON. It is read, has three IDs replaced and is
                // written back, so its other fields are kept.
                IDS sIDS = JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
                // The current user must appear exactly once in ScoreInfo. No entry gives null and
                // .ProgressID throws; two entries make SingleOrDefault throw.
                sIDS.ProgressID = exam.ScoreInfo.Where(t => t.UserID == OAuthUserInfo.MyUser.UserID).SingleOrDefault().ProgressID;
                sIDS.SchoolExaminationID = exam.ID;
                sIDS.PaperID = exam.Paper.ID;
                PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(sIDS);
                //处理消息   
                if (PublicFunction.GlobalWindowIsExists(W.SchoolMain))
                {
                    var sm = PublicProperty.GlobalWindows[W.SchoolMain] as SchoolMain;
                    sm.Dispatcher.Invoke((ThreadStart)delegate
                    {
                        sm.NetExamPaper(exam);
                    });
                }
            }
        }
        /// <summary>
        /// 设置试卷测验结果
        /// </summary>
        private static void SetExamPaperResult(byte[] ObjData, WebSocket ws)
        {
            Examination exam = NetPublicFuncation.Proto_BytesToObject<Examination>(ObjData);

            // The two windows are checked and called independently, SelectPaper first. Either one,
            // both or neither may receive the exam.
            if (PublicFunction.GlobalWindowIsExists(W.SelectPaper))
            {
                var sp = (SelectPaper)PublicProperty.GlobalWindows[W.SelectPaper];
                sp.Dispatcher.Invoke((ThreadStart)delegate { sp.NetSP_Exam(exam); });
            }
            if (PublicFunction.GlobalWindowIsExists(W.SchoolMain))
            {
                var sm = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
                sm.Dispatcher.Invoke((ThreadStart)delegate { sm.RefreshTestPaper(exam); });
            }
        }
        private static void ShowReturnMessage(byte[] ObjData, WebSocket ws)
        {
            // The payload decodes to a MessageInfoList value. Each case either handles the message
            // itself and returns, or sets isSchoolMain and breaks to the shared display at the
            // end. Values with no case keep false and go to the main window.
            MessageInfoList mil = NetPublicFuncation.Proto_BytesToObject<MessageInfoList>(ObjData);
            bool isSchoolMain = false;
            switch (mil)
            {
                case MessageInfoList.SCHOOLMESSAGE_TYPE:
                    //该消息只在学校控制台可以看到
                    if (PublicFunction.GlobalWindowIsExists(W.SchoolMain))
                    {
                        var SchoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
                        if (SchoolMain != null)
                            SchoolMain.Dispatcher.Invoke((ThreadStart)delegate
                            {
                                // The same bytes are decoded a second time, now as a Message, to
                                // get the Info text shown under a fixed title.
                                SchoolMain.ShowMessageBox("教师申请", NetPublicFuncation.Proto_BytesToObject<TransCommand.Message>(ObjData.ToArray()).Info);
                            });
                    }
                    return;//该消息不走公告接口
                case MessageInfoList.PASSWD_UPDTAE://修改密码
                    isSchoolMain = true;
                    break;
                case MessageInfoList.PASSWD_RESET:
                    isSchoolMain = true;
                    break;
                case MessageInfoList.REGISTER_USER://注册成功
                case MessageInfoList.REGISTER_SCHOOL:
                    // This case reads the UserLogin window without GlobalWindowIsExists, and it
                    // hands over the raw payload for the window to decode.
                    UserLogin userLogin = (UserLogin)PublicProperty.GlobalWindows[W.UserLogin];
                    userLogin.Dispatcher.Invoke((ThreadStart)delegate { userLogin.RefreshUserLogin(ObjData); });
                    return;
                case MessageInfoList.SERVICE_ADD_EXAM:
                    if (PublicFunction.GlobalWindowIsExists(W.AddExamWindow))
                    {
                        var winExam = (AddExamWindow)PublicProperty.GlobalWindows[W.AddExamWindow];
                        if (winExam != null)
                            winExam.Dispatcher.Invoke((ThreadStart)delegate
                            {
                                // The payload is decoded again, as a NetCallback, and that result
                                // is what the add-exam window receives.
                                winExam.NetCallback(NetPublicFuncation.Proto_BytesToObject<TelroNor.NetCallback>(ObjData));
                            });
                    }
                    return;
                case MessageInfoList.DEL_ROLE://NetDelRole

                    if (PublicFunction.GlobalWindowIsExists(W.SchoolMain))
                    {
                        var SchoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
                        if (SchoolMain != null)
                            SchoolMain.Dispatcher.Invoke((ThreadStart)delegate
                            {
                                // The raw bytes are passed here, while the separate DelRoleResult
                                // handler below passes a decoded User.
                                SchoolMain.DelRoleResult(ObjData);
                            });
                    }
                    return;
                case MessageInfoList.FIRST_UPLOAD://学习资源
                    isSchoolMain = true;
                    break;
                case MessageInfoList.UPLOAD_RESOURCE:
                    isSchoolMain = true;
                    break;
                case MessageInfoList.SCHOOL_NOTICE:
                    // Routing depends on whether SchoolMain is open. With SchoolMain closed, a
                    // SCHOOL_NOTICE falls through to the main window, while a PASSWD_RESET is
                    // dropped at the check after the switch.
                    if (PublicFunction.GlobalWindowIsExists(W.SchoolMain))
                        isSchoolMain = true;
                    break;
                case MessageInfoList.NET_QUESTION://NetQuestionFrame
                    if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main)) return;
                    var mainWindow = (Welvidex_Main)PublicProperty.GlobalWindows[W.Welvidex_Main];
                    mainWindow.Dispatcher.Invoke((ThreadStart)delegate { mainWindow.NotifyMessage("你的好友申请已被同意", "你的好友申请已被同意"); });
                    // The notification has already been shown, because Invoke waits for it, before
                    // the connection that delivered the message is closed.
                    ws.Close();
                    return;
                case MessageInfoList.SCHOOL_LOGIN:
                    isSchoolMain = true;
                    break;
                case MessageInfoList.SERVICE_CHANGE_PAPER:
                    isSchoolMain = true;
                    break;
            }
            // Example: SCHOOL_LOGIN with SchoolMain open sets the flag and shows the enum in
            // SchoolMain; with SchoolMain closed it returns and the main window shows nothing.
            if (isSchoolMain)
            {
                if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
                var sm = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
                sm.Dispatcher.Invoke((ThreadStart)delegate { sm.ShowMessageBox(mil); });
                return;
            }
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main)) return;
            var welvidexMain = (Welvidex_Main)PublicProperty.GlobalWindows[W.Welvidex_Main];
            welvidexMain.Dispatcher.Invoke((ThreadStart)delegate { welvidexMain.ShowMessageBox(mil); });

        }
        /// <summary>
        /// 强制老师下线
        /// </summary>
        private static void KillSchoolUser(byte[] ObjData, WebSocket ws)
        {
            User user = NetPublicFuncation.Proto_BytesToObject<User>(ObjData);
            // Both windows must be registered. The call targets schoolMain but is run through the
            // main window's Dispatcher.
            if (!PublicFunction.GlobalWindowIsExists(W.Welvidex_Main)) return;
            if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
            var mainWindow = (Welvidex_Main)PublicProperty.GlobalWindows[W.Welvidex_Main];
            var schoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
            mainWindow.Dispatcher.Invoke((ThreadStart)delegate { schoolMain.KillSchoolUser(user); });
        }
        private static void DelRoleResult(byte[] ObjData, WebSocket ws)
        {
            // The payload is a User; the window receives it decoded, unlike DEL_ROLE in
            // ShowReturnMessage.
            User user = NetPublicFuncation.Proto_BytesToObject<User>(ObjData);
            if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
            var schoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
            schoolMain.Dispatcher.Invoke((ThreadStart)delegate { schoolMain.DelRoleResult(user); });
        }
        private static void AddRoleResult(byte[] ObjData, WebSocket ws)
        {
            User user = NetPublicFuncation.Proto_BytesToObject<User>(ObjData);
            if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
            var schoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
            schoolMain.Dispatcher.Invoke((ThreadStart)delegate { schoolMain.AddRoleResult(user); });
        }
        public static void DelCourceResult(byte[] DataBytes, WebSocket ws)
        {
            string cID = NetPublicFuncation.Proto_BytesToObject<string>(DataBytes);
            // The course is looked up before the window check and outside the Invoke. An unknown
            // ID passes null to DelCource, and a duplicated ID throws here.
            O_Course course = OAuthUserInfo.O_Course.Where(c => c.ID == cID).SingleOrDefault();

            if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
            SchoolMain schoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];

            schoolMain.Dispatcher.Invoke((ThreadStart)delegate { schoolMain.DelCource(course); });

        }
        /// <summary>
        /// 已被老师删除
        /// </summary>
        public static void DelExamResult(byte[] DataBytes, WebSocket ws)
        {
            try
            {
                if (!PublicFunction.GlobalWindowIsExists(W.SchoolMain)) return;
                var SchoolMain = (SchoolMain)PublicProperty.GlobalWindows[W.SchoolMain];
                // The exam ID is decoded inside the delegate, so a malformed payload fails on the
                // window's thread and is reported through Invoke.
                SchoolMain.Dispatcher.Invoke((ThreadStart)delegate { SchoolMain.DelExamRes(NetPublicFuncation.Proto_BytesToObject<string>(DataBytes)); });
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// 获取社区关注/用户关注 结果
        /// </summary>
        public static void GetFirendResult(byte[] DataBytes, WebSocket ws)
        {
            OAuthFunc oAuthFunc = new OAuthFunc(OAuthFunc.UserName, OAuthFunc.Password);
            Dictionary<string, string> post = new Dictionary<string, string>
            {
                {"userName", OAuthFunc.UserName},
                {"password", OAuthFunc.Password}
            };
            // The stored user name and password are posted as form fields to the "UserInfo" URL; a
            // missing key in Dic_URL throws before any request is made.
            Task<string> result = OAuthFunc.PostForm(URLConfig.Dic_URL["UserInfo"], post);
            // .Result blocks the calling thread until the POST completes, and a failed request is
            // raised here as an AggregateException.
            var rs = result.Result;
            // The UserLogin window is read without GlobalWindowIsExists, and it receives the
            // response text together with the socket.
            UserLogin userLogin = (UserLogin)PublicProperty.GlobalWindows[W.UserLogin];
            userLogin.Dispatcher.Invoke((ThreadStart)delegate { userLogin.RefreshUserLogin(rs, ws); });
        }

        /// <summary>
        /// Only the calendar date is compared with the local DateTime.Today; a value at 23:59 today
        /// gives true and one at 00:00 tomorrow gives false. Kind is not converted, so a UTC value
        /// is compared by its own year, month and day.
        /// </summary>
        public static bool isToday(DateTime dt)
        {
            DateTime Today = DateTime.Today;
            DateTime Day = new DateTime(dt.Year, dt.Month, dt.Day);
            if (Today == Day)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 枚举UI树
        /// </summary>
        public static void EnumVisualTree(int Ident, Visual visualObj)
        {
            // The tree is walked depth-first, each child printed before its own children, indented
            // by one more space per level; the root passed in is not printed. A child that is not
            // a Visual makes the cast throw.
            for (int counter = 0; counter < VisualTreeHelper.GetChildrenCount(visualObj); counter++)
            {
                // 取得下一个直属节点.
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(visualObj, counter);

                Console.WriteLine(new String(' ', Ident) + childVisual);

                EnumVisualTree(Ident + 1, childVisual);
            }
        }
        /// <summary>
        /// 枚举逻辑树
        /// </summary>
        public static void EnumLogicalTree(object logObj)
        {
            // Children that are not DependencyObjects, such as plain content objects, end the
            // recursion at that branch.
            if (!(logObj is DependencyObject))
                return;
            foreach (object child in LogicalTreeHelper.GetChildren(logObj as DependencyObject))
            {
                // Only children that are User are printed, but the walk still descends into every
                // child.
                if (child is User)
                    Console.WriteLine(child);
                EnumLogicalTree(child);
            }
        }
        #endregion
    }
}
