using System;

namespace WS_Net
{
    /// <summary>
    /// 服务器返回的参数
    /// </summary>
    public class ReturnMessageEventArgs : EventArgs
    {
    }
}
