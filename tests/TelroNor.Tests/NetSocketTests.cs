using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelroNor.Net;
using TransCommand;
using TransCommand.Security;
using WebSocket4Net;
using Xunit;

namespace TelroNor.Tests
{
    [Collection("server")]
    public class NetSocketTests
    {
        public NetSocketTests(ServerFixture server)
        {
        }

        /// <summary>
        /// Opens MyClientSocket.ws on the server stand-in (the address config.xml gives InitSocket), sends LOGIN as the
        /// login button does and returns the CommandData of the reply.
        /// </summary>
        private static CommandData Login(string password)
        {
            MyClientSocket.ws = new WebSocket("ws://127.0.0.1:8090/ws");
            var opened = new ManualResetEventSlim();
            var reply = new TaskCompletionSource<byte[]>();
            MyClientSocket.ws.Opened += (s, e) => opened.Set();
            MyClientSocket.ws.DataReceived += (s, e) => reply.TrySetResult(e.Data);
            MyClientSocket.ws.Open();
            Assert.True(opened.Wait(10000), "the socket did not open");
            try
            {
                var user = new User { UserName = "admin", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword(password), OS = "test" };
                MyClientSocket.SendData2(MyClientSocket.CreateCommand(UserCommand.LOGIN, user));
                Assert.True(reply.Task.Wait(10000), "no reply to LOGIN");
                return NetPublicFuncation.Proto_BytesToObject<CommandData>(reply.Task.Result);
            }
            finally
            {
                MyClientSocket.ws.Close();
            }
        }

        [Fact]
        public void Login_is_answered_under_LOGIN_with_the_users_lists_and_a_wrong_password_with_the_refusal_marker()
        {
            CommandData granted = Login("admin123");
            Assert.Equal(UserCommand.LOGIN, granted.CMD);
            FirendInfoList fil = NetPublicFuncation.Proto_BytesToObject<FirendInfoList>(granted.Data);
            Assert.Equal("admin", fil.CurrentUser.UserName);
            Assert.DoesNotContain(mPackageType.LoginResulte, Encoding.Default.GetString(granted.Data));

            CommandData refused = Login("wrong");
            Assert.Equal(UserCommand.LOGIN, refused.CMD);
            Assert.Contains(mPackageType.LoginResulte, Encoding.Default.GetString(refused.Data));
        }
    }
}
