/*
 * Builds command frames for the chat server and sends them over the shared TcpCore connection, and
 * applies the server's replies to the static OAuthUserInfo collections and to whichever WPF window
 * is showing. Each send method serializes one object with NetPublicFuncation.Proto_ObjectToBytes
 * and puts a TransHeader in front of it, converted to bytes by PropertysConvert.StructToBytes.
 * Some methods also append raw bytes, such as an image or a message body, before calling Send
 * once. Receive handlers take the payload bytes, deserialize them with Proto_BytesToObject and
 * update the shared lists. Handlers that touch a window first check its Dispatcher; when called
 * off its thread they run themselves again through Dispatcher.Invoke with the same bytes, so
 * control changes happen on that window's thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelroNor.OAuth;
using TelroNor.CustomControl;
using TelroNor.Log;
using System.Data.SQLite;
using MahApps.Metro.Controls;
using TelroNor.Net;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TelroNor.ChatRichTextBox;
using TransCommand;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        #region 往服务器发相应消息
        #region 个人设置相关
        /// <summary>
        /// 往服务器发送回话窗口背景图片
        /// </summary>
        public static void MessageProcess_Code_SinglePictrue()
        {
            // Sends the current friend's chat background. The picture's file path travels inside
            // the serialized SingleChatPicture, and the picture itself follows as raw image bytes.
            // Only SocketException is caught and logged.
            try
            {
                // ImgFile is read from the current friend's chat settings, so CurrentFriend and
                // its friend_Info.chat_Info must be set before this call.
                string ImgFile = OAuthUserInfo.CurrentFriend.friend_Info.chat_Info.PictrueFile;
                // The bitmap is loaded from the chosen file's full path, which also goes into
                // PictrueFile.
                string ImgName = System.IO.Path.GetFullPath(ImgFile);
                // BeginInit and EndInit bracket the UriSource assignment; the bitmap loads only
                // when EndInit runs, so its properties must be set in between.
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();

                // If the file cannot be read, EndInit throws a non-socket exception that the catch
                // below does not handle.
                bi.UriSource = new Uri(ImgName, UriKind.Absolute);
                bi.EndInit();
                // The WPF bitmap is converted to a System.Drawing image so
                // ImageHelper.ImageToBytes can encode it; these bytes become the trailing part of
                // the frame.
                System.Drawing.Image image = TelroNor.ChatRichTextBox.ImageCovertHelper.ToBitmap(bi);
                Byte[] User_ByteSingleChatPicture = TelroNor.Other.ImageHelper.ImageToBytes(image);

                TransCommand.SingleChatPicture m_SingleMessage = new TransCommand.SingleChatPicture();
                // The sender and receiver IDs come from the logged-in user and from the friend
                // whose window is current, not from any parameter.
                m_SingleMessage.FromUserID = OAuthUserInfo.LocalUser.UserID;
                m_SingleMessage.ToUserID = OAuthUserInfo.CurrentFriend.ToUser.UserID;
                m_SingleMessage.PictrueFile = ImgFile;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.SingleChatPicture>(m_SingleMessage);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_SinglePictrue;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                // The header Length covers the 16 header bytes and the serialized object only, not
                // the image bytes appended after them. Example: a 40-byte object and a 1000-byte
                // image give Length 56, while the frame sent is 1056 bytes long.
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                // The frame holds the header at offset 0, the object at offset 16 and the image at
                // offset 16 + ObjData.Length. With the example above, the object fills bytes 16 to
                // 55 and the image fills bytes 56 to 1055.
                byte[] nullData = new byte[User_ByteSingleChatPicture.Length + 16 + ObjData.Length];
                // Only the first 16 bytes of CmdData are copied, so the header struct must convert
                // to at least 16 bytes or BlockCopy throws ArgumentException.
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteSingleChatPicture, 0, nullData, 16 + ObjData.Length, User_ByteSingleChatPicture.Length);
                // Send is called once with the whole frame; nothing here waits for or reads a
                // reply.
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                // The full exception text, including the stack trace, is written to the log file
                // and the method returns normally, so the caller is not told that the send failed.
                LogDocumentService.WriteFile(k.ToString());
            }
        }

        /// <summary>
        /// 往服务器发送群聊窗口背景图片
        /// </summary>
        public static void MessageProcess_Code_GroupPictrue()
        {
            // Group version of the background upload, with the same frame layout. The object
            // carries the current school and exam IDs instead of a target user, so CurrentSchool
            // and CurrentExam must be set.
            try
            {
                string ImgFile = OAuthUserInfo.GroupChat.PictrueFile;
                // As in the single-chat version, the bitmap URI is the file's full path.
                string ImgName = System.IO.Path.GetFullPath(ImgFile);
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();

                bi.UriSource = new Uri(ImgName, UriKind.Absolute);
                bi.EndInit();
                System.Drawing.Image image = TelroNor.ChatRichTextBox.ImageCovertHelper.ToBitmap(bi);
                // These encoded image bytes are appended after the serialized GroupChatPicture,
                // and their length is not recorded anywhere in the header.
                Byte[] User_ByteGroupChatPicture = TelroNor.Other.ImageHelper.ImageToBytes(image);

                TransCommand.GroupChatPicture m_GroupPicture = new TransCommand.GroupChatPicture();
                m_GroupPicture.FromUserID = OAuthUserInfo.LocalUser.UserID;
                m_GroupPicture.SchoolID = OAuthUserInfo.CurrentSchool.ID;
                m_GroupPicture.ExamID = OAuthUserInfo.CurrentExam.ID;
                m_GroupPicture.PictrueFile = ImgFile;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.GroupChatPicture>(m_GroupPicture);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_GroupPictrue;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                // As in the single-chat upload, Length counts only the header and the object, so
                // the image length is the frame size minus Length.
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[User_ByteGroupChatPicture.Length + 16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteGroupChatPicture, 0, nullData, 16 + ObjData.Length, User_ByteGroupChatPicture.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion

        #region 聊天相关

        #region 顶部消息发送
		
		public static void MessageProcess_Code_SetSchool()
		{
			// Sends the current school's data under Cmd_SetSchool as a header-and-object frame
			// with no trailing bytes.
			try
			{
				// CurrentSchool is serialized to JSON and read back as a School, so
				// Proto_ObjectToBytes receives a new School instance built from CurrentSchool's
				// JSON form rather than CurrentSchool itself.
				School school = Newtonsoft.Json.JsonConvert.DeserializeObject<School>(Newtonsoft.Json.JsonConvert.SerializeObject(OAuthUserInfo.CurrentSchool));
				byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<School>(school);
				TransHeader transHeader = new TransHeader();
				transHeader.MajorCmd = NetCmd.Cmd_SetSchool;
				transHeader.MinorCmd = 0;
				transHeader.Result = 0;
				// With no trailing data, Length equals the full frame size: a 30-byte object gives
				// Length 46 and a 46-byte buffer.
				transHeader.Length = 16 + ObjData.Length;
				byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
				byte[] nullData = new byte[16 + ObjData.Length];
				Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
				Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
				TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
			}
			catch (SocketException k)
			{
				LogDocumentService.WriteFile(k.ToString());
			}
		}
		public static void MessageProcess_Code_AttentionSchool(TransCommand.SchoolAttention school)
		{
			// Forwards the given SchoolAttention unchanged, so the caller must fill in every field
			// that should be sent.
			try
			{
				byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.SchoolAttention>(school);
				TransHeader transHeader = new TransHeader();
				transHeader.MajorCmd = NetCmd.Cmd_CleintAddSchoolAttention;
				transHeader.MinorCmd = 0;
				transHeader.Result = 0;
				transHeader.Length = 16 + ObjData.Length;
				byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
				byte[] nullData = new byte[16 + ObjData.Length];
				Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
				Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
				TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
			}
			catch (SocketException k)
			{
				LogDocumentService.WriteFile(k.ToString());
			}
		}
		 public static void MessageProcess_Code_IsOpenChat(bool IsOpenChat)
        {
            // The payload is the bool itself, serialized by Proto_ObjectToBytes, with no wrapper
            // object around it.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<bool>(IsOpenChat);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_IsOpenChatInCurrentExam;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                // This method creates a new TcpCore when Instance.Current is null, so Send has an
                // object to run on even before any connection object was made.
                if (TelroNor.OAuth.TcpCore.Instance.Current == null)
                    TelroNor.OAuth.TcpCore.Instance.Current = new TelroNor.OAuth.TcpCore();
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
		
        /// <summary>
        ///获取验证码[type 0 手机号,1邮箱]
        /// </summary>
		public static void MessageProcess_Code_AlertSetAccount(string str,int type)
        {
            // The parameters are copied into locals typed Int32 and String. The array below
            // therefore holds the boxed Int32 at index 0 and the text at index 1, and that order
            // is the payload layout.
            Int32 Type = type;
            String Phone = str;
            try
            {
                object[] obj = new object[2];
                obj[0] = Type;
                obj[1] = Phone;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<object[]>(obj);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_GetAuthorCode;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                // Same lazy creation of TcpCore as in MessageProcess_Code_IsOpenChat.
                if (TelroNor.OAuth.TcpCore.Instance.Current == null)
                    TelroNor.OAuth.TcpCore.Instance.Current = new TelroNor.OAuth.TcpCore();
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }

        /// <summary>
        /// 打开聊天主界面,发送自己好友列表命令
        /// </summary>
        public static void MessageProcess_Code()
        {
            // Sends a header-only frame. There is no object, so Length is exactly 16, and CmdData
            // goes to Send without being copied into a separate buffer.
            TransHeader transHeader = new TransHeader();
            transHeader.MajorCmd = NetCmd.Cmd_MyFriendList;
            transHeader.MinorCmd = 0;
            transHeader.Result = 0;
            transHeader.Length = 16;
            byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
            // No try/catch wraps this send, so a SocketException, or a null Instance.Current,
            // reaches the caller instead of being logged.
            TelroNor.OAuth.TcpCore.Instance.Current.Send(CmdData);
        }
        
        /// <summary>
        /// 发送本地登录
        /// </summary>
        public static void MessageProcess_Code_LocalLogon()
        {
            //处理好友的默认头像
            for (int i = 0; i < OAuthUserInfo.lFirend.Count; i++)
            {
                // Each friend's photo is checked by file name only, under the photo folder next to
                // the executable. Two friends whose stored paths end in the same name therefore
                // share one local file.
                String photoPath = OAuthUserInfo.lFirend[i].ToUser.UserPhoto.PhotoFile;
                String photoName = System.IO.Path.GetFileName(photoPath);
                // TrimEnd removes the trailing backslash of BaseDirectory so the "\photo\"
                // concatenation does not produce a double separator. For example, C:\App\ becomes
                // C:\App, and the checked path becomes C:\App\photo\a.png.
                String rootPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                if(!System.IO.File.Exists(rootPath + "\\photo\\"+photoName))
                {
                    // FileInfo is used only to get the Name of the executable's path, which
                    // IndexOf then searches for in the stored photo path.
                    System.IO.FileInfo u = new System.IO.FileInfo(rootPath + "\\保研神器.exe");
                    string strFileName = u.Name;
                    // The download path is the part of the stored path after the executable's file
                    // name, or the whole path when it holds no such name, with backslashes turned
                    // into forward slashes.
                    int nameAt = photoPath.IndexOf(strFileName);
                    // Example: the stored path "/AppFile/Files/HeadPortrait/a.png" contains no
                    // executable name, so nameAt is -1 and the URL is that same string. A path
                    // that does contain the name keeps only the tail after it, with forward
                    // slashes.
                    string photoUrl = (nameAt < 0 ? photoPath : photoPath.Substring(nameAt + strFileName.Length)).Replace("\\", "/");
                    // The friend shows the default head image right away; this method does not
                    // point the entry at the downloaded file afterwards.
                    OAuthUserInfo.lFirend[i].ToUser.UserPhoto.PhotoFile = "/Image/HeadPortrait/HeadBlanks.png";
                    // Each missing photo gets its own background thread. photoUrl and rootPath are
                    // locals of this iteration, so each thread downloads its own file. The method
                    // returns without waiting for any download to finish.
                    new System.Threading.Thread(delegate()
                    {
                        TelroNor.ExamBaoApp.FileUpDown.FileDownLoader.DownLoadFile(Other.PublicProperty.Image_URL, photoUrl, rootPath + "\\photo");
                    }).Start();
                }
                else{
                    // When the file already exists, the server folder prefix in the stored path is
                    // replaced by the local photo folder. For example,
                    // "/AppFile/Files/HeadPortrait/a.png" becomes "C:\App/photo/a.png". A path
                    // without that prefix is left unchanged.
                    OAuthUserInfo.lFirend[i].ToUser.UserPhoto.PhotoFile = OAuthUserInfo.lFirend[i].ToUser.UserPhoto.PhotoFile.Replace("/AppFile/Files/HeadPortrait", rootPath + "/photo");
                }
            }

            //检查所有的声音文件是否存在
            for (int count = 0; count < OAuthUserInfo.lSound.Count;count++ )
            {
                // The sound list is handled the same way as the photos, using Auth as the stored
                // path and the CustomMusic folder under the base directory as the local target.
                String soundName = System.IO.Path.GetFileName(OAuthUserInfo.lSound[count].Auth);
                String rootPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                if (!System.IO.File.Exists(rootPath + "\\CustomMusic\\" + soundName))
                {
                    System.IO.FileInfo u = new System.IO.FileInfo(rootPath + "\\保研神器.exe");
                    string strFileName = u.Name;
                    int nameAt = OAuthUserInfo.lSound[count].Auth.IndexOf(strFileName);
                    string photoUrl = (nameAt < 0 ? OAuthUserInfo.lSound[count].Auth : OAuthUserInfo.lSound[count].Auth.Substring(nameAt + strFileName.Length)).Replace("\\", "/");
                    // Auth is set to an empty string while the download runs, so after this call a
                    // missing sound has no path in the list.
                    OAuthUserInfo.lSound[count].Auth = "";
                    new System.Threading.Thread(delegate()
                    {
                        ExamBaoApp.FileUpDown.FileDownLoader.DownLoadFile(Other.PublicProperty.Image_URL, photoUrl, rootPath + "\\CustomMusic");
                    }).Start();
                }
                else{
                    // For sounds that exist locally, the "/AppFile/Files/CustomMusic" prefix is
                    // replaced by the local CustomMusic folder.
                    OAuthUserInfo.lSound[count].Auth = OAuthUserInfo.lSound[count].Auth.Replace("/AppFile/Files/CustomMusic", rootPath + "/CustomMusic");
                }
            }
        }
        #endregion

        #region 聊天发送
        /// <summary>
        /// 单聊消息
        /// </summary>
        /// <param name="Content"></param>
        public static void MessageProcess_Code_SinglePlan(Paragraph Content, Font MessageFont)
        {
            // Sends one chat message to the current friend. The paragraph's content bytes follow
            // the serialized SingleChatMessage, which carries strDataTemplate and the font fields.
            try
            {
                // GetByteFromParagraphUseDataTemplateString also leaves a template string on the
                // shared helper instance. That string must be read right after this call, before
                // another conversion replaces it.
                Byte[] User_ByteSingleChat = TelroNor.OAuth.RichTextBoxImageHelper.Instance.GetByteFromParagraphUseDataTemplateString(Content);
                String StrDataTemplate = TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString;
                // Resetting the helper's DataTemplateString to null keeps this template from being
                // picked up with the next message that is converted.
                TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString = null;
                TransCommand.SingleChatMessage m_SingleMessage = new TransCommand.SingleChatMessage();
                m_SingleMessage.FromUserID = OAuthUserInfo.LocalUser.UserID;
                m_SingleMessage.ToUserID = OAuthUserInfo.CurrentFriend.ToUser.UserID;
                // With no font, the three font fields keep their default values. When a font is
                // given, its Foreground must be a SolidColorBrush, because the cast throws
                // InvalidCastException for any other brush and that exception is not caught here.
                if (MessageFont != null)
                {
                    m_SingleMessage.SelectedFactName = MessageFont.FaceName;
                    m_SingleMessage.SelectedFontSize = MessageFont.Size;
                    // Color.ToString gives the ARGB hex form, for example "#FF000000" for opaque
                    // black.
                    m_SingleMessage.SelectedColor = ((System.Windows.Media.SolidColorBrush)MessageFont.Foreground).Color.ToString();
                }
                m_SingleMessage.strDataTemplate = StrDataTemplate;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.SingleChatMessage>(m_SingleMessage);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_SingleMessage;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                // Length counts the header and the object only; the paragraph bytes follow at
                // offset 16 + ObjData.Length.
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[User_ByteSingleChat.Length + 16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteSingleChat, 0, nullData, 16 + ObjData.Length, User_ByteSingleChat.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }

        /// <summary>
        /// 群聊消息
        /// </summary>
        /// <param name="Content"></param>
        public static void MessageProcess_Code_GroupPlan(Paragraph Content, Font MessageFont)
        {
            // Group version of the chat send, with the same frame layout and template handling. It
            // is addressed by the current school and exam IDs instead of a user ID.
            try
            {
                Byte[] User_ByteGroupChat = TelroNor.OAuth.RichTextBoxImageHelper.Instance.GetByteFromParagraphUseDataTemplateString(Content);
                String StrDataTemplate = TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString;
                // Cleared for the same reason as in the single-chat send, so the next conversion
                // starts without a template.
                TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString = null;
                TransCommand.GroupChatMessage m_GroupMessage = new TransCommand.GroupChatMessage();
                m_GroupMessage.FromUserID = OAuthUserInfo.LocalUser.UserID;
                m_GroupMessage.SchoolID = OAuthUserInfo.CurrentSchool.ID;
                m_GroupMessage.ExamID = OAuthUserInfo.CurrentExam.ID;
                if (MessageFont != null)
                {
                    m_GroupMessage.SelectedFactName = MessageFont.FaceName;
                    m_GroupMessage.SelectedFontSize = MessageFont.Size;
                    m_GroupMessage.SelectedColor = ((System.Windows.Media.SolidColorBrush)MessageFont.Foreground).Color.ToString();
                }
                m_GroupMessage.strDataTemplate = StrDataTemplate;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.GroupChatMessage>(m_GroupMessage);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_GroupMessage;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                // Example of the buffer size: a 60-byte object and 200 paragraph bytes give a
                // 276-byte frame whose header Length is 76.
                byte[] nullData = new byte[User_ByteGroupChat.Length + 16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteGroupChat, 0, nullData, 16 + ObjData.Length, User_ByteGroupChat.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        /// <summary>
        /// 广播消息
        /// </summary>
        /// <param name="Content"></param>
        public static void MessageProcess_Code_BroadCastPlan(Paragraph Content, Font MessageFont)
        {
            // Broadcast version, identical to the group send except for the BroadMessage type and
            // Cmd_BroadMessage. The object again carries school and exam IDs rather than a target
            // user.
            try
            {
                Byte[] User_ByteBroadMessage = TelroNor.OAuth.RichTextBoxImageHelper.Instance.GetByteFromParagraphUseDataTemplateString(Content);
                String StrDataTemplate = TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString;
                TelroNor.OAuth.RichTextBoxImageHelper.Instance.DataTemplateString = null;
                TransCommand.BroadMessage m_BroadMessage = new TransCommand.BroadMessage();
                m_BroadMessage.FromUserID = OAuthUserInfo.LocalUser.UserID;
                m_BroadMessage.SchoolID = OAuthUserInfo.CurrentSchool.ID;
                m_BroadMessage.ExamID = OAuthUserInfo.CurrentExam.ID;
                // Same font rule as in the other chat sends: a null font leaves the font fields
                // unset, and any other font needs a SolidColorBrush foreground.
                if (MessageFont != null)
                {
                    m_BroadMessage.SelectedFactName = MessageFont.FaceName;
                    m_BroadMessage.SelectedFontSize = MessageFont.Size;
                    m_BroadMessage.SelectedColor = ((System.Windows.Media.SolidColorBrush)MessageFont.Foreground).Color.ToString();
                }
                m_BroadMessage.strDataTemplate = StrDataTemplate;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.BroadMessage>(m_BroadMessage);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_BroadMessage;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[User_ByteBroadMessage.Length + 16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteBroadMessage, 0, nullData, 16 + ObjData.Length, User_ByteBroadMessage.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        #endregion

        #endregion

        #region 签名相关
        public static void MessageProcess_Code_UploadSignature(TransCommand.Signature m_Signature)
        {
            // Uploads the signature object exactly as given. The three signature send methods
            // differ only in the MajorCmd they set.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Signature>(m_Signature);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_UploadOneSignature;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        public static void MessageProcess_Code_UpdateSignature(TransCommand.Signature m_Signature)
        {
            // Sends the edited signature under Cmd_UpdateOneSignature. The local list is not
            // changed here; MessageProcess_Code_UpdateSignatureFinished is the method that updates
            // O_Signature in place.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Signature>(m_Signature);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_UpdateOneSignature;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        public static void MessageProcess_Code_DeleteSignature(TransCommand.Signature m_Signature)
        {
            // Deletion sends the whole Signature object.
            // MessageProcess_Code_DeleteSignatureFinished removes the local entry, matching on ID.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Signature>(m_Signature);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_DeleteOneSignature;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion

        #region 附属用户组相关
        public static void MessageProcess_Code_UpdateGroup(TransCommand.Group m_Group)
        {
            // Sends the given group under Cmd_UpdateGroup; only a SocketException is caught.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Group>(m_Group);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_UpdateGroup;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        public static void MessageProcess_Code_DeleteGroup(TransCommand.Group d_Group)
        {
            try
            {
                // This send creates TcpCore lazily before serializing, just as
                // MessageProcess_Code_IsOpenChat does before sending.
                if (TelroNor.OAuth.TcpCore.Instance.Current == null)
                    TelroNor.OAuth.TcpCore.Instance.Current = new TelroNor.OAuth.TcpCore();
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Group>(d_Group);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_DeleteGroup;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        public static void MessageProcess_Code_InsertGroup(TransCommand.Group m_Group)
        {
            // This method has no try/catch, so a SocketException from Send reaches the caller.
            byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.Group>(m_Group);
            TransHeader transHeader = new TransHeader();
            transHeader.MajorCmd = NetCmd.Cmd_UpdateGroup;
            transHeader.MinorCmd = 0;
            transHeader.Result = 0;
            transHeader.Length = 16 + ObjData.Length;
            byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
            byte[] nullData = new byte[16 + ObjData.Length];
            Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
            Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
            TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
        }
        #endregion

        #region 好友相关

        public static void MessageProcess_Code_UpdateFriends(UserFriend m_Friend)
        {
            // No try/catch wraps this send, so a SocketException from Send, or a null
            // Instance.Current, reaches the caller.
            byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<UserFriend>(m_Friend);
            TransHeader transHeader = new TransHeader();
            transHeader.MajorCmd = NetCmd.Cmd_UpdateFriend;
            transHeader.MinorCmd = 0;
            transHeader.Result = 0;
            transHeader.Length = 16 + ObjData.Length;
            byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
            byte[] nullData = new byte[16 + ObjData.Length];
            Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
            Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
            TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
        }
        /// <summary>
        /// 删除好友申请发送
        /// </summary>
        public static void MessageProcess_Code_DeleteFriends(UserFriend m_Friend)
        {
            // Sends the UserFriend to remove. MessageProcess_Code_DeleteFriendsFinished updates
            // the friend, fan and attention lists, matching on ToUser.UserID.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<UserFriend>(m_Friend);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_DeleteFriend;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        #endregion

        #region 学校关注
        public static void MessageProcess_Code_InsertAttention(TransCommand.SchoolAttention sa)
        {
            // Sends a school attention to add. MessageProcess_Code_SchoolAttentionInfo updates
            // SchoolAttentionList according to the IsDelete flag of the object it receives.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.SchoolAttention>(sa);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_InsertAttention;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }

        public static void MessageProcess_Code_DeleteAttention(TransCommand.SchoolAttention sa)
        {
            // Same frame as the insert, sent under Cmd_DeleteAttention.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.SchoolAttention>(sa);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_DeleteAttention;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        #endregion

        #region 文件相关
        #region 如果文件落地之类会调用以下，发送文件失败命令。

        public static void MessageProcess_Code_FileUploadFailed(TransCommand.ServerUuid ServerUuid)
        {
            // Sends the given ServerUuid under Cmd_UploadTaskFileFailed; the local upload flag is
            // not touched here.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ServerUuid>(ServerUuid);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_UploadTaskFileFailed;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion
        #endregion

        #region 考试相关
        /// <summary>
        /// 交卷
        /// </summary>
        /// <param name="info"></param>
        public static void MessageProcess_Code_TestPaper(ExamScoreInfo info)
        {
            // Submits the paper's ExamScoreInfo, then marks the local user as finished in the
            // cached course data. These local changes run only if Send did not throw.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ExamScoreInfo>(info);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_TestPaper;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);


                // The logged-in user's own ExamStatus is set first, so it changes even if the user
                // appears in none of the exam lists below.
                OAuthUserInfo.LocalUser.ExamStatus = ExamStatus.结束考试;
                User u = OAuthUserInfo.LocalUser;
                // The break leaves only the inner loop, so every course is still scanned and,
                // within each course, only the first exam that lists the user is updated. Example:
                // with the user in exams 0 and 2 of course 0, only exam 0 changes.
                for (int j = 0; j < OAuthUserInfo.O_Course.Count; j++)
                {
                    for (int k = 0; k < OAuthUserInfo.O_Course[j].exam.Count; k++)
                    {
                        // SingleOrDefault throws InvalidOperationException if an exam lists the
                        // same UserID twice. That exception is not a SocketException, so the catch
                        // below does not handle it.
                        var s = from p in OAuthUserInfo.O_Course[j].exam[k].user where p.UserID == u.UserID select p;
                        User member = s.SingleOrDefault();
                        if (member != null)
                        {
                            // IndexOf finds the object that was just matched, so user[index] is
                            // member itself and the status is set on that object.
                            int index = OAuthUserInfo.O_Course[j].exam[k].user.IndexOf(member);
                            OAuthUserInfo.O_Course[j].exam[k].user[index].ExamStatus = ExamStatus.结束考试;
                            break;
                        }
                    }
                }
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        #endregion
        #region 附属用户组操作
        public static void MessageProcess_Code_DeleteUserFromGroup(TransCommand.ExamUserGroup ug)
        {
            // Sends the ExamUserGroup to remove, exactly as the caller built it, under
            // Cmd_DeleteUser.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ExamUserGroup>(ug);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_DeleteUser;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }

        }
        public static void MessageProcess_Code_AddUserIntoGroup(ExamUserGroup u)
        {
            try
            {
                // The user being added travels as raw bytes from GetByteFromUser after the object,
                // not inside the serialized ExamUserGroup.
                Byte[] User_ByteUser = TelroNor.OAuth.RichTextBoxImageHelper.Instance.GetByteFromUser(u.ToUser);
                // A new ExamUserGroup is filled from selected fields of the argument. FromUserID
                // is set to the logged-in user whatever the argument holds, and ToUser is left out
                // because it is sent separately as trailing bytes.
                TransCommand.ExamUserGroup m_UserGroup = new TransCommand.ExamUserGroup();
                m_UserGroup.SID = u.SID;
                m_UserGroup.SSID = u.SSID;
                m_UserGroup.SchoolID = u.SchoolID;
                m_UserGroup.ExamID = u.ExamID;
                m_UserGroup.GroupID = u.GroupID;
                m_UserGroup.GroupName = u.GroupName;
                m_UserGroup.FromUserID = OAuthUserInfo.LocalUser.UserID;
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ExamUserGroup>(m_UserGroup);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_InsertUser;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                // Length again excludes the trailing user bytes, which start at offset 16 +
                // ObjData.Length.
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[User_ByteUser.Length + 16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                Buffer.BlockCopy(User_ByteUser, 0, nullData, 16 + ObjData.Length, User_ByteUser.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion

        #region 通过字符串查找学校
        public static void MessageProcess_Code_OneSchool(TransCommand.ServerUuid ServerUuid)
        {
            // Sends the given ServerUuid under Cmd_OneSchoolInfo; no reply is read here.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ServerUuid>(ServerUuid);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_OneSchoolInfo;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion

        #region 软件发布信息
        public static void MessageProcess_Code_AppVersion(TransCommand.ServerVersion ServerVersion)
        {
            // Sends the given ServerVersion under Cmd_LastVersionInfo as a header-and-object
            // frame.
            try
            {
                byte[] ObjData = NetPublicFuncation.Proto_ObjectToBytes<TransCommand.ServerVersion>(ServerVersion);
                TransHeader transHeader = new TransHeader();
                transHeader.MajorCmd = NetCmd.Cmd_LastVersionInfo;
                transHeader.MinorCmd = 0;
                transHeader.Result = 0;
                transHeader.Length = 16 + ObjData.Length;
                byte[] CmdData = PropertysConvert.StructToBytes(transHeader);
                byte[] nullData = new byte[16 + ObjData.Length];
                Buffer.BlockCopy(CmdData, 0, nullData, 0, 16);
                Buffer.BlockCopy(ObjData, 0, nullData, 16, ObjData.Length);
                TelroNor.OAuth.TcpCore.Instance.Current.Send(nullData);
            }
            catch (SocketException k)
            {
                LogDocumentService.WriteFile(k.ToString());
            }
        }
        #endregion
        #endregion

        #region 从服务器发的相应消息

        #region 服务器断开
        public static void MessageProcess_ConnectToServer()
        {
            // The method acts only while the main window is a UserLogin; with any other main
            // window it returns at once.
            var mw = System.Windows.Application.Current.MainWindow;
            UserLogin Form = mw as UserLogin;
            if (Form == null)
                return;

            // Off the window's thread, the method calls itself again through Dispatcher.Invoke,
            // which blocks until the UI thread has run it. On the UI thread it does nothing more.
            if (!Form.Dispatcher.CheckAccess())
            {
                Action reenter = () =>
                {
                    MessageProcess_ConnectToServer();
                };
                Form.Dispatcher.Invoke(reenter);
            }
        }
        #endregion

        #region 签名相关
        public static void MessageProcess_Code_GetUserSignature(byte[] ObjData)
        {
            // The payload is deserialized before the thread check, so an off-thread call
            // deserializes it here and again when it runs itself on the UI thread.
            List<TransCommand.Signature> result = NetPublicFuncation.Proto_BytesToObject<List<TransCommand.Signature>>(ObjData);
            #region 界面处理

            // Signatures are stored only while UserLogin is the main window; with any other main
            // window the received list is not kept.
            var mw = System.Windows.Application.Current.MainWindow;
            UserLogin Form = mw as UserLogin;
            if (Form == null)
                return;

            if (!Form.Dispatcher.CheckAccess())
            {
                Action GetUserSignature_ = () =>
                {
                    MessageProcess_Code_GetUserSignature(ObjData);
                };
                Form.Dispatcher.Invoke(GetUserSignature_);
            }
            else
            {
                // O_Signature is replaced by a new collection built from the received list, rather
                // than cleared and refilled.
                OAuthUserInfo.O_Signature = new ObservableCollection<TransCommand.Signature>(result);
            }
            #endregion
        }
        public static void MessageProcess_Code_UploadSignatureFinished(byte[] ObjData)
        {
            // Adds the uploaded signature as the server returned it and creates O_Signature on
            // first use. This handler does not go through any window's Dispatcher.
            TransCommand.Signature result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Signature>(ObjData);
            if (OAuthUserInfo.O_Signature == null)
                OAuthUserInfo.O_Signature = new ObservableCollection<TransCommand.Signature>();
            OAuthUserInfo.O_Signature.Add(result);
        }
        public static void MessageProcess_Code_UpdateSignatureFinished(byte[] ObjData)
        {
            // Finds the stored signature with the same ID and copies each field into it, so the
            // existing object stays in the collection at the same index. A null O_Signature makes
            // the query throw ArgumentNullException when SingleOrDefault enumerates it.
            TransCommand.Signature result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Signature>(ObjData);
            var s = from p in OAuthUserInfo.O_Signature where p.ID == result.ID select p;
            TransCommand.Signature removeS = s.SingleOrDefault();
            if (removeS != null)
            {
                int index = OAuthUserInfo.O_Signature.IndexOf(removeS);
                OAuthUserInfo.O_Signature[index].ExamID = result.ExamID;
                // ID is written back with the value that was just matched on, so its value does
                // not change.
                OAuthUserInfo.O_Signature[index].ID = result.ID;
                OAuthUserInfo.O_Signature[index].SchoolID = result.SchoolID;
                OAuthUserInfo.O_Signature[index].SignatureName = result.SignatureName;
                OAuthUserInfo.O_Signature[index].SignaturePhoto = result.SignaturePhoto;
                OAuthUserInfo.O_Signature[index].UserID = result.UserID;
            }
        }
        public static void MessageProcess_Code_DeleteSignatureFinished(byte[] ObjData)
        {
            // Removes the signature whose ID matches. No match leaves the list untouched, and two
            // matches make SingleOrDefault throw.
            TransCommand.Signature result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Signature>(ObjData);
            var s = from p in OAuthUserInfo.O_Signature where p.ID == result.ID select p;
            TransCommand.Signature removeS = s.SingleOrDefault();
            if (removeS != null)
            {
                OAuthUserInfo.O_Signature.Remove(removeS);
            }
        }
        #endregion

        #region 专业附属用户组
        public static void MessageProcess_Code_UpdateGroupFinished(byte[] ObjData)
        {
            // Replaces the matching group object at its index with the received one. This differs
            // from the signature update, which copies fields into the old object.
            TransCommand.Group result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Group>(ObjData);
            var s = from p in OAuthUserInfo.O_Group where p.GroupID == result.GroupID select p;

            TransCommand.Group group = s.SingleOrDefault();
            if (group != null)
            {
                int index = OAuthUserInfo.O_Group.IndexOf(group);
                OAuthUserInfo.O_Group[index] = result;
            }
        }

        public static void MessageProcess_Code_DeleteGroupFinished(byte[] ObjData)
        {
            // Removes the entries with the received GroupID from O_Group, O_ExamUserGroup and
            // O_UserGroup independently, so a miss in one list does not stop the others. Each
            // query allows at most one match, because SingleOrDefault throws on two.
            TransCommand.Group result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Group>(ObjData);
            var s = from p in OAuthUserInfo.O_Group where p.GroupID == result.GroupID select p;
            var u = from p in OAuthUserInfo.O_ExamUserGroup where p.GroupID == result.GroupID select p;
            var a = from p in OAuthUserInfo.O_UserGroup where p.GroupID == result.GroupID select p;
            TransCommand.Group removeITEM = s.SingleOrDefault();
            TransCommand.ExamUserGroup ExamUserGroupremoveITEM = u.SingleOrDefault();
            TransCommand.ExamUserGroup UserGroupremoveITEM = a.SingleOrDefault();
            if (removeITEM != null)
            {
                OAuthUserInfo.O_Group.Remove(removeITEM);
            }
            if (ExamUserGroupremoveITEM != null)
            {
                OAuthUserInfo.O_ExamUserGroup.Remove(ExamUserGroupremoveITEM);
            }
            if (UserGroupremoveITEM != null)
            {
                OAuthUserInfo.O_UserGroup.Remove(UserGroupremoveITEM);
            }
        }
        public static void MessageProcess_Code_InsertGroupFinished(byte[] ObjData)
        {
            // Appends the received group, creating O_Group if it is still null.
            TransCommand.Group result = NetPublicFuncation.Proto_BytesToObject<TransCommand.Group>(ObjData);
            if (OAuthUserInfo.O_Group == null)
                OAuthUserInfo.O_Group = new ObservableCollection<Group>();
            OAuthUserInfo.O_Group.Add(result);
        }
        public static void MessageProcess_Code_TestPaperFinished(byte[] ObjData)
        {
            // The payload is an object array whose first element is the User and second the
            // ExamScoreInfo. The as casts give null for other types, and a null User makes the
            // UserID comparison below throw.
            object[] obj = NetPublicFuncation.Proto_BytesToObject<object[]>(ObjData);
            User u = obj[0] as User;
            ExamScoreInfo esi = obj[1] as ExamScoreInfo;
            // Same scan as in MessageProcess_Code_TestPaper: in each course, the first exam that
            // lists the user takes the status and time string from the received User.
            for (int j = 0; j < OAuthUserInfo.O_Course.Count; j++)
            {
                for (int k = 0; k < OAuthUserInfo.O_Course[j].exam.Count; k++)
                {
                    var s = from p in OAuthUserInfo.O_Course[j].exam[k].user where p.UserID == u.UserID select p;
                    User member = s.SingleOrDefault();
                    if (member != null)
                    {
                        int index = OAuthUserInfo.O_Course[j].exam[k].user.IndexOf(member);
                        OAuthUserInfo.O_Course[j].exam[k].user[index].ExamStatus = u.ExamStatus;
                        OAuthUserInfo.O_Course[j].exam[k].user[index].CurrentTimeString = u.CurrentTimeString;
                        break;
                    }
                }
            }
        }
        #endregion

        #region 好友关注
        public static void MessageProcess_Code_UpdateFriendsFinished(byte[] ObjData)
        {
            // Moves the friend into lFirend: the entry with the same ToUser.UserID is removed from
            // fans, attention and friends, then the received object is appended. Example: a user
            // who was only in lFans ends up only in lFirend, at its end.
            TransCommand.UserFriend result = NetPublicFuncation.Proto_BytesToObject<TransCommand.UserFriend>(ObjData);
            var a = from p in OAuthUserInfo.lAttention where p.ToUser.UserID == result.ToUser.UserID select p;
            var s = from p in OAuthUserInfo.lFans where p.ToUser.UserID == result.ToUser.UserID select p;
            var f = from p in OAuthUserInfo.lFirend where p.ToUser.UserID == result.ToUser.UserID select p;

            TransCommand.UserFriend fan = s.SingleOrDefault();
            if (fan != null)
            {
                OAuthUserInfo.lFans.Remove(fan);
            }
            TransCommand.UserFriend attention = a.SingleOrDefault();
            if (attention != null)
            {
                OAuthUserInfo.lAttention.Remove(attention);
            }
            TransCommand.UserFriend friend = f.SingleOrDefault();
            if (friend != null)
            {
                OAuthUserInfo.lFirend.Remove(friend);
            }
            OAuthUserInfo.lFirend.Add(result);
        }
        /// <summary>
        /// 同意好友申请成功
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_DeleteFriendsFinished(byte[] ObjData)
        {
            // Removes the entry with this ToUser.UserID from fans, attention and friends, and adds
            // nothing back.
            TransCommand.UserFriend result = NetPublicFuncation.Proto_BytesToObject<TransCommand.UserFriend>(ObjData);
            var a = from p in OAuthUserInfo.lAttention where p.ToUser.UserID == result.ToUser.UserID select p;
            var s = from p in OAuthUserInfo.lFans where p.ToUser.UserID == result.ToUser.UserID select p;
            var f = from p in OAuthUserInfo.lFirend where p.ToUser.UserID == result.ToUser.UserID select p;
            TransCommand.UserFriend fan = s.SingleOrDefault();
            if (fan != null)
            {
                OAuthUserInfo.lFans.Remove(fan);
            }
            TransCommand.UserFriend attention = a.SingleOrDefault();
            if (attention != null)
            {
                OAuthUserInfo.lAttention.Remove(attention);
            }
            TransCommand.UserFriend friend = f.SingleOrDefault();
            if (friend != null)
            {
                OAuthUserInfo.lFirend.Remove(friend);
            }
        }
        /// <summary>
        /// 收到好友申请
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_InsertFriendsApply(byte[] ObjData)
        {
            // Appends the incoming applicant to lFans without checking for an existing entry for
            // the same user.
            TransCommand.UserFriend result = NetPublicFuncation.Proto_BytesToObject<TransCommand.UserFriend>(ObjData);
            OAuthUserInfo.lFans.Add(result);
        }

        /// <summary>
        /// 同意好友申请成功
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_DeleteFriendsAndApplyFinished(byte[] ObjData)
        {
            // Removes the user from attention and fans, then appends the received object to
            // lFirend; lFirend itself is not searched first.
            TransCommand.UserFriend result = NetPublicFuncation.Proto_BytesToObject<TransCommand.UserFriend>(ObjData);
            var a = from p in OAuthUserInfo.lAttention where p.ToUser.UserID == result.ToUser.UserID select p;
            var s = from p in OAuthUserInfo.lFans where p.ToUser.UserID == result.ToUser.UserID select p;
            TransCommand.UserFriend attention = a.SingleOrDefault();
            if (attention != null)
            {
                OAuthUserInfo.lAttention.Remove(attention);
            }
            TransCommand.UserFriend fan = s.SingleOrDefault();
            if (fan != null)
            {
                OAuthUserInfo.lFans.Remove(fan);
            }
            OAuthUserInfo.lFirend.Add(result);
        }
        #endregion

        #region 文件上传成功或则失败
        /// <summary>
        /// 答题卡文件发送成功
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_UploadTaskFileFinished(byte[] ObjData)
        {
            // The upload flag is cleared before the payload is read, so it is reset even if
            // deserialization or UploadFinished throws.
            TelroNor.OAuth.OAuthUserInfo.fileIsUpLoad = false;
            TransCommand.ServerFullPath ServerFullPath = NetPublicFuncation.Proto_BytesToObject<TransCommand.ServerFullPath>(ObjData);
            // The server path is passed to the answer sheet file object held by TcpCore.Instance.
            TelroNor.OAuth.TcpCore.Instance.AnswerSheetFile.UploadFinished(ServerFullPath);
        }
        public static void MessageProcess_Code_UploadTaskFileFailed(byte[] ObjData)
        {
            // A failure only clears the upload flag; the payload is not read.
            TelroNor.OAuth.OAuthUserInfo.fileIsUpLoad = false;
        }
        #endregion

        #region 学校属性改变
        public static void MessageProcess_Code_UpdateSchoolFinished(byte[] ObjData)
        {
            // Only Announcement and SendTimeInterval are copied into CurrentSchool; the other
            // fields of the received School are ignored.
            School s = NetPublicFuncation.Proto_BytesToObject<School>(ObjData);
            OAuthUserInfo.CurrentSchool.Announcement = s.Announcement;
            OAuthUserInfo.CurrentSchool.SendTimeInterval = s.SendTimeInterval;
        }
        #endregion
        #region 学校搜索
        public static void MessageProcess_Code_SuperSchool(byte[] ObjData)
        {
            // The results are shown only if a window registered as "SchoolMain" exists in
            // GlobalWindows; otherwise the received list is dropped.
            List<School> school = NetPublicFuncation.Proto_BytesToObject<List<School>>(ObjData);
            var mw = Other.PublicFunction.GlobalWindowIsExists("SchoolMain") ? Other.PublicProperty.GlobalWindows["SchoolMain"] : null;
            SchoolMain Form = mw as SchoolMain;
            if (Form == null)
                return;

            if (!Form.Dispatcher.CheckAccess())
            {
                Action find_result = () =>
                {
                    MessageProcess_Code_SuperSchool(ObjData);
                };
                // Invoke goes through the list box's Dispatcher, and the call it makes repeats the
                // deserialization and window lookup on that thread.
                Form.lbFindSchool.Dispatcher.Invoke(find_result);
            }
            else
            {
                // The new collection is bound as ItemsSource before the extra entry is added, so
                // the list shows that entry through the collection's change notification.
                OAuthUserInfo.allschool = new ObservableCollection<School>(school);
                Form.lbFindSchool.ItemsSource = OAuthUserInfo.allschool;
                AfterSchoolSearchShown(Form);
                // The appended School has only SchoolName set, to a prompt text, and it always
                // comes after the search results. Code that reads allschool must allow for this
                // entry, which has no other field set.
                School c = new School();
                c.SchoolName = "没有找到?点击这里新增";
                OAuthUserInfo.allschool.Add(c);
                Form.lbFindSchool.Visibility = Visibility.Visible;
                Form.tbMessage.Visibility = Visibility.Hidden;
                // Once results are in, the query button is enabled again and its caption and
                // colors are reset.
                Form.btnQueryAllSchool.IsEnabled = true;
                Form.btnQueryAllSchool.Content = "查询所有学校";
                Form.btnQueryAllSchool.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
                Form.btnQueryAllSchool.Background = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#96A1B1"));
            }
        }
        public static void MessageProcess_Code_SchoolLsatVersion(byte[] ObjData)
        {
            // Updates the current school to the received version: any history entry with the same
            // ID is removed and ThisSchool is set. This handler does not go through a Dispatcher.
            TransCommand.School result = NetPublicFuncation.Proto_BytesToObject<TransCommand.School>(ObjData);
            var s = from p in OAuthUserInfo.SchoolHistoryList where p.ID == result.ID select p;
            TransCommand.School school = s.SingleOrDefault();
            if (school != null)
            {
                OAuthUserInfo.SchoolHistoryList.Remove(school);              
            }
            OAuthUserInfo.ThisSchool = result;
        }
        public static void MessageProcess_Code_SchoolAttentionInfo(byte[] ObjData)
        {
            // The payload is deserialized outside the try, so a bad payload throws to the caller,
            // while errors in the window work below are caught.
            TransCommand.SchoolAttention sa = NetPublicFuncation.Proto_BytesToObject<TransCommand.SchoolAttention>(ObjData);
            try
            {
                var mw = Other.PublicFunction.GlobalWindowIsExists("SchoolMain") ? Other.PublicProperty.GlobalWindows["SchoolMain"] : null;
                SchoolMain Form = mw as SchoolMain;
                if (Form == null)
                    return;
                if (!Form.Dispatcher.CheckAccess())
                {
                    Action sa_act = () =>
                    {
                        MessageProcess_Code_SchoolAttentionInfo(ObjData);
                    };
                    Form.Dispatcher.Invoke(sa_act);
                }
                else
                {
                    // FindName looks up the follow button on the SchoolMain window by the name
                    // BtnFollow.
                    var btnFloatAdd = (Button)Form.FindName("BtnFollow");
                    // IsDelete chooses between removing the school whose ID equals sa.school.ID
                    // from SchoolAttentionList and appending sa.school.
                    if (sa.IsDelete)
                    {
                        var s = from p in OAuthUserInfo.SchoolAttentionList where p.ID == sa.school.ID select p;
                        School removeITEM = s.SingleOrDefault();
                        if (removeITEM != null)
                        {
                           OAuthUserInfo.SchoolAttentionList.Remove(removeITEM);
                        }
                    }
                    else
                    {
                        OAuthUserInfo.SchoolAttentionList.Add(sa.school);
                    }
                    // The follow button is enabled again in both cases.
                    btnFloatAdd.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
        #region 考试相关
        /// <summary>
        /// 授权添加考生到本场考试
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_AllowedUserMessageFinished(byte[] ObjData)
        {
            TransCommand.AllowedUserMessage uam = NetPublicFuncation.Proto_BytesToObject<TransCommand.AllowedUserMessage>(ObjData);
            // Only the first course is searched: both target and the query in the view update
            // below look in O_Course[0].exam.
            TelroNor.OAuth.O_Examination target = OAuthUserInfo.O_Course[0].exam.Where(p => p.ID == uam.ExamID).SingleOrDefault();
            // An earlier message for the same exam, school and user is removed before the new one
            // is added, which keeps one entry per combination of exam, school and user.
            var a = from p in OAuthUserInfo.O_AllowedUserMessage where p.ExamID == uam.ExamID && p.SchoolID == uam.SchoolID && p.UserID == uam.UserID select p;
            AllowedUserMessage AllowedUserMessage = a.SingleOrDefault();
            if (AllowedUserMessage != null)
            {
                OAuthUserInfo.O_AllowedUserMessage.Remove(AllowedUserMessage);
            }
            OAuthUserInfo.O_AllowedUserMessage.Add(uam);
            // If the exam is not in the first course, target is null, IndexOf returns -1 and the
            // indexer throws.
            OAuthUserInfo.O_Course[0].exam[OAuthUserInfo.O_Course[0].exam.IndexOf(target)].user.Add(uam.user);
            // When Welvidex_Main is the main window, the data changes above stay in place and no
            // view is refreshed.
            if (System.Windows.Application.Current.MainWindow is Welvidex_Main)
            {
                return;
            }
            var mw = System.Windows.Application.Current.MainWindow;
            CourseViewSyllabusList Form = mw as CourseViewSyllabusList;
            if (Form == null)
                return;

            // Dispatcher.Invoke runs the whole method again on the UI thread, including the list
            // updates made before this check.
            if (!Form.Dispatcher.CheckAccess())
            {
                Action find_result = () =>
                {
                    MessageProcess_Code_AllowedUserMessageFinished(ObjData);
                };
                Form.Dispatcher.Invoke(find_result);
            }
            else
            {
                // Rebuilds the syllabus rows for the exam: one SYLLABUS_DISPLAY per syllabus item,
                // holding its task count and the sum of its tasks' full scores.
                List<SYLLABUS_DISPLAY> list  = new List<SYLLABUS_DISPLAY>();
                TelroNor.OAuth.O_Examination exam=OAuthUserInfo.O_Course[0].exam.Where(p => p.ID == uam.ExamID).SingleOrDefault();
                for (int i = 0; i < exam.syllabus.Count; i++)
                {
                    SYLLABUS_DISPLAY tempItem = new SYLLABUS_DISPLAY();
                    tempItem.SSLID_Note = exam.syllabus[i].ExamInfo;
                    tempItem.SSLID_SerialNo = exam.syllabus[i].SerialNO;
                    tempItem.ExamID = exam.syllabus[i].SID;
                    tempItem.SYID_TaskNumber = exam.syllabus[i].task.Count();
                    // The sum is cast to int, so if FullScore holds fractions they are dropped;
                    // tasks worth 2.5 and 3 give 5.
                    tempItem.SYID_TotalScore = (int)exam.syllabus[i].task.Sum(p => p.FullScore);
                    // Inserting at index i while i equals the list's count appends, so the rows
                    // keep syllabus order.
                    list.Insert(i, tempItem);
                }
                // A new list is assigned to List_SYLLABUS, handing the rebuilt rows to the form.
                Form.List_SYLLABUS = list;
            }
        }
        /// <summary>
        /// 授权成绩
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_AllowedExamMessageFinished(byte[] ObjData)
        {
            // For moderators the score goes only into the exam's ExamScoreInfoList; for other
            // users it is also recorded in lScore.
            TransCommand.AllowedExamMessage aem = NetPublicFuncation.Proto_BytesToObject<TransCommand.AllowedExamMessage>(ObjData);
            // IsModerator on LocalUser.CurrentSchool chooses the branch. The moderator branch
            // finds the exam by aem.ESI.ExamID, the other branch by aem.ExamID.
            if (OAuthUserInfo.LocalUser.CurrentSchool.IsModerator)
            {
                var t = from p in OAuthUserInfo.O_Course[0].exam where p.ID == aem.ESI.ExamID select p;
                TelroNor.OAuth.O_Examination c = t.SingleOrDefault();
                if (c != null)
                {
                    int index = OAuthUserInfo.O_Course[0].exam.IndexOf(c);
                    OAuthUserInfo.O_Course[0].exam[index].ExamScoreInfoList.Add(aem.ESI);
                    // A moderator whose main window is Welvidex_Main keeps the added score, and no
                    // view is refreshed.
                    if (System.Windows.Application.Current.MainWindow is Welvidex_Main)
                    {
                        return;
                    }
                    var mw = System.Windows.Application.Current.MainWindow;
                    CourseViewSyllabusList Form = mw as CourseViewSyllabusList;
                    if (Form == null)
                        return;

                    if (!Form.Dispatcher.CheckAccess())
                    {
                        Action find_result = () =>
                        {
                            MessageProcess_Code_AllowedExamMessageFinished(ObjData);
                        };
                        // The call made on the UI thread runs the moderator branch again,
                        // including the ExamScoreInfoList.Add above.
                        Form.Dispatcher.Invoke(find_result);
                    }
                    else
                    {
                        List<SYLLABUS_DISPLAY> list = new List<SYLLABUS_DISPLAY>();
                        TelroNor.OAuth.O_Examination exam = OAuthUserInfo.O_Course[0].exam.Where(p => p.ID == aem.ESI.ExamID).SingleOrDefault();
                        // Same row building as in MessageProcess_Code_AllowedUserMessageFinished.
                        for (int i = 0; i < exam.syllabus.Count; i++)
                        {
                            SYLLABUS_DISPLAY tempItem = new SYLLABUS_DISPLAY();
                            tempItem.SSLID_Note = exam.syllabus[i].ExamInfo;
                            tempItem.SSLID_SerialNo = exam.syllabus[i].SerialNO;
                            tempItem.ExamID = exam.syllabus[i].SID;
                            tempItem.SYID_TaskNumber = exam.syllabus[i].task.Count();
                            tempItem.SYID_TotalScore = (int)exam.syllabus[i].task.Sum(p => p.FullScore);
                            list.Insert(i, tempItem);
                        }
                        Form.List_SYLLABUS = list;
                    }
                }
            }
            else
            {
                var s = from p in OAuthUserInfo.O_Course[0].exam where p.ID == aem.ExamID select p;
                TelroNor.OAuth.O_Examination a = s.SingleOrDefault();
                // A missing exam skips only the ExamScoreInfoList add; the personal score below is
                // still recorded.
                if (a != null)
                {
                    a.ExamScoreInfoList.Add(aem.ESI);
                }
                // The score is recorded before the view checks, so it is kept whichever window is
                // the main one.
                TransCommand.MyScore score = new TransCommand.MyScore();
                score.FullScore = aem.ESI.FullScore;
                score.PassMark = aem.ESI.PassMark;
                score.ExamID = aem.ESI.ExamID;
                score.SchoolID = aem.ESI.SchoolID;
                score.SID = aem.ESI.SID;
                score.SSID = aem.ESI.SSID;
                score.UserScore = aem.ESI.UserScore;
                // Every score added here has IsInHistoryList set to true.
                score.IsInHistoryList = true;
                OAuthUserInfo.lScore.Add(score);
                if (System.Windows.Application.Current.MainWindow is Welvidex_Main)
                {
                    return;
                }
                var mw = System.Windows.Application.Current.MainWindow;
                CourseViewSyllabusList Form = mw as CourseViewSyllabusList;
                if (Form == null)
                    return;

                if (!Form.Dispatcher.CheckAccess())
                {
                    Action find_result = () =>
                    {
                        MessageProcess_Code_AllowedExamMessageFinished(ObjData);
                    };
                    // As in the moderator branch, the call made on the UI thread repeats this
                    // branch's list additions.
                    Form.Dispatcher.Invoke(find_result);
                }
                else
                {
                    List<SYLLABUS_DISPLAY> list = new List<SYLLABUS_DISPLAY>();
                    TelroNor.OAuth.O_Examination exam = OAuthUserInfo.O_Course[0].exam.Where(p => p.ID == aem.ExamID).SingleOrDefault();
                    for (int i = 0; i < exam.syllabus.Count; i++)
                    {
                        SYLLABUS_DISPLAY tempItem = new SYLLABUS_DISPLAY();
                        tempItem.SSLID_Note = exam.syllabus[i].ExamInfo;
                        tempItem.SSLID_SerialNo = exam.syllabus[i].SerialNO;
                        tempItem.ExamID = exam.syllabus[i].SID;
                        tempItem.SYID_TaskNumber = exam.syllabus[i].task.Count();
                        tempItem.SYID_TotalScore = (int)exam.syllabus[i].task.Sum(p => p.FullScore);
                        list.Insert(i, tempItem);
                    }
                    Form.List_SYLLABUS = list;
                }
            }
        }
        #endregion
        #region 添加学校成功响应
        /// <summary>
        /// 设置成功
        /// </summary>
        /// <param name="ObjData"></param>
        public static void MessageProcess_Code_SetSchoolFinished(byte[] ObjData)
        {
            // The window used depends on the main window. When it is not Welvidex_Main, the window
            // registered as "CourseViewSyllabusList" is used; otherwise the Welvidex_Main window
            // itself is used.
            TransCommand.School school = NetPublicFuncation.Proto_BytesToObject<TransCommand.School>(ObjData);
            try
            {
                if (!(System.Windows.Application.Current.MainWindow is Welvidex_Main))
                {
                    var mw = Other.PublicFunction.GlobalWindowIsExists("CourseViewSyllabusList") ? Other.PublicProperty.GlobalWindows["CourseViewSyllabusList"] : null;
                    CourseViewSyllabusList Form = mw as CourseViewSyllabusList;
                    if (Form == null)
                        return;

                    if (!Form.Dispatcher.CheckAccess())
                    {
                        Action find_result = () =>
                        {
                            MessageProcess_Code_SetSchoolFinished(ObjData);
                        };
                        Form.Dispatcher.Invoke(find_result);
                    }
                    else
                    {
                        string schoolID = school.ID;
                        // Any history entry with this school's ID is removed, and the school
                        // becomes ThisSchool, before the dialog opens.
                        var s = from p in OAuthUserInfo.SchoolHistoryList where p.ID == schoolID select p;
                        School removeITEM = s.SingleOrDefault();
                        if (removeITEM != null)
                        {
                            OAuthUserInfo.SchoolHistoryList.Remove(removeITEM);
                        }
                        OAuthUserInfo.ThisSchool = school;
                        // Topmost is false only while ShowDialog blocks. After the dialog closes,
                        // the form is set topmost again whatever its earlier value was.
                        Form.Topmost = false;
                        var successSet = new SchoolInformationSetSuccess(school);
                        successSet.Owner = Form;
                        successSet.ShowDialog();
                        Form.Topmost = true;
                    }
                }
                else
                {
                    // Welvidex_Main branch: the same steps, run against the main window itself.
                    var mw = System.Windows.Application.Current.MainWindow;
                    Welvidex_Main Form = mw as Welvidex_Main;
                    if (Form == null)
                        return;
                    if (!Form.Dispatcher.CheckAccess())
                    {
                        Action find_result = () =>
                        {
                            MessageProcess_Code_SetSchoolFinished(ObjData);
                        };
                        Form.Dispatcher.Invoke(find_result);
                    }
                    else
                    {
                        string schoolID = school.ID;
                        var s = from p in OAuthUserInfo.SchoolHistoryList where p.ID == schoolID select p;
                        School removeITEM = s.SingleOrDefault();
                        if (removeITEM != null)
                        {
                            OAuthUserInfo.SchoolHistoryList.Remove(removeITEM);
                        }
                        OAuthUserInfo.ThisSchool = school;
                        Form.Topmost = false;
                        var successSet = new SchoolInformationSetSuccess(school);
                        successSet.Owner = Form;
                        successSet.ShowDialog();
                        Form.Topmost = true;
                    }
                }
                // Any exception from the lookup, the list changes or the dialog is caught, and the
                // method returns without logging it.
                return;
            }
            catch (Exception ex)
            {
                return;
            }
        }
        #endregion

        #region 设置学校管理员
        public static void MessageProcess_Code_SetSchoolAdmin(byte[] ObjData)
        {
            // Binds the received SchoolBlackUser list to lvBlackList, and only while the main
            // window is a SchoolSetting.
            List<TransCommand.SchoolBlackUser> result = NetPublicFuncation.Proto_BytesToObject<List<TransCommand.SchoolBlackUser>>(ObjData);
            var mw = System.Windows.Application.Current.MainWindow;
            SchoolSetting Form = mw as SchoolSetting;
            if (Form == null)
                return;

            if (!Form.Dispatcher.CheckAccess())
            {
                Action find_result = () =>
                {
                    MessageProcess_Code_SetSchoolAdmin(ObjData);
                };
                Form.Dispatcher.Invoke(find_result);
            }
            else
            {
                // A new collection replaces O_SchoolBlackUser and is set directly as the list
                // view's ItemsSource.
                OAuthUserInfo.O_SchoolBlackUser = new ObservableCollection<TransCommand.SchoolBlackUser>(result);
                Form.lvBlackList.ItemsSource = OAuthUserInfo.O_SchoolBlackUser;
            }
        }
        #endregion

        #region 设置学校黑名单
        public static void MessageProcess_Code_SetSchoolPermission(byte[] ObjData)
        {
            // Same pattern for SchoolUserPermission entries, which are bound to
            // lvPermissionManager.
            List<TransCommand.SchoolUserPermission> result = NetPublicFuncation.Proto_BytesToObject<List<TransCommand.SchoolUserPermission>>(ObjData);
            var mw = System.Windows.Application.Current.MainWindow;
            SchoolSetting Form = mw as SchoolSetting;
            if (Form == null)
                return;

            if (!Form.Dispatcher.CheckAccess())
            {
                Action find_result = () =>
                {
                    MessageProcess_Code_SetSchoolPermission(ObjData);
                };
                Form.Dispatcher.Invoke(find_result);
            }
            else
            {
                // As above, the list view receives the new collection instance rather than a
                // refilled old one.
                OAuthUserInfo.O_SchoolUserPermission = new ObservableCollection<TransCommand.SchoolUserPermission>(result);
                Form.lvPermissionManager.ItemsSource = OAuthUserInfo.O_SchoolUserPermission;
            }
        }
        #endregion
		#endregion
    }
}
