/*
 * Carries the data for one tab header: a brush and a Rectangle for a colour swatch, a label, and
 * the tab's content. The properties are plain get/set with no change notification, so a bound
 * header does not pick up changes made after binding. The constructor leaves every member null.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace TelroNor.Public
{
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
            get
            {
                return this._rectColor;
            }
            set
            {
                this._rectColor = value;
            }
        }
        public string LabelText
        {
            get
            {
                return this._labelText;
            }
            set
            {
                this._labelText = value;
            }
        }
        public object Content
        {
            get
            {
                return this._content;
            }
            set
            {
                this._content = value;
            }
        }
        public Rectangle RectFill
        {
            get
            {
                return this._rectFill;
            }
            set
            {
                this._rectFill = value;
            }
        }

        // Methods
        public TabItemHeaderData()
        {
        }
    }
}
