using System;
using System.Collections.Generic;
using System.Data;
using ProtoBuf;

namespace TransCommand
{
    [ProtoContract]
    public class User
    {
        public User()
        {
        }

        /// <summary>
        /// Builds a user from the count member rows that begin at start (columns UserID, UserName,
        /// NickName, ExamID, UserGroup, Sex and the like). The fields come from the first of them;
        /// a column the table lacks leaves its field unset.
        /// </summary>
        public User(DataTable table, int start, int count)
        {
            DataRow row = table.Rows[start];
            UserID = Cell(row, "UserID");
            UserName = Cell(row, "UserName");
            NickName = Cell(row, "NickName");
            PassWord = Cell(row, "PassWord");
            ExamID = Cell(row, "ExamID");
            UserDesc = Cell(row, "UserDesc");
            UserGroup = Cell(row, "UserGroup");
            UserToken = Cell(row, "UserToken");
            MemberPid = Cell(row, "MemberPid");
            PassTime = Cell(row, "PassTime");
            Flag = Cell(row, "Flag");
            IsCustomRecommend = Cell(row, "IsCustomRecommend");
            NowPage = Cell(row, "NowPage");
            string sex = Cell(row, "Sex");
            Sex = sex == "1" || string.Equals(sex, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private static string Cell(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return null;
            }
            return row[column].ToString();
        }

        [ProtoMember(1)]
        public string UserID { get; set; }

        [ProtoMember(2)]
        public string UserName { get; set; }

        /// <summary>
        /// Already encrypted (Encrypt.GetEncryptPassword).
        /// </summary>
        [ProtoMember(3)]
        public string UserPassword { get; set; }

        [ProtoMember(4)]
        public string OS { get; set; }

        [ProtoMember(5)]
        public string NickName { get; set; }

        [ProtoMember(6)]
        public string ExamID { get; set; }

        [ProtoMember(7)]
        public ExamStatus ExamStatus { get; set; }

        /// <summary>
        /// The exam room; 0 when not in one.
        /// </summary>
        [ProtoMember(8)]
        public int SSID { get; set; }

        [ProtoMember(9)]
        public long SID { get; set; }

        [ProtoMember(10)]
        public string SchoolID { get; set; }

        [ProtoMember(11)]
        public List<SchoolGroupPermission> PID { get; set; }

        [ProtoMember(12)]
        public string ClassID { get; set; }

        [ProtoMember(13)]
        public string CurrentTimeString { get; set; }

        [ProtoMember(14)]
        public School CurrentSchool { get; set; }

        /// <summary>
        /// JSON of the head picture paths.
        /// </summary>
        [ProtoMember(15)]
        public string HeadPic { get; set; }

        [ProtoMember(16)]
        public bool Sex { get; set; }

        [ProtoMember(17)]
        public int AreasID { get; set; }

        [ProtoMember(18)]
        public string Birthday { get; set; }

        [ProtoMember(19)]
        public string IMG { get; set; }

        [ProtoMember(20)]
        public UserPhoto UserPhoto { get; set; }

        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        [ProtoMember(21)]
        public string LastSendMessageTime { get; set; }

        [ProtoMember(22)]
        public string MemberID { get; set; }

        /// <summary>
        /// "在线" or "离线".
        /// </summary>
        [ProtoMember(23)]
        public string UserLocalStatus { get; set; }

        /// <summary>
        /// 1 online, 0 offline.
        /// </summary>
        [ProtoMember(24)]
        public int UserStatus { get; set; }

        /// <summary>
        /// The role name, e.g. "老师".
        /// </summary>
        [ProtoMember(25)]
        public string UserGroup { get; set; }

        [ProtoMember(26)]
        public string PassWord { get; set; }

        [ProtoMember(27)]
        public string UserDesc { get; set; }

        [ProtoMember(28)]
        public string UserToken { get; set; }

        [ProtoMember(29)]
        public string MemberPid { get; set; }

        [ProtoMember(30)]
        public string PassTime { get; set; }

        [ProtoMember(31)]
        public string Flag { get; set; }

        [ProtoMember(32)]
        public string IsCustomRecommend { get; set; }

        [ProtoMember(33)]
        public string NowPage { get; set; }
    }

    [ProtoContract]
    public class UserPhoto
    {
        /// <summary>
        /// A server path under /AppFile/Files/HeadPortrait.
        /// </summary>
        [ProtoMember(1)]
        public string PhotoFile { get; set; }
    }

    /// <summary>
    /// A friend, fan or followed user of the current user.
    /// </summary>
    [ProtoContract]
    public class UserFriend
    {
        [ProtoMember(1)]
        public User ToUser { get; set; }

        /// <summary>
        /// The friend's ID, the same as ToUser.UserID.
        /// </summary>
        [ProtoMember(2)]
        public string UserID { get; set; }

        [ProtoMember(3)]
        public FriendInfo friend_Info { get; set; }
    }

    [ProtoContract]
    public class FriendInfo
    {
        [ProtoMember(1)]
        public ChatInfo chat_Info { get; set; }
    }

    [ProtoContract]
    public class ChatInfo
    {
        /// <summary>
        /// The chat window's background picture.
        /// </summary>
        [ProtoMember(1)]
        public string PictrueFile { get; set; }
    }

    [ProtoContract]
    public class AttentionUser
    {
        [ProtoMember(1)]
        public User CurrentUser { get; set; }
    }

    [ProtoContract]
    public class UserInfo
    {
        [ProtoMember(1)]
        public List<School> Schools { get; set; }
    }

    [ProtoContract]
    public class UserDateTime
    {
        [ProtoMember(1)]
        public User user { get; set; }

        [ProtoMember(2)]
        public TimeValue timeValue { get; set; }
    }

    [ProtoContract]
    public class DeleteFirend
    {
        [ProtoMember(1)]
        public string ToUserID { get; set; }

        /// <summary>
        /// Sent: 1 取消好友, 2 屏蔽, 3 取消关注. Received: 1 drop from attention, 2 move friend to
        /// fans, 3 drop from fans, 4 move friend to attention.
        /// </summary>
        [ProtoMember(2)]
        public int Flag { get; set; }
    }

    /// <summary>
    /// The login reply.
    /// </summary>
    [ProtoContract]
    public class FirendInfoList
    {
        [ProtoMember(1)]
        public List<UserFriend> FirendList { get; set; }

        [ProtoMember(2)]
        public List<UserFriend> AttentionList { get; set; }

        [ProtoMember(3)]
        public List<UserFriend> FansList { get; set; }

        [ProtoMember(4)]
        public List<School> UserAttentionSchoolList { get; set; }

        [ProtoMember(5)]
        public List<School> UserHistorySchoolList { get; set; }

        [ProtoMember(6)]
        public User CurrentUser { get; set; }

        [ProtoMember(7)]
        public List<SendUserMessage> UserMessageList { get; set; }
    }
}
