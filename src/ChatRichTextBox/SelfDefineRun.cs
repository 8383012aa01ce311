using System;
using System.Windows.Media;
using System.Windows.Documents;

namespace TelroNor.ChatRichTextBox
{
    /// <summary>
    /// A Run of the chat box: either the header line of a message (name and current time, styled
    /// as RichTextBoxRealization.AddHeader styles a received header) or plain body text.
    /// </summary>
    public class SelfDefineRun : Run
    {
        /// <summary>
        /// time: the header line; other: body text.
        /// </summary>
        public enum SelfDefineRunType
        {
            time,
            other
        }

        /// <summary>
        /// Alignment of the paragraph the run goes into; the names are those of TextAlignment.
        /// </summary>
        public enum SelfDefineRunAlignment
        {
            Left
        }

        public SelfDefineRun(string text, SelfDefineRunType type)
        {
            if (type == SelfDefineRunType.time)
            {
                this.Text = text + " " + DateTime.Now.ToString();
                this.FontSize = 13;
                this.Foreground = Brushes.Green;
            }
            else
            {
                this.Text = text;
            }
        }
    }
}
