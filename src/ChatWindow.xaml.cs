/*
 * Runs one friend's private chat, with the friend fixed by the constructor as the window's title
 * and key. On Loaded the window registers under the friend's UserID, shows the stored unread
 * messages from that friend and marks them read. Send turns the typed rich text into a
 * SendUserMessage, sends it over the shared socket and echoes it into the history box. Closed
 * removes the registration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using TelroNor.ChatRichTextBox;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// ChatWindow.xaml 的交互逻辑: one private chat per friend, registered in
    /// PublicProperty.UserChatWindows under the friend's UserID while it is open.
    /// </summary>
    public partial class ChatWindow : MetroWindow
    {
        //聊天好友
        UserFriend uf;

        public ChatWindow(UserFriend uf)
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            this.uf = uf;
            this.Title = uf.ToUser.NickName;
            // This is the time the window was opened, to the minute, not the time of any message.
            this.txtTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            this.Loaded += ChatWindow_Loaded;
            this.Closed += ChatWindow_Closed;
        }

        private void ChatWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.UserChatWindows.Add(uf.ToUser.UserID, this);
            // Messages that came while no chat with this friend was open are shown now and
            // marked read.
            foreach (var sum in DBOperation.GetNotReaderMessages(uf.ToUser.UserID))
            {
                // Each stored message keeps its content as JSON of a MessageContent list; it is
                // shown under a green header with its stored SendDateTime, not the current time.
                RichTextBoxRealization.AppendRecvRichTextBoxEx(txt, uf.ToUser.NickName, sum.FromUserID,
                    JsonConvert.DeserializeObject<List<MessageContent>>(sum.MessageContent), ShowTime.Server, HeaderColor.Green, sum.SendDateTime);
            }
            DBOperation.UpdateMessage(uf.ToUser.UserID, true);
        }

        private void ChatWindow_Closed(object sender, EventArgs e)
        {
            PublicProperty.UserChatWindows.Remove(uf.ToUser.UserID);
        }

        //发送消息
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Returns early when the send document has no logical children, so an empty document
            // sends nothing.
            if (!LogicalTreeHelper.GetChildren(rtbMessageSend.Document).GetEnumerator().MoveNext())
                return;
            // The echoed header uses the nickname, or the user name when the nickname is blank.
            string name = string.IsNullOrWhiteSpace(OAuthUserInfo.MyUser.NickName) ? OAuthUserInfo.MyUser.UserName : OAuthUserInfo.MyUser.NickName;
            SendUserMessage sum = new SendUserMessage();
            // A fresh Guid gives every message its own ID.
            sum.ID = Guid.NewGuid().ToString();
            sum.FromUserID = OAuthUserInfo.MyUser.UserID;
            sum.ToUserID = uf.ToUser.UserID;
            sum.MessageContent = RichTextBoxRealization.GetSendMessageContent(rtbMessageSend, OAuthUserInfo.MyUser.UserID, AppCommon.Font, HeaderColor.Blue);
            // Local time, to the second.
            sum.SendDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            sum.MessageType = MessageTypeStatus.Normal;

            var cmd = MyClientSocket.CreateCommand(UserCommand.发送单独信息, sum);
            MyClientSocket.ws.Send(cmd, 0, cmd.Length);

            //窗口显示信息
            RichTextBoxRealization.AddToMySelf(rtbMessageSend, name, txt, AppCommon.Font, OAuthUserInfo.MyUser.UserID, HeaderColor.Blue);
        }
    }
}
