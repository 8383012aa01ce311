/*
 * Turns a bound file name into a BitmapImage by joining it to ImageDirectory, which starts as the
 * process's current directory; converting back is not supported.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TelroNor.Public
{
    public class ImagePathConverter:IValueConverter
    {
        private string imageDirectory;
        public string ImageDirectory
        {
            get
            {
                return this.imageDirectory;
            }
            set
            {
                this.imageDirectory = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Path.Combine returns the value unchanged when it is already rooted. The Uri
            // constructor needs the combined path to be absolute, which holds while ImageDirectory
            // is absolute.
            string _path = Path.Combine(this.ImageDirectory, (string)value);
            return new BitmapImage(new Uri(_path));
        }

        public object ConvertBack(object value, Type targetType,
                                   object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }

        public ImagePathConverter()
        {
            this.ImageDirectory = System.IO.Directory.GetCurrentDirectory();
        }
    }
}
