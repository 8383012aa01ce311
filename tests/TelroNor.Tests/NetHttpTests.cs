using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TelroNor.Net;
using Xunit;

namespace TelroNor.Tests
{
    public class NetHttpTests
    {
        [Fact]
        public void A_post_reads_the_reply_in_the_encoding_the_caller_names()
        {
            // A page that answers in GB2312, as an older Chinese site does.
            Encoding gbk = Encoding.GetEncoding("gb2312");
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task served = Task.Run(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] body = gbk.GetBytes("示范学校");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            try
            {
                Assert.Equal("示范学校", NetPublicFuncation.WebRequestPost(url, "SID=1001", null, gbk, gbk, null));
                served.Wait();
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
