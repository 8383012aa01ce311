// Stand-in for the school server's WebSocket side: every UserCommand the client sends, answered from the store
// with the reply code and payload the client's handler reads, and pushed to the other members of the school where
// the client's handlers expect it.
using System.Text;
using TransCommand;
using TransCommand.Security;

namespace SchoolServer
{
    public class Commands
    {
        private readonly Store store;
        private readonly Hub hub;
        private readonly Dictionary<int, Action<Ctx>> handlers = new Dictionary<int, Action<Ctx>>();

        /// <summary>
        /// One request being handled: who sent it, its payload, and the frames it causes.
        /// </summary>
        private class Ctx
        {
            public WsPeer Peer;
            public int Code;
            public byte[] Data;
            public Outbox Out;

            public T Read<T>() => Hub.Read<T>(Data);
        }

        public Commands(Store store, Hub hub)
        {
            this.store = store;
            this.hub = hub;

            handlers[UserCommand.LOGIN] = Login;
            handlers[UserCommand.UserLogoffQjMainForm] = Logoff;
            handlers[UserCommand.EnterExam] = EnterExam;
            handlers[UserCommand.NewAttention] = NewAttention;
            handlers[UserCommand.DeleteFirend] = DeleteFirend;
            handlers[UserCommand.AddBlacklist] = AddBlacklist;
            handlers[UserCommand.School] = UnfollowSchool;
            handlers[UserCommand.SchoolHistory] = DeleteHistory;
            handlers[UserCommand.OutForm] = OutForm;
            handlers[UserCommand.QueryUserBySchool] = SchoolUsers;
            handlers[UserCommand.GET_SCHOOL_USERS] = SchoolUsers;
            handlers[UserCommand.QueryUserByExamination] = ExamUsers;
            handlers[UserCommand.GET_EXAMINATION_USERS] = ExamUsers;
            handlers[UserCommand.POST_USER_EXAMINATION_PERMISSION] = OpenExam;
            handlers[UserCommand.DELETE_USER_EXAMINATION_PERMISSION] = CloseExam;
            handlers[UserCommand.DOWN_EXAMID] = DeleteExam;
            handlers[UserCommand.DELETE_CLASSID] = DeleteCourse;
            handlers[UserCommand.CREATE_USER] = Promote;
            handlers[UserCommand.POST_SCHOOLS_IDS] = Promote;
            handlers[UserCommand.ChangelAssistant] = Demote;
            handlers[UserCommand.DELETE_USER_NICK] = RemoveMember;
            handlers[UserCommand.COURSE_SENDTOROOM_REQUEST] = AutoPlace;
            handlers[UserCommand.OPEN_ARRANGEMENTPLAN] = c => { };
            handlers[UserCommand.AllowedGetDataInfo] = c => { };
            handlers[UserCommand.SubmitLockLoginDeviceType] = c => { };
            handlers[UserCommand.SubmitUnLockLoginDeviceType] = c => { };
            handlers[UserCommand.RunState] = c => { };
            handlers[UserCommand.KillUser] = KillUser;
            handlers[UserCommand.AllowedMessage] = AllowedMessage;
            handlers[UserCommand.Muted] = c => Mute(c, true);
            handlers[UserCommand.Unmute] = c => Mute(c, false);
            handlers[UserCommand.SENDGROUPMESSAGE] = GroupMessage;
            handlers[UserCommand.发送单独信息] = UserMessage;
            handlers[UserCommand.SaveUserFollowState] = FollowSchool;
            handlers[UserCommand.ReadyForExamination] = Ready;
            handlers[UserCommand.PreviewExaminationPaper] = Preview;
            handlers[UserCommand.ForceStartExamination] = ForceStart;
            handlers[UserCommand.AllowedUserCreateTeam] = c => { };
            handlers[UserCommand.DeleteUser] = DeleteUser;
            handlers[UserCommand.UnSetJob] = UnSetJob;
            handlers[UserCommand.GetSchoolBlackList] = BlackList;
            handlers[UserCommand.GetSchoolUserPermission] = Permissions;
            handlers[UserCommand.UpdateSchool] = UpdateSchool;
            handlers[UserCommand.RemoveSchoolBlackUser] = RemoveBlackUser;
            handlers[UserCommand.NEW_EXAM] = NewExam;
            handlers[UserCommand.ExamWindowClosed] = ExamWindowClosed;
            handlers[UserCommand.TransferUser] = Transfer;

            handlers[UserCommand.发布班级详情] = NewCourse;

            // The browser-bridge requests, sent by the app's pipe server under the code of their
            // reply with the page's text in UserCommand.ID.
            handlers[UserCommand.设置指定试卷之后返回] = SetExamPaper;
            handlers[UserCommand.用戶修改成绩] = UpdateExamScore;
            handlers[UserCommand.获取考试信息] = GetExamInfo;
            handlers[UserCommand.分享功能] = PostShare;
        }

