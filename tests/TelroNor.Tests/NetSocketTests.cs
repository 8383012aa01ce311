using System;
using System.Reflection;
using System.Threading.Tasks;
using TelroNor.Net;
using TransCommand;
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

        [Fact]
        public void InitSocket_opens_the_config_address_and_the_login_sent_on_it_is_answered_under_LOGIN()
        {
            // As the UserLogin constructor: InitSocket on config.xml's WebSocket_URL, open when it returns.
            using (new ModelFolder())
            {
                MyClientSocket.InitSocket();
            }
            Assert.Equal(WebSocketState.Open, MyClientSocket.ws.State);

            // Mono cannot compile TransProcess (it names WPF's MessageBox), so the handler InitSocket hooked throws
            // and a handler added after it would never run: the test's handler goes in front of it.
            FieldInfo hooked = typeof(WebSocket).GetField("m_DataReceived", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.NotNull(hooked.GetValue(MyClientSocket.ws));
            var reply = new TaskCompletionSource<byte[]>();
            EventHandler<DataReceivedEventArgs> received = (s, e) => reply.TrySetResult(e.Data);
            hooked.SetValue(MyClientSocket.ws, Delegate.Combine(received, (Delegate)hooked.GetValue(MyClientSocket.ws)));
            try
            {
                // As the login button sends it.
                var user = new User { UserName = "admin", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword("admin123"), OS = "test" };
                MyClientSocket.SendData(MyClientSocket.CreateCommand(UserCommand.LOGIN, user));
                Assert.True(reply.Task.Wait(10000), "no reply to LOGIN");

                CommandData granted = NetPublicFuncation.Proto_BytesToObject<CommandData>(reply.Task.Result);
                Assert.Equal(UserCommand.LOGIN, granted.CMD);
                Assert.Equal("admin", NetPublicFuncation.Proto_BytesToObject<FirendInfoList>(granted.Data).CurrentUser.UserName);
            }
            finally
            {
                MyClientSocket.ws.Close();
            }
        }
    }
}
