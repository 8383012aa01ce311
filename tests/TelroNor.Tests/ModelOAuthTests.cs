using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Qianji_Update;
using TelroNor.Model;
using TelroNor.OAuth;
using Xunit;

namespace TelroNor.Tests
{
    // OAuthFunc against the school-server stand-in, with the shipped config.xml.
    [Collection("server")]
    public class ModelOAuthTests : IDisposable
    {
        // A blank 1x1 PNG.
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        private readonly ModelFolder folder = new ModelFolder();

        public ModelOAuthTests(ServerFixture server)
        {
            SignIn();
        }

        // OAuthFunc reads its addresses from config.xml once, in a type initializer the runtime may run as soon as
        // a method naming its fields is compiled: kept out of the constructor so that the folder is set first.
        internal static void SignIn()
        {
            OAuthFunc.UserName = "admin";
            OAuthFunc.Password = new Encrypt().GetEncryptPassword("admin123");
            OAuthFunc.Authorization = null;
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        // SchoolSetting's logo upload: a token first, then the bearer POST of the image; the reply becomes LogoPath,
        // which SchoolIconConvert reads as ImagePathInfo and downloads from its HeadPic_32.
        [Fact]
        public void The_token_request_precedes_an_upload_whose_logo_the_server_serves()
        {
            string reply = OAuthFunc.PostObject(URLConfig.Dic_URL["unhandler"], "POST", Png).Result;

            Assert.False(string.IsNullOrEmpty(OAuthFunc.Authorization.AccessToken));
            ImagePathInfo logo = JsonConvert.DeserializeObject<ImagePathInfo>(reply);
            Assert.Equal(Png, new WebClient().DownloadData(logo.HeadPic_32));
        }

        // A JSON post and a file upload as they reach their address: labelled as JSON, and the upload, as the
        // first request, gets its token first.
        [Fact]
        public void A_JSON_post_is_labelled_JSON_and_a_first_upload_carries_a_token()
        {
            FieldInfo apiUrl = typeof(OAuthFunc).GetField("Api_URL", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = apiUrl.GetValue(null);
            string logo = Path.Combine(folder.Root, "logo.png");
            File.WriteAllBytes(logo, Png);
            string address = FreeAddress();
            apiUrl.SetValue(null, address);
            try
            {
                Task<HttpListenerRequest> upload = AnswerOnce(address);
                OAuthFunc.PostFile(new HashSet<string> { logo }, "");
                Assert.Equal("bearer " + OAuthFunc.Authorization.AccessToken, upload.Result.Headers["Authorization"]);
            }
            finally
            {
                apiUrl.SetValue(null, saved);
            }

            address = FreeAddress();
            Task<HttpListenerRequest> post = AnswerOnce(address);
            OAuthFunc.PostString(address, "POST", "{}").Wait();
            Assert.Equal("application/json; charset=UTF-8", post.Result.ContentType);
        }

        [Fact]
        public void A_token_server_that_is_down_or_answers_a_page_gives_the_error_envelope()
        {
            FieldInfo tokenUrl = typeof(OAuthFunc).GetField("TokenURL", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = tokenUrl.GetValue(null);
            tokenUrl.SetValue(null, FreeAddress() + "token");
            try
            {
                Assert.Equal(OAuthFunc.GetMessage("OAuth服务器异常，请检查域名是否正确，或联系管理员！"), OAuthFunc.Get("user").Result);

                // An address that answers with a web page instead of a token.
                string address = FreeAddress();
                tokenUrl.SetValue(null, address + "token");
                AnswerOnce(address);
                Assert.Equal(OAuthFunc.GetMessage("连线失败，请检查网络状态或联系管理人员"), OAuthFunc.Get("user").Result);
            }
            finally
            {
                tokenUrl.SetValue(null, saved);
            }
        }

        // A local address whose port nothing listens on yet.
        internal static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        // Answers the first request to the address with a plain page, or with the bytes given; gives that request.
        internal static Task<HttpListenerRequest> AnswerOnce(string address, byte[] page = null)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            return Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                context.Request.InputStream.CopyTo(Stream.Null);
                page = page ?? Encoding.UTF8.GetBytes("<html><body>OK</body></html>");
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.ContentLength64 = page.Length;
                // The connection ends with the reply, so closing the listener sends nothing more on it.
                context.Response.KeepAlive = false;
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                listener.Close();
                return context.Request;
            });
        }
    }
}
