/*
 * Declares protobuf-net data contracts: plain classes whose private fields are exposed through
 * get/set properties tagged with ProtoMember numbers, and the serializer reads and writes each
 * value by that number. PipeCommandData nests a MemoryData under tag 3, so serializing a command
 * also writes the token and attach info inside it. IDS and TopicOffsetIndex both carry
 * TopicIDOffset, TopicIndex and ProgressID, each class under its own tag numbers. Beyond holding
 * values, these classes have no behaviour.
 */
using ProtoBuf;
using System;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;

namespace TelroNor.BrowserCommon.MemoryShare
{
    /// <summary>
    /// 服务器ID
    /// </summary>
    [ProtoContract]
    public class MemoryServerID
    {
        String serverID;

        /// <summary>
        /// Tag 1 is this value's identity in serialized data; renumbering it makes previously
        /// written bytes land in the wrong member or be dropped.
        /// </summary>
        [ProtoMember(1)]
        public String ServerID
        {
            get { return serverID; }
            set { serverID = value; }
        }

    }

    /// <summary>
    /// Two strings, Token under tag 1 and AttachInfo under tag 2; it can be serialized on its own
    /// or as the nested md member of PipeCommandData.
    /// </summary>
    [ProtoContract]
    public class MemoryData
    {
        String token;
        string attachInfo;

        [ProtoMember(1)]
        public String Token
        {
            get { return token; }
            set { token = value; }
        }

        [ProtoMember(2)]
        public string AttachInfo
        {
            get { return attachInfo; }
            set { attachInfo = value; }
        }
    }

    [ProtoContract]
    public class PipeCommandData
    {
        String commmdText;
        Guid clientID;  //本地进程做客户端时使用，
        MemoryData memoryData;
        string action;

        [ProtoMember(1)]
        public String CommmdText
        {
            get { return commmdText; }
            set { commmdText = value; }
        }

        /// <summary>
        /// A Guid left unset stays Guid.Empty, so a reader cannot tell an unset ClientID from one
        /// deliberately set to Guid.Empty.
        /// </summary>
        [ProtoMember(2)]
        public Guid ClientID
        {
            get { return clientID; }
            set { clientID = value; }
        }

        /// <summary>
        /// The MemoryData is written as a nested message under tag 3; when md is null, no field 3
        /// is written and md reads back as null.
        /// </summary>
        [ProtoMember(3)]
        public MemoryData md
        {
            get { return memoryData; }
            set { memoryData = value; }
        }

        [ProtoMember(4)]
        public string Action
        {
            get { return action; }
            set { action = value; }
        }

    }

    /// <summary>
    /// Tag numbers here do not follow declaration order: PaperTitle is 11 although it sits between
    /// tags 2 and 3, and TopicIDOffset and TopicIndex take 12 and 13. Only the numbers matter to
    /// the serializer, so a new member needs an unused tag such as 14.
    /// </summary>
    [ProtoContract]
    public class IDS
    {
        string schoolID;
        string paperID;
        string paperTitle;

        string progressID;
        string schoolExaminationID;

        string classID;
        string courseID;
        string toUserID;
        string fromUserID;

        string userHead;
        string nickName;
        string topicIDOffset;
        int topicIndex;

        /// <summary>
        /// 学校信息ID
        /// </summary>
        [ProtoMember(1)]
        public string SchoolID
        {
            get { return schoolID; }
            set { schoolID = value; }
        }

        /// <summary>
        /// 试卷ID
        /// </summary>
        [ProtoMember(2)]
        public string PaperID
        {
            get { return paperID; }
            set { paperID = value; }
        }

        /// <summary>
        /// 试卷标题
        /// </summary>
        [ProtoMember(11)]
        public string PaperTitle
        {
            get { return paperTitle; }
            set { paperTitle = value; }
        }

        [ProtoMember(3)]
        public string ProgressID
        {
            get { return progressID; }
            set { progressID = value; }
        }

        /// <summary>
        /// 学校考试信息
        /// </summary>
        [ProtoMember(4)]
        public string SchoolExaminationID
        {
            get { return schoolExaminationID; }
            set { schoolExaminationID = value; }
        }

        /// <summary>
        /// 班级ID
        /// </summary>
        [ProtoMember(5)]
        public string ClassID
        {
            get { return classID; }
            set { classID = value; }
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        [ProtoMember(6)]
        public string CourseID
        {
            get { return courseID; }
            set { courseID = value; }
        }

        /// <summary>
        /// 话题传送至目标的用户ID
        /// </summary>
        [ProtoMember(7)]
        public string ToUserID
        {
            get { return toUserID; }
            set { toUserID = value; }
        }

        /// <summary>
        /// 话题传送至目标的用户来源ID
        /// </summary>
        [ProtoMember(8)]
        public string FromUserID
        {
            get { return fromUserID; }
            set { fromUserID = value; }
        }

        [ProtoMember(9)]
        public string UserHead
        {
            get { return userHead; }
            set { userHead = value; }
        }

        [ProtoMember(10)]
        public string NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }

        [ProtoMember(12)]
        public string TopicIDOffset
        {
            get { return topicIDOffset; }
            set { topicIDOffset = value; }
        }

        [ProtoMember(13)]
        public int TopicIndex
        {
            get { return topicIndex; }
            set { topicIndex = value; }
        }
    }


    /// <summary>
    /// TopicIDOffset分类卡片，对应的index
    /// </summary>
    [ProtoContract]
    public class TopicOffsetIndex
    {
        /// <summary>
        /// These are the three values IDS carries under tags 12, 13 and 3, but numbered 1, 2 and 3
        /// here. Bytes written from an IDS and read as a TopicOffsetIndex would not fill
        /// TopicIDOffset, because tag 12 has no member in this class.
        /// </summary>
        string topicIDOffset;
        int topicIndex;
        string progressID;

        [ProtoMember(1)]
        public string TopicIDOffset
        {
            get { return topicIDOffset; }
            set { topicIDOffset = value; }
        }

        [ProtoMember(2)]
        public int TopicIndex
        {
            get { return topicIndex; }
            set { topicIndex = value; }
        }

        [ProtoMember(3)]
        public string ProgressID
        {
            get { return progressID; }
            set { progressID = value; }
        }
    }

}
