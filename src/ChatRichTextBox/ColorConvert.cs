/*
 * Turns eight-hex-digit colour strings into WPF Color values, optionally after a leading '#', by
 * reading each two-digit pair with HexToI.
 */
using System.Windows.Media;

namespace TelroNor.ChatRichTextBox
{
    public class ColorConvert
    {
        /// <summary>/// 格式为aabbggrr aa为alpha值 ///</summary>
        /// <param name="v"></param>
        public static Color ParseAbgrColor(string v)
        {
            // Anything shorter than eight characters gives opaque black, and characters past the
            // eighth are ignored.
            if (v.Length < 8)
            {
                return Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
            }

            // The pairs go, in order, to the alpha, red, green and blue arguments, so "FF102030"
            // gives A=255, R=16, G=32, B=48.
            return Color.FromArgb((byte)(0x10 * HexToI(v[0]) + HexToI(v[1])),
                    (byte)(0x10 * HexToI(v[2]) + HexToI(v[3])),
                    (byte)(0x10 * HexToI(v[4]) + HexToI(v[5])),
                    (byte)(0x10 * HexToI(v[6]) + HexToI(v[7])));
        }

        /// <summary>/// 格式为#aabbggrr ///</summary>
        public static Color ParseAbgrColorEx(string v)
        {
            // Only a nine-character string is split, and the part after the first '#' is kept, so
            // "#FF102030" becomes "FF102030".
            if (v.Length == 9)
            {
                string[] strHex = v.Split('#');
                v = strHex[1];
            }

            return ParseAbgrColor(v);
        }

        /// <summary>/// 单个16进制字符转成10进制 ///</summary>
        private static int HexToI(char c)
        {
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            // Any other character, even one that is not hex, is read as a decimal digit by its
            // offset from '0'.
            return c - '0';
        }
    }
}
