using System.Linq;
using TelroNor.Net;
using TelroNor.Other;
using TransCommand;
using Xunit;

namespace TelroNor.Tests
{
    public class WindowTests
    {
        // AddExamWindow's SSID box lets typed or pasted text through only when this rule holds.
        [Fact]
        public void Ssid_input_takes_digits_only()
        {
            Assert.True(PublicFunction.isNumberic("45"));
            Assert.False(PublicFunction.isNumberic(""));
            Assert.False(PublicFunction.isNumberic("-1"));
        }
    }

    [Collection("server")]
    public class AddExamWindowTests
    {
        public AddExamWindowTests(ServerFixture server)
        {
        }

        // AddExamWindow's save with an SSID the school already uses: the refusal comes back under 科目变换返回, and
        // ShowReturnMessage reads it as SERVICE_ADD_EXAM and hands the window a NetCallback holding the reason.
        [Fact]
        public void A_refused_exam_reaches_the_window_with_the_server_reason()
        {
            using (var server = new ServerSocket())
            {
                server.Send(UserCommand.LOGIN, new User { UserName = "admin", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword("admin123"), OS = "test" });
                server.Send(UserCommand.NEW_EXAM, new Examination { ExaminationName = "期末考试", ClassID = "49d180fd-b5a3-4d99-9738-92dfaed7a34a", SchoolCourseID = "98c7ccee-74a7-46bf-82f5-6ab1eaabc76d", SchoolID = "103fb001-dacc-4893-a3ff-b0a4c9b735e0", SSID = 30 });

                CommandData reply = server.ReadUntil(UserCommand.科目变换返回).Last();
                Assert.Equal(MessageInfoList.SERVICE_ADD_EXAM, NetPublicFuncation.Proto_BytesToObject<MessageInfoList>(reply.Data));
                Assert.StartsWith("考试未能添加", NetPublicFuncation.Proto_BytesToObject<NetCallback>(reply.Data).Info);
            }
        }
    }
}
