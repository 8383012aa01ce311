using System;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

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

    /// <summary>
    /// 按图片格式保存BitmapSource
    /// </summary>
    public static class ImageFormatExtensions
    {
        /// <summary>
        /// Encodes the image with the WPF encoder of that format; Ico has no encoder.
        /// </summary>
        public static void Save(this BitmapSource image, Stream stream, ImageFormat format)
        {
            BitmapEncoder encoder;
            switch (format)
            {
                case ImageFormat.Bmp: encoder = new BmpBitmapEncoder(); break;
                case ImageFormat.Gif: encoder = new GifBitmapEncoder(); break;
                case ImageFormat.Jpeg: encoder = new JpegBitmapEncoder(); break;
                case ImageFormat.Png: encoder = new PngBitmapEncoder(); break;
                case ImageFormat.Tiff: encoder = new TiffBitmapEncoder(); break;
                case ImageFormat.Wmp: encoder = new WmpBitmapEncoder(); break;
                default: throw new NotSupportedException(format + " has no encoder");
            }
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }
    }
}