        /// <summary>
        /// Handles one frame from a WebSocket client and returns what has to be sent.
        /// </summary>
        public Outbox Handle(WsPeer peer, byte[] frame)
        {
            var outbox = new Outbox();
            var data = Hub.Read<CommandData>(frame);
            lock (store.Lock)
            {
                if (!handlers.TryGetValue(data.CMD, out var handler))
                {
                    Console.WriteLine("[ws] #" + peer.Id + " unknown command " + data.CMD);
                    return outbox;
                }
                // Only LOGIN may come before a sign-in.
                if (peer.UserID == null && data.CMD != UserCommand.LOGIN)
                {
                    Console.WriteLine("[ws] #" + peer.Id + " command " + data.CMD + " before LOGIN dropped");
                    return outbox;
                }
                Console.WriteLine("[ws] #" + peer.Id + " " + (peer.UserID ?? "-") + " command " + data.CMD);
                handler(new Ctx { Peer = peer, Code = data.CMD, Data = data.Data, Out = outbox });
            }
            return outbox;
        }

        /// <summary>
        /// A closed connection: the school sees its user go offline.
        /// </summary>
        public Outbox Closed(WsPeer peer)
        {
            var outbox = new Outbox();
            lock (store.Lock)
            {
                hub.WsPeers.Remove(peer);
                var u = store.UserById(peer.UserID ?? "");
                if (u != null && peer.SchoolID != null)
                    ToSchool(outbox, peer.SchoolID, UserCommand.踢出班级, store.ToUser(u, peer.SchoolID));
            }
            return outbox;
        }

        #region sending

        private static void To(Outbox o, Peer p, int code, object payload)
        {
            o.Add((p, Hub.Frame(code, Proto(payload))));
        }

        private void ToSchool(Outbox o, string schoolId, int code, object payload, Peer except = null)
        {
            byte[] frame = Hub.Frame(code, Proto(payload));
            foreach (var p in hub.InSchool(schoolId).Where(p => p != except))
                o.Add((p, frame));
        }

        private void ToUser(Outbox o, string userId, int code, object payload)
        {
            byte[] frame = Hub.Frame(code, Proto(payload));
            foreach (var p in hub.OfUser(userId))
                o.Add((p, frame));
        }

        /// <summary>
        /// The protobuf of a payload by its runtime type (string, int, bool, a contract or a list).
        /// </summary>
        private static byte[] Proto(object payload)
        {
            var method = typeof(Hub).GetMethod(nameof(Hub.Proto)).MakeGenericMethod(payload.GetType());
            return (byte[])method.Invoke(null, new[] { payload });
        }

        #endregion

        #region helpers

        private UserRec Me(Ctx c) => store.UserById(c.Peer.UserID);

        private SchoolRec MySchool(Ctx c) => c.Peer.SchoolID == null ? null : store.SchoolById(c.Peer.SchoolID);

        private static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// The exam a request without an exam ID is about: the room the sender sits in, else the
        /// exam whose paper he chooses, else the school's first exam.
        /// </summary>
        private ExamRec CurrentExam(Ctx c, SchoolRec s)
        {
            var m = store.Member(s.ID, c.Peer.UserID);
            var e = m == null || string.IsNullOrEmpty(m.ExamID) ? null : store.ExamById(m.ExamID);
            if (e == null && m != null && m.SSID != 0)
                e = store.ExamBySsid(s.ID, m.SSID);
            return e
                ?? store.Data.Exams.FirstOrDefault(x => x.SchoolID == s.ID && x.PaperSelectUserID == c.Peer.UserID)
                ?? store.Data.Exams.FirstOrDefault(x => x.SchoolID == s.ID);
        }

        /// <summary>
        /// Takes a user out of the rooms of removed exams.
        /// </summary>
        private void DropExams(List<ExamRec> exams)
        {
            foreach (var e in exams)
            {
                foreach (var m in store.Data.Members.Where(m => m.SchoolID == e.SchoolID && (m.ExamID == e.ID || m.SSID == e.SSID)))
                {
                    m.SSID = 0;
                    m.ExamID = null;
                    m.ExamStatus = ExamStatus.None;
                }
                store.Data.Permissions.RemoveAll(p => p.ClassID == e.ID);
                store.Muted.RemoveAll(a => a.ExamID == e.ID);
                store.Data.Exams.Remove(e);
            }
        }

        private void LeaveSchool(string schoolId, string userId)
        {
            store.Data.Members.RemoveAll(m => m.SchoolID == schoolId && m.UserID == userId);
            store.Data.Permissions.RemoveAll(p => p.SchoolID == schoolId && p.UserID == userId);
            store.Muted.RemoveAll(a => a.SchoolID == schoolId && a.UserID == userId);
        }

        #endregion

        #region login and main window

