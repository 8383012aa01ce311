using ProtoBuf;

namespace TelroNor
{
    /// <summary>
    /// 服务器添加考试后的回调数据
    /// </summary>
    [ProtoContract]
    public class NetCallback
    {
    }
}
