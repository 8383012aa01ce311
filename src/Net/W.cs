/*
 * Holds the registration keys of global windows; each key equals its window's type name, the same
 * key a window gets when it registers with GetType().Name.
 */
namespace TelroNor.Common
{
    /// <summary>
    /// 全局窗口的注册名(窗口类型名)
    /// </summary>
    public static class W
    {
        public static string Welvidex_Main = "Welvidex_Main";
        public static string SchoolMain = "SchoolMain";
        public static string SelectPaper = "SelectPaper";
        public static string UserLogin = "UserLogin";
        public static string AddExamWindow = "AddExamWindow";
    }
}
