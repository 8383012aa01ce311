using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TelroNor.Public
{
    /// <summary>
    /// Plain holder for a tab header: a brush and rectangle for the colored marker, a label, and
    /// the tab body. Nothing here raises change notifications, so a bound header only sees values
    /// set before binding.
    /// </summary>
    public class TabItemHeaderData
    {
        // Fields
        private Brush _rectColor;
        private string _labelText;
        private object _content;
        private Rectangle _rectFill;

        // Properties
        public Brush RectColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._rectColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._rectColor = value;
            }
        }
        public string LabelText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._labelText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._labelText = value;
            }
        }
        public object Content
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._content;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._content = value;
            }
        }
        /// <summary>
        /// The rectangle is stored as given; a WPF element can have only one visual parent, so one
        /// Rectangle should not be shared by two headers.
        /// </summary>
        public Rectangle RectFill
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._rectFill;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._rectFill = value;
            }
        }

        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TabItemHeaderData()
        {
        }
    }
}
