namespace TelroNor.WelviDexClass
{
    /// <summary>
    /// 全局窗口的注册名(窗口类型名)
    /// </summary>
    public static class GlobalKeys
    {
        /// <summary>
        /// Plain mutable static fields, so an assignment anywhere changes the name every later
        /// lookup sees.
        /// </summary>
        public static string SchoolMain = "SchoolMain";
        public static string SchoolSetting = "SchoolSetting";
    }
}
