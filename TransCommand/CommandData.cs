using ProtoBuf;

namespace TransCommand
{
    /// <summary>
    /// The WebSocket envelope: the command code and the protobuf bytes of its payload.
    /// </summary>
    [ProtoContract]
    public class CommandData
    {
        /// <summary>
        /// One of the UserCommand codes.
        /// </summary>
        [ProtoMember(1)]
        public int CMD { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The forwarding envelope: a head that says what is carried and a body that carries it.
    /// </summary>
    [ProtoContract]
    public class TransCommandBase
    {
        [ProtoMember(1)]
        public TransCommandHead TransCommandHead { get; set; }

        [ProtoMember(2)]
        public TransCommandBody TransCommandBody { get; set; }
    }

    [ProtoContract]
    public class TransCommandHead
    {
        public enum TransCommandStatus
        {
            TransCommandOffline,
            TransCommandOnline
        }

        public enum TransCommandType
        {
            SendUserMessage,
            ForwardDUserMessage,
            SchoolGroupMessage
        }

        [ProtoMember(1)]
        public TransCommandStatus TransTypeStatus { get; set; }

        [ProtoMember(2)]
        public TransCommandType TransType { get; set; }
    }

    [ProtoContract]
    public class TransCommandBody
    {
        /// <summary>
        /// The protobuf bytes of the payload.
        /// </summary>
        [ProtoMember(1)]
        public byte[] DataBytes { get; set; }

        /// <summary>
        /// The payload already decoded (an AttentionUser, User, School, string or int). It is not
        /// sent.
        /// </summary>
        public object DataByteArray { get; set; }
    }
}
