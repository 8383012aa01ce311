using System.Collections.Generic;
using ProtoBuf;

namespace TransCommand
{
    /// <summary>
    /// A school. Copied to and from O_School by JSON, so the shared members keep O_School's names.
    /// </summary>
    [ProtoContract]
    public class School
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string SchoolName { get; set; }

        [ProtoMember(3)]
        public long SID { get; set; }

        [ProtoMember(5)]
        public string LogoPath { get; set; }

        [ProtoMember(6)]
        public string Announcement { get; set; }

        [ProtoMember(8)]
        public int OnlineUserCount { get; set; }

        [ProtoMember(10)]
        public bool AllowedMessage { get; set; }

        /// <summary>
        /// Seconds between two messages of one member.
        /// </summary>
        [ProtoMember(11)]
        public int SendTimeInterval { get; set; }

        [ProtoMember(12)]
        public List<AllowedUserMessage> AllowedMessageList { get; set; }

        [ProtoMember(13)]
        public int SharedCount { get; set; }

        [ProtoMember(14)]
        public bool IsModerator { get; set; }

        [ProtoMember(15)]
        public string SchoolIP { get; set; }

        [ProtoMember(16)]
        public string GroupID { get; set; }
    }

    /// <summary>
    /// A course (class). Copied into O_Course by JSON.
    /// </summary>
    [ProtoContract]
    public class Course
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string ClassID { get; set; }

        [ProtoMember(3)]
        public string ClassName { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }
    }

    /// <summary>
    /// The reply to EnterExam: the school with its exams, courses and users.
    /// </summary>
    [ProtoContract]
    public class SchoolExamUser
    {
        [ProtoMember(1)]
        public List<Examination> exam { get; set; }

        [ProtoMember(2)]
        public List<Course> examclass { get; set; }

        [ProtoMember(3)]
        public School school { get; set; }

        [ProtoMember(4)]
        public List<User> user { get; set; }
    }

    [ProtoContract]
    public class SchoolAttention
    {
        /// <summary>
        /// True when the school is no longer followed.
        /// </summary>
        [ProtoMember(1)]
        public bool IsDelete { get; set; }

        [ProtoMember(2)]
        public School school { get; set; }
    }

    /// <summary>
    /// One entry of a school's black list.
    /// </summary>
    [ProtoContract]
    public class SchoolBlackUser
    {
        /// <summary>
        /// The blacklisted user, which is the key when an entry is removed.
        /// </summary>
        [ProtoMember(1)]
        public string UserID { get; set; }
    }

    [ProtoContract]
    public class SchoolUserPermission
    {
        [ProtoMember(1)]
        public User user { get; set; }

        [ProtoMember(2)]
        public School school { get; set; }

        [ProtoMember(3)]
        public SchoolGroupPermission sgp { get; set; }
    }

    /// <summary>
    /// A role a user holds in a school, a course or an exam.
    /// </summary>
    [ProtoContract]
    public class SchoolGroupPermission
    {
        [ProtoMember(1)]
        public string SchoolID { get; set; }

        /// <summary>
        /// A course's ClassID, an exam's ID, or the text of Guid.Empty for the whole school.
        /// </summary>
        [ProtoMember(2)]
        public string ClassID { get; set; }

        [ProtoMember(3)]
        public UserGroup UserGroup { get; set; }

        [ProtoMember(4)]
        public JoinGroup JGID { get; set; }
    }

    /// <summary>
    /// The school group a role belongs to.
    /// </summary>
    [ProtoContract]
    public class JoinGroup
    {
        [ProtoMember(1)]
        public string GID { get; set; }
    }

    [ProtoContract]
    public class PromoteRole
    {
        [ProtoMember(1)]
        public string UserID { get; set; }

        [ProtoMember(2)]
        public UserGroup Group { get; set; }

        [ProtoMember(3)]
        public string ClassID { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }
    }

    /// <summary>
    /// A task (a paper) sent to students.
    /// </summary>
    [ProtoContract]
    public class TaskPaper
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string SchoolID { get; set; }

        [ProtoMember(3)]
        public string PaperID { get; set; }

        [ProtoMember(4)]
        public string ToUserID { get; set; }

        [ProtoMember(5)]
        public string PaperTitle { get; set; }

        [ProtoMember(6)]
        public string DescriptionContent { get; set; }

        [ProtoMember(7)]
        public string SendDateTime { get; set; }
    }

    [ProtoContract]
    public class Group
    {
        [ProtoMember(1)]
        public string GroupID { get; set; }
    }

    /// <summary>
    /// A user in a group of an exam.
    /// </summary>
    [ProtoContract]
    public class ExamUserGroup
    {
        [ProtoMember(1)]
        public long SID { get; set; }

        [ProtoMember(2)]
        public int SSID { get; set; }

        [ProtoMember(3)]
        public string SchoolID { get; set; }

        [ProtoMember(4)]
        public string ExamID { get; set; }

        [ProtoMember(5)]
        public string GroupID { get; set; }

        [ProtoMember(6)]
        public string GroupName { get; set; }

        [ProtoMember(7)]
        public string FromUserID { get; set; }

        [ProtoMember(8)]
        public User ToUser { get; set; }
    }

    [ProtoContract]
    public class Signature
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string ExamID { get; set; }

        [ProtoMember(3)]
        public string SchoolID { get; set; }

        [ProtoMember(4)]
        public string SignatureName { get; set; }

        [ProtoMember(5)]
        public string SignaturePhoto { get; set; }

        [ProtoMember(6)]
        public string UserID { get; set; }
    }
}
