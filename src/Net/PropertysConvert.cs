/*
 * Turns a TransHeader into the byte frame header through NetPublicFuncation.StructureToByte.
 */
using TransCommand;

namespace TelroNor.Net
{
    /// <summary>
    /// TCP帧头转换
    /// </summary>
    public static class PropertysConvert
    {
        /// <summary>
        /// 帧头的16字节
        /// </summary>
        public static byte[] StructToBytes(TransHeader header)
        {
            return NetPublicFuncation.StructureToByte<TransHeader>(header);
        }
    }
}
