using ProtoBuf;
using System;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Runtime.CompilerServices;

namespace TelroNor.BrowserCommon.MemoryShare
{
    /// <summary>
    /// 服务器ID
    /// </summary>
    [ProtoContract]
    public class MemoryServerID
    {
        /// <summary>
        /// Server id sent between processes; the ProtoMember tag is what is serialized, not the
        /// name.
        /// </summary>
        String serverID;

        [ProtoMember(1)]
        public String ServerID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return serverID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { serverID = value; }
        }

    }

    /// <summary>
    /// Token plus free-form attach info, carried as member 3 of PipeCommandData.
    /// </summary>
    [ProtoContract]
    public class MemoryData
    {
        String token;
        string attachInfo;

        [ProtoMember(1)]
        public String Token
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return token; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { token = value; }
        }

        [ProtoMember(2)]
        public string AttachInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return attachInfo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { attachInfo = value; }
        }
    }

    /// <summary>
    /// Command sent over a pipe between processes. Tags 1 to 4 are the wire format, so both ends
    /// must agree; renaming a property is harmless but renumbering breaks older peers.
    /// </summary>
    [ProtoContract]
    public class PipeCommandData
    {
        String commmdText;
        /// <summary>
        /// Set only when the local process acts as the client, per the comment.
        /// </summary>
        Guid clientID;  //本地进程做客户端时使用，
        MemoryData memoryData;
        string action;

        [ProtoMember(1)]
        public String CommmdText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return commmdText; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { commmdText = value; }
        }

        [ProtoMember(2)]
        public Guid ClientID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return clientID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { clientID = value; }
        }

        /// <summary>
        /// The property name differs from its field, but protobuf-net matches by tag 3, not by
        /// name.
        /// </summary>
        [ProtoMember(3)]
        public MemoryData md
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return memoryData; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { memoryData = value; }
        }

        [ProtoMember(4)]
        public string Action
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return action; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { action = value; }
        }

    }

    /// <summary>
    /// Ids for school, paper, class, course, users and topic passed between processes. Tags need
    /// not follow declaration order: PaperTitle is 11 though declared third. New members must take
    /// unused numbers, 14 and up.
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
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return schoolID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { schoolID = value; }
        }

        /// <summary>
        /// 试卷ID
        /// </summary>
        [ProtoMember(2)]
        public string PaperID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return paperID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { paperID = value; }
        }

        /// <summary>
        /// 试卷标题
        /// </summary>
        [ProtoMember(11)]
        public string PaperTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return paperTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { paperTitle = value; }
        }

        [ProtoMember(3)]
        public string ProgressID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return progressID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { progressID = value; }
        }

        /// <summary>
        /// 学校考试信息
        /// </summary>
        [ProtoMember(4)]
        public string SchoolExaminationID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return schoolExaminationID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { schoolExaminationID = value; }
        }

        /// <summary>
        /// 班级ID
        /// </summary>
        [ProtoMember(5)]
        public string ClassID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return classID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { classID = value; }
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        [ProtoMember(6)]
        public string CourseID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return courseID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { courseID = value; }
        }

        /// <summary>
        /// 话题传送至目标的用户ID
        /// </summary>
        [ProtoMember(7)]
        public string ToUserID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return toUserID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { toUserID = value; }
        }

        /// <summary>
        /// 话题传送至目标的用户来源ID
        /// </summary>
        [ProtoMember(8)]
        public string FromUserID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return fromUserID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { fromUserID = value; }
        }

        [ProtoMember(9)]
        public string UserHead
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return userHead; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { userHead = value; }
        }

        [ProtoMember(10)]
        public string NickName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return nickName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { nickName = value; }
        }

        [ProtoMember(12)]
        public string TopicIDOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return topicIDOffset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { topicIDOffset = value; }
        }

        /// <summary>
        /// An int left at zero is normally not written by protobuf-net, so zero and absent read
        /// back the same.
        /// </summary>
        [ProtoMember(13)]
        public int TopicIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return topicIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { topicIndex = value; }
        }
    }


    /// <summary>
    /// TopicIDOffset分类卡片，对应的index
    /// </summary>
    [ProtoContract]
    public class TopicOffsetIndex
    {
        string topicIDOffset;
        int topicIndex;
        string progressID;

        [ProtoMember(1)]
        public string TopicIDOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return topicIDOffset; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { topicIDOffset = value; }
        }

        [ProtoMember(2)]
        public int TopicIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return topicIndex; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { topicIndex = value; }
        }

        [ProtoMember(3)]
        public string ProgressID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return progressID; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { progressID = value; }
        }
    }

}
