using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using EIMClient;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.ServerWCF;
using TransCommand;
using WebSocket4Net;
using Xunit;

namespace TelroNor.Tests
{
    public class SchoolMainPaperTests : IDisposable
    {
        private readonly string saved = MethodExtender.AppLocalFilePath;
        private readonly string root = Path.Combine(Path.GetTempPath(), "schoolmain-" + Guid.NewGuid().ToString("N"));

        public SchoolMainPaperTests()
        {
            MethodExtender.AppLocalFilePath = root;
            OAuthUserInfo.MyUser = new User { UserID = "u1", ExamID = "e1" };
            OAuthUserInfo.CurrentSchool = new O_School { ID = "s1" };
        }

        public void Dispose()
        {
            MethodExtender.AppLocalFilePath = saved;
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        // 出卷 publishes the paper the console loaded for 进入考试; 选择考卷 publishes a new one to the
        // user's own exam. 进入考试 then loads what was published for that exam: the retake paper
        // for a 补考 exam, an empty paper named after the exam when none was published.
        [Fact]
        public void The_paper_an_exam_loads_is_the_one_published_for_it()
        {
            var paper = new ExamQuestionSet { Title = "期中" };
            paper.Questions.Add(new ExamQuestion { Content = "1+1=?" });
            ExamPublish.Examination.AddExamination(paper, ExamPublish.Examination.Exam.发布);
            ExamPublish.Examination.AddExamination(new ExamQuestionSet { ExamID = "e2", Title = "补考卷" }, ExamPublish.Examination.Exam.补考);

            ExamQuestionSet loaded = LocalDBMethod.LoadPaper(new O_Examination { ID = "e1", ExaminationName = "期中考试" }, OAuthUserInfo.CurrentSchool);
            Assert.Equal("期中", loaded.Title);
            Assert.Equal("e1", loaded.ExamID);
            Assert.Equal("1+1=?", Assert.Single(loaded.Questions).Content);

            loaded = LocalDBMethod.LoadPaper(new O_Examination { ID = "e2", ExaminationName = "数学补考" }, OAuthUserInfo.CurrentSchool);
            Assert.Equal("补考卷", loaded.Title);

            loaded = LocalDBMethod.LoadPaper(new O_Examination { ID = "e3", ExaminationName = "期末考试" }, OAuthUserInfo.CurrentSchool);
            Assert.Equal("期末考试", loaded.Title);
            Assert.Empty(loaded.Questions);
        }
    }

    [Collection("server")]
    public class SchoolMainBanTests
    {
        public SchoolMainBanTests(ServerFixture server)
        {
        }

        // The member menu's 禁言 and 解除禁言 (IDs 61, 6, 66) read the ban history back: a ban is an
        // open record and lists the user among the banned, lifting it turns the record into
        // history; a ban that cannot be sent is not recorded. The menu bans and lifts under the
        // operator's exam and asks under the user's; the ban bars him school-wide, so it is found.
        [Fact]
        public async System.Threading.Tasks.Task A_ban_is_recorded_until_it_is_lifted_and_an_unsent_ban_is_not_recorded()
        {
            var student = new User { UserID = "ban-" + Guid.NewGuid().ToString("N"), UserName = "student" };
            OAuthUserInfo.CurrentSchool = new O_School { ID = "s1", users = new ObservableCollection<User> { student } };
            OAuthUserInfo.O_Course = new ObservableCollection<O_Course>();
            var reason = new SChatMessageContentPacket();
            reason.DetailsMessagePacket.Add("禁言");

            MyClientSocket.ws = null;
            Assert.Null(await AccountHelper.BanSpeak(true, student.UserID, "e1", reason));
            Assert.Empty(await AccountHelper.QueryUserBanMessage(student.UserID, "e1"));

            MyClientSocket.ws = new WebSocket("ws://127.0.0.1:8090/ws");
            var opened = new ManualResetEventSlim();
            MyClientSocket.ws.Opened += (s, e) => opened.Set();
            MyClientSocket.ws.Open();
            Assert.True(opened.Wait(10000), "the socket did not open");
            try
            {
                Assert.NotNull(await AccountHelper.BanSpeak(true, student.UserID, "operator-exam", reason));
                Assert.False(Assert.Single(await AccountHelper.QueryUserBanMessage(student.UserID, "e1")).IsHistory);
                Assert.Same(student, Assert.Single(await AccountHelper.GetAllBanUserOnline()));

                Assert.NotNull(await AccountHelper.BanSpeak(false, student.UserID, "operator-exam", new List<string>()));
                Assert.True(Assert.Single(await AccountHelper.QueryUserBanMessage(student.UserID, "e1")).IsHistory);
                Assert.Empty(await AccountHelper.GetAllBanUserOnline());
            }
            finally
            {
                MyClientSocket.ws.Close();
                MyClientSocket.ws = null;
            }
        }

        // 解除禁言 also finds a ban this session did not make (成员操作→禁言, another admin's, one
        // from before a restart) in the school's ban list from the server.
        [Fact]
        public async System.Threading.Tasks.Task A_ban_held_in_the_schools_list_is_an_open_ban()
        {
            string userID = "ban-" + Guid.NewGuid().ToString("N");
            var held = new AllowedUserMessage { Flag = true, UserID = userID, ExamID = Guid.Empty.ToString() };
            OAuthUserInfo.CurrentSchool = new O_School { ID = "s1", AllowedMessageList = new ObservableCollection<AllowedUserMessage> { held } };

            Assert.False(Assert.Single(await AccountHelper.QueryUserBanMessage(userID, "e1")).IsHistory);
        }
    }

    [Collection("server")]
    public class SchoolMainReadyTests
    {
        public SchoolMainReadyTests(ServerFixture server)
        {
        }

        // 未开始考试 sends ReadyForExamination: a member waiting in his exam room gets 开始试卷 once. While he sits
        // the paper a second click starts nothing, so no second exam window opens.
        [Fact]
        public void Ready_starts_a_waiting_member_once()
        {
            using (var server = new ServerSocket())
            {
                server.Send(UserCommand.LOGIN, new User { UserName = "student1", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword("student123"), OS = "test" });
                server.Send(UserCommand.EnterExam, new User { SID = 1001 });
                server.ReadUntil(UserCommand.EnterExam);

                server.Send(UserCommand.ReadyForExamination, true);
                server.ReadUntil(UserCommand.开始试卷);

                server.Send(UserCommand.ReadyForExamination, true);
                server.Send(UserCommand.PreviewExaminationPaper, true);
                Assert.DoesNotContain(server.ReadUntil(UserCommand.PreviewExaminationPaper), f => f.CMD == UserCommand.开始试卷);
            }
        }
    }
}
