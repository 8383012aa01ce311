using ProtoBuf;

namespace TransCommand
{
    /// <summary>
    /// A private message.
    /// </summary>
    [ProtoContract]
    public class SendUserMessage
    {
        [ProtoMember(1)]
        public string ID { get; set; }

        [ProtoMember(2)]
        public string FromUserID { get; set; }

        [ProtoMember(3)]
        public string ToUserID { get; set; }

        /// <summary>
        /// JSON text of the rich-text parts (a list of ChatRichTextBox.MessageContent).
        /// </summary>
        [ProtoMember(4)]
        public string MessageContent { get; set; }

        /// <summary>
        /// Text that DateTime.Parse reads.
        /// </summary>
        [ProtoMember(5)]
        public string SendDateTime { get; set; }

        [ProtoMember(6)]
        public bool IsMessageOffline { get; set; }

        [ProtoMember(7)]
        public MessageTypeStatus MessageType { get; set; }
    }

    /// <summary>
    /// A message to a school group.
    /// </summary>
    [ProtoContract]
    public class SendGroupMessage
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string GroupID { get; set; }

        /// <summary>
        /// JSON text of the rich-text parts (a list of ChatRichTextBox.MessageContent).
        /// </summary>
        [ProtoMember(3)]
        public string MessageContent { get; set; }

        [ProtoMember(4)]
        public MessageTypeStatus MessageType { get; set; }

        [ProtoMember(5)]
        public string NickName { get; set; }

        /// <summary>
        /// The time shown with the message.
        /// </summary>
        [ProtoMember(6)]
        public string DateTimeNow { get; set; }
    }

    [ProtoContract]
    public class SingleChatMessage
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string ToUserID { get; set; }

        [ProtoMember(3)]
        public string SelectedFactName { get; set; }

        [ProtoMember(4)]
        public double SelectedFontSize { get; set; }

        /// <summary>
        /// "#AARRGGBB".
        /// </summary>
        [ProtoMember(5)]
        public string SelectedColor { get; set; }

        [ProtoMember(6)]
        public string strDataTemplate { get; set; }
    }

    [ProtoContract]
    public class SingleChatPicture
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string ToUserID { get; set; }

        [ProtoMember(3)]
        public string PictrueFile { get; set; }
    }

    [ProtoContract]
    public class GroupChatMessage
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string SchoolID { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string SelectedFactName { get; set; }

        [ProtoMember(5)]
        public double SelectedFontSize { get; set; }

        /// <summary>
        /// "#AARRGGBB".
        /// </summary>
        [ProtoMember(6)]
        public string SelectedColor { get; set; }

        [ProtoMember(7)]
        public string strDataTemplate { get; set; }
    }

    [ProtoContract]
    public class GroupChatPicture
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string SchoolID { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string PictrueFile { get; set; }
    }

    /// <summary>
    /// A message broadcast to a school's exam.
    /// </summary>
    [ProtoContract]
    public class BroadMessage
    {
        [ProtoMember(1)]
        public string FromUserID { get; set; }

        [ProtoMember(2)]
        public string SchoolID { get; set; }

        [ProtoMember(3)]
        public string ExamID { get; set; }

        [ProtoMember(4)]
        public string SelectedFactName { get; set; }

        [ProtoMember(5)]
        public double SelectedFontSize { get; set; }

        /// <summary>
        /// "#AARRGGBB".
        /// </summary>
        [ProtoMember(6)]
        public string SelectedColor { get; set; }

        [ProtoMember(7)]
        public string strDataTemplate { get; set; }
    }

    /// <summary>
    /// A notice with text. Its first member is numbered 1, so the same bytes also read as a bare
    /// MessageInfoList value.
    /// </summary>
    [ProtoContract]
    public class Message
    {
        [ProtoMember(1)]
        public MessageInfoList MessageInfoList { get; set; }

        [ProtoMember(2)]
        public string Info { get; set; }
    }

    [ProtoContract]
    public class ServerUuid
    {
    }

    [ProtoContract]
    public class ServerVersion
    {
    }

    /// <summary>
    /// The reply to a finished answer-sheet upload.
    /// </summary>
    [ProtoContract]
    public class ServerFullPath
    {
    }
}
