/*
 * Converts between System.Drawing images and byte arrays, and writes image bytes to disk with an
 * extension chosen from the decoded format. ImageToBytes and CreateImageFromBytes each compare
 * RawFormat against the same five formats: JPEG, PNG, BMP, GIF and icon. CreateImageFromBytes
 * decodes the bytes through BytesToImage only to learn that format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TelroNor.Other
{
    public class ImageHelper
    {
        #region 将图片对象转换Byte[]
        /// <summary>
        /// 将图片对象转换Byte[]
        /// </summary>
        /// <param name="image">图片对象</param>
        /// <returns></returns>
        public static byte[] ImageToBytes(Image image)
        {
            // RawFormat is the format the image was decoded from; a bitmap built in memory matches
            // none of the five branches below.
            System.Drawing.Imaging.ImageFormat format = image.RawFormat;
            using (MemoryStream ms = new MemoryStream())
            {
                if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Png))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                }
                else if (format.Equals(System.Drawing.Imaging.ImageFormat.Icon))
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Icon);
                }
                // If no branch matched, nothing was saved and the stream length is 0, so the
                // method returns an empty array rather than failing.
                byte[] buffer = new byte[ms.Length];
                //Image.Save()会改变MemoryStream的Position，需要重新Seek到Begin
                ms.Seek(0, SeekOrigin.Begin);
                // A MemoryStream read returns everything requested in one call, so this single
                // read fills the whole buffer.
                ms.Read(buffer, 0, buffer.Length);
                return buffer;
            }
        }
        #endregion

        #region 将Byte[]转换成图片对象
        /// <summary>
        /// 将Byte[]转换成图片对象
        /// </summary>
        /// <param name="buffer">Byte[]</param>
        /// <returns></returns>
        public static Image BytesToImage(byte[] buffer)
        {
            // The stream is not disposed because the returned Image keeps reading from it; closing
            // it early can make later use of the image fail.
            MemoryStream ms = new MemoryStream(buffer);
            Image image = System.Drawing.Image.FromStream(ms);
            return image;
        }
        #endregion

        #region 将图片对象Image转换成图片并存到指定地址
        /// <summary>
        /// 将图片对象Image转换成图片并存到指定地址
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <param name="buffer">Byte[]</param>
        /// <returns></returns>
        public static string CreateImageFromBytes(string fileName, byte[] buffer)
        {
            var path = fileName;
            //根据图片流创建图片
            Image image = BytesToImage(buffer);

            // Example: fileName "out/a" with PNG bytes returns "out/a.png", while bytes in any
            // other format get no extension and are written to "out/a".
            System.Drawing.Imaging.ImageFormat format = image.RawFormat;
            //根据图片类型保存到指定路径
            if (format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
            {
                path += ".jpg";
            }
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Png))
            {
                path += ".png";
            }
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
            {
                path += ".bmp";
            }
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Gif))
            {
                path += ".gif";
            }
            else if (format.Equals(System.Drawing.Imaging.ImageFormat.Icon))
            {
                path += ".icon";
            }

            //保存文件
            FileInfo file = new FileInfo(path);
            // Creates any missing parent folders and does nothing when they already exist.
            Directory.CreateDirectory(file.Directory.FullName);
            // Writes the caller's original buffer, not a re-encoded copy, so the file holds
            // exactly the input bytes.
            File.WriteAllBytes(path, buffer);
            return path;
        }
        #endregion
    }
}
