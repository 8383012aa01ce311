using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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

        [Fact]
        public void A_token_server_that_is_down_gives_the_error_envelope()
        {
            FieldInfo tokenUrl = typeof(OAuthFunc).GetField("TokenURL", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = tokenUrl.GetValue(null);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            tokenUrl.SetValue(null, "http://127.0.0.1:" + closedPort + "/token");
            try
            {
                Assert.Equal(OAuthFunc.GetMessage("OAuth服务器异常，请检查域名是否正确，或联系管理员！"), OAuthFunc.Get("user").Result);
            }
            finally
            {
                tokenUrl.SetValue(null, saved);
            }
        }
    }
}
