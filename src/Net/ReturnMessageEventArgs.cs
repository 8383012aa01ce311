using System;

namespace WS_Net
{
    /// <summary>
    /// 服务器返回的参数，含错误提示
    /// </summary>
    public class ReturnMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
