using TelroNor.Net;
using TelroNor.Other;

namespace UpdateFunc
{
    /// <summary>
    /// 检查程序更新
    /// </summary>
    public class Update
    {
        /// <summary>
        /// Empty when there is no update; otherwise the download address the update server gives.
        /// </summary>
        public string CheckUpdate(string version)
        {
            return NetPublicFuncation.CheckUpdate(PublicProperty.UpdateURL, version).Result;
        }
    }
}
