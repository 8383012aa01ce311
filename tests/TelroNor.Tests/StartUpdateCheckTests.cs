/*
 * Tests NetPublicFuncation.CheckUpdate against a loopback HttpListener that answers one request
 * with JSON holding a message and a download address. The returned string, trimmed, must parse as
 * an absolute URI equal to that address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TelroNor.Net;
using Xunit;

namespace TelroNor.Tests
{
    // The update check as the login window makes it on load: a reply naming a new version must give
    // just the address UserLogin opens, not the message glued to it.
    public class StartUpdateCheckTests
    {
        [Fact]
        public async Task An_update_reply_gives_the_download_address_UserLogin_opens()
        {
            // Port 0 lets the OS pick a free port; stopping the listener at once frees it for
            // HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string updateUrl = "http://127.0.0.1:" + port + "/update/";
            string download = "http://127.0.0.1:" + port + "/download/TelroNor.exe";

            using (var http = new HttpListener())
            {
                http.Prefixes.Add(updateUrl);
                http.Start();
                // GetContext blocks until the request arrives, so serving runs on another task
                // started before CheckUpdate.
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext ctx = http.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("{\"message\":\"有新版本\",\"downloadURL\":\"" + download + "\"}");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });

                string upURL = await NetPublicFuncation.CheckUpdate(updateUrl, "1.0.0.0");
                Uri updateUri;
                // Trim tolerates surrounding whitespace only; any other added text fails parsing
                // or the comparison.
                Assert.True(Uri.TryCreate(upURL.Trim(), UriKind.Absolute, out updateUri));
                Assert.Equal(download, updateUri.AbsoluteUri);
                // Awaiting here rethrows any exception raised while answering.
                await serve;
            }
        }
    }
}
