/*
 * Drives the chat client's page bridge. One test sends a page's GetExamInfo request through
 * PipeServer over a live socket and waits for the reply frame. Two tests check PipeServer's own
 * state: the token in its memory data after Register, and how a SowaExamWindow command merges
 * paper ids into AttachInfo. One test calls a script function backed by CefJsV8Handler. The socket
 * test shares the static MyClientSocket.ws, so it sets that field before any send.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using TelroNor.BrowserCommon;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.BrowserCommon.Pipe;
using TelroNor.Net;
using TransCommand;
using tyTKN2BYZ5sBj56Hwy;
using WebSocket4Net;
using Xilium.CefGlue;
using Xunit;

namespace TelroNor.Tests
{
    /// <summary>
    /// Classes in the "server" collection share one fixture, and xUnit does not run them in
    /// parallel with each other.
    /// </summary>
    [Collection("server")]
    public class ChatBridgeTests
    {
        /// <summary>
        /// xUnit supplies the collection's shared ServerFixture; nothing is kept from it.
        /// </summary>
        public ChatBridgeTests(ServerFixture server)
        {
        }

        [Fact]
        public void Page_request_is_forwarded_to_the_school_server_and_answered_under_its_reply_code()
        {
            // Frames arrive on the socket's thread; the blocking queue lets the test thread wait
            // for them one at a time.
            var frames = new BlockingCollection<CommandData>();
            var opened = new ManualResetEventSlim();
            MyClientSocket.ws = new WebSocket("ws://127.0.0.1:8090/ws");
            MyClientSocket.ws.Opened += (s, e) => opened.Set();
            MyClientSocket.ws.DataReceived += (s, e) => frames.Add(NetPublicFuncation.Proto_BytesToObject<CommandData>(e.Data));
            MyClientSocket.ws.Open();
            // Sending before the Opened event could fail, so the test waits up to 10 seconds for
            // it.
            Assert.True(opened.Wait(10000), "the socket did not open");
            try
            {
                // The password goes out encrypted by the client's Encrypt routine.
                var user = new User { UserName = "admin", UserPassword = new Qianji_Update.Encrypt().GetEncryptPassword("admin123"), OS = "test" };
                MyClientSocket.SendData(MyClientSocket.CreateCommand(UserCommand.LOGIN, user));
                // What JsEvent.GetExamInfo sends for a course that has one exam.
                new PipeServer().DisplayCommandOnServer(JsonConvert.SerializeObject(new PipeCommandData
                {
                    ClientID = Guid.NewGuid(),
                    CommmdText = "GetExamInfo",
                    md = new MemoryData { AttachInfo = "98c7ccee-74a7-46bf-82f5-6ab1eaabc76d" }
                }));

                // Other frames, such as the answer to the login, can arrive first. The loop drops
                // them until the exam-info reply comes.
                CommandData reply;
                do
                {
                    // Each take waits up to 10 seconds, so the test fails if 10 seconds pass with
                    // no frame at all.
                    Assert.True(frames.TryTake(out reply, 10000), "no reply to GetExamInfo");
                } while (reply.CMD != UserCommand.获取考试信息);
                // The requested course has one exam, so the decoded list must hold exactly one
                // group.
                Assert.Single(NetPublicFuncation.Proto_BytesToObject<List<MainExamInfoGroup>>(reply.Data));
            }
            finally
            {
                // Closed even when an assertion fails, so the shared static socket is not left
                // open.
                MyClientSocket.ws.Close();
            }
        }

        // A page's browser registers: the push it keeps for the page's first GetToken already holds a token.
        [Fact]
        public void A_registering_page_is_pushed_a_token()
        {
            // Register needs the temporary program folder and a signed-in OAuthFunc.
            using (new ModelFolder())
            {
                ModelOAuthTests.SignIn();
                var server = new PipeServer();
                server.Register(Guid.NewGuid());
                Assert.False(string.IsNullOrEmpty(server.Md.Token));
            }
        }

        [Fact]
        public void Exam_window_command_replaces_the_paper_ids_and_keeps_the_others()
        {
            var server = new PipeServer();
            // The stored ids start with a school, a course and an old paper.
            server.Md = new MemoryData { AttachInfo = JsonConvert.SerializeObject(new IDS { SchoolID = "S1", CourseID = "C1", PaperID = "old" }) };
            // What JsEvent.ShowWindow sends.
            string command = JsonConvert.SerializeObject(new PipeCommandData
            {
                ClientID = Guid.NewGuid(),
                CommmdText = "SowaExamWindow",
                Action = "view",
                md = new MemoryData { AttachInfo = JsonConvert.SerializeObject(new IDS { PaperID = "P2", PaperTitle = "Maths", SchoolExaminationID = "E3", ProgressID = "G4" }) }
            });

            server.DisplayCommandOnServer(command);
            // Kept so the next call can be shown to leave AttachInfo unchanged.
            string merged = server.Md.AttachInfo;
            // The notice a client sends after registering is no command and changes nothing.
            server.DisplayCommandOnServer(string.Format(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18346), Guid.NewGuid()));

            IDS ids = JsonConvert.DeserializeObject<IDS>(server.Md.AttachInfo);
            Assert.Equal(merged, server.Md.AttachInfo);
            Assert.Equal("S1", ids.SchoolID);
            Assert.Equal("C1", ids.CourseID);
            Assert.Equal("P2", ids.PaperID);
            Assert.Equal("Maths", ids.PaperTitle);
            Assert.Equal("E3", ids.SchoolExaminationID);
            Assert.Equal("G4", ids.ProgressID);
        }

        // A page script calls the bridge with one argument, or with a number that does not parse.
        [Fact]
        public void A_bad_bridge_call_is_reported_to_the_page_as_a_script_exception()
        {
            // The function's name is handed to the handler on every call, and the handler resolves
            // its target on the page object.
            var bridge = CefV8Value.CreateFunction("Cef2CsNatively", new CefJsV8Handler(new PageObject()));

            // A single argument gives no value for Twice's int parameter. The stub keeps the
            // handler's exception text for HasException.
            bridge.ExecuteFunctionWithContext(null, bridge, new[] { CefV8Value.CreateString("Twice") });
            Assert.True(bridge.HasException);

            // "two" cannot be converted to the int parameter.
            bridge.ExecuteFunctionWithContext(null, bridge, new[] { CefV8Value.CreateString("Twice"), CefV8Value.CreateString("two") });
            Assert.True(bridge.HasException);
        }

        public class PageObject
        {
            /// <summary>
            /// Method the bridge calls by name; it is never reached by either call in the test.
            /// </summary>
            public int Twice(int n)
            {
                return 2 * n;
            }
        }
    }
}
