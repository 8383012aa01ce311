namespace TelroNor.Model
{
    /// <summary>
    /// Data holder only. Nothing here checks that RequestMethod is GET or POST.
    /// </summary>
    public class URLParmeter
    {
        /// <summary>
        /// 程序自身规定的调用方法命令
        /// </summary>
        public string Call { get; set; }

        /// <summary>
        /// 同步请求方法GET或POST
        /// </summary>
        public string RequestMethod { get; set; }

        /// <summary>
        /// 请求的数据
        /// </summary>
        public string PostData { get; set; }
    }
}
