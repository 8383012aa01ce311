using System.Collections.Generic;
using ProtoBuf;

namespace TransCommand
{
    /// <summary>
    /// An exam. Copied into O_Examination by JSON, so the shared members keep O_Examination's
    /// names.
    /// </summary>
    [ProtoContract]
    public class Examination
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string ExaminationName { get; set; }

        [ProtoMember(3)]
        public string ClassID { get; set; }

        [ProtoMember(5)]
        public string SchoolID { get; set; }

        [ProtoMember(6)]
        public int SSID { get; set; }

        /// <summary>
        /// The O_Course.ID of the course the exam is published in.
        /// </summary>
        [ProtoMember(7)]
        public string SchoolCourseID { get; set; }

        /// <summary>
        /// The O_Course.ID of the course the exam belongs to.
        /// </summary>
        [ProtoMember(8)]
        public string CourseID { get; set; }

        /// <summary>
        /// Null until a paper is chosen.
        /// </summary>
        [ProtoMember(9)]
        public ExamPaper Paper { get; set; }

        [ProtoMember(12)]
        public bool AllowedMessage { get; set; }

        [ProtoMember(13)]
        public List<AllowedUserMessage> AllowedMessageList { get; set; }

        [ProtoMember(14)]
        public List<ExamScoreInfo> ScoreInfo { get; set; }

        [ProtoMember(16)]
        public long SID { get; set; }

        [ProtoMember(18)]
        public string PaperSelectUserID { get; set; }

        [ProtoMember(21)]
        public string SampleFile { get; set; }
    }

    [ProtoContract]
    public class ExamPaper
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string PaperTitle { get; set; }

        /// <summary>
        /// The time allowed, in seconds.
        /// </summary>
        [ProtoMember(3)]
        public int ExamTime { get; set; }
    }

    /// <summary>
    /// One user's result in an exam.
    /// </summary>
    [ProtoContract]
    public class ExamScoreInfo
    {
        [ProtoMember(1)]
        public string UserID { get; set; }

        [ProtoMember(2)]
        public string ProgressID { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }

        [ProtoMember(5)]
        public long SID { get; set; }

        [ProtoMember(6)]
        public int SSID { get; set; }

        [ProtoMember(7)]
        public double FullScore { get; set; }

        [ProtoMember(8)]
        public double PassMark { get; set; }

        [ProtoMember(9)]
        public double UserScore { get; set; }

        /// <summary>
        /// JSON of the head picture paths.
        /// </summary>
        [ProtoMember(10)]
        public string HeadPic { get; set; }

        [ProtoMember(11)]
        public bool Sex { get; set; }

        [ProtoMember(12)]
        public int RightTopicCount { get; set; }

        [ProtoMember(13)]
        public int ErrorTopicCount { get; set; }
    }

    /// <summary>
    /// A score kept in the current user's list.
    /// </summary>
    [ProtoContract]
    public class MyScore
    {
        [ProtoMember(1)]
        public double FullScore { get; set; }

        [ProtoMember(2)]
        public double PassMark { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }

        [ProtoMember(5)]
        public long SID { get; set; }

        [ProtoMember(6)]
        public int SSID { get; set; }

        [ProtoMember(7)]
        public double UserScore { get; set; }

        [ProtoMember(8)]
        public bool IsInHistoryList { get; set; }
    }

    /// <summary>
    /// A member's message permission. An ExamID equal to the text of Guid.Empty means the whole
    /// school.
    /// </summary>
    [ProtoContract]
    public class AllowedUserMessage
    {
        /// <summary>
        /// True grants, false revokes.
        /// </summary>
        [ProtoMember(1)]
        public bool Flag { get; set; }

        [ProtoMember(2)]
        public string MessageID { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }

        [ProtoMember(5)]
        public string UserID { get; set; }

        [ProtoMember(6)]
        public User user { get; set; }
    }

    /// <summary>
    /// Whether an exam (or, with the text of Guid.Empty as ExamID, the school) allows messages.
    /// </summary>
    [ProtoContract]
    public class AllowedExamMessage
    {
        [ProtoMember(1)]
        public string ExamID { get; set; }

        [ProtoMember(2)]
        public bool IsAllowed { get; set; }

        [ProtoMember(3)]
        public ExamScoreInfo ESI { get; set; }
    }

    /// <summary>
    /// One entry of the exam information list (获取考试信息).
    /// </summary>
    [ProtoContract]
    public class MainExamInfoGroup
    {
    }
}
