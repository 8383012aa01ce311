// Stand-in for the school server's database: the in-memory store (users, schools, members, courses, exams,
// papers, follows, black lists, permissions, tasks, messages, progress, tokens, images), loaded from data.json,
// and the TransCommand objects the client reads, built from it.
using System.Text.Json;
using System.Text.Json.Serialization;
using Qianji_Update;
using TransCommand;

namespace SchoolServer
{
    public class UserRec
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string NickName { get; set; }
        public bool Sex { get; set; }
        public string HeadPic { get; set; }
        public string Birthday { get; set; }
        public int AreasID { get; set; }
        public string UserDesc { get; set; }

        /// <summary>
        /// The head picture's path under /images/: a .jpg, whose .gif KillUserDialog shows.
        /// </summary>
        public string IMG { get; set; }

        /// <summary>
        /// Encrypt.GetEncryptPassword of Password: what the client sends and what is compared.
        /// </summary>
        [JsonIgnore]
        public string EncryptedPassword { get; set; }
    }

    public class SchoolRec
    {
        public string ID { get; set; }
        public long SID { get; set; }
        public string SchoolName { get; set; }
        public string LogoPath { get; set; }
        public string Announcement { get; set; }
        public bool AllowedMessage { get; set; }
        public int SendTimeInterval { get; set; }
        public int SharedCount { get; set; }
        public string GroupID { get; set; }
        public string SchoolIP { get; set; }
    }

    /// <summary>
    /// A user's place in a school: his title, and the exam room he sits in (SSID 0: none).
    /// </summary>
    public class MemberRec
    {
        public string SchoolID { get; set; }
        public string UserID { get; set; }
        public string Title { get; set; }
        public int SSID { get; set; }
        public string ExamID { get; set; }
        public ExamStatus ExamStatus { get; set; }
    }

    public class PermissionRec
    {
        public string UserID { get; set; }
        public string SchoolID { get; set; }
        public string ClassID { get; set; }
        public UserGroup UserGroup { get; set; }
    }

    public class CourseRec
    {
        public string ID { get; set; }
        public string ClassID { get; set; }
        public string ClassName { get; set; }
        public string SchoolID { get; set; }
    }

    public class ExamRec
    {
        public string ID { get; set; }
        public string ExaminationName { get; set; }
        public string ClassID { get; set; }
        public string SchoolCourseID { get; set; }
        public string SchoolID { get; set; }
        public int SSID { get; set; }
        public string PaperID { get; set; }
        public string PaperSelectUserID { get; set; }
    }

    public class PaperRec
    {
        public string ID { get; set; }
        public string PaperTitle { get; set; }
        public int ExamTime { get; set; }
        public double FullScore { get; set; }
        public double PassMark { get; set; }
        public List<string> Topics { get; set; } = new List<string>();
    }

    public class FollowRec
    {
        public string UserID { get; set; }
        public string ToUserID { get; set; }
    }

    public class UserSchoolRec
    {
        public string UserID { get; set; }
        public string SchoolID { get; set; }
    }

    public class SchoolBlackRec
    {
        public string SchoolID { get; set; }
        public string UserID { get; set; }
    }

    /// <summary>
    /// One sitting of a paper: what the exam pages and the score list read.
    /// </summary>
    public class ProgressRec
    {
        public string ProgressID { get; set; }
        public string UserID { get; set; }
        public string ExamID { get; set; }
        public string PaperID { get; set; }
        public int TopicIndex { get; set; }
        public string Status { get; set; }
        public double UserScore { get; set; }
    }

    public class DataFile
    {
        public List<UserRec> Users { get; set; } = new List<UserRec>();
        public List<SchoolRec> Schools { get; set; } = new List<SchoolRec>();
        public List<MemberRec> Members { get; set; } = new List<MemberRec>();
        public List<PermissionRec> Permissions { get; set; } = new List<PermissionRec>();
        public List<CourseRec> Courses { get; set; } = new List<CourseRec>();
        public List<ExamRec> Exams { get; set; } = new List<ExamRec>();
        public List<PaperRec> Papers { get; set; } = new List<PaperRec>();
        public List<FollowRec> Follows { get; set; } = new List<FollowRec>();
        public List<UserSchoolRec> SchoolAttentions { get; set; } = new List<UserSchoolRec>();
        public List<UserSchoolRec> SchoolHistories { get; set; } = new List<UserSchoolRec>();
        public List<FollowRec> BlackList { get; set; } = new List<FollowRec>();
        public List<SchoolBlackRec> SchoolBlackUsers { get; set; } = new List<SchoolBlackRec>();
        public List<TaskPaper> Tasks { get; set; } = new List<TaskPaper>();
        public List<SendUserMessage> Messages { get; set; } = new List<SendUserMessage>();
        public Dictionary<string, byte[]> Images { get; set; } = new Dictionary<string, byte[]>();
    }

    /// <summary>
    /// Everything the server knows. All access goes through Lock.
    /// </summary>
    public class Store
    {
        public static readonly string AllSchool = Guid.Empty.ToString();

        public readonly object Lock = new object();
        public DataFile Data;

        public readonly List<ProgressRec> Progress = new List<ProgressRec>();
        public readonly List<AllowedUserMessage> Muted = new List<AllowedUserMessage>();
        public readonly Dictionary<string, (string UserID, DateTime Expires)> Tokens = new Dictionary<string, (string, DateTime)>();
        public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Whether a user is signed in (with a school: has its window open); set to the hub's test.
        /// </summary>
        public Func<string, string, bool> IsOnline = (u, s) => false;

        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static Store Load(string path)
        {
            var store = new Store();
            store.Data = JsonSerializer.Deserialize<DataFile>(File.ReadAllText(path), JsonOptions);
            var encrypt = new Encrypt();
            foreach (var u in store.Data.Users)
            {
                u.EncryptedPassword = encrypt.GetEncryptPassword(u.Password ?? "");
            }
            foreach (var image in store.Data.Images)
                store.Images[image.Key] = image.Value;
            return store;
        }

        #region lookups

        public UserRec UserById(string id) => Data.Users.FirstOrDefault(u => u.UserID == id);

        public UserRec UserByName(string name) =>
            Data.Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The user whose name and encrypted password match, or null.
        /// </summary>
        public UserRec CheckPassword(string name, string encryptedPassword)
        {
            var u = UserByName(name);
            return u != null && string.Equals(u.EncryptedPassword, encryptedPassword, StringComparison.OrdinalIgnoreCase) ? u : null;
        }

        public SchoolRec SchoolById(string id) => Data.Schools.FirstOrDefault(s => s.ID == id);

        public SchoolRec SchoolBySid(long sid) => Data.Schools.FirstOrDefault(s => s.SID == sid);

        public MemberRec Member(string schoolId, string userId) =>
            Data.Members.FirstOrDefault(m => m.SchoolID == schoolId && m.UserID == userId);

        public IEnumerable<MemberRec> Members(string schoolId) => Data.Members.Where(m => m.SchoolID == schoolId);

        /// <summary>
        /// The first school the user belongs to: his SchoolID at login.
        /// </summary>
        public SchoolRec HomeSchool(string userId)
        {
            var m = Data.Members.FirstOrDefault(x => x.UserID == userId);
            return m == null ? null : SchoolById(m.SchoolID);
        }

        public ExamRec ExamById(string id) => Data.Exams.FirstOrDefault(e => e.ID == id);

        public ExamRec ExamBySsid(string schoolId, int ssid) =>
            Data.Exams.FirstOrDefault(e => e.SchoolID == schoolId && e.SSID == ssid);

        public PaperRec PaperById(string id) => Data.Papers.FirstOrDefault(p => p.ID == id);

        public bool Follows(string userId, string toUserId) =>
            Data.Follows.Any(f => f.UserID == userId && f.ToUserID == toUserId);

        /// <summary>
        /// How other appears in user's lists: "friend" (both follow), "attention" (user follows),
        /// "fan" (other follows) or "none".
        /// </summary>
        public string Relation(string userId, string otherId)
        {
            bool mine = Follows(userId, otherId), theirs = Follows(otherId, userId);
            return mine && theirs ? "friend" : mine ? "attention" : theirs ? "fan" : "none";
        }

        public string UserToken(string userId)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = (userId, DateTime.UtcNow.AddHours(1));
            return token;
        }

        /// <summary>
        /// The user a bearer token was issued to, while it has not run out.
        /// </summary>
        public UserRec TokenUser(string token)
        {
            if (token != null && Tokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow)
                return UserById(t.UserID);
            return null;
        }

        /// <summary>
        /// The user's sitting of an exam, made when he first starts it.
        /// </summary>
        public ProgressRec ProgressFor(string userId, ExamRec exam, bool restart = false)
        {
            var p = Progress.LastOrDefault(x => x.UserID == userId && x.ExamID == exam.ID);
            if (p == null || restart)
            {
                p = new ProgressRec
                {
                    ProgressID = Guid.NewGuid().ToString(),
                    UserID = userId,
                    ExamID = exam.ID,
                    PaperID = exam.PaperID,
                    Status = "Doing"
                };
                Progress.Add(p);
            }
            return p;
        }

        #endregion

        #region TransCommand objects

        public List<SchoolGroupPermission> Pid(string userId)
        {
            return Data.Permissions.Where(p => p.UserID == userId).Select(p => new SchoolGroupPermission
            {
                SchoolID = p.SchoolID,
                ClassID = p.ClassID,
                UserGroup = p.UserGroup,
                JGID = Group(p.ClassID, SchoolById(p.SchoolID)?.GroupID)
            }).ToList();
        }

        /// <summary>
        /// The group a row of this class joins: a school-wide row the school's group, a course or exam row
        /// its class's own, so that a user holds one row in the school's group (the member list's lookup).
        /// </summary>
        public static JoinGroup Group(string classId, string schoolGroupId)
        {
            return new JoinGroup { GID = classId == AllSchool ? schoolGroupId : classId };
        }

        /// <summary>
        /// The user as the client reads him; with a school, also his title, room and online state
        /// there.
        /// </summary>
        public User ToUser(UserRec u, string schoolId = null)
        {
            var home = schoolId == null ? HomeSchool(u.UserID) : SchoolById(schoolId);
            var m = home == null ? null : Member(home.ID, u.UserID);
            bool online = home != null && IsOnline(u.UserID, home.ID);
            return new User
            {
                UserID = u.UserID,
                UserName = u.UserName,
                NickName = u.NickName,
                Sex = u.Sex,
                HeadPic = u.HeadPic ?? "",
                IMG = u.IMG,
                Birthday = u.Birthday,
                AreasID = u.AreasID,
                UserDesc = u.UserDesc,
                SchoolID = home?.ID ?? "",
                SID = home?.SID ?? 0,
                PID = Pid(u.UserID),
                UserGroup = m?.Title ?? "",
                SSID = m?.SSID ?? 0,
                ExamID = m?.ExamID ?? "",
                ExamStatus = m?.ExamStatus ?? ExamStatus.None,
                MemberID = m == null ? null : home.ID + ":" + u.UserID,
                UserLocalStatus = online ? "在线" : "离线",
                UserStatus = online ? 1 : 0
            };
        }

        public UserFriend ToFriend(UserRec u) => new UserFriend { ToUser = ToUser(u), UserID = u.UserID };

        public School ToSchool(SchoolRec s)
        {
            return new School
            {
                ID = s.ID,
                SchoolName = s.SchoolName,
                SID = s.SID,
                LogoPath = s.LogoPath ?? "",
                Announcement = s.Announcement ?? "",
                OnlineUserCount = Members(s.ID).Count(m => IsOnline(m.UserID, s.ID)),
                AllowedMessage = s.AllowedMessage,
                SendTimeInterval = s.SendTimeInterval,
                AllowedMessageList = Muted.Where(a => a.SchoolID == s.ID && a.ExamID == AllSchool).ToList(),
                SharedCount = s.SharedCount,
                SchoolIP = s.SchoolIP,
                GroupID = s.GroupID
            };
        }

        public Course ToCourse(CourseRec c) =>
            new Course { ID = c.ID, ClassID = c.ClassID, ClassName = c.ClassName, SchoolID = c.SchoolID };

        public ExamPaper ToPaper(PaperRec p) =>
            p == null ? null : new ExamPaper { ID = p.ID, PaperTitle = p.PaperTitle, ExamTime = p.ExamTime };

        public Examination ToExam(ExamRec e)
        {
            var s = SchoolById(e.SchoolID);
            return new Examination
            {
                ID = e.ID,
                ExaminationName = e.ExaminationName,
                ClassID = e.ClassID,
                SchoolID = e.SchoolID,
                SSID = e.SSID,
                SchoolCourseID = e.SchoolCourseID,
                CourseID = e.SchoolCourseID,
                Paper = ToPaper(PaperById(e.PaperID)),
                PaperSelectUserID = e.PaperSelectUserID ?? "",
                AllowedMessageList = Muted.Where(a => a.ExamID == e.ID).ToList(),
                SID = s?.SID ?? 0
            };
        }

        public ExamScoreInfo ToScore(ProgressRec p)
        {
            var u = UserById(p.UserID);
            var e = ExamById(p.ExamID);
            var paper = PaperById(p.PaperID);
            var s = e == null ? null : SchoolById(e.SchoolID);
            return new ExamScoreInfo
            {
                UserID = p.UserID,
                ProgressID = p.ProgressID,
                ExamID = p.ExamID,
                SchoolID = s?.ID,
                SID = s?.SID ?? 0,
                SSID = e?.SSID ?? 0,
                FullScore = paper?.FullScore ?? 0,
                PassMark = paper?.PassMark ?? 0,
                UserScore = p.UserScore,
                HeadPic = u?.HeadPic ?? "",
                Sex = u?.Sex ?? false
            };
        }

        #endregion
    }
}