        private void Login(Ctx c)
        {
            var sent = c.Read<User>();
            var u = sent == null ? null : store.CheckPassword(sent.UserName, sent.UserPassword);
            if (u == null)
            {
                // A refusal is the marker text; the client shows 用户名或密码错误.
                c.Out.Add((c.Peer, Hub.Frame(UserCommand.LOGIN, Encoding.UTF8.GetBytes(mPackageType.LoginResulte))));
                return;
            }
            c.Peer.UserID = u.UserID;
            c.Peer.SchoolID = null;

            var others = store.Data.Users.Where(x => x.UserID != u.UserID).ToList();
            var messages = store.Data.Messages.Where(m => m.ToUserID == u.UserID).ToList();
            store.Data.Messages.RemoveAll(m => m.ToUserID == u.UserID);
            foreach (var m in messages)
                m.IsMessageOffline = true;

            var reply = new FirendInfoList
            {
                CurrentUser = store.ToUser(u),
                FirendList = others.Where(o => store.Relation(u.UserID, o.UserID) == "friend").Select(store.ToFriend).ToList(),
                AttentionList = others.Where(o => store.Relation(u.UserID, o.UserID) == "attention").Select(store.ToFriend).ToList(),
                FansList = others.Where(o => store.Relation(u.UserID, o.UserID) == "fan").Select(store.ToFriend).ToList(),
                UserAttentionSchoolList = store.Data.SchoolAttentions.Where(a => a.UserID == u.UserID)
                    .Select(a => store.SchoolById(a.SchoolID)).Where(s => s != null).Select(store.ToSchool).ToList(),
                UserHistorySchoolList = store.Data.SchoolHistories.Where(a => a.UserID == u.UserID)
                    .Select(a => store.SchoolById(a.SchoolID)).Where(s => s != null).Select(store.ToSchool).ToList(),
                UserMessageList = messages
            };
            To(c.Out, c.Peer, UserCommand.LOGIN, reply);

            // Tasks sent to him while he was away follow the login reply, once.
            foreach (var t in store.Data.Tasks.Where(t => t.ToUserID == u.UserID).ToList())
            {
                To(c.Out, c.Peer, UserCommand.发布通知给学生, t);
                store.Data.Tasks.Remove(t);
            }
        }

        private void Logoff(Ctx c)
        {
            var u = Me(c);
            if (c.Peer.SchoolID != null)
            {
                string schoolId = c.Peer.SchoolID;
                c.Peer.SchoolID = null;
                ToSchool(c.Out, schoolId, UserCommand.踢出班级, store.ToUser(u, schoolId));
            }
            c.Peer.UserID = null;
        }

        private void EnterExam(Ctx c)
        {
            var u = Me(c);
            var sent = c.Read<User>();
            var s = store.SchoolBySid(sent.SID);
            if (s == null)
            {
                To(c.Out, c.Peer, UserCommand.班级已经被删除, true);
                return;
            }
            if (store.Data.SchoolBlackUsers.Any(b => b.SchoolID == s.ID && b.UserID == u.UserID))
            {
                To(c.Out, c.Peer, UserCommand.踢出班级异常, true);
                return;
            }
            if (store.Member(s.ID, u.UserID) == null)
                store.Data.Members.Add(new MemberRec { SchoolID = s.ID, UserID = u.UserID, Title = "学生", ExamStatus = ExamStatus.None });
            store.Data.SchoolHistories.RemoveAll(h => h.UserID == u.UserID && h.SchoolID == s.ID);
            store.Data.SchoolHistories.Insert(0, new UserSchoolRec { UserID = u.UserID, SchoolID = s.ID });
            c.Peer.SchoolID = s.ID;

            var reply = new SchoolExamUser
            {
                school = store.ToSchool(s),
                examclass = store.Data.Courses.Where(x => x.SchoolID == s.ID).Select(store.ToCourse).ToList(),
                exam = store.Data.Exams.Where(x => x.SchoolID == s.ID).Select(store.ToExam).ToList(),
                user = store.Members(s.ID).Select(m => store.UserById(m.UserID)).Where(x => x != null)
                    .Select(x => store.ToUser(x, s.ID)).ToList()
            };
            To(c.Out, c.Peer, UserCommand.EnterExam, reply);
            ToSchool(c.Out, s.ID, UserCommand.申请加入指定学校, store.ToUser(u, s.ID), c.Peer);
        }

        private void NewAttention(Ctx c)
        {
            var u = Me(c);
            var other = store.UserById(c.Read<string>());
            if (other == null || other.UserID == u.UserID)
                return;
            if (store.Data.BlackList.Any(b => b.UserID == other.UserID && b.ToUserID == u.UserID))
                return;
            if (!store.Follows(u.UserID, other.UserID))
                store.Data.Follows.Add(new FollowRec { UserID = u.UserID, ToUserID = other.UserID });
            To(c.Out, c.Peer, UserCommand.增加好友, store.ToFriend(other));
            ToUser(c.Out, other.UserID, UserCommand.增加自己的粉丝, store.ToFriend(u));
        }

        /// <summary>
        /// The reply flags say what changed in the receiver's lists: 1 drop from attention, 2 friend
        /// to fans, 3 drop from fans, 4 friend to attention, 0 nothing.
        /// </summary>
        private static int Change(string before, string after)
        {
            if (before == "friend" && after == "fan") return 2;
            if (before == "friend" && after == "attention") return 4;
            if (before == "attention" && after == "none") return 1;
            if (before == "fan" && after == "none") return 3;
            return 0;
        }

        private void DeleteFirend(Ctx c)
        {
            var u = Me(c);
            var df = c.Read<DeleteFirend>();
            var other = store.UserById(df.ToUserID ?? "");
            if (other == null)
                return;
            string mineBefore = store.Relation(u.UserID, other.UserID), theirsBefore = store.Relation(other.UserID, u.UserID);
            // 1 取消好友 (on one I follow) stops my following him; 2 屏蔽 and 3 取消关注 (on a fan)
            // stop his following me.
            if (df.Flag == 2 || df.Flag == 3)
                store.Data.Follows.RemoveAll(f => f.UserID == other.UserID && f.ToUserID == u.UserID);
            else
                store.Data.Follows.RemoveAll(f => f.UserID == u.UserID && f.ToUserID == other.UserID);
            To(c.Out, c.Peer, UserCommand.删除指定关注,
                new DeleteFirend { ToUserID = other.UserID, Flag = Change(mineBefore, store.Relation(u.UserID, other.UserID)) });
            int theirs = Change(theirsBefore, store.Relation(other.UserID, u.UserID));
            if (theirs != 0)
                ToUser(c.Out, other.UserID, UserCommand.删除指定关注, new DeleteFirend { ToUserID = u.UserID, Flag = theirs });
        }

