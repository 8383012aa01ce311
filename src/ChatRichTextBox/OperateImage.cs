/*
 * Loads, saves and converts System.Drawing bitmaps. Named files are read from and written to a
 * Resources\BQ_Images folder under the application base directory. Raw bytes and base64 text are
 * turned into bitmaps in memory, and a file's bytes can be read back as base64 for
 * GetImageFromBase64.
 */
using System;
using System.IO;

namespace TelroNor.ChatRichTextBox
{
    public class OperateImage
    {
        /// <summary>
        /// The path ends with a separator, so the methods below build full paths by plain
        /// concatenation with the image name.
        /// </summary>
        static string BitmapPath = Path.Combine( AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Resources\BQ_Images/");

        public static System.Drawing.Bitmap OpenFileToBitmap(string _ImgName)
        {
            var _Path = BitmapPath + _ImgName;
            // A missing file yields null rather than an exception, so callers must check the
            // result.
            if (File.Exists(_Path))
            {
                FileStream FileToBitmap = new FileStream(_Path, FileMode.Open, FileAccess.Read);
                // The bitmap reads its stream for as long as it lives, so it gets a copy in memory
                // and the file can be closed.
                Stream stream = new MemoryStream(new BinaryReader(FileToBitmap).ReadBytes((int)FileToBitmap.Length));
                System.Drawing.Bitmap returnImage = new System.Drawing.Bitmap(stream);
                FileToBitmap.Close();
                return returnImage;
            }
            else
                return null;
        }
        public static void WriteToFile(byte[] picbyte, string _ImgName)
        {
            var _Path = BitmapPath + _ImgName;
            // FileMode.Create replaces any existing file of the same name, and a missing folder
            // makes the constructor throw.
            FileStream fs = new FileStream(_Path, FileMode.Create);
            fs.Write(picbyte, 0, picbyte.Length);
            fs.Flush();
            fs.Close();
        }
        public static System.Drawing.Bitmap MSBytesToBmp(byte[] bmpBytes)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(bmpBytes, 0, bmpBytes.Length);
                ms.Position = 0;
                return new System.Drawing.Bitmap(ms);
            }
            catch (System.ArgumentException)
            {
                // Bitmap raises ArgumentException for data it cannot read as an image, and the
                // bundled NotFound.jpg resource is returned in its place.
                string uri = "Resources/BQ_Images/NotFound.jpg";

                var stream = System.Windows.Application.GetResourceStream(new Uri(uri, UriKind.Relative)).Stream;

                return new System.Drawing.Bitmap(stream);
            }
        }
        public static System.Drawing.Bitmap GetImageFromBase64(string base64string)
        {
            // Invalid base64 text throws FormatException from Convert, and there is no fallback
            // here.
            byte[] imagebytes = Convert.FromBase64String(base64string);
            MemoryStream ms = new MemoryStream(imagebytes);
            return new System.Drawing.Bitmap(ms);
        }

        public static string GetBase64FromFileStream(string imagefile)
        {
            string strbase64 = "";
            try
            {
                FileStream filestream = new FileStream(imagefile, FileMode.Open, FileAccess.Read);
                int filelength = 0;
                filelength = (int)filestream.Length;
                Byte[] image = new Byte[filelength];
                filestream.Read(image, 0, filelength);
                filestream.Close();
                strbase64 = Convert.ToBase64String(image);
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, surfaces only as this message, and the
                // caught exception is not attached.
                throw new Exception("Error in base64Code");
            }
            return strbase64;
        }
    }
}
