// Stand-in for the school server's HTTP side: the password-grant token endpoint (a plain sign-in stand-in), the
// bearer-token calls with their {Status, Code, Message, Data} envelope (the exam-paper handlers, the user-info
// form), the update check, the logo upload and images, and the plain pages the browser windows open.
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace SchoolServer
{
    /// <summary>
    /// Maps the HTTP routes of a school-server imitation onto the WebApplication, and every handler
    /// that touches the shared Store holds store.Lock while doing so. The /token password grant
    /// checks both the HTTP Basic client pair and the form's user pair with the same account check,
    /// then issues a bearer token; the authenticated calls map that token back to a user through
    /// Bearer and answer in the envelope, where Status is 0 or 1 and Code is the HTTP status. The
    /// exam-paper calls find the exam through the user's memberships (room first, then school) and
    /// reuse or create a progress record through ProgressFor. A logo upload decodes a JSON base64
    /// string, detects the image type from its leading bytes and stores it in Images under a random
    /// logo/ path, which /images/ serves back with a content type detected the same way. The update
    /// check always returns an empty JSON object, and the pages are built as HTML strings whose
    /// text values are HTML-encoded.
    /// </summary>
    public static class Http
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/token", Handler(ctx => Token(ctx, store)));
            app.MapGet("/update/{**version}", () => Results.Text("{}", "application/json"));
            app.MapGet("/images/{**path}", (string path) => Image(store, path));
            app.MapPost("/upload/logo", Handler(ctx => UploadLogo(ctx, store)));
            app.MapPost("/UserInfo", Handler(ctx => UserInfo(ctx, store)));
            app.MapGet("/EA/PaperCollection.ashx", (HttpContext ctx) => PaperCollection(ctx, store));
            app.MapPost("/EA/ExamPaper.ashx", Handler(ctx => ExamPaper(ctx, store)));

            app.MapGet("/hall/indexnew", () => Hall(store));
            app.MapGet("/Pages/CoursewareDownload.aspx", (string action) => Courseware(action));
            app.MapGet("/View/ExamCourse_password.aspx", () => SelectPaper(store));
            app.MapGet("/Pages/SportList.aspx", (string UID) => SportList(store, UID));
            app.MapGet("/api/ExamPlateform/_Content{action}", (string action) => Content(store, action));
            app.MapGet("/register", () => Page("注册", "<p>请向学校管理员申请账号。</p>"));
            app.MapGet("/password", () => Page("找回密码", "<p>请联系学校管理员重置密码。</p>"));
        }

        #region helpers

        /// <summary>
        /// A handler whose IResult is written to the response.
        /// </summary>
        private static Delegate Handler(Func<HttpContext, Task<IResult>> handler) => handler;

        public static string Envelope(int status, int code, string message, object data)
        {
            return JsonSerializer.Serialize(new { Status = status, Code = code, Message = message, Data = data ?? new { } }, Json);
        }

        private static IResult EnvelopeResult(int httpStatus, int status, string message, object data = null)
        {
            return Results.Text(Envelope(status, httpStatus, message, data), "application/json", Encoding.UTF8, httpStatus);
        }

        /// <summary>
        /// The user of the request's bearer token, or null.
        /// </summary>
        private static UserRec Bearer(HttpContext ctx, Store store)
        {
            string header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            lock (store.Lock)
            {
                return store.TokenUser(header.Substring(7).Trim());
            }
        }

        private static IResult Page(string title, string body)
        {
            string html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) +
                "</title></head><body><h1>" + WebUtility.HtmlEncode(title) + "</h1>" + body + "</body></html>";
            return Results.Content(html, "text/html; charset=utf-8");
        }

        private static string H(object value) => WebUtility.HtmlEncode(value?.ToString() ?? "");

        #endregion

        #region sign-in and API

        /// <summary>
        /// Password grant: the client (HTTP Basic "id:secret") and the user (username, password,
        /// both already encrypted by the client) must be known accounts.
        /// </summary>
        private static async Task<IResult> Token(HttpContext ctx, Store store)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            if (form == null || form["grant_type"] != "password")
                return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);

            string clientId = null, clientSecret = null;
            string header = ctx.Request.Headers.Authorization.ToString();
            if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    if (colon >= 0)
                    {
                        clientId = pair.Substring(0, colon);
                        clientSecret = pair.Substring(colon + 1);
                    }
                }
                catch (FormatException)
                {
                }
            }

            lock (store.Lock)
            {
                if (clientId == null || store.CheckPassword(clientId, clientSecret) == null)
                    return Results.Json(new { error = "invalid_client" }, statusCode: 400);
                var user = store.CheckPassword(form["username"], form["password"]);
                if (user == null)
                    return Results.Json(new { error = "invalid_grant", error_description = "用户名或密码错误" }, statusCode: 400);
                string token = store.UserToken(user.UserID);
                Console.WriteLine("[http] token for " + user.UserName);
                return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 3600, scope = form["scope"].ToString() });
            }
        }

        /// <summary>
        /// The form post behind Dic_URL["UserInfo"]: the signed-in user's own information.
        /// </summary>
        private static async Task<IResult> UserInfo(HttpContext ctx, Store store)
        {
            var user = Bearer(ctx, store);
            if (user == null)
                return EnvelopeResult(401, 0, "Unauthorized");
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            lock (store.Lock)
            {
                var named = form == null ? null : store.CheckPassword(form["userName"], form["password"]);
                if (named == null || named.UserID != user.UserID)
                    return EnvelopeResult(400, 0, "用户名或密码错误");
                return EnvelopeResult(200, 1, "OK", store.ToUser(user));
            }
        }

        #endregion

        #region exam papers

        private static IResult PaperCollection(HttpContext ctx, Store store)
        {
            var user = Bearer(ctx, store);
            if (user == null)
                return EnvelopeResult(401, 0, "Unauthorized");
            string paperId = ctx.Request.Query["PaperID"], progId = ctx.Request.Query["ProgID"];
            lock (store.Lock)
            {
                var p = store.Progress.FirstOrDefault(x => x.ProgressID == progId && x.UserID == user.UserID);
                if (p == null)
                {
                    var exam = ExamOfPaper(store, user, paperId);
                    if (exam == null)
                        return EnvelopeResult(404, 0, "NotFound");
                    p = store.ProgressFor(user.UserID, exam);
                }
                var paper = store.PaperById(p.PaperID);
                string topic = paper != null && p.TopicIndex < paper.Topics.Count ? paper.Topics[p.TopicIndex] : "";
                return Results.Json(new { ProgressID = p.ProgressID, TopicIDOffset = topic, TopicIndex = p.TopicIndex }, Json);
            }
        }

        /// <summary>
        /// StatusCode Doing goes on with the user's sitting of the paper (or starts one), Restart
        /// starts a new one; Message is its ProgressID.
        /// </summary>
        private static async Task<IResult> ExamPaper(HttpContext ctx, Store store)
        {
            var user = Bearer(ctx, store);
            if (user == null)
                return EnvelopeResult(401, 0, "Unauthorized");
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            string status = form?["StatusCode"], paperId = form?["PaperID"];
            if (status != "Doing" && status != "Restart")
                return EnvelopeResult(400, 0, "StatusCode");
            lock (store.Lock)
            {
                var exam = ExamOfPaper(store, user, paperId);
                if (exam == null)
                    return EnvelopeResult(404, 0, "NotFound");
                var p = store.ProgressFor(user.UserID, exam, status == "Restart");
                p.Status = "Doing";
                return EnvelopeResult(200, 1, p.ProgressID, new { p.ProgressID, p.PaperID, p.ExamID, p.Status });
            }
        }

        /// <summary>
        /// The exam with this paper that the user takes: his room's first, else any of his schools'.
        /// </summary>
        private static ExamRec ExamOfPaper(Store store, UserRec user, string paperId)
        {
            var mine = store.Data.Members.Where(m => m.UserID == user.UserID).ToList();
            return store.Data.Exams.FirstOrDefault(e => e.PaperID == paperId && mine.Any(m => m.ExamID == e.ID))
                ?? store.Data.Exams.FirstOrDefault(e => e.PaperID == paperId && mine.Any(m => m.SchoolID == e.SchoolID));
        }

        #endregion

        #region logo and images

        /// <summary>
        /// The body is the JSON of the image bytes (one base64 string); the reply is the
        /// ImagePathInfo JSON whose HeadPic_32 (what SchoolIconConvert reads) is the new path
        /// under /images/, or UploadError.
        /// </summary>
        private static async Task<IResult> UploadLogo(HttpContext ctx, Store store)
        {
            if (Bearer(ctx, store) == null)
                return Results.Text("UploadError", statusCode: 401);
            string body;
            using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(JsonSerializer.Deserialize<string>(body) ?? "");
            }
            catch (Exception)
            {
                return Results.Text("UploadError");
            }
            string ext = ImageExtension(bytes);
            if (ext == null)
                return Results.Text("UploadError");
            string path = "logo/" + Guid.NewGuid().ToString("N") + ext;
            lock (store.Lock)
            {
                store.Images[path] = bytes;
            }
            return Results.Text(JsonSerializer.Serialize(new { HeadPic_32 = path }, Json));
        }

        private static string ImageExtension(byte[] b)
        {
            if (b.Length > 8 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return ".png";
            if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8) return ".jpg";
            if (b.Length > 6 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') return ".gif";
            if (b.Length > 2 && b[0] == 'B' && b[1] == 'M') return ".bmp";
            return null;
        }

        private static IResult Image(Store store, string path)
        {
            byte[] bytes;
            lock (store.Lock)
            {
                store.Images.TryGetValue(path ?? "", out bytes);
            }
            if (bytes == null)
                return Results.NotFound();
            string type = ImageExtension(bytes) switch { ".png" => "image/png", ".jpg" => "image/jpeg", ".gif" => "image/gif", _ => "image/bmp" };
            return Results.Bytes(bytes, type);
        }

        #endregion

        #region pages

        private static IResult Hall(Store store)
        {
            var sb = new StringBuilder();
            lock (store.Lock)
            {
                foreach (var s in store.Data.Schools)
                {
                    sb.Append("<h2>").Append(H(s.SchoolName)).Append(" (SID ").Append(s.SID).Append(")</h2><p>").Append(H(s.Announcement)).Append("</p><ul>");
                    foreach (var c in store.Data.Courses.Where(c => c.SchoolID == s.ID))
                    {
                        sb.Append("<li>").Append(H(c.ClassName)).Append("<ul>");
                        foreach (var e in store.Data.Exams.Where(e => e.SchoolCourseID == c.ID))
                            sb.Append("<li>").Append(H(e.ExaminationName)).Append(" (SSID ").Append(e.SSID).Append(")</li>");
                        sb.Append("</ul></li>");
                    }
                    sb.Append("</ul>");
                }
            }
            return Page("学校大厅", sb.ToString());
        }

        private static IResult Courseware(string action)
        {
            string body = "<p>模式：<span id=\"action\">" + H(action) + "</span></p><p>剩余时间：<span id=\"remain\"></span> 秒</p>" +
                "<p id=\"state\">作答中</p><script>" +
                "function ClientEngine_InvokeSubmitFunction(code,value){if(code=='20'){document.getElementById('remain').innerHTML=value;}}" +
                "function sdk__finish(){document.getElementById('state').innerHTML='已交卷';}</script>";
            return Page("课件", body);
        }

        private static IResult SelectPaper(Store store)
        {
            var sb = new StringBuilder("<p>试卷：<span id=\"lblPaperTitle\"></span></p><input id=\"PaperID\" type=\"text\" />" +
                "<button id=\"btnStart\" disabled=\"disabled\">开始考试</button><button id=\"btnHandPaper\">交卷</button><ul>");
            lock (store.Lock)
            {
                foreach (var p in store.Data.Papers)
                    sb.Append("<li>").Append(H(p.PaperTitle)).Append(" — ").Append(H(p.ID)).Append("</li>");
            }
            return Page("选择试卷", sb.Append("</ul>").ToString());
        }

        private static IResult SportList(Store store, string uid)
        {
            var sb = new StringBuilder("<table><tr><th>考试</th><th>得分</th><th>状态</th></tr>");
            lock (store.Lock)
            {
                foreach (var p in store.Progress.Where(p => p.UserID == uid))
                    sb.Append("<tr><td>").Append(H(store.ExamById(p.ExamID)?.ExaminationName)).Append("</td><td>")
                      .Append(p.UserScore).Append("</td><td>").Append(H(p.Status)).Append("</td></tr>");
            }
            return Page("成绩分享", sb.Append("</table>").ToString());
        }

        private static IResult Content(Store store, string action)
        {
            var sb = new StringBuilder("<ul>");
            lock (store.Lock)
            {
                foreach (var p in store.Data.Papers)
                    sb.Append("<li>").Append(H(p.PaperTitle)).Append("（").Append(p.ExamTime / 60).Append(" 分钟）</li>");
            }
            return Page("学习内容 " + action, sb.Append("</ul>").ToString());
        }

        #endregion
    }
}
