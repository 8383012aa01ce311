/*
 * Pairs a chat item's payload with its font and a MessageType tag. The payload is typed object, so
 * its actual type is up to the caller, with msgType kept alongside it. No property raises change
 * notification, and the constructor leaves the font and content null and msgType at the enum's
 * zero value.
 */
namespace TelroNor.ChatRichTextBox
{
    public class MessageContent
    {
        // Fields
        private TelroNor.ChatRichTextBox.FontClass _fontClass;
        private object _messageContent;
        private MessageType _msgType;

        // Properties
        public TelroNor.ChatRichTextBox.FontClass fontClass
        {
            get
            {
                return this._fontClass;
            }
            set
            {
                this._fontClass = value;
            }
        }
        public object messageContent
        {
            get
            {
                return this._messageContent;
            }
            set
            {
                this._messageContent = value;
            }
        }
        public MessageType msgType
        {
            get
            {
                return this._msgType;
            }
            set
            {
                this._msgType = value;
            }
        }

        // Methods
        public MessageContent()
        {
        }
    }
}
