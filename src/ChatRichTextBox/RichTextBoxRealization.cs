/*
 * Moves chat content between WPF RichTextBox controls and the program's message formats. The send
 * side walks a box's paragraphs and inlines to build a protocol string or a JSON list of
 * MessageContent, or echoes them into the receive box. The receive side parses text with emoticon
 * and image markers, or a MessageContent list, into a Paragraph. Each received or echoed message
 * goes through AppendMessage, which either adds it to the sender's last List block or writes a
 * header and a new List. The static LoadingImgList, filled by AddToMySelf, is what
 * ReplaceReceiveRichTextBoxImage updates.
 */
#region NameSpace
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Drawing;
using System.IO;
using TelroNor.ChatRichTextBox;
using TelroNor.Other;
using System.Collections;
using System.Diagnostics;
using System.Windows.Input;
using Newtonsoft.Json;

#endregion

namespace TelroNor.ChatRichTextBox
{
    public static class RichTextBoxRealization
    {
        #region Const  Definition
        public static string FacePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "emot");
        /// <summary>
        /// Pack-relative folder of embedded emoticon PNGs; AddEmoticon appends the emoticon name
        /// and ".png" to it.
        /// </summary>
        public static string syscomponent = "/TelroNor;component/ChatRichTextBox/emot/";
        /// <summary>
        /// Holds the echoed images that ReplaceReceiveRichTextBoxImage later swaps. It is static,
        /// so it is shared across every RichTextBox these methods touch.
        /// </summary>
        private static List<ImageExtendControl> LoadingImgList = new List<ImageExtendControl>();
        #endregion

        #region RichTextBox  operate

        /// <summary>/// 获取RichTextBox中内容 ///</summary>
        /// <param name="_rtb">RichTextBox实例</param>
        /// <returns>得到结果字符串</returns>
        public static string RichTextBoxToString(System.Windows.Controls.RichTextBox _rtb)
        {
            string resualtMes = ""; ;
            IEnumerable paragraphCollection = LogicalTreeHelper.GetChildren(_rtb.Document);
            string EnterCode = ProtocolFactory.EnterCode;

            // Only Paragraph blocks are read, and other block types such as List are skipped. Each
            // Run adds its text, each ImageExtendControl adds its picture protocol, and each
            // LineBreak and each paragraph end adds EnterCode.
            foreach (Paragraph child in paragraphCollection.OfType<Paragraph>())
            {
                foreach (var inline in child.Inlines)
                {
                    if (inline is Run)
                    {
                        Run run = inline as Run;
                        resualtMes += run.Text;
                    }
                    else if (inline is InlineUIContainer)
                    {
                        InlineUIContainer InlineUI = inline as InlineUIContainer;
                        if (InlineUI.Child is ImageExtendControl)
                        {
                            ImageExtendControl _ImgEx = InlineUI.Child as ImageExtendControl;
                            resualtMes += ProtocolFactory.GetPictireProtocol(_ImgEx);
                        }
                    }
                    else if (inline is LineBreak)
                    {
                        resualtMes += EnterCode;
                    }
                }
                resualtMes += EnterCode;
            }

            //没输入消息的时候"\r\n"
            if (EnterCode.Length > 0)
            {
                // Cuts from the last EnterCode onward, which drops the one added after the final
                // paragraph. For paragraphs "a" and "b", the text "a"+E+"b"+E becomes "a"+E+"b".
                // When the last EnterCode sits at index 0 nothing is cut, so an empty box stays as
                // exactly EnterCode and is emptied by the comparison below.
                int n = resualtMes.LastIndexOf(EnterCode);
                if (n > 0)
                {
                    resualtMes = resualtMes.Substring(0, n);
                }

                int result = string.Compare(resualtMes, EnterCode);
                if (result == 0)
                {
                    resualtMes = "";
                }
            }

            return resualtMes;
        }

