using ProtoBuf;

namespace TelroNor
{
    /// <summary>
    /// 服务器添加考试后的回调数据: the server's refusal (a Message of SERVICE_ADD_EXAM), read for its reason.
    /// </summary>
    [ProtoContract]
    public class NetCallback
    {
        /// <summary>
        /// Why the exam was not added (Message.Info).
        /// </summary>
        [ProtoMember(2)]
        public string Info { get; set; }
    }
}
