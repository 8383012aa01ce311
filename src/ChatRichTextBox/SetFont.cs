/*
 * Applies a FontClass's size, family, bold, italic and underline settings to a WPF Run, and in the
 * extended variant its colour too. Both methods change and return the same Run they were given.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TelroNor.ChatRichTextBox
{
    class SetFont
    {
        /// <summary>
        ///设置Run样式
        /// </summary>
        public static Run SetRunFont(Run r, FontClass _FontClass)
        {
            // A null FontClass leaves the Run untouched.
            if (_FontClass != null)
            {
                r.FontSize = _FontClass.FontSize;
                r.FontFamily = new FontFamily(_FontClass.FamilyName);
                // Bold and Italic hold the names IsBold and IsItalic write ("Bold", "Italic" or
                // "Regular"); underline is a real bool.
                if (_FontClass.Bold == "Bold")
                {
                    // Weight, style and underline are only switched on, never reset, so a Run that
                    // is already bold stays bold.
                    r.FontWeight = FontWeights.Bold;
                }
                if (_FontClass.Italic == "Italic")
                {
                    r.FontStyle = FontStyles.Italic;
                }
                if (_FontClass.IsUnderline)
                {
                    r.TextDecorations = TextDecorations.Underline;
                }
            }
            return r;
        }

        /// <summary>
        ///设置Run样式
        /// </summary>
        public static Run SetRunFontEx(Run r, FontClass _FontClass)
        {
            // Reuses SetRunFont, then sets Foreground from FontColor through
            // ColorConvert.ParseAbgrColorEx.
            Run tr = SetRunFont(r, _FontClass);
            if (_FontClass != null)
            {
                tr.Foreground = new SolidColorBrush(ColorConvert.ParseAbgrColorEx(_FontClass.FontColor));
            }
            return tr;
        }

    }
}
