using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace TelroNor.ChatRichTextBox
{
    /// <summary>
    /// 消息头样式
    /// </summary>
    public enum HeaderColor
    {
        /// <summary>
        /// Blue
        /// </summary>
        Blue,
        /// <summary>
        /// Green
        /// </summary>
        Green
    }

    /// <summary>
    /// Tells whether a chat message body is text or an image.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// 文本
        /// </summary>
        Text,
        /// <summary>
        /// 图片
        /// </summary>
        Image
    }
    /// <summary>
    /// 时间显示类型
    /// </summary>
    public enum ShowTime
    {
        /// <summary>
        /// 当前时间
        /// </summary>
        Current,
        /// <summary>
        /// 服务器时间
        /// </summary>
        Server
    }
}
