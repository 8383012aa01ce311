/*
 * Writes a debug line by passing the text unchanged to LogDocumentService.WriteFile.
 */
using TelroNor.Log;

namespace TelroNor.WelviDexClass
{
    /// <summary>
    /// 调试日志
    /// </summary>
    public static class WelvidexDebug
    {
        public static void Debug(string text)
        {
            LogDocumentService.WriteFile(text);
        }
    }
}
