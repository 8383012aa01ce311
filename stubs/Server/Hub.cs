// Stand-in for the school server's connection table: the open WebSocket and TcpCore connections, who is signed in
// on each and in which school window, and the sending of frames to them.
using System.Net.WebSockets;
using ProtoBuf;
using TransCommand;

namespace SchoolServer
{
    public abstract class Peer
    {
        private static int next;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public int Id { get; } = Interlocked.Increment(ref next);

        /// <summary>
        /// The signed-in user (LOGIN on the WebSocket; on the TCP side, the user the frames name).
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// The school whose window is open (EnterExam), or null.
        /// </summary>
        public string SchoolID { get; set; }

        public async Task SendAsync(byte[] frame)
        {
            await sendLock.WaitAsync();
            try
            {
                await WriteAsync(frame);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[send] #" + Id + " failed: " + ex.Message);
            }
            finally
            {
                sendLock.Release();
            }
        }

        protected abstract Task WriteAsync(byte[] frame);
    }

    public class WsPeer : Peer
    {
        private readonly WebSocket socket;

        public WsPeer(WebSocket socket)
        {
            this.socket = socket;
        }

        protected override Task WriteAsync(byte[] frame)
        {
            if (socket.State != WebSocketState.Open)
                return Task.CompletedTask;
            return socket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None);
        }
    }

    /// <summary>
    /// Frames to send, gathered while the store is locked and sent after.
    /// </summary>
    public class Outbox : List<(Peer Peer, byte[] Frame)>
    {
        public async Task FlushAsync()
        {
            foreach (var (peer, frame) in this)
            {
                await peer.SendAsync(frame);
            }
        }
    }

    public class Hub
    {
        public readonly List<WsPeer> WsPeers = new List<WsPeer>();
        public readonly List<Peer> TcpPeers = new List<Peer>();

        public bool IsOnline(string userId, string schoolId) =>
            WsPeers.Any(p => p.UserID == userId && (schoolId == null || p.SchoolID == schoolId));

        public IEnumerable<WsPeer> InSchool(string schoolId) =>
            WsPeers.Where(p => p.SchoolID != null && p.SchoolID == schoolId);

        public IEnumerable<WsPeer> OfUser(string userId) => WsPeers.Where(p => p.UserID != null && p.UserID == userId);

        /// <summary>
        /// The WebSocket envelope: CommandData{CMD, Data = protobuf of the payload}.
        /// </summary>
        public static byte[] Frame(int code, byte[] data)
        {
            return Proto(new CommandData { CMD = code, Data = data ?? new byte[0] });
        }

        public static byte[] Proto<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static T Read<T>(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes ?? new byte[0]))
            {
                return Serializer.Deserialize<T>(ms);
            }
        }
    }
}
