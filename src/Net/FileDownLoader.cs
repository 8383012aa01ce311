/*
 * Downloads one file from a URL built by joining baseUrl and relativePath with no separator added.
 */
using System.IO;
using System.Net;

namespace TelroNor.ExamBaoApp.FileUpDown
{
    /// <summary>
    /// 文件下载
    /// </summary>
    public static class FileDownLoader
    {
        /// <summary>
        /// 下载baseUrl+relativePath，按文件名存入localDir
        /// </summary>
        public static void DownLoadFile(string baseUrl, string relativePath, string localDir)
        {
            // DownloadFile does not create folders, so the target folder is made first.
            Directory.CreateDirectory(localDir);
            using (WebClient client = new WebClient())
            {
                // Only the last segment names the local file: "docs/a.pdf" is saved as
                // localDir\a.pdf.
                client.DownloadFile(baseUrl + relativePath, Path.Combine(localDir, Path.GetFileName(relativePath)));
            }
        }
    }
}
