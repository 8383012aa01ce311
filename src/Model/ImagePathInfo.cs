using System.ComponentModel;
using TelroNor.Other;

namespace TelroNor.Model
{
    /// <summary>
    /// 图像路径信息
    /// </summary>
    public class ImagePathInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Each field keeps a relative path; every getter prefixes PublicProperty.Image_URL on
        /// read.
        /// </summary>
        private string headPic;
        /// <summary>
        /// Gets or sets 图像路径
        /// </summary>
        /// <value>
        /// The head pic.
        /// </value>
        public string HeadPic
        {
            // Concatenation turns a null field into Image_URL alone, so an unset size never
            // returns null.
            get
            {
                return PublicProperty.Image_URL + this.headPic;
            }

            set
            {
                // Raising PropertyChanged only on a real change avoids redundant UI refreshes.
                if (this.headPic != value)
                {
                    this.headPic = value;
                    this.OnPropertyChanged("HeadPic");
                }
            }
        }

        /// <summary>
        /// No converter parameter maps to this size; it is read only through direct bindings.
        /// </summary>
        private string headPic_82;
        /// <summary>
        /// Gets or sets the head pic_82.
        /// </summary>
        /// <value>
        /// The head pic_82.
        /// </value>
        public string HeadPic_82
        {
            get
            {
                return PublicProperty.Image_URL + this.headPic_82;
            }

            set
            {
                if (this.headPic_82 != value)
                {
                    this.headPic_82 = value;
                    this.OnPropertyChanged("HeadPic_82");
                }
            }
        }

        private string headPic_72;
        /// <summary>
        /// Gets or sets the head pic_72.
        /// </summary>
        /// <value>
        /// The head pic_72.
        /// </value>
        public string HeadPic_72
        {
            get
            {
                return PublicProperty.Image_URL + this.headPic_72;
            }

            set
            {
                if (this.headPic_72 != value)
                {
                    this.headPic_72 = value;
                    this.OnPropertyChanged("HeadPic_72");
                }
            }
        }

        private string headPic_45;
        /// <summary>
        /// Gets or sets the head pic_45.
        /// </summary>
        /// <value>
        /// The head pic_45.
        /// </value>
        public string HeadPic_45
        {
            get
            {
                // This is the default size the avatar converter returns for unknown parameters.
                return PublicProperty.Image_URL + this.headPic_45;
            }

            set
            {
                if (this.headPic_45 != value)
                {
                    this.headPic_45 = value;
                    this.OnPropertyChanged("HeadPic_45");
                }
            }
        }

        private string headPic_32;
        /// <summary>
        /// Gets or sets the head pic_32.
        /// </summary>
        /// <value>
        /// The head pic_32.
        /// </value>
        public string HeadPic_32
        {
            get
            {
                return PublicProperty.Image_URL + this.headPic_32;
            }

            set
            {
                if (this.headPic_32 != value)
                {
                    this.headPic_32 = value;
                    this.OnPropertyChanged("HeadPic_32");
                }
            }
        }

        private string headPic_16;
        /// <summary>
        /// Gets or sets the head pic_16.
        /// </summary>
        /// <value>
        /// The head pic_16.
        /// </value>
        public string HeadPic_16
        {
            get
            {
                return PublicProperty.Image_URL + this.headPic_16;
            }

            set
            {
                if (this.headPic_16 != value)
                {
                    this.headPic_16 = value;
                    this.OnPropertyChanged("HeadPic_16");
                }
            }
        }

        /// <summary>
        /// Bound views subscribe here; setters raise it with the property name, which must match
        /// the property exactly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising when there are no subscribers; the field is read twice,
            // so a handler removed on another thread in between could still cause a failure.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
