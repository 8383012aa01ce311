using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelroNor.Net;
using TransCommand;
using Xunit;

namespace TelroNor.Tests
{
    public class NetContractTests
    {
        /// <summary>
        /// Builds the command as the program sends it and decodes it as TransProcess and the server do.
        /// </summary>
        private static T Decode<T>(int code, T payload)
        {
            byte[] bytes = MyClientSocket.CreateCommand(code, payload);

            CommandData data = NetPublicFuncation.Proto_BytesToObject<CommandData>(bytes);
            Assert.Equal(code, data.CMD);
            return NetPublicFuncation.Proto_BytesToObject<T>(data.Data);
        }

        private static void AssertRoundTrip<T>(int code, T payload)
        {
            Assert.Equal(JsonConvert.SerializeObject(payload), JsonConvert.SerializeObject(Decode(code, payload)));
        }

        [Fact]
        public void Every_kind_of_payload_the_program_sends_comes_back_whole_under_its_code()
        {
            var login = new User { UserName = "admin", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword("admin123"), OS = "Windows" };
            AssertRoundTrip(UserCommand.LOGIN, login);
            var me = new User
            {
                UserID = "U1", NickName = "张", SID = 1001, SSID = 30, ExamID = "E1", SchoolID = "S1", ExamStatus = ExamStatus.作答中,
                PID = new List<SchoolGroupPermission> { new SchoolGroupPermission { SchoolID = "S1", ClassID = "C1", UserGroup = UserGroup.老师 } }
            };
            AssertRoundTrip(UserCommand.EnterExam, me);
            AssertRoundTrip(UserCommand.School, "S1");
            AssertRoundTrip(UserCommand.QueryUserByExamination, 30);
            AssertRoundTrip(UserCommand.ReadyForExamination, true);
            AssertRoundTrip(UserCommand.DeleteFirend, new DeleteFirend { ToUserID = "U2", Flag = 3 });
            AssertRoundTrip(UserCommand.NEW_EXAM, new Examination { ExaminationName = "期中考试", ClassID = "C1", SchoolCourseID = "O1", SchoolID = "S1", SSID = 31 });
            AssertRoundTrip(UserCommand.UpdateSchool, new School { ID = "S1", SchoolName = "示范学校", Announcement = "明天考试", SendTimeInterval = 5 });
            AssertRoundTrip(UserCommand.RemoveSchoolBlackUser, new SchoolBlackUser { UserID = "U3" });
            AssertRoundTrip(UserCommand.CREATE_USER, new PromoteRole { UserID = "U2", Group = UserGroup.ADMIN, ClassID = "C1", SchoolID = "S1" });
            AssertRoundTrip(UserCommand.SENDGROUPMESSAGE, new SendGroupMessage { MessageContent = "[{\"msgType\":0,\"messageContent\":\"你好\"}]" });
            AssertRoundTrip(UserCommand.AllowedUserCreateTeam, new UserDateTime { user = me, timeValue = TimeValue.TwoTime });
            AssertRoundTrip(UserCommand.KillUser, new UserCommand { OpUserID = "U1", TargetUserID = "U2", ClassID = "C1", SchoolID = "S1" });
        }
    }
}
