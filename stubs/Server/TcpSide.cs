// Stand-in for the school server's TcpCore side: NetCmd frames (a 16-byte TransHeader, then the protobuf body,
// sometimes raw bytes after it), answered under the request's MajorCmd (MinorCmd 0 to the sender, 1 to the others
// of the school), from the same store as the WebSocket side.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using TransCommand;

namespace SchoolServer
{
    public class TcpPeer : Peer
    {
        public readonly NetworkStream Stream;

        public TcpPeer(NetworkStream stream)
        {
            Stream = stream;
        }

        protected override Task WriteAsync(byte[] frame) => Stream.WriteAsync(frame, 0, frame.Length);
    }

    public class TcpSide
    {
        private const int HeaderSize = 16;

        private readonly Store store;
        private readonly Hub hub;
        private readonly TcpListener listener;

        public TcpSide(Store store, Hub hub, int port)
        {
            this.store = store;
            this.hub = hub;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start(CancellationToken stop)
        {
            listener.Start();
            stop.Register(() => listener.Stop());
            _ = Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync(stop);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(client, stop));
                }
            });
        }

        public static byte[] Frame(NetCmd cmd, int minor, byte[] body, byte[] trailing = null)
        {
            trailing ??= new byte[0];
            var frame = new byte[HeaderSize + body.Length + trailing.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(0), HeaderSize + body.Length);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), (int)cmd);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(8), minor);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(12), 0);
            body.CopyTo(frame, HeaderSize);
            trailing.CopyTo(frame, HeaderSize + body.Length);
            return frame;
        }

        private static async Task<bool> ReadExactly(Stream s, byte[] buffer, CancellationToken stop)
        {
            try
            {
                await s.ReadExactlyAsync(buffer, stop);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CarriesRawBytes(NetCmd cmd) =>
            cmd == NetCmd.Cmd_SinglePictrue || cmd == NetCmd.Cmd_GroupPictrue || cmd == NetCmd.Cmd_SingleMessage ||
            cmd == NetCmd.Cmd_GroupMessage || cmd == NetCmd.Cmd_BroadMessage || cmd == NetCmd.Cmd_InsertUser;

        private async Task Serve(TcpClient client, CancellationToken stop)
        {
            using (client)
            {
                var peer = new TcpPeer(client.GetStream());
                lock (store.Lock)
                {
                    hub.TcpPeers.Add(peer);
                }
                var header = new byte[HeaderSize];
                while (await ReadExactly(peer.Stream, header, stop))
                {
                    int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                    var cmd = (NetCmd)BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(4));
                    if (length < HeaderSize || length > 64 * 1024 * 1024)
                        break;
                    var body = new byte[length - HeaderSize];
                    if (!await ReadExactly(peer.Stream, body, stop))
                        break;
                    // The raw bytes after Length have no length of their own: they are what the
                    // same write brought.
                    byte[] trailing = new byte[0];
                    if (CarriesRawBytes(cmd))
                    {
                        await Task.Delay(50, stop).ContinueWith(t => { });
                        if (client.Available > 0)
                        {
                            trailing = new byte[client.Available];
                            if (!await ReadExactly(peer.Stream, trailing, stop))
                                break;
                        }
                    }
                    var outbox = new Outbox();
                    try
                    {
                        lock (store.Lock)
                        {
                            Console.WriteLine("[tcp] #" + peer.Id + " " + cmd);
                            Handle(peer, cmd, body, trailing, outbox);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[tcp] #" + peer.Id + " " + cmd + " failed: " + ex.Message);
                    }
                    await outbox.FlushAsync();
                }
                lock (store.Lock)
                {
                    hub.TcpPeers.Remove(peer);
                }
            }
        }

        /// <summary>
        /// The user a TCP connection speaks for: the one its frames name, else the only user
        /// signed in on the WebSocket side.
        /// </summary>
        private string UserOf(TcpPeer peer, string named = null)
        {
            if (!string.IsNullOrEmpty(named) && store.UserById(named) != null)
                peer.UserID = named;
            if (peer.UserID == null)
            {
                var signedIn = hub.WsPeers.Where(p => p.UserID != null).Select(p => p.UserID).Distinct().ToList();
                if (signedIn.Count == 1)
                    peer.UserID = signedIn[0];
            }
            return peer.UserID;
        }

        private void Reply(Outbox o, TcpPeer peer, NetCmd cmd, object payload)
        {
            o.Add((peer, Frame(cmd, 0, Proto(payload))));
        }

        private void ToOthers(Outbox o, TcpPeer peer, string schoolId, NetCmd cmd, byte[] body, byte[] trailing = null)
        {
            foreach (var p in hub.TcpPeers.Where(p => p != peer && p.SchoolID == schoolId))
                o.Add((p, Frame(cmd, 1, body, trailing)));
        }

        private static byte[] Proto(object payload)
        {
            var method = typeof(Hub).GetMethod(nameof(Hub.Proto)).MakeGenericMethod(payload.GetType());
            return (byte[])method.Invoke(null, new[] { payload });
        }

        private void Handle(TcpPeer peer, NetCmd cmd, byte[] body, byte[] trailing, Outbox o)
        {
            switch (cmd)
            {
                case NetCmd.Cmd_SetSchool:
                    {
                        var sent = Hub.Read<School>(body);
                        var s = store.SchoolById(sent?.ID ?? "");
                        if (s == null)
                            return;
                        peer.SchoolID = s.ID;
                        s.Announcement = sent.Announcement;
                        s.SendTimeInterval = sent.SendTimeInterval;
                        var school = store.ToSchool(s);
                        Reply(o, peer, cmd, school);
                        ToOthers(o, peer, s.ID, cmd, Hub.Proto(school));
                        return;
                    }
                case NetCmd.Cmd_CleintAddSchoolAttention:
                case NetCmd.Cmd_InsertAttention:
                case NetCmd.Cmd_DeleteAttention:
                    {
                        var sa = Hub.Read<SchoolAttention>(body);
                        var s = store.SchoolById(sa?.school?.ID ?? "");
                        string user = UserOf(peer);
                        if (s == null)
                            return;
                        bool delete = cmd == NetCmd.Cmd_DeleteAttention || (cmd == NetCmd.Cmd_CleintAddSchoolAttention && sa.IsDelete);
                        if (user != null)
                        {
                            store.Data.SchoolAttentions.RemoveAll(a => a.UserID == user && a.SchoolID == s.ID);
                            if (!delete)
                                store.Data.SchoolAttentions.Add(new UserSchoolRec { UserID = user, SchoolID = s.ID });
                        }
                        Reply(o, peer, cmd, new SchoolAttention { IsDelete = delete, school = store.ToSchool(s) });
                        return;
                    }
                case NetCmd.Cmd_UploadOneSignature:
                case NetCmd.Cmd_UpdateOneSignature:
                case NetCmd.Cmd_DeleteOneSignature:
                    {
                        var sig = Hub.Read<Signature>(body);
                        string user = UserOf(peer, sig.UserID);
                        sig.UserID ??= user;
                        if (cmd == NetCmd.Cmd_UploadOneSignature)
                            sig.ID = string.IsNullOrEmpty(sig.ID) ? Guid.NewGuid().ToString() : sig.ID;
                        Reply(o, peer, cmd, sig);
                        return;
                    }
                case NetCmd.Cmd_UpdateGroup:
                case NetCmd.Cmd_DeleteGroup:
                    {
                        var g = Hub.Read<Group>(body);
                        UserOf(peer);
                        if (string.IsNullOrEmpty(g.GroupID))
                            g.GroupID = Guid.NewGuid().ToString();
                        Reply(o, peer, cmd, g);
                        return;
                    }
                case NetCmd.Cmd_UpdateFriend:
                case NetCmd.Cmd_DeleteFriend:
                    {
                        var f = Hub.Read<UserFriend>(body);
                        string user = UserOf(peer);
                        string other = f.UserID ?? f.ToUser?.UserID;
                        var otherRec = store.UserById(other ?? "");
                        if (user == null || otherRec == null)
                            return;
                        store.Data.Follows.RemoveAll(x => x.UserID == user && x.ToUserID == other);
                        if (cmd == NetCmd.Cmd_UpdateFriend)
                            store.Data.Follows.Add(new FollowRec { UserID = user, ToUserID = other });
                        Reply(o, peer, cmd, store.ToFriend(otherRec));
                        return;
                    }
                case NetCmd.Cmd_UploadTaskFileFailed:
                    Reply(o, peer, cmd, new ServerFullPath());
                    return;
                case NetCmd.Cmd_OneSchoolInfo:
                    Reply(o, peer, cmd, store.Data.Schools.Select(store.ToSchool).ToList());
                    return;
                case NetCmd.Cmd_IsOpenChatInCurrentExam:
                    {
                        UserOf(peer);
                        return;
                    }
                case NetCmd.Cmd_SingleMessage:
                case NetCmd.Cmd_SinglePictrue:
                    {
                        string from, to;
                        if (cmd == NetCmd.Cmd_SingleMessage)
                        {
                            var m = Hub.Read<SingleChatMessage>(body);
                            from = m.FromUserID;
                            to = m.ToUserID;
                        }
                        else
                        {
                            var m = Hub.Read<SingleChatPicture>(body);
                            from = m.FromUserID;
                            to = m.ToUserID;
                        }
                        UserOf(peer, from);
                        foreach (var p in hub.TcpPeers.Where(p => p != peer && p.UserID != null && p.UserID == to))
                            o.Add((p, Frame(cmd, 1, body, trailing)));
                        return;
                    }
                case NetCmd.Cmd_GroupMessage:
                case NetCmd.Cmd_GroupPictrue:
                case NetCmd.Cmd_BroadMessage:
                    {
                        string from, school;
                        if (cmd == NetCmd.Cmd_GroupPictrue)
                        {
                            var m = Hub.Read<GroupChatPicture>(body);
                            from = m.FromUserID;
                            school = m.SchoolID;
                        }
                        else if (cmd == NetCmd.Cmd_GroupMessage)
                        {
                            var m = Hub.Read<GroupChatMessage>(body);
                            from = m.FromUserID;
                            school = m.SchoolID;
                        }
                        else
                        {
                            var m = Hub.Read<BroadMessage>(body);
                            from = m.FromUserID;
                            school = m.SchoolID;
                        }
                        UserOf(peer, from);
                        if (store.SchoolById(school ?? "") == null)
                            return;
                        peer.SchoolID = school;
                        ToOthers(o, peer, school, cmd, body, trailing);
                        return;
                    }
                case NetCmd.Cmd_InsertUser:
                case NetCmd.Cmd_DeleteUser:
                    {
                        var g = Hub.Read<ExamUserGroup>(body);
                        var user = store.UserById(g?.ToUser?.UserID ?? "");
                        var m = user == null ? null : store.Member(g.SchoolID ?? "", user.UserID);
                        UserOf(peer, g?.FromUserID);
                        if (m == null)
                            return;
                        var room = cmd == NetCmd.Cmd_InsertUser ? store.ExamBySsid(m.SchoolID, g.SSID) : null;
                        m.SSID = room?.SSID ?? 0;
                        m.ExamID = room?.ID;
                        return;
                    }
                default:
                    // Cmd_GetAuthorCode, Cmd_MyFriendList, Cmd_TestPaper and Cmd_LastVersionInfo have
                    // no reply the client can read.
                    UserOf(peer);
                    return;
            }
        }
    }
}
