/*
 * Publishes data to other processes through named shared memory. WriteMemory puts a
 * length-prefixed string at the start of a 10240-byte mapping, and UpdateMemoryData writes a
 * single bool into a separate one-byte mapping used as a flag. Both reopen their mapping by name
 * on every call, so each write overwrites offset zero instead of appending.
 */
using System.Timers;
using System.Windows;



using System.IO.MemoryMappedFiles;
using System.IO;

namespace TelroNor.BrowserCommon.MemoryShare
{
    /// <summary>
    /// 内存共享
    /// </summary>
    public class SharedWrite
    {
        private static string SharedName = "SharedMemory";
        private static MemoryMappedFile mmf { get; set; }

        private static MemoryMappedFile mmfFlag { get; set; }
        /// <summary>
        /// 写内存
        /// </summary>
        public static void WriteMemory(string Info = "")
        {
            mmf = MemoryMappedFile.CreateOrOpen(SharedName, 10240, MemoryMappedFileAccess.ReadWrite);
            using (MemoryMappedViewStream viewStream = mmf.CreateViewStream())
            {
                BinaryWriter writer = new BinaryWriter(viewStream);
                // BinaryWriter writes a 7-bit-encoded length and then the UTF-8 bytes, so the
                // prefix and the text together must fit in the 10240-byte mapping.
                writer.Write(Info);
            }
        }

        /// <summary>
        /// 控制内存读取
        /// </summary>
        public static void UpdateMemoryData(bool flag = false)
        {
            mmfFlag = MemoryMappedFile.CreateOrOpen("UpdateMemory", 1, MemoryMappedFileAccess.ReadWrite);
            using (MemoryMappedViewStream viewStream = mmfFlag.CreateViewStream())
            {
                BinaryWriter writer = new BinaryWriter(viewStream);
                writer.Write(flag);
            }
        }

        public static void CloseMemory()
        {
        }
    }


}
