// Stand-in for the school server: starts the HTTP and WebSocket side (default 127.0.0.1:8090, WebSocket at /ws) and
// the TcpCore side (default 127.0.0.1:8091) over one in-memory store read from data.json.
//   dotnet run --project stubs/Server [-- --port N --tcp-port N --data FILE]
//   or the environment: SCHOOL_SERVER_PORT, SCHOOL_SERVER_TCP_PORT, SCHOOL_SERVER_DATA.
using System.Net;
using System.Net.WebSockets;
using SchoolServer;

int port = Option(args, "--port", "SCHOOL_SERVER_PORT", 8090);
int tcpPort = Option(args, "--tcp-port", "SCHOOL_SERVER_TCP_PORT", 8091);
string dataFile = OptionText(args, "--data", "SCHOOL_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json");

var store = Store.Load(dataFile);
var hub = new Hub();
store.IsOnline = hub.IsOnline;
var commands = new Commands(store, hub);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();

app.UseWebSockets();
app.Map("/ws", async (HttpContext ctx) =>
{
    if (!ctx.WebSockets.IsWebSocketRequest)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
    var peer = new WsPeer(socket);
    lock (store.Lock)
    {
        hub.WsPeers.Add(peer);
    }
    Console.WriteLine("[ws] #" + peer.Id + " open");
    var buffer = new byte[64 * 1024];
    var message = new MemoryStream();
    try
    {
        while (socket.State == WebSocketState.Open)
        {
            var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), ctx.RequestAborted);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                break;
            }
            message.Write(buffer, 0, result.Count);
            if (!result.EndOfMessage)
                continue;
            byte[] frame = message.ToArray();
            message.SetLength(0);
            if (result.MessageType != WebSocketMessageType.Binary)
                continue;
            Outbox outbox;
            try
            {
                outbox = commands.Handle(peer, frame);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[ws] #" + peer.Id + " bad frame: " + ex.Message);
                continue;
            }
            await outbox.FlushAsync();
        }
    }
    catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException)
    {
    }
    Console.WriteLine("[ws] #" + peer.Id + " closed");
    await commands.Closed(peer).FlushAsync();
});
Http.Map(app, store);

var tcp = new TcpSide(store, hub, tcpPort);
tcp.Start(app.Lifetime.ApplicationStopping);

Console.WriteLine("School server stand-in: http://127.0.0.1:" + port + " (WebSocket ws://127.0.0.1:" + port + "/ws), TcpCore 127.0.0.1:" + tcpPort + ", data " + dataFile);
app.Run();

static string OptionText(string[] args, string name, string env)
{
    int i = Array.IndexOf(args, name);
    if (i >= 0 && i + 1 < args.Length)
        return args[i + 1];
    string value = Environment.GetEnvironmentVariable(env);
    return string.IsNullOrEmpty(value) ? null : value;
}

static int Option(string[] args, string name, string env, int fallback)
{
    return int.TryParse(OptionText(args, name, env), out int value) ? value : fallback;
}
