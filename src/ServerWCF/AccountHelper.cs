using EIMClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.ServerWCF
{
    /// <summary>One ban on a user; IsHistory once it has been lifted.</summary>
    public class BanRecord
    {
        public string UserID { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsHistory { get; set; }
    }

    /// <summary>The result of making a user class leader; ErrorMessage is true when it was stored.</summary>
    public class HealthManagerResult
    {
        public bool ErrorMessage { get; set; }
    }

    /// <summary>The school group the console works in.</summary>
    public class SelectedSchoolInfo
    {
        public GroupType GroupType { get; set; }
        public string ClassID { get; set; }
        public string GroupID { get; set; }
    }

    /// <summary>
    /// The console's member administration: bans (sent to the server as Muted/Unmute, which bar
    /// the user in the whole school, and kept as records for this session) and class leaders (sent
    /// as a role grant and kept in the user's local group-member table).
    /// </summary>
    public static class AccountHelper
    {
        private static readonly List<BanRecord> bans = new List<BanRecord>();

        /// <summary>The current school's own group, in the user's current exam.</summary>
        public static SelectedSchoolInfo SelectedSchool
        {
            get { return new SelectedSchoolInfo { GroupType = GroupType.SCHOOL, ClassID = OAuthUserInfo.MyUser.ExamID, GroupID = OAuthUserInfo.CurrentSchool.GroupID }; }
        }

        /// <summary>The user's local database, which holds the group-member table.</summary>
        public static SQLiteHelper daSqlite
        {
            get { return new SQLiteHelper(PublicProperty.UserDataPathConfig); }
        }

        /// <summary>
        /// Every ban of the user, oldest first. A ban bars him in the whole school, so the exam
        /// does not narrow it (the menu bans under the operator's exam and asks under the user's).
        /// Without an open ban of this session, the school's ban list from the server
        /// (CurrentSchool.AllowedMessageList) gives his open bans: those made elsewhere, by another
        /// admin or before a restart.
        /// </summary>
        public static Task<BanRecord[]> QueryUserBanMessage(string userID, string examID)
        {
            BanRecord[] records;
            lock (bans)
                records = bans.Where(b => b.UserID == userID).ToArray();
            if (records.Any(b => !b.IsHistory) || OAuthUserInfo.CurrentSchool.AllowedMessageList == null)
                return Task.FromResult(records);
            return Task.FromResult(records.Concat(OAuthUserInfo.CurrentSchool.AllowedMessageList.Where(a => a.UserID == userID).Select(a => new BanRecord { UserID = userID })).ToArray());
        }

        public static Task<BanRecord> BanSpeak(bool ban, string userID, string examID, List<string> reasons)
        {
            return BanSpeak(ban, userID);
        }

        public static Task<BanRecord> BanSpeak(bool ban, string userID, string examID, SChatMessageContentPacket packet)
        {
            return BanSpeak(ban, userID);
        }

        /// <summary>
        /// Bans the user, or lifts his open bans; null when the command could not be sent.
        /// </summary>
        private static Task<BanRecord> BanSpeak(bool ban, string userID)
        {
            return Task.Run(() =>
            {
                try
                {
                    byte[] cmd = MyClientSocket.CreateCommand(ban ? UserCommand.Muted : UserCommand.Unmute, userID);
                    MyClientSocket.ws.Send(cmd, 0, cmd.Length);
                }
                catch (Exception)
                {
                    return null;
                }
                BanRecord record = new BanRecord { UserID = userID, StartTime = DateTime.Now, IsHistory = !ban };
                lock (bans)
                {
                    if (ban)
                        bans.Add(record);
                    else
                        bans.Where(b => b.UserID == userID).ToList().ForEach(b => b.IsHistory = true);
                }
                return record;
            });
        }

        /// <summary>The members of the school and its exams under an open ban.</summary>
        public static Task<List<User>> GetAllBanUserOnline()
        {
            List<string> banned;
            lock (bans)
                banned = bans.Where(b => !b.IsHistory).Select(b => b.UserID).ToList();
            IEnumerable<User> members = OAuthUserInfo.CurrentSchool.users.Concat(OAuthUserInfo.O_Course.SelectMany(c => c.exam).SelectMany(e => e.user));
            return Task.FromResult(members.Where(u => banned.Contains(u.UserID)).GroupBy(u => u.UserID).Select(g => g.First()).ToList());
        }

        /// <summary>The class leaders of the exam in the group.</summary>
        public static Task<User[]> LoadSchoolUserHealthManager(string examID, string groupID)
        {
            IEnumerable<User> members = OAuthUserInfo.O_Course.SelectMany(c => c.exam).Where(e => e.ID == examID).SelectMany(e => e.user);
            return Task.FromResult(members.Where(u => u.PID != null && u.PID.Any(p => p.UserGroup == UserGroup.CLASSLEADER && p.ClassID == examID && p.JGID.GID == groupID)).ToArray());
        }

        /// <summary>
        /// Makes the user class leader of the exam: grants the role on the server and records the
        /// membership in the local group-member table. Null when it could not be done.
        /// </summary>
        public static Task<HealthManagerResult> UpdateSchoolUserHealthManager(string examID, string userID)
        {
            return Task.Run(() =>
            {
                try
                {
                    PromoteRole role = new PromoteRole { UserID = userID, Group = UserGroup.CLASSLEADER, ClassID = examID, SchoolID = OAuthUserInfo.MyUser.SchoolID };
                    byte[] cmd = MyClientSocket.CreateCommand(UserCommand.CREATE_USER, role);
                    MyClientSocket.ws.Send(cmd, 0, cmd.Length);
                    SQLiteHelper db = daSqlite;
                    CreateGroupMemberTable(db);
                    int rows = db.ExecuteNonQuery("insert into T_GroupMember (GID, UserID, ExamID, UserGroup, MemberPidGroup) values (@GID, @UserID, @ExamID, @UserGroup, @MemberPidGroup)", CommandType.Text,
                        new SQLiteParameter("@GID", SelectedSchool.GroupID),
                        new SQLiteParameter("@UserID", userID),
                        new SQLiteParameter("@ExamID", examID),
                        new SQLiteParameter("@UserGroup", (int)UserGroup.CLASSLEADER),
                        new SQLiteParameter("@MemberPidGroup", examID));
                    return new HealthManagerResult { ErrorMessage = rows > 0 };
                }
                catch (Exception)
                {
                    return null;
                }
            });
        }

        /// <summary>Reloads OAuthUserInfo.GroupMemberData from the group-member table.</summary>
        public static bool RefreshAllUserInfo(SQLiteHelper db)
        {
            try
            {
                CreateGroupMemberTable(db);
                OAuthUserInfo.GroupMemberData = db.ExecuteDataSet("select * from T_GroupMember", CommandType.Text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void CreateGroupMemberTable(SQLiteHelper db)
        {
            db.ExecuteNonQuery("create table if not exists T_GroupMember (GID text, UserID text, UserName text, NickName text, ExamID text, UserGroup integer, MemberPidGroup text)", CommandType.Text);
        }
    }
}
