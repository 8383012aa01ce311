/*
 * Face name, size and text brush of a chat message.
 */
using System.Windows.Media;

namespace TelroNor.CustomControl
{
    /// <summary>
    /// 聊天消息的字体
    /// </summary>
    public class Font
    {
        public string FaceName { get; set; }

        public double Size { get; set; }

        public Brush Foreground { get; set; }
    }
}