        /// <summary>/// 添加接受到的消息内容到textBox ///</summary>
        /// <param name="_rtbRecv">RichTextBox</param>
        /// <param name="font">字体信息</param>
        /// <param name="ShowName">发送人</param>
        /// <param name="FromUID">发送人ID</param>
        /// <param name="MessageContent">消息内容</param>
        /// <param name="hColor">颜色</param>
        public static void AppendRecvRichTextBox(System.Windows.Controls.RichTextBox _rtbRecv, FontClass font, string ShowName, string FromUID, string MessageContent, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Green, string time = null)
        {
            // Here the content is parsed for emoticon markers only, not for image markers.
            Paragraph paraEnd = new Paragraph();
            AppendMsgRichTextBox(paraEnd, font, MessageContent);

            // No time is passed, so AppendMessage never joins this message to the previous List
            // and always writes a new header stamped with the current time.
            List list = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, paraEnd, ShowTime.Current);

            // A null result means the paragraph was already added to an existing List.
            if (list != null)
            {
                _rtbRecv.Document.Blocks.Add(list);
            }

            _rtbRecv.ScrollToEnd();
        }

        /// <summary>
        /// Adds para to the receive box. If the last block is a List whose Tag is "UID,time" for
        /// the same FromUID, and the new time is under one minute later, para becomes another
        /// ListItem in that List and null is returned. Otherwise a header paragraph is added to the
        /// document at once, and a new List holding para is returned for the caller to add, so the
        /// header lands above it. For example, a message 40 seconds after the previous one from the
        /// same UID joins its List, while one 70 seconds later starts a new header.
        /// </summary>
        private static List AppendMessage(System.Windows.Controls.RichTextBox _rtbRecv, string FromUID, string ShowName, HeaderColor hColor, Paragraph para, ShowTime TypeTime = ShowTime.Current, string time = null)
        {
            bool sameLogMes = false;    //如果是相同的人发送，则保存在同一个消息框内
            var lastBlock = _rtbRecv.Document.Blocks.LastBlock as List;
            if (lastBlock != null)
            {
                // Every List in the box needs a Tag here, since it is read with ToString; the
                // Lists AppendMessage creates always get one.
                var tag = lastBlock.Tag.ToString();
                var tagContent = tag.Split(',');
                // A Tag written without a time splits into one part, so no later message can join
                // it. Grouping also needs the caller to pass a time.
                if (tagContent.Length == 2 && tagContent[0] == FromUID.ToString() && time != null)
                {             
                    // Both strings go through DateTime.Parse, so the time stored in the Tag must
                    // be in a form it accepts.
                    if ((DateTime.Parse(time) - DateTime.Parse(tagContent[1])).TotalMinutes < 1)
                    {
                        sameLogMes = true;
                    }
                }
            }

            if (sameLogMes)
            {
                lastBlock.MarkerStyle = TextMarkerStyle.None;
                var newMessage = new ListItem();
                newMessage.Blocks.Add(para);
                lastBlock.ListItems.Add(newMessage);
                if (time != null)
                {
                    time = "," + time;
                }
                else
                {
                    time = "";
                }
                // The Tag takes the newest time, so each message is compared with the one just
                // before it, and a chat whose gaps stay under a minute keeps growing one List.
                lastBlock.Tag = FromUID + time;
            }
            else
            {
                _rtbRecv.Document.Blocks.Add(RichTextBoxRealization.AddHeader(ShowName, hColor, TypeTime, time));

                //文本行
                var li = new ListItem(); //ListItem必须添加进List中
                var list = new List(li); //List必须添加进FlowDocument中
                if (time != null)
                {
                    //添加"," 这样UID能被分割出来
                    time = "," + time;
                }
                else
                {
                    time = "";
                }
                list.Tag = FromUID + time;   //记录UID和发送时间

                list.Margin = new Thickness(20, 0, 0, 0);  //缩进20,markoffset:MarkeroOffset + padding
                list.MarkerOffset = 10;  //markoffset:MarkeroOffset + padding
                list.MarkerStyle = TextMarkerStyle.None;  // 不添加多余符号

                li.Blocks.Add(para);

                return list;
            }

            return null;
        }

        public static void AppendRecvRichTextBox(System.Windows.Controls.RichTextBox _rtbRecv, FontClass font, string ShowName, string FromUID, string MessageContent, Dictionary<string, string> listBmpObj, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Blue, string time = null)
        {
            Paragraph paraEnd = new Paragraph();
            string sMsg = MessageContent;

            // Splits the message at each image marker pair. Text before the pair goes through
            // emoticon parsing, and the key between the markers names an entry in listBmpObj.
            while (true)
            {
                int nLeft = sMsg.IndexOf(ProtocolFactory.bmpLeft);
                // The right marker is searched for starting at the left one, and Math.Max keeps
                // the start index non-negative when no left marker exists. The loop ends as soon
                // as either marker is missing.
                int nRight = sMsg.IndexOf(ProtocolFactory.bmpRight, Math.Max(nLeft, 0));
                if (nLeft < 0 || nRight < 0)
                {
                    break;
                }
                string textBefore = sMsg.Substring(0, nLeft);
                nLeft += ProtocolFactory.bmpLeft.Length;
                string imageKey = sMsg.Substring(nLeft, nRight - nLeft);

                if (!string.IsNullOrEmpty(textBefore))
                {
                    AppendMsgRichTextBox(paraEnd, font, textBefore);
                }
                AddUserImage(paraEnd, imageKey, listBmpObj);
                nRight += ProtocolFactory.bmpRight.Length;
                sMsg = sMsg.Substring(nRight);
            }

            // What remains after the last image goes to TextRun, which strips stray right markers
            // but does not turn emoticon markers into images.
            TextRun(sMsg, font, paraEnd);

            // As in the other overload, no time is forwarded, so this message always starts a new
            // header.
            List list = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, paraEnd, ShowTime.Current);

            if (list != null)
            {
                _rtbRecv.Document.Blocks.Add(list);
            }

            _rtbRecv.ScrollToEnd();
        }


        /// <summary>
        /// Extension method that renders a deserialized MessageContent list. Text items go through
        /// emoticon parsing with each item's own font, and Image items are decoded from
        /// messageContent as base64.
        /// </summary>
        public static void AppendRecvRichTextBoxEx(this System.Windows.Controls.RichTextBox _rtbRecv, string ShowName, string FromUID, List<MessageContent> MessageContent, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Blue, string time = null)
        {
            Paragraph paraEnd = new Paragraph();

            //删除后面多余的\n
            foreach (var message in MessageContent)
            {
                if (message.msgType == MessageType.Text)
                {
                    AppendMsgRichTextBox(paraEnd, message.fontClass, message.messageContent.ToString());
                }
                else if (message.msgType == MessageType.Image)
                {
                    AddUserImageEx(paraEnd, message.messageContent.ToString());
                }
            }


            // Drops the final inline, which for a list built by GetSendMessageContent is the
            // EnterCode added after the last paragraph.
            paraEnd.Inlines.Remove(paraEnd.Inlines.LastInline);
            // ShowTime.Server makes the header show the given time, and passing that time lets the
            // message join the sender's List when it arrives within a minute.
            List list = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, paraEnd, ShowTime.Server, time);

            if (list != null)
            {
                _rtbRecv.Document.Blocks.Add(list);
            }

            _rtbRecv.ScrollToEnd();
        }

        /// <summary>/// 添加消息内容的格式: 表情/字体格式  ///</summary>
        /// <param name="para">Paragraph实例</param>
        /// <param name="font">字体格式</param>
        /// <param name="MessageContent">消息主题内容</param>
        internal static void AppendMsgRichTextBox(Paragraph para, FontClass font, string MessageContent)
        {
            string tempMes = string.Copy(MessageContent);

            while (true)
            {
                int nLeft = tempMes.IndexOf(ProtocolFactory.EmoticonLeft);
                if (nLeft < 0)
                {
                    break;
                }

                // The +1 moves the end just past the first character of EmoticonRight and turns a
                // not-found -1 into 0, which stops the loop. An unmatched left marker is then kept
                // as plain text.
                int nRight = tempMes.IndexOf(ProtocolFactory.EmoticonRight, nLeft) + 1;
                if (nRight == 0)
                {
                    break;
                }
                string textBefore = tempMes.Substring(0, nLeft);
                // The emoticon substring keeps both markers; AddEmoticon strips them and falls
                // back to this text when no image exists.
                string emoticon = tempMes.Substring(nLeft, nRight - nLeft);

                TextRun(textBefore, font, para);
                AddEmoticon(para, emoticon);

                tempMes = tempMes.Substring(nRight);
            }

            TextRun(tempMes, font, para);
        }

        /// <summary>/// 发送消息时，添加时间到消息框  ///</summary>
        /// <param name="ShowName">自定义名字</param>
        /// <param name="hColor">颜色</param>
        /// <returns>返回一个Paragraph</returns>
        public static Paragraph AddHeader(string ShowName, HeaderColor hColor = HeaderColor.Blue, ShowTime TypeTime = ShowTime.Current, string time = null)
        {
            Paragraph paraEnd = new Paragraph();
            Run r = new Run();
            r.FontSize = 13;

            // ShowTime.Current stamps the local clock in the current culture's default format,
            // while any other value shows the caller's time string as given.
            if (TypeTime == ShowTime.Current)
            {
                r.Text = ShowName + " " + DateTime.Now.ToString();
            }
            else
            {
                r.Text = ShowName + " " + time;
            }

            // Any colour other than Green gives blue.
            if (hColor == HeaderColor.Green)
            {
                r.Foreground = System.Windows.Media.Brushes.Green;
            }
            else
            {
                r.Foreground = System.Windows.Media.Brushes.Blue;
            }

            paraEnd.Inlines.Add(r);
            return paraEnd;
        }

        #endregion

        #region Img operate

        /// <summary>/// 添加表情 ///</summary>
        /// <param name="para">Paragraph实例</param>
        /// <param name="Emoticon">表情名</param>
        public static void AddEmoticon(Paragraph para, string Emoticon)
        {
            // Removes every occurrence of both markers, not just the outer ones.
            string emoticonName = Emoticon.Replace(ProtocolFactory.EmoticonLeft, "").Replace(ProtocolFactory.EmoticonRight, "");

            ImageExtendControl imgEx = new ImageExtendControl();
            imgEx.Stretch = Stretch.None;
            imgEx.Visibility = Visibility.Visible;

            string filePath = syscomponent + emoticonName + ".png";
            try
            {
                // A name with no embedded PNG makes the resource lookup throw IOException, and the
                // emoticon then stays as its marker text.
                Stream sr = Application.GetResourceStream(new Uri(filePath, UriKind.Relative)).Stream;
                Bitmap bmp = new Bitmap(sr);

                imgEx.Image = bmp;
                // Emoticons get a ToolTip but no Tag, so GetSendMessageContent and AddToMySelf,
                // which need both, leave them out.
                imgEx.ToolTip = ProtocolFactory.PictrueType.System.ToString();
                para.Inlines.Add(imgEx);
            }
            catch (System.IO.IOException)
            {
                para.Inlines.Add(Emoticon);
            }
        }

        /// <summary>/// 添加客户头像 ///</summary>
        /// <param name="para">Paragraph实例</param>
        /// <param name="key">倍增索引</param>
        public static void AddUserImage(Paragraph para, string key, Dictionary<string, string> listBmp)
        {
            ImageExtendControl imgEx = new ImageExtendControl();
            imgEx.Stretch = Stretch.None;
            imgEx.Visibility = Visibility.Visible;

            // The key must exist in listBmp, or the indexer throws KeyNotFoundException; the value
            // is base64 image data.
            string str = listBmp[key];

            byte[] by = Convert.FromBase64String(str);
            // The file name is the key's last path segment plus ".bmp".
            string filePath = Path.GetFileName(key) + ".bmp";
            OperateImage.WriteToFile(by, filePath);

            Bitmap bmp = OperateImage.MSBytesToBmp(by);
            imgEx.Image = bmp;
            // Setting both Tag and ToolTip is what GetSendMessageContent and AddToMySelf test for
            // when they pick up images.
            imgEx.Tag = key;
            imgEx.ToolTip = ProtocolFactory.PictrueType.User.ToString();    //标记类型
            para.Inlines.Add(imgEx);
        }

        public static void AddUserImageEx(Paragraph para, string Base64String)
        {
            ImageExtendControl imgEx = new ImageExtendControl();
            imgEx.Stretch = Stretch.None;
            imgEx.Visibility = Visibility.Visible;

            byte[] by = Convert.FromBase64String(Base64String);
            Bitmap bmp = OperateImage.MSBytesToBmp(by);
            // Unlike AddUserImage, no Tag is set here and nothing is written to disk.
            imgEx.Image = bmp;
            imgEx.ToolTip = ProtocolFactory.PictrueType.User.ToString();    //标记类型
            para.Inlines.Add(imgEx);
        }

        #endregion

        #region 文本

        /// <summary>/// 去除文本消息后的多余标记  ///</summary>
        /// <param name="content"></param>
        /// <param name="_FontClass"></param>
        /// <param name="_para"></param>
        public static void TextRun(string content, FontClass _FontClass, Paragraph _para)
        {
            // Removes every right image marker so leftovers from marker splitting do not show.
            // Text that is empty after this adds nothing.
            content = content.Replace(ProtocolFactory.bmpRight, "");
            if (!string.IsNullOrEmpty(content))
            {
                HyperLinkText.SetHyperText(content, _para, _FontClass);
            }
        }

        #endregion

        #region  发送消息

        /// <summary>/// 将消息内容保存为protocol协议返回 ///</summary>
        /// <param name="_rtbSend"></param>
        /// <param name="FromUID"></param>
        /// <param name="_FontClass"></param>
        /// <returns></returns>
        /// <remarks>转换返回消息内容后还没判断唯一性，因为返回JSON字符串</remarks>
        public static string GetSendMessageContent(System.Windows.Controls.RichTextBox _rtbSend, string FromUID, FontClass _FontClass, HeaderColor hColor = HeaderColor.Blue)
        {
            IEnumerable paragraphCollection = LogicalTreeHelper.GetChildren(_rtbSend.Document);

            List<MessageContent> messageContentList = new List<MessageContent>();

            // Each paragraph yields Text items for its Runs, Image items for images carrying both
            // Tag and ToolTip, and EnterCode Text items for each LineBreak. Another EnterCode
            // follows every paragraph, including the last, and AppendRecvRichTextBoxEx later drops
            // that final one. Every item gets the same _FontClass.
            foreach (Paragraph child in paragraphCollection.OfType<Paragraph>())
            {
                foreach (var inline in child.Inlines)
                {
                    if (inline is Run)
                    {
                        Run run = inline as Run;

                        messageContentList.Add(
                            new MessageContent
                            {
                                fontClass = _FontClass,
                                messageContent = run.Text,
                                msgType = MessageType.Text
                            });
                    }
                    else if (inline is InlineUIContainer)
                    {
                        InlineUIContainer InlineUI = inline as InlineUIContainer;
                        if (InlineUI.Child is ImageExtendControl)
                        {
                            ImageExtendControl _ImgEx = InlineUI.Child as ImageExtendControl;
                            if (_ImgEx.Tag != null && _ImgEx.ToolTip != null)
                            {
                                messageContentList.Add(
                                    new MessageContent
                                    {
                                        fontClass = _FontClass,
                                        messageContent = ImageHelper.ImageToBytes(_ImgEx.Image),
                                        msgType = MessageType.Image
                                    });
                            }
                        }
                    }
                    else if (inline is LineBreak)
                    {
                        messageContentList.Add(
                                    new MessageContent
                                    {
                                        fontClass = _FontClass,
                                        messageContent = ProtocolFactory.EnterCode,
                                        msgType = MessageType.Text
                                    });
                    }
                }
                messageContentList.Add(
                                     new MessageContent
                                     {
                                         fontClass = _FontClass,
                                         messageContent = ProtocolFactory.EnterCode,
                                         msgType = MessageType.Text
                                     });
            }
            return JsonConvert.SerializeObject(messageContentList);
        }

        public static void AddToMySelf(System.Windows.Controls.RichTextBox _rtbSend, string showName, System.Windows.Controls.RichTextBox _rtbReceive, FontClass _FontClass, string FromUID, HeaderColor hColor = HeaderColor.Blue)
        {
            // Echoes the send box into the receive box as the user's own message, then empties the
            // send box. Text goes through HyperLinkText, tagged images are copied into new
            // controls sharing the same Image, and line breaks and paragraph ends become EnterCode
            // text.
            Paragraph newPara = new Paragraph();

            IEnumerable paragraphCollection = LogicalTreeHelper.GetChildren(_rtbSend.Document);

            foreach (Paragraph child in paragraphCollection.OfType<Paragraph>())
            {
                foreach (var inline in child.Inlines)
                {
                    if (inline is Run)
                    {
                        Run run = inline as Run;
                        HyperLinkText.SetHyperText(run.Text, newPara, _FontClass);
                    }
                    else if (inline is InlineUIContainer)
                    {
                        InlineUIContainer InlineUI = inline as InlineUIContainer;
                        if (InlineUI.Child is ImageExtendControl)
                        {
                            ImageExtendControl _ImgEx = InlineUI.Child as ImageExtendControl;
                            if (_ImgEx.Tag != null && _ImgEx.ToolTip != null)
                            {
                                ImageExtendControl _ImgExNew = new ImageExtendControl();
                                _ImgExNew.Stretch = Stretch.None;
                                _ImgExNew.Image = _ImgEx.Image;

                                // Registered so that ReplaceReceiveRichTextBoxImage can later
                                // replace this echoed copy's picture.
                                LoadingImgList.Add(_ImgExNew);
                                newPara.Inlines.Add(_ImgExNew);
                            }
                        }
                    }
                    else if (inline is LineBreak)
                    {
                        newPara.Inlines.Add(ProtocolFactory.EnterCode);
                    }
                }
                newPara.Inlines.Add(ProtocolFactory.EnterCode);
            }

            //去除末尾的"\n"
            newPara.Inlines.Remove(newPara.Inlines.LastInline);

            // The formatted stamp is both shown in the header and stored in the List Tag for the
            // one-minute grouping.
            List list = AppendMessage(_rtbReceive, FromUID, showName, hColor, newPara, ShowTime.Server, DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss"));

            if (list != null)
            {
                _rtbReceive.Document.Blocks.Add(list);
            }
            _rtbReceive.ScrollToEnd();
            // The send box is cleared only after the echo is built, because the loop above reads
            // its blocks.
            _rtbSend.Document.Blocks.Clear();
            _rtbSend.ScrollToHome();
        }

        /// <summary>/// （自己的头像）将自己的信息添加到消息框  ///</summary>
        /// <param name="_rtbReceive"></param>
        /// <param name="msg"></param>
        public static void AddToMySelf(System.Windows.Controls.RichTextBox _rtbReceive, string msg)
        {
            // Adds a gray 13-point line straight to the document, with no header and outside any
            // List. This also ends grouping, since the next message finds a Paragraph as the last
            // block and starts a new header.
            Paragraph newPara = new Paragraph();
            Run r = new Run();
            r.FontSize = 13;

            r.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            r.Text = msg;
            newPara.Inlines.Add(r);

            _rtbReceive.Document.Blocks.Add(newPara);
            _rtbReceive.ScrollToEnd();
        }

        public static void ReplaceReceiveRichTextBoxImage(System.Windows.Controls.RichTextBox _rtb)
        {
            foreach (var image in LoadingImgList)
            {
                // Each echoed image collected so far, in any box, gets the bitmap opened from
                // "loading.gif".
                image.Image = OperateImage.OpenFileToBitmap("loading.gif");
            }
        }

        private static void rPath_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>/// 暂时保留 ///</summary>
        private static void rFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a Run whose Tag holds a file path. An existing file is started
            // through the shell; otherwise a message box is shown.
            Run r = sender as Run;
            string strPath = r.Tag.ToString();

            if (File.Exists(strPath))
            {
                System.Diagnostics.Process.Start(strPath);
            }
            else
            {
                MessageBox.Show("文件被移走或删除！");
            }
        }

        #endregion

        public static void ControlCaretPosition(System.Windows.Controls.RichTextBox rtb, ImageExtendControl _ImgEx)
        {
            TextSelection selText = rtb.Selection;
            selText.Text = "";      //清除原来选定字符(此行代码不可省略)

            // Inserting the InlineUIContainer at the caret places the image there, and moving the
            // caret to its end makes further typing follow the image.
            TextPointer myTextPointer = rtb.CaretPosition;
            InlineUIContainer myInlineUI = new InlineUIContainer(_ImgEx, myTextPointer);

            TextPointer myTextPointerNew = myInlineUI.ElementEnd;
            rtb.CaretPosition = myTextPointerNew;   //设置插入点位置
        }

        public static void TestCopyFromRichTextBox(System.Windows.Controls.RichTextBox _rtbSend)
        {
            IEnumerable paragraphCollection = LogicalTreeHelper.GetChildren(_rtbSend.Document);

            foreach (var child in paragraphCollection)
            {

            }

            {
                BlockCollection blocks = _rtbSend.Document.Blocks;
                {
                    foreach (var block in blocks)
                    {
                    }
                }
            }
        }
    }
}
