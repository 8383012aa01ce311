using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TelroNor.Net;
using TelroNor.OAuth;
using TransCommand;
using Xunit;

namespace TelroNor.Tests
{
    public class NetTcpTests
    {
        private static byte[] Frame(NetCmd cmd, int result, byte[] body)
        {
            // As the senders of TransMessageProcess.TcpCommands.cs build a frame.
            TransHeader transHeader = new TransHeader { MajorCmd = cmd, MinorCmd = 0, Result = result, Length = 16 + body.Length };
            byte[] head = PropertysConvert.StructToBytes(transHeader);
            Assert.Equal(16, head.Length);
            return head.Concat(body).ToArray();
        }

        [Fact]
        public void The_receive_side_reads_back_each_framed_body_with_its_header()
        {
            byte[] group = NetPublicFuncation.Proto_ObjectToBytes(new Group { GroupID = "G1" });
            byte[] school = NetPublicFuncation.Proto_ObjectToBytes(new School { ID = "S1", Announcement = "公告" });
            var stream = new MemoryStream(Frame(NetCmd.Cmd_UpdateGroup, 0, group).Concat(Frame(NetCmd.Cmd_SetSchool, 2, school)).ToArray());
            var read = new System.Collections.Generic.List<(TransHeader header, byte[] body)>();

            TcpCore.Receive(stream, (header, body) => read.Add((header, body)));

            Assert.Equal(2, read.Count);
            Assert.Equal(NetCmd.Cmd_UpdateGroup, read[0].header.MajorCmd);
            Assert.Equal("G1", NetPublicFuncation.Proto_BytesToObject<Group>(read[0].body).GroupID);
            Assert.Equal(NetCmd.Cmd_SetSchool, read[1].header.MajorCmd);
            Assert.Equal(2, read[1].header.Result);
            Assert.Equal("公告", NetPublicFuncation.Proto_BytesToObject<School>(read[1].body).Announcement);
        }

        [Fact]
        public void A_reply_goes_to_the_handler_its_command_names()
        {
            var friend = new UserFriend { UserID = "U2", ToUser = new User { UserID = "U2" } };
            OAuthUserInfo.lFans = new ObservableCollection<UserFriend> { friend };
            OAuthUserInfo.lAttention = new ObservableCollection<UserFriend>();
            OAuthUserInfo.lFirend = new ObservableCollection<UserFriend>();
            byte[] body = NetPublicFuncation.Proto_ObjectToBytes(friend);

            TransMessageProcess.TcpProcess(new TransHeader { MajorCmd = NetCmd.Cmd_UpdateFriend, Length = 16 + body.Length }, body);

            Assert.Empty(OAuthUserInfo.lFans);
            Assert.Equal("U2", OAuthUserInfo.lFirend.Single().ToUser.UserID);
        }
    }
}