        private void AddBlacklist(Ctx c)
        {
            var u = Me(c);
            string otherId = c.Read<string>();
            if (store.UserById(otherId ?? "") == null)
                return;
            if (!store.Data.BlackList.Any(b => b.UserID == u.UserID && b.ToUserID == otherId))
                store.Data.BlackList.Add(new FollowRec { UserID = u.UserID, ToUserID = otherId });
            store.Data.Follows.RemoveAll(f => (f.UserID == u.UserID && f.ToUserID == otherId) || (f.UserID == otherId && f.ToUserID == u.UserID));
            To(c.Out, c.Peer, UserCommand.解除黑名单, otherId);
        }

        private void UnfollowSchool(Ctx c)
        {
            string schoolId = c.Read<string>();
            store.Data.SchoolAttentions.RemoveAll(a => a.UserID == c.Peer.UserID && a.SchoolID == schoolId);
            To(c.Out, c.Peer, UserCommand.删除学校关注, schoolId);
        }

        private void DeleteHistory(Ctx c)
        {
            string schoolId = c.Read<string>();
            store.Data.SchoolHistories.RemoveAll(a => a.UserID == c.Peer.UserID && a.SchoolID == schoolId);
            To(c.Out, c.Peer, UserCommand.删除指定历史, schoolId);
        }

        #endregion

        #region school window

        private void OutForm(Ctx c)
        {
            if (c.Peer.SchoolID == null)
                return;
            string schoolId = c.Peer.SchoolID;
            c.Peer.SchoolID = null;
            ToSchool(c.Out, schoolId, UserCommand.教师主动退出学校, store.ToUser(Me(c), schoolId));
        }

        /// <summary>
        /// The members online in the school list (no room): one 申请加入指定学校 each.
        /// </summary>
        private void SchoolUsers(Ctx c)
        {
            var s = MySchool(c);
            if (s == null)
                return;
            foreach (var m in store.Members(s.ID).Where(m => m.SSID == 0 && hub.IsOnline(m.UserID, s.ID)).ToList())
                To(c.Out, c.Peer, UserCommand.申请加入指定学校, store.ToUser(store.UserById(m.UserID), s.ID));
        }

        /// <summary>
        /// The members of one exam room, one message each under the request's code.
        /// </summary>
        private void ExamUsers(Ctx c)
        {
            var s = MySchool(c);
            int ssid = c.Read<int>();
            if (s == null || ssid == 0)
                return;
            foreach (var m in store.Members(s.ID).Where(m => m.SSID == ssid).ToList())
                To(c.Out, c.Peer, c.Code, store.ToUser(store.UserById(m.UserID), s.ID));
        }

        /// <summary>
        /// 开通考试: the member may sit the exam of his room (or any, outside a room).
        /// </summary>
        private void OpenExam(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<string>() ?? "");
            var m = s == null || target == null ? null : store.Member(s.ID, target.UserID);
            if (m == null)
                return;
            string classId = string.IsNullOrEmpty(m.ExamID) ? Store.AllSchool : m.ExamID;
            if (!store.Data.Permissions.Any(p => p.UserID == target.UserID && p.SchoolID == s.ID && p.ClassID == classId))
                store.Data.Permissions.Add(new PermissionRec { UserID = target.UserID, SchoolID = s.ID, ClassID = classId, UserGroup = UserGroup.学生 });
            ToSchool(c.Out, s.ID, c.Code, new AttentionUser { CurrentUser = store.ToUser(target, s.ID) });
        }

