using System.Windows.Media.Animation;

namespace TelroNor.Other
{
    /// <summary>
    /// 图片格式 枚举
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>
        /// 位图格式(.bmp)
        /// </summary>
        Bmp,
        /// <summary>
        /// 图标格式(.ico)
        /// </summary>
        Ico,
        /// <summary>
        /// 图形交换格式(.gif) GIF格式多帧动画的GIF图像(.gif)
        /// </summary>
        Gif,
        /// <summary>
        /// Joint Photographic Experts Group(.jpeg)
        /// </summary>
        Jpeg,
        /// <summary>
        /// 可移植网络图形格式(.png)
        /// </summary>
        Png,
        /// <summary>
        /// 标记图像文件格式(.tiff)
        /// </summary>
        Tiff,
        /// <summary>
        /// WMP格式(.wmp)
        /// </summary>
        Wmp
    }
}
