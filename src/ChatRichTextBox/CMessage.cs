/*
 * Describes one chat message for DataContract serialization: the text and its font face, colour,
 * flag and size are written under lower-case member names, and ConvertWPFFont turns the face and
 * size into a FontClass.
 */
using System.Runtime.Serialization;

namespace TelroNor.ChatRichTextBox
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, so the private fields are
    /// written and read through their properties.
    /// </summary>
    [DataContract]
    public class CMessage
    {
        // Fields
        private string _fontFace;
        private int _fontColor;
        private int _FontFlag;
        private string _Msg;
        private int _FontSize;

        // Properties
        [DataMember(Name = "fontface")]
        public string FontFace
        {
            get
            {
                return this._fontFace;
            }
            set
            {
                this._fontFace = value;
            }
        }
        [DataMember(Name = "fontcolor")]
        public int FontColor
        {
            get
            {
                return this._fontColor;
            }
            set
            {
                this._fontColor = value;
            }
        }
        [DataMember(Name = "fontflag")]
        public int FontFlag
        {
            get
            {
                return this._FontFlag;
            }
            set
            {
                this._FontFlag = value;
            }
        }
        [DataMember(Name = "msg")]
        public string Msg
        {
            get
            {
                return this._Msg;
            }
            set
            {
                this._Msg = value;
            }
        }
        [DataMember(Name = "fontsize")]
        public int FontSize
        {
            get
            {
                return this._FontSize;
            }
            set
            {
                this._FontSize = value;
            }
        }

        // Methods
        public FontClass ConvertWPFFont()
        {
            // Only the face and size are copied. The new FontClass keeps its own defaults for
            // colour, bold and italic, because FontColor here is an int while FontClass.FontColor
            // is a string, and FontFlag has nothing to map to.
            return new FontClass
            {
                FamilyName = this.FontFace,
                FontSize = this.FontSize
            };
        }
        /// <summary>
        /// These defaults apply only when code calls new. DataContractSerializer does not run
        /// constructors when it deserializes, so members missing from the input stay null or zero.
        /// The default size of 10 differs from the 13 that FontClass uses.
        /// </summary>
        public CMessage()
        {
            this._fontFace = "宋体";
            this._fontColor = 1;
            this._FontFlag = 1;
            this._FontSize = 10;
        }
    }
}
