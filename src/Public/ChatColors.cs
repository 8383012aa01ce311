/*
 * Pairs a display name with a Color value (ColorBrush holds a Color, not a brush), using plain
 * properties that raise no change notifications.
 */
using System.Windows.Media;

namespace TelroNor.Public
{
    public class ChatColors
    {
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        private Color colorBrush;
        public Color ColorBrush
        {
            get
            {
                return this.colorBrush;
            }
            set
            {
                this.colorBrush = value;
            }
        }
    }
}
