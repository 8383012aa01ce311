/*
 * A plain settable data holder for one saved login; LastLoginDateTime is stored as a string, not
 * as a DateTime.
 */
namespace TelroNor.Other
{
    /// <summary>
    /// 本地保存的登录用户（T_LOGIN的一行）
    /// </summary>
    public class LoalUserInfo
    {
        public string ID { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// 已加密的密码，带PWD_CHANGED标记
        /// </summary>
        public string AccountPassword { get; set; }

        public string LastLoginDateTime { get; set; }

        public bool IsAutoLogin { get; set; }

        public bool IsRemember { get; set; }
    }
}
