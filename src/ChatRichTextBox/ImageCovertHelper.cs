using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Animation;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelroNor.ChatRichTextBox
{
    /// <summary>
    /// Converts between GDI+ Bitmap and WPF BitmapSource.
    /// </summary>
    public class ImageCovertHelper
    {  
        // 清除内存    
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static Bitmap OpenFileToBitmap(String filename)
        {
            if (File.Exists(filename))

            {
                // Reads the whole file into memory and builds the Bitmap from a copy, so the file
                // can be closed and is not kept locked by the image.
                FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // The cast to int limits this to files under 2 GB.
                int byteLength = (int)fileStream.Length;
                byte[] buffer = new byte[fileStream.Length];

                fileStream.Read(buffer, 0, byteLength);

                MemoryStream stream = new MemoryStream(buffer);

                Bitmap image = new Bitmap(stream);

                fileStream.Flush();
                fileStream.Close();
                fileStream.Dispose();

                return image;
            }

            return null;
        }

        /// <summary>  
        /// Bitmap转 BitmapSource  
        /// </summary>  
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap creates a GDI handle that the garbage collector does not free.
            IntPtr ptr = bitmap.GetHbitmap();

            BitmapSource result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
                );
            // The handle must be deleted once WPF has copied the pixels, or every call leaks a GDI
            // object.
            DeleteObject(ptr);
            return result;

        }

        /// <summary>
        /// Gets an System.Drawing.Bitmap from a WPF BitmapSource.
        /// </summary>
        /// <param name="source">The BitmapSource.</param>
        /// <returns>The System.Drawing.Bitmap generated from BitmapSource .</returns>
        public static Bitmap ToBitmap(BitmapSource source)
        {
            Bitmap bitmap;

            // Round-trips through PNG so the pixel format and alpha survive the conversion. The
            // stream stays open: GDI+ reads from it for as long as the Bitmap lives.
            MemoryStream stream = new MemoryStream();
            {
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                bitmap = new Bitmap(stream);
            }
            return bitmap;
        }
    }
}
