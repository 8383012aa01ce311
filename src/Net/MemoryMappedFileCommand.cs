/*
 * JSON command whose Data takes any payload, while FData holds a JSON object.
 */
using Newtonsoft.Json.Linq;

namespace Welvidex_Launcher
{
    /// <summary>
    /// 写入共享内存WelvidexMessageExchangeCenter的JSON命令，Type决定操作
    /// </summary>
    public class MemoryMappedFileCommand
    {
        public string Type { get; set; }

        public object Data { get; set; }

        public JObject FData { get; set; }
    }
}
