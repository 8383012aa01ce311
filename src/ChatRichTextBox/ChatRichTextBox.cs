/*
 * Turns a WPF RichTextBox into a chat box that can both take input and show messages. The
 * constructor merges a style dictionary and applies "ChatRichTextBoxStyle", and the TextDecoration
 * dependency property later switches between that style and a borderless one. Once the box is
 * loaded, an editable box gets its own Paste binding, which drops clipboard images in as image
 * controls at the caret and pastes text without its formatting. Every AppendText overload writes
 * into the document's last paragraph, which LastParagraph creates when there is none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace TelroNor.ChatRichTextBox
{
    public class ChatRichTextBox : RichTextBox // System.Windows.Controls.RichTextBox
    {
        /// <summary>
        /// Starts as true, so images paste until this is turned off; when it is false, a clipboard
        /// image is skipped and only text can still paste.
        /// </summary>
        private bool isPasteImage = true;

        public bool IsPasteImage
        {
            get { return isPasteImage; }
            set { isPasteImage = value; }
        }

        /// <summary>
        /// The default is false, and the callback runs only when the value changes, so the
        /// constructor's style stays until TextDecoration is first set to true.
        /// </summary>
        public static readonly DependencyProperty TextDecorationProperty =
            DependencyProperty.Register("TextDecoration", typeof(bool), typeof(ChatRichTextBox),
            new UIPropertyMetadata(false, new PropertyChangedCallback(TextDecorationPropertyChangedCallback)));

        public ChatRichTextBox()
        {
            ResourceDictionary dict = new ResourceDictionary();
            Uri uri = new Uri("TelroNor;component/ChatRichTextBox/ChatRichTextBoxStyle.xaml", UriKind.RelativeOrAbsolute);
            dict.Source = uri;
            this.Resources.MergedDictionaries.Add(dict);

            // The merged dictionary has to be added first, because FindResource searches this
            // element's resources, merged ones included, and throws if the key is not found.
            Style style = this.FindResource("ChatRichTextBoxStyle") as Style;
            this.Style = style;

            // Binding on Loaded rather than in the constructor means an IsReadOnly value set in
            // markup has already been applied when it is checked.
            this.Loaded += new RoutedEventHandler(ChatRichTextBox_Loaded);
        }

        private void ChatRichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The check happens only when the box loads, so changing IsReadOnly afterwards neither
            // adds nor removes the paste binding.
            if (!IsReadOnly)
            {
                //因为复制使用ctrl+c, 粘贴使用ctrl+v,所以不用管ApplicationCommands.Copy命令
                CommandBinding pasteBinding = new CommandBinding();
                pasteBinding.Command = ApplicationCommands.Paste;//这里只用到这个
                pasteBinding.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecute);
                pasteBinding.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
                CommandBindings.Add(pasteBinding);//加载自定义的命令
            }

            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        void cmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Images are tested first, so a clipboard that holds both an image and text inserts
            // the image and returns before the text branch.
            var isImage = Clipboard.ContainsImage();
            if (isImage && IsPasteImage)
            {
                var bmpImage = Clipboard.GetImage();
                var bitmap = ImageCovertHelper.ToBitmap(bmpImage);
                // The GUID, uppercased and stripped of hyphens, gives a fresh 32-character hex tag
                // to each pasted image.
                string tagValue = Guid.NewGuid().ToString().ToUpper().Replace("-", "");

                ImageExtendControl userImg = new ImageExtendControl();
                userImg.Stretch = Stretch.None;
                userImg.Tag = tagValue;
                userImg.Image = bitmap;
                userImg.ToolTip = ProtocolFactory.PictrueType.User;
                RichTextBoxRealization.ControlCaretPosition(this, userImg);
                Clipboard.SetImage(bmpImage);
                return;
            }

            // When the clipboard has neither an image that may be pasted nor non-empty text, the
            // command does nothing.
            var isText = Clipboard.ContainsText();
            if (isText)
            {
                var txtInfo = Clipboard.GetText();
                if (!string.IsNullOrEmpty(txtInfo))
                {
                    // Writing the plain string back replaces the clipboard's other formats, such
                    // as rich text, so the Paste call that follows inserts only text.
                    Clipboard.SetText(txtInfo);
                    Paste(); //自己处理command,否则粘贴带格式
                }
            }
        }

        void cmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always true, so Paste stays enabled even when the clipboard is empty or holds
            // something else; cmd_Executed then inserts nothing.
            e.CanExecute = true;
        }

        public bool TextDecoration
        {
            get { return (bool)GetValue(TextDecorationProperty); }
            set { SetValue(TextDecorationProperty, value); }
        }

        //绑定属性改变时候调用
        public static void TextDecorationPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A bool property's new value is a boxed bool, and the branch reads it back through
            // box.TextDecoration.
            if (e.NewValue != null)
            {
                ChatRichTextBox box = (ChatRichTextBox)d;
                if (box.TextDecoration)
                {
                    // True selects "NoBorderForRichTextBox" and false goes back to the
                    // constructor's style; each key is looked up from this box's resources upward.
                    Style style = box.FindResource("NoBorderForRichTextBox") as Style;
                    box.Style = style;
                }
                else
                {
                    Style style = box.FindResource("ChatRichTextBoxStyle") as Style;
                    box.Style = style;
                }
            } 
        }

        /// <summary>
        /// Appends the text of a message piece as a header or body run.
        /// </summary>
        public void AppendText(MessageContent content, SelfDefineRun.SelfDefineRunType runType, SelfDefineRun.SelfDefineRunAlignment alignment)
        {
            AppendText(content.messageContent.ToString(), runType, alignment);
        }

        /// <summary>
        /// Appends text as a header or body run to the last paragraph; "\r\n" ends that paragraph
        /// and starts the next one.
        /// </summary>
        public void AppendText(string text, SelfDefineRun.SelfDefineRunType runType, SelfDefineRun.SelfDefineRunAlignment alignment)
        {
            Paragraph para = LastParagraph();
            // Enum.Parse matches by member name, so every alignment name must also be a
            // TextAlignment name, or an ArgumentException is thrown. For "\r\n" the alignment goes
            // on the paragraph being closed, not on the new one.
            para.TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), alignment.ToString());
            // Only an exact "\r\n" starts a paragraph; text that merely contains it is added whole
            // as a single run.
            if (text == "\r\n")
            {
                Document.Blocks.Add(new Paragraph());
                return;
            }
            para.Inlines.Add(new SelfDefineRun(text, runType));
        }

        /// <summary>
        /// As above; spacing is the room, in pixels, left below the paragraph the text ends.
        /// </summary>
        public void AppendText(string text, SelfDefineRun.SelfDefineRunType runType, SelfDefineRun.SelfDefineRunAlignment alignment, int spacing)
        {
            // The paragraph is captured before the call because "\r\n" appends a new one; with
            // spacing 10, the paragraph just closed gets the 10-pixel bottom margin.
            Paragraph para = LastParagraph();
            AppendText(text, runType, alignment);
            // This replaces the whole margin, so any earlier left, top or right margin on the
            // paragraph is reset to 0.
            para.Margin = new Thickness(0, 0, 0, spacing);
        }

        /// <summary>
        /// Appends one piece of a received message to the last paragraph: text in its own font,
        /// with emoticons, or a base64 image.
        /// </summary>
        public void AppendText(MessageContent content)
        {
            Paragraph para = LastParagraph();
            // Only Image pieces go the image route; every other message type is treated as text in
            // the piece's fontClass.
            if (content.msgType == MessageType.Image)
            {
                RichTextBoxRealization.AddUserImageEx(para, content.messageContent.ToString());
            }
            else
            {
                RichTextBoxRealization.AppendMsgRichTextBox(para, content.fontClass, content.messageContent.ToString());
            }
        }

        private Paragraph LastParagraph()
        {
            // LastBlock is null for an empty document, and the cast yields null when the last
            // block is not a Paragraph, such as a list or table; both cases get a new paragraph
            // appended.
            Paragraph para = Document.Blocks.LastBlock as Paragraph;
            if (para == null)
            {
                para = new Paragraph();
                Document.Blocks.Add(para);
            }
            return para;
        }
    }
}
