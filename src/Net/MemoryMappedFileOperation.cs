/*
 * Resets the state of the shared memory so readers see no message.
 */
using System.IO.MemoryMappedFiles;

namespace Welvidex_Launcher
{
    /// <summary>
    /// 共享内存的读写状态
    /// </summary>
    public static class MemoryMappedFileOperation
    {
        /// <summary>
        /// 长度前缀置0：新消息写完之前读取方读不到数据
        /// </summary>
        public static void NoReadLockDataBySize(MemoryMappedFile mmf)
        {
            using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
            {
                // The int literal picks Write(long, int), storing a 4-byte zero at offset 0; the
                // view is opened and disposed on each call.
                accessor.Write(0, 0);
            }
        }
    }
}