        /// <summary>
        /// 关闭考试: the exam permissions of the member go.
        /// </summary>
        private void CloseExam(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<string>() ?? "");
            if (s == null || target == null || store.Member(s.ID, target.UserID) == null)
                return;
            var examIds = store.Data.Exams.Where(e => e.SchoolID == s.ID).Select(e => e.ID).ToList();
            store.Data.Permissions.RemoveAll(p => p.UserID == target.UserID && p.SchoolID == s.ID
                && (examIds.Contains(p.ClassID) || (p.ClassID == Store.AllSchool && p.UserGroup == UserGroup.学生)));
            ToSchool(c.Out, s.ID, c.Code, new AttentionUser { CurrentUser = store.ToUser(target, s.ID) });
        }

        private void DeleteExam(Ctx c)
        {
            var s = MySchool(c);
            string examId = c.Read<string>();
            var e = store.ExamById(examId ?? "");
            if (s == null || e == null || e.SchoolID != s.ID)
                return;
            DropExams(new List<ExamRec> { e });
            ToSchool(c.Out, s.ID, UserCommand.删除试卷, e.ID);
        }

        /// <summary>
        /// A new course of the school, named by the request; the school gets it back.
        /// </summary>
        private void NewCourse(Ctx c)
        {
            var s = MySchool(c);
            var req = c.Read<Course>();
            if (s == null || string.IsNullOrWhiteSpace(req?.ClassName))
                return;
            var course = new CourseRec { ID = Guid.NewGuid().ToString("N"), ClassID = Guid.NewGuid().ToString("N"), ClassName = req.ClassName, SchoolID = s.ID };
            store.Data.Courses.Add(course);
            ToSchool(c.Out, s.ID, UserCommand.发布班级详情, store.ToCourse(course));
        }

        private void DeleteCourse(Ctx c)
        {
            var s = MySchool(c);
            string courseId = c.Read<string>();
            var course = store.Data.Courses.FirstOrDefault(x => x.ID == courseId && s != null && x.SchoolID == s.ID);
            if (course == null)
                return;
            DropExams(store.Data.Exams.Where(e => e.SchoolCourseID == course.ID || (e.SchoolID == s.ID && e.ClassID == course.ClassID)).ToList());
            store.Data.Permissions.RemoveAll(p => p.SchoolID == s.ID && p.ClassID == course.ClassID);
            store.Data.Courses.Remove(course);
            ToSchool(c.Out, s.ID, UserCommand.删除试卷成绩, course.ID);
        }

        private void Promote(Ctx c)
        {
            var pr = c.Read<PromoteRole>();
            var s = store.SchoolById(pr.SchoolID ?? "") ?? MySchool(c);
            var target = store.UserById(pr.UserID ?? "");
            var m = s == null || target == null ? null : store.Member(s.ID, target.UserID);
            if (m == null)
                return;
            string classId = string.IsNullOrEmpty(pr.ClassID) ? Store.AllSchool : pr.ClassID;
            store.Data.Permissions.RemoveAll(p => p.UserID == target.UserID && p.SchoolID == s.ID && p.ClassID == classId);
            store.Data.Permissions.Add(new PermissionRec { UserID = target.UserID, SchoolID = s.ID, ClassID = classId, UserGroup = pr.Group });
            if (pr.Group == UserGroup.管理员)
                m.Title = "管理员";
            else if (pr.Group == UserGroup.老师)
                m.Title = "老师";
            ToSchool(c.Out, s.ID, UserCommand.学校添加权限, store.ToUser(target, s.ID));
        }

        private void Demote(Ctx c)
        {
            var pr = c.Read<PromoteRole>();
            var s = store.SchoolById(pr.SchoolID ?? "") ?? MySchool(c);
            var target = store.UserById(pr.UserID ?? "");
            if (s == null || target == null)
                return;
            string classId = string.IsNullOrEmpty(pr.ClassID) ? Store.AllSchool : pr.ClassID;
            store.Data.Permissions.RemoveAll(p => p.UserID == target.UserID && p.SchoolID == s.ID && p.ClassID == classId && p.UserGroup == pr.Group);
            ToSchool(c.Out, s.ID, UserCommand.解除经验绑定, store.ToUser(target, s.ID));
        }

        /// <summary>
        /// 删除用户(账号): the member leaves the school.
        /// </summary>
        private void RemoveMember(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<User>()?.UserID ?? "");
            if (s == null || target == null || store.Member(s.ID, target.UserID) == null)
                return;
            LeaveSchool(s.ID, target.UserID);
            ToSchool(c.Out, s.ID, c.Code, store.ToUser(target, s.ID));
        }

        /// <summary>
        /// 自动布局: the member goes to the exam room with the fewest members.
        /// </summary>
        private void AutoPlace(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<User>()?.UserID ?? "");
            var m = s == null || target == null ? null : store.Member(s.ID, target.UserID);
            var room = m == null ? null : store.Data.Exams.Where(e => e.SchoolID == s.ID && e.SSID != m.SSID)
                .OrderBy(e => store.Members(s.ID).Count(x => x.SSID == e.SSID)).FirstOrDefault();
            if (room == null)
                return;
            m.SSID = room.SSID;
            m.ExamID = room.ID;
            m.ExamStatus = ExamStatus.待开考;
            var user = store.ToUser(target, s.ID);
            ToSchool(c.Out, s.ID, UserCommand.COURSE_SENDTOROOM_REQUEST, user);
            ToSchool(c.Out, s.ID, UserCommand.GET_EXAMINATION_USERS, user);
        }

        private void KillUser(Ctx c)
        {
            var s = MySchool(c);
            var uc = c.Read<UserCommand>();
            var target = store.UserById(uc.TargetUserID ?? "");
            if (s == null || target == null)
                return;
            var targetPeers = hub.OfUser(target.UserID).Where(p => p.SchoolID == s.ID).ToList();
            foreach (var p in targetPeers)
                p.SchoolID = null;
            var user = store.ToUser(target, s.ID);
            ToSchool(c.Out, s.ID, UserCommand.强制在线用户下线, user);
            foreach (var p in targetPeers)
                To(c.Out, p, UserCommand.强制在线用户下线, user);
        }

        private AllowedUserMessage Entry(SchoolRec s, string examId, UserRec target, bool flag, string messageId = null)
        {
            return new AllowedUserMessage
            {
                Flag = flag,
                MessageID = messageId ?? Guid.NewGuid().ToString(),
                ExamID = examId,
                SchoolID = s.ID,
                UserID = target.UserID,
                user = store.ToUser(target, s.ID)
            };
        }

        /// <summary>
        /// An entry bars the user from the group chat of one exam (or, with the empty Guid, of the
        /// school). The second form (Data starting with 5) lifts the user's exam entries.
        /// </summary>
        private void AllowedMessage(Ctx c)
        {
            var s = MySchool(c);
            var uc = c.Read<UserCommand>();
            var target = store.UserById(uc.TargetUserID ?? "");
            if (s == null || target == null)
                return;
            if (uc.Data != null && uc.Data.Length > 0 && uc.Data[0] == 5)
            {
                foreach (var a in store.Muted.Where(a => a.SchoolID == s.ID && a.UserID == target.UserID && a.ExamID != Store.AllSchool
                    && (string.IsNullOrEmpty(uc.ClassID) || a.ExamID == uc.ClassID)).ToList())
                {
                    store.Muted.Remove(a);
                    ToSchool(c.Out, s.ID, UserCommand.开启用户用户私信返回, Entry(s, a.ExamID, target, false, a.MessageID));
                }
                return;
            }
            string examId = string.IsNullOrEmpty(uc.ClassID) ? Store.AllSchool : uc.ClassID;
            if (store.Muted.Any(a => a.SchoolID == s.ID && a.UserID == target.UserID && a.ExamID == examId))
                return;
            var entry = Entry(s, examId, target, true);
            store.Muted.Add(entry);
            ToSchool(c.Out, s.ID, UserCommand.开启用户用户私信返回, entry);
        }

        private void Mute(Ctx c, bool mute)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<string>() ?? "");
            if (s == null || target == null)
                return;
            var existing = store.Muted.Where(a => a.SchoolID == s.ID && a.UserID == target.UserID && a.ExamID == Store.AllSchool).ToList();
            if (mute && existing.Count == 0)
            {
                var entry = Entry(s, Store.AllSchool, target, true);
                store.Muted.Add(entry);
                ToSchool(c.Out, s.ID, UserCommand.开启用户用户私信返回, entry);
            }
            if (!mute)
            {
                foreach (var a in existing)
                {
                    store.Muted.Remove(a);
                    ToSchool(c.Out, s.ID, UserCommand.开启用户用户私信返回, Entry(s, Store.AllSchool, target, false, a.MessageID));
                }
            }
        }

        /// <summary>
        /// A group message goes to the whole school (the sender skips his own echo), unless he is
        /// barred from the chat.
        /// </summary>
        private void GroupMessage(Ctx c)
        {
            var s = MySchool(c);
            var u = Me(c);
            var sgm = c.Read<SendGroupMessage>();
            if (s == null || sgm == null)
                return;
            var m = store.Member(s.ID, u.UserID);
            if (store.Muted.Any(a => a.SchoolID == s.ID && a.UserID == u.UserID && (a.ExamID == Store.AllSchool || (m != null && a.ExamID == m.ExamID))))
            {
                Console.WriteLine("[ws] group message of muted " + u.UserName + " dropped");
                return;
            }
            sgm.FromUserID = u.UserID;
            sgm.NickName = string.IsNullOrWhiteSpace(u.NickName) ? u.UserName : u.NickName;
            sgm.DateTimeNow = Now();
            sgm.GroupID = s.GroupID;
            sgm.MessageType = MessageTypeStatus.Normal;
            ToSchool(c.Out, s.ID, UserCommand.发送讨论组信息, sgm);
        }

        /// <summary>
        /// A private message goes to the receiver's open connections, or waits for his next login.
        /// </summary>
        private void UserMessage(Ctx c)
        {
            var u = Me(c);
            var sum = c.Read<SendUserMessage>();
            if (sum == null || store.UserById(sum.ToUserID ?? "") == null)
                return;
            if (store.Data.BlackList.Any(b => b.UserID == sum.ToUserID && b.ToUserID == u.UserID))
                return;
            sum.ID = string.IsNullOrEmpty(sum.ID) ? Guid.NewGuid().ToString() : sum.ID;
            sum.FromUserID = u.UserID;
            sum.SendDateTime = string.IsNullOrEmpty(sum.SendDateTime) ? Now() : sum.SendDateTime;
            if (hub.IsOnline(sum.ToUserID, null))
            {
                sum.IsMessageOffline = false;
                ToUser(c.Out, sum.ToUserID, UserCommand.发送单独信息, sum);
            }
            else
            {
                sum.IsMessageOffline = true;
                store.Data.Messages.Add(sum);
            }
        }

        private void FollowSchool(Ctx c)
        {
            var s = MySchool(c);
            if (s == null)
                return;
            bool follow = c.Read<bool>();
            store.Data.SchoolAttentions.RemoveAll(a => a.UserID == c.Peer.UserID && a.SchoolID == s.ID);
            if (follow)
                store.Data.SchoolAttentions.Add(new UserSchoolRec { UserID = c.Peer.UserID, SchoolID = s.ID });
            To(c.Out, c.Peer, UserCommand.关注学校, new SchoolAttention { IsDelete = !follow, school = store.ToSchool(s) });
        }

        /// <summary>
        /// Starts one user's sitting: 开始试卷 to him, 用户状态改变 to the school.
        /// </summary>
        private void Start(Outbox o, SchoolRec s, ExamRec e, UserRec u, IEnumerable<Peer> to)
        {
            var p = store.ProgressFor(u.UserID, e);
            var m = store.Member(s.ID, u.UserID);
            if (m != null)
            {
                m.SSID = e.SSID;
                m.ExamID = e.ID;
                m.ExamStatus = ExamStatus.作答中;
            }
            var exam = store.ToExam(e);
            exam.ScoreInfo = new List<ExamScoreInfo> { store.ToScore(p) };
            foreach (var peer in to)
                To(o, peer, UserCommand.开始试卷, exam);
            ToSchool(o, s.ID, UserCommand.用户状态改变, store.ToUser(u, s.ID));
        }

        /// <summary>
        /// 未开始考试: a member still waiting starts; one sitting or done with the paper gets nothing.
        /// </summary>
        private void Ready(Ctx c)
        {
            var s = MySchool(c);
            var e = s == null ? null : CurrentExam(c, s);
            if (e == null || store.Member(s.ID, c.Peer.UserID)?.ExamStatus != ExamStatus.待开考 || !c.Read<bool>())
                return;
            Start(c.Out, s, e, Me(c), new[] { c.Peer });
        }

        private void Preview(Ctx c)
        {
            var s = MySchool(c);
            var e = s == null ? null : CurrentExam(c, s);
            if (e == null)
                return;
            var exam = store.ToExam(e);
            // One line per user: his latest sitting.
            exam.ScoreInfo = store.Progress.Where(p => p.ExamID == e.ID).GroupBy(p => p.UserID).Select(g => store.ToScore(g.Last())).ToList();
            To(c.Out, c.Peer, UserCommand.PreviewExaminationPaper, exam);
        }

        private void ForceStart(Ctx c)
        {
            var s = MySchool(c);
            var e = s == null ? null : CurrentExam(c, s);
            if (e == null || !c.Read<bool>())
                return;
            foreach (var m in store.Members(s.ID).Where(m => m.SSID == e.SSID).ToList())
            {
                var u = store.UserById(m.UserID);
                // The paper chooser sits no paper: for him the exam is under way (查看详情). Of the
                // others, those still waiting start.
                if (u.UserID == e.PaperSelectUserID)
                {
                    m.ExamStatus = ExamStatus.已开考;
                    ToSchool(c.Out, s.ID, UserCommand.用户状态改变, store.ToUser(u, s.ID));
                }
                else if (m.ExamStatus == ExamStatus.待开考)
                    Start(c.Out, s, e, u, hub.OfUser(u.UserID).Where(p => p.SchoolID == s.ID));
            }
        }

        /// <summary>
        /// The exam window closed: a member sitting the paper has finished it.
        /// </summary>
        private void ExamWindowClosed(Ctx c)
        {
            var s = MySchool(c);
            var m = s == null ? null : store.Member(s.ID, c.Peer.UserID);
            if (m == null || m.ExamStatus != ExamStatus.作答中)
                return;
            m.ExamStatus = ExamStatus.结束考试;
            ToSchool(c.Out, s.ID, UserCommand.用户状态改变, store.ToUser(Me(c), s.ID));
        }

        /// <summary>
        /// 删除: the member leaves the school and goes on its black list.
        /// </summary>
        private void DeleteUser(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<User>()?.UserID ?? "");
            if (s == null || target == null)
                return;
            var user = store.ToUser(target, s.ID);
            LeaveSchool(s.ID, target.UserID);
            if (!store.Data.SchoolBlackUsers.Any(b => b.SchoolID == s.ID && b.UserID == target.UserID))
                store.Data.SchoolBlackUsers.Add(new SchoolBlackRec { SchoolID = s.ID, UserID = target.UserID });
            ToSchool(c.Out, s.ID, c.Code, new AttentionUser { CurrentUser = user });
            foreach (var p in hub.OfUser(target.UserID).Where(p => p.SchoolID == s.ID))
                p.SchoolID = null;
        }

        /// <summary>
        /// 撤: the member's school-wide role goes.
        /// </summary>
        private void UnSetJob(Ctx c)
        {
            var s = MySchool(c);
            var target = store.UserById(c.Read<User>()?.UserID ?? "");
            if (s == null || target == null)
                return;
            store.Data.Permissions.RemoveAll(p => p.UserID == target.UserID && p.SchoolID == s.ID && p.ClassID == Store.AllSchool);
            ToSchool(c.Out, s.ID, c.Code, store.ToUser(target, s.ID));
        }

        /// <summary>
        /// The member the request names goes to the room with its SSID (0: the school list).
        /// </summary>
        private void Transfer(Ctx c)
        {
            var sent = c.Read<User>();
            var s = store.SchoolBySid(sent.SID) ?? MySchool(c);
            var m = s == null ? null : store.Member(s.ID, sent.UserID);
            if (m == null)
                return;
            var room = sent.SSID == 0 ? null : store.ExamBySsid(s.ID, sent.SSID);
            if (sent.SSID != 0 && room == null)
                return;
            m.SSID = sent.SSID;
            m.ExamID = room?.ID;
            m.ExamStatus = room == null ? ExamStatus.None : ExamStatus.待开考;
            ToSchool(c.Out, s.ID, UserCommand.TransferUser, store.ToUser(store.UserById(m.UserID), s.ID));
        }

        #endregion

        #region settings and add-exam windows

        private void BlackList(Ctx c)
        {
            var s = MySchool(c) ?? store.SchoolById(c.Read<User>()?.SchoolID ?? "");
            if (s == null)
                return;
            To(c.Out, c.Peer, UserCommand.获取所有黑名单,
                store.Data.SchoolBlackUsers.Where(b => b.SchoolID == s.ID).Select(b => new SchoolBlackUser { UserID = b.UserID }).ToList());
        }

        private void Permissions(Ctx c)
        {
            var s = MySchool(c) ?? store.SchoolById(c.Read<User>()?.SchoolID ?? "");
            if (s == null)
                return;
            var list = new List<SchoolUserPermission>();
            foreach (var p in store.Data.Permissions.Where(p => p.SchoolID == s.ID))
            {
                var u = store.UserById(p.UserID);
                if (u == null)
                    continue;
                var user = store.ToUser(u, s.ID);
                // A school-wide role names the school as its class.
                user.ClassID = p.ClassID == Store.AllSchool ? s.ID : p.ClassID;
                list.Add(new SchoolUserPermission
                {
                    user = user,
                    school = store.ToSchool(s),
                    sgp = new SchoolGroupPermission { SchoolID = s.ID, ClassID = p.ClassID, UserGroup = p.UserGroup, JGID = Store.Group(p.ClassID, s.GroupID) }
                });
            }
            To(c.Out, c.Peer, UserCommand.查询所有权限, list);
        }

        private void UpdateSchool(Ctx c)
        {
            var sent = c.Read<School>();
            var s = store.SchoolById(sent?.ID ?? "") ?? MySchool(c);
            if (s == null)
                return;
            s.Announcement = sent.Announcement;
            s.SendTimeInterval = sent.SendTimeInterval;
            if (!string.IsNullOrEmpty(sent.LogoPath))
                s.LogoPath = sent.LogoPath;
            ToSchool(c.Out, s.ID, UserCommand.修改学校配置, store.ToSchool(s));
        }

        private void RemoveBlackUser(Ctx c)
        {
            var s = MySchool(c);
            var b = c.Read<SchoolBlackUser>();
            if (s == null || b?.UserID == null)
                return;
            if (store.Data.SchoolBlackUsers.RemoveAll(x => x.SchoolID == s.ID && x.UserID == b.UserID) > 0)
                To(c.Out, c.Peer, UserCommand.删除指定黑名单, new SchoolBlackUser { UserID = b.UserID });
        }

        /// <summary>
        /// A new exam (room) in a course; its SSID must be new in the school.
        /// </summary>
        private void NewExam(Ctx c)
        {
            var sent = c.Read<Examination>();
            var s = store.SchoolById(sent.SchoolID ?? "") ?? MySchool(c);
            var course = s == null ? null : store.Data.Courses.FirstOrDefault(x => x.SchoolID == s.ID && (x.ID == sent.SchoolCourseID || x.ClassID == sent.ClassID));
            if (course == null || string.IsNullOrWhiteSpace(sent.ExaminationName) || sent.SSID <= 0 || store.ExamBySsid(s.ID, sent.SSID) != null)
            {
                To(c.Out, c.Peer, UserCommand.科目变换返回, new Message { MessageInfoList = MessageInfoList.SERVICE_ADD_EXAM, Info = "考试未能添加：课程不存在、名称为空或SSID已被使用" });
                return;
            }
            var e = new ExamRec
            {
                ID = Guid.NewGuid().ToString(),
                ExaminationName = sent.ExaminationName.Trim(),
                ClassID = course.ClassID,
                SchoolCourseID = course.ID,
                SchoolID = s.ID,
                SSID = sent.SSID,
                PaperSelectUserID = ""
            };
            store.Data.Exams.Add(e);
            ToSchool(c.Out, s.ID, UserCommand.添加试卷返回, store.ToExam(e));
            if (c.Peer.SchoolID != s.ID)
                To(c.Out, c.Peer, UserCommand.添加试卷返回, store.ToExam(e));
        }

        #endregion

        #region browser bridge

        /// <summary>
        /// "PaperID,state,time": the paper of the current exam.
        /// </summary>
        private void SetExamPaper(Ctx c)
        {
            var s = MySchool(c);
            var parts = (c.Read<UserCommand>()?.ID ?? "").Split(',');
            var e = s == null ? null : CurrentExam(c, s);
            var paper = store.PaperById(parts[0].Trim());
            if (e == null || paper == null)
                return;
            e.PaperID = paper.ID;
            e.PaperSelectUserID = c.Peer.UserID;
            ToSchool(c.Out, s.ID, UserCommand.修改考试题库用户, store.ToExam(e));
            ToSchool(c.Out, s.ID, UserCommand.设置指定试卷之后返回, store.ToExam(e));
        }

        private void UpdateExamScore(Ctx c)
        {
            var s = MySchool(c);
            string progressId = c.Read<UserCommand>()?.ID;
            var p = store.Progress.FirstOrDefault(x => x.ProgressID == progressId);
            if (s == null || p == null)
                return;
            ToSchool(c.Out, s.ID, UserCommand.用戶修改成绩, store.ToScore(p));
        }

        private void GetExamInfo(Ctx c)
        {
            string courseId = c.Read<UserCommand>()?.ID;
            var list = store.Data.Exams.Where(e => e.SchoolCourseID == courseId).Select(e => new MainExamInfoGroup()).ToList();
            To(c.Out, c.Peer, UserCommand.获取考试信息, list);
        }

        private void PostShare(Ctx c)
        {
            var s = MySchool(c);
            if (s == null)
                return;
            s.SharedCount++;
            ToSchool(c.Out, s.ID, UserCommand.分享功能, store.ToSchool(s));
        }

        #endregion
    }
}
