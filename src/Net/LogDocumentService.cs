/*
 * Appends one line per call, prefixed with the local time to the second in 24-hour form.
 */
using System;
using System.IO;

namespace TelroNor.Log
{
    /// <summary>
    /// 日志文件(程序数据目录下的Log\log.txt)
    /// </summary>
    public static class LogDocumentService
    {
        public static void WriteFile(string text)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelroNor", "Log");
            // Creating the folder on every call lets the first write succeed.
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }
    }
}
