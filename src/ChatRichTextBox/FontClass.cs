/*
 * Holds a font's size, family, style and colour as bindable properties. Each setter stores its
 * value and raises PropertyChanged with the property's name, so bound views refresh. The IsBold
 * and IsItalic flags also set the string properties Bold and Italic to the style names "Bold",
 * "Italic" or "Regular", which a view can bind to directly.
 */
using TelroNor;
using System.ComponentModel;

namespace TelroNor.ChatRichTextBox
{
    public class FontClass : INotifyPropertyChanged
    {
        // Fields
        private int _FontSize;
        private string _FamilyName;
        /// <summary>
        /// The flag setters write Bold and Italic, but these setters do not write the flags back,
        /// so assigning Bold directly leaves IsBold as it was.
        /// </summary>
        private string _Bold;
        private string _Italic;
        private bool _IsUnderline;
        /// <summary>
        /// A colour string in #AARRGGBB form; the constructor sets it to opaque black.
        /// </summary>
        private string _FontColor;
        private bool _IsBold;
        private bool _IsItalic;

        // Events
        public event PropertyChangedEventHandler PropertyChanged;

        // Properties
        public int FontSize
        {
            get
            {
                return this._FontSize;
            }
            set
            {
                // No setter compares the old and new values, so assigning an equal value still
                // raises PropertyChanged.
                this._FontSize = value;
                this.OnProperty("FontSize");
            }
        }
        public string FamilyName
        {
            get
            {
                return this._FamilyName;
            }
            set
            {
                this._FamilyName = value;
                this.OnProperty("FamilyName");
            }
        }
        public string Bold
        {
            get
            {
                return this._Bold;
            }
            set
            {
                this._Bold = value;
                this.OnProperty("Bold");
            }
        }
        public string Italic
        {
            get
            {
                return this._Italic;
            }
            set
            {
                this._Italic = value;
                this.OnProperty("Italic");
            }
        }
        public bool IsUnderline
        {
            get
            {
                return this._IsUnderline;
            }
            set
            {
                this._IsUnderline = value;
                this.OnProperty("IsUnderline");
            }
        }
        public string FontColor
        {
            get
            {
                return this._FontColor;
            }
            set
            {
                this._FontColor = value;
                this.OnProperty("FontColor");
            }
        }
        public bool IsBold
        {
            get
            {
                return this._IsBold;
            }
            set
            {
                // Setting Bold below raises "Bold" itself; "IsBold" is raised after it.
                this._IsBold = value;
                // Example: setting IsBold to true raises "Bold" first, then "IsBold", so listeners
                // see the new style name before the flag event arrives.
                if (this._IsBold)
                {
                    this.Bold = "Bold";
                }
                else
                {
                    this.Bold = "Regular";
                }
                this.OnProperty("IsBold");
            }
        }
        public bool IsItalic
        {
            get
            {
                return this._IsItalic;
            }
            set
            {
                // Same pattern as IsBold: Italic gets "Italic" or "Regular", then "IsItalic" is
                // raised.
                this._IsItalic = value;
                if (this._IsItalic)
                {
                    this.Italic = "Italic";
                }
                else
                {
                    this.Italic = "Regular";
                }
                this.OnProperty("IsItalic");
            }
        }

        // Methods
        private void OnProperty(string _name)
        {
            // The event field is null when nothing has subscribed, and this check avoids a
            // NullReferenceException in that case.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(_name));
            }
        }

        /// <summary>
        /// The constructor writes the fields directly, so no PropertyChanged fires during
        /// construction. IsBold, IsItalic and IsUnderline start false, which matches Bold and
        /// Italic starting as "Regular".
        /// </summary>
        public FontClass()
        {
            this._FontSize = 13;
            this._FamilyName = "宋体";
            this._Bold = "Regular";
            this._Italic = "Regular";
            this._FontColor = "#FF000000";
        }
    }
}
