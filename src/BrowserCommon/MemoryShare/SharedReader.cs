/*
 * Reads values that another process placed in named shared memory. ReaderMemory deserializes a
 * length-prefixed JSON string from a 10240-byte mapping into a type the caller chooses, and
 * ReaderFlagMemory reads one boolean from a separate one-byte mapping. Each call opens its
 * mapping, reads from offset zero and releases it before returning, so no state is kept between
 * calls.
 */
using System.IO;
using System.IO.MemoryMappedFiles;
using Newtonsoft.Json;
using tyTKN2BYZ5sBj56Hwy;

namespace TelroNor.BrowserCommon.MemoryShare
{
    public class SharedReader
    {
        /// <summary>
        /// 读取共享内存的名称
        /// </summary>
        static string SharedName = q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(17466);

        /// <summary>
        /// 读取内存里的数据
        /// </summary>
        /// <returns></returns>
        public static T ReaderMemory<T>()
        {
            // If no writer has created the mapping yet, CreateOrOpen makes a new zero-filled one,
            // and the read below then sees a length prefix of zero.
            using (var mmf = MemoryMappedFile.CreateOrOpen(SharedName, 10240, MemoryMappedFileAccess.ReadWrite))
            {
                T t;
                using (var stream = mmf.CreateViewStream())
                {
                    var binReader = new BinaryReader(stream);
                    // ReadString expects a 7-bit-encoded length prefix at offset zero, so the
                    // writer must store the JSON in the format of BinaryWriter.Write(string).
                    t = JsonConvert.DeserializeObject<T>(binReader.ReadString());
                }
                mmf.Dispose();
                return t;
            }
        }

        /// <summary>
        /// 从内存共享里读取标记，标记Browser进程是调试模式下的Host启动还是外部Host启动的，
        /// 调用读内存时，需要先设置Browser进程为调试模式
        /// </summary>
        /// <returns></returns>
        public static bool ReaderFlagMemory()
        {
            // When no writer has created this one-byte mapping yet, it is created zero-filled and
            // reads as false.
            using (var mmf = MemoryMappedFile.CreateOrOpen(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(17442), 1, MemoryMappedFileAccess.ReadWrite))
            {
                bool b;
                using (var stream = mmf.CreateViewStream())
                {
                    var binReader = new BinaryReader(stream);
                    b = binReader.ReadBoolean();
                }
                mmf.Dispose();
                return b;
            }
        }
    }
}
