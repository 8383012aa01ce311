/*
 * Sends authenticated HTTP requests for the application and returns each reply as a string. Before
 * every request, PostData and PostFile get or renew an OAuth access token with the stored user
 * name and password. The token lives in the shared static Authorization field, and every HTTP
 * client is built from it. PostForm, Get, PostString and PostObject each wrap their input as
 * request content and pass it to PostData. Failures come back as a JSON envelope from GetMessage,
 * so callers always get a string rather than an exception.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DotNetOpenAuth.OAuth2;
using Newtonsoft.Json;
using TelroNor.Other;

#endregion

namespace TelroNor.OAuth
{
    /// <summary>
    ///     OAuth信物相关
    /// </summary>
    public sealed class OAuthFunc
    {
        /// <summary>
        /// Per-request timeout that PostData sets on its client; PostFile leaves the client
        /// default.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = new TimeSpan(0, 0, 30);

        /// <summary>
        /// Cached token shared by all callers; it stays null until the first successful fetch.
        /// </summary>
        public static IAuthorizationState Authorization = null;

        public static string UserName = "";

        public static string Password = "";

        /// <summary>
        /// 当前用户ID（同OAuthUserInfo.UserID）
        /// </summary>
        public static string UserID { get { return OAuthUserInfo.UserID; } }

        /// <summary>
        /// Static initializers read these values once, when the type is initialized, so later
        /// changes in PublicProperty are not seen here.
        /// </summary>
        private static string TokenURL = PublicProperty.TokenURL;

        private static string Api_URL = PublicProperty.Api_URL;

        /// <summary>
        /// Maps a network status to a user message; it holds a single entry, for ConnectFailure.
        /// </summary>
        public static Dictionary<WebExceptionStatus, string> MessageList = new Dictionary<WebExceptionStatus, string>
        {
            {WebExceptionStatus.ConnectFailure, "无法连线到OAuth服务器，请检查网络是否正常"}
        };

        /// <summary>
        /// The constructor only overwrites the static credentials, so the most recently built
        /// instance sets them for all calls.
        /// </summary>
        public OAuthFunc(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        ///     获取Token
        /// </summary>
        private static IAuthorizationState GetAccessToken(string[] scope)
        {
            // The same UserName and Password serve both as client credentials and as
            // resource-owner credentials. The result is cached in Authorization before it is
            // returned, and any exception passes to the caller.
            return (Authorization = new WebServerClient(new AuthorizationServerDescription
            {
                TokenEndpoint = new Uri(TokenURL),
                ProtocolVersion = ProtocolVersion.V20
            }, UserName, Password).ExchangeUserCredentialForToken(UserName, Password, scope));
        }

        /// <summary>
        ///     刷新Token
        /// </summary>
        private static WebExceptionStatus RefreshToken(string[] scope)
        {
            // With no cached token, a new one is always fetched.
            if (Authorization == null)
            {
                try
                {
                    GetAccessToken(scope);
                    return WebExceptionStatus.Success;
                }
                catch (Exception ex)
                {
                    // A failure whose inner exception is not a WebException counts as UnknownError.
                    return (ex.InnerException as WebException)?.Status ?? WebExceptionStatus.UnknownError;
                }
            }
            var checkTime = DateTime.UtcNow.AddMilliseconds(Authorization.AccessTokenExpirationUtc.GetValueOrDefault().Millisecond);
            if (Authorization.AccessTokenExpirationUtc != null && Authorization.AccessTokenExpirationUtc.Value <= checkTime)
            {
                try
                {
                    GetAccessToken(scope);
                    return WebExceptionStatus.Success;
                }
                catch (Exception ex)
                {
                    // As above, the status of an inner WebException is used, otherwise
                    // UnknownError.
                    return (ex.InnerException as WebException)?.Status ?? WebExceptionStatus.UnknownError;
                }
            }
            // A token that has not expired is reused without a network call.
            return WebExceptionStatus.Success;
        }

        /// <summary>
        ///     刷新Token
        /// </summary>
        public static void RefToken()
        {
            // Uses a scope of one empty string and discards the resulting status.
            RefreshToken(new[] {""});
        }

        #region 获取返回数据

        /// <summary>
        ///     获取返回消息
        /// </summary>
        public static string GetMessage(string str)
        {
            // Builds the fixed envelope {"Status":0,"Code":0,"Message":str,"Data":{}}; str is
            // inserted as it is.
            return "{\"Status\":0,\"Code\":0,\"Message\":\"" + str + "\",\"Data\":{}}";
        }

        public static async Task<string> PostData(string requestUri, string HttpMethod, HttpContent httpContent)
        {
            // Any status not handled in the switch and not Success falls through to the generic
            // failure message at the end.
            var status = RefreshToken(new[] {Api_URL});

            //刷新Token
            switch (status)
            {
                case WebExceptionStatus.ConnectFailure:
                    return GetMessage("OAuth服务器异常，请检查域名是否正确，或联系管理员！");
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.Timeout:
                    return GetMessage("连线失败，请检查网络状态是否正常或关闭防火墙后重试");
                case WebExceptionStatus.NameResolutionFailure: //域名错误
                    return GetMessage("域名错误，请检查网址是否正确！");
                case WebExceptionStatus.ProtocolError:
                    return GetMessage("OAuth信物出现异常，请尽快联系管理员进行处理！");
                case WebExceptionStatus.UnknownError:
                    return GetMessage("连线失败，请检查网络状态或联系管理人员");
            }

            if (status == WebExceptionStatus.Success)
            {
                // If the wait ends or the task is canceled before a result arrives, this empty
                // message stays in place, and the reply is built from its status code.
                var response = new HttpResponseMessage();
                // The client carries the cached access token, which RefreshToken has just
                // confirmed.
                using (var client = new OAuthHttpClient(Authorization.AccessToken))
                {
                    client.Timeout = RequestTimeout;
                    client.BaseAddress = new Uri(Api_URL);

                    try
                    {
                        //客户端连接等待时间
                        if (HttpMethod.Equals("POST"))
                            client.PostAsync(requestUri, httpContent).ContinueWith(r =>
                            {
                                // A faulted task throws here inside the continuation, not in the
                                // caller. A cancellation, for example from the 30-second timeout,
                                // leaves response unchanged.
                                if (r.Status != TaskStatus.Canceled) response = r.Result;
                            }).Wait(60000);
                        else
                            client.GetAsync(requestUri).ContinueWith(r =>
                            {
                                if (r.Status != TaskStatus.Canceled) response = r.Result;
                            }).Wait(60000);
                        // Only a 200 reply with content returns the raw body; any other status
                        // returns an envelope whose message is the status name, for example
                        // "NotFound".
                        if (response.Content != null && response.StatusCode == HttpStatusCode.OK)
                            return await response.Content.ReadAsStringAsync();
                        return GetMessage(response.StatusCode.ToString());
                    }
                    catch (Exception)
                    {
                        // This reply is plain text, not the JSON envelope.
                        return "服务器异常，请检查网络状态或稍后再试";
                    }
                    finally
                    {
                        // Runs after the return value is computed, so the response is disposed on
                        // every path.
                        response.Dispose();
                    }
                }
            }
            return GetMessage("连线失败，请检查网络状态是否正常或关闭防火墙后重试");
        }

        /// <summary>
        ///     form表单流
        /// </summary>
        public static async Task<string> PostForm(string requestUri, Dictionary<string, string> PostDict)
        {
            var httpContent = new FormUrlEncodedContent(PostDict);
            // Runs PostData on a worker task and blocks that worker on its result.
            return await TaskEx.Run(() => PostData(requestUri, "POST", httpContent).Result);
        }

        public static async Task<string> Get(string requestUri)
        {
            return await TaskEx.Run(() => PostData(requestUri, "GET", null).Result);
        }

        /// <summary>
        ///     String JSON内容
        /// </summary>
        public static async Task<string> PostString(string requestUri, string method, string jsonString)
        {
            // For a PATCH-like method, PostData still sends GET, because only "POST" sends this
            // content.
            var httpContent = new StringContent(jsonString);
            httpContent.Headers.ContentType =
                MediaTypeHeaderValue.Parse("application/json; charset=UTF-8");
            return await TaskEx.Run(() => PostData(requestUri, method, httpContent).Result);
        }

        /// <summary>
        ///     JOSN序列化
        /// </summary>
        public static async Task<string> PostObject(string requestUri, string method, object obj = null)
        {
            // A null obj serializes to the JSON text null.
            var jsonString = JsonConvert.SerializeObject(obj);
            return await TaskEx.Run(() => PostString(requestUri, method, jsonString).Result);
        }

        /// <summary>
        ///     消息经WebSocket发给学校服务器（发送单独信息）
        /// </summary>
        public static void ProtoSendServer(TransCommand.TransCommandHead.TransCommandType type, TransCommand.SendUserMessage sum)
        {
            // Builds a 发送单独信息 command from sum and writes the bytes straight to the client socket;
            // the HTTP path is not involved.
            byte[] buffer = Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.发送单独信息, sum);
            Net.MyClientSocket.SendData(buffer);
        }

        #endregion

        #region 上传文件

        /// <summary>
        ///     上传文件流
        /// </summary>
        public static List<ByteArrayContent> GetFileByteArrayContent(HashSet<string> files)
        {
            var byteArrayContent = new List<ByteArrayContent>();
            foreach (var file in files)
            {
                // Reads each whole file into memory. A missing file throws, and because PostFile
                // calls this outside its try block, the exception escapes PostFile.
                var content = new ByteArrayContent(File.ReadAllBytes(file));
                //文件名 & 参数
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("data") {FileName = Path.GetFileName(file)};
                byteArrayContent.Add(content);
            }
            return byteArrayContent;
        }

        /// <summary>
        ///     FormData流
        /// </summary>
        private List<ByteArrayContent> GetFormDataByteArrayContent(NameValueCollection collection)
        {
            var byteArrayContent = new List<ByteArrayContent>();
            foreach (var item in collection.AllKeys)
            {
                // A key with several values is read as one comma-joined string. A key whose value
                // is null makes GetBytes throw.
                var content = new ByteArrayContent(Encoding.UTF8.GetBytes(collection[item]));
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("data") {Name = item};
                byteArrayContent.Add(content);
            }
            return byteArrayContent;
        }

        /// <summary>
        ///     上传文件
        /// </summary>
        public static string PostFile(HashSet<string> hsfiles, string UrlPath)
        {
            // Like PostData, the token is obtained or refreshed first.
            if (RefreshToken(new[] {Api_URL}) != WebExceptionStatus.Success)
                return GetMessage("连线失败，请检查网络状态是否正常或关闭防火墙后重试");
            using (var client = new OAuthHttpClient(Authorization.AccessToken))
            {
                // The upload target is Api_URL with UrlPath appended, and the post to "" below
                // goes to exactly that address.
                client.BaseAddress = new Uri(Api_URL + UrlPath);

                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                using (var content = new MultipartFormDataContent())
                {
                    GetFileByteArrayContent(hsfiles).ForEach(data => content.Add(data));
                    try
                    {
                        // Blocks on the upload. Any status code, including errors, returns the
                        // body text as it is.
                        var response = client.PostAsync("", content).Result;
                        return response.Content.ReadAsStringAsync().Result;
                    }
                    catch (Exception exception)
                    {
                        // A failure returns the full exception text instead of the GetMessage
                        // envelope.
                        return exception.ToString();
                    }
                }
            }
        }

        #endregion
    }
}
