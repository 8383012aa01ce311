/*
 * Dispatches each reply frame read by TcpCore to a handler chosen by its MajorCmd, and for two
 * commands also by MinorCmd or Result; every case returns once its handler has run. TcpCore's
 * receive thread calls TcpProcess through the application dispatcher, so the handlers run on the
 * UI thread. AddNewWindow and ModifyAndRemoveUserDialog use PublicProperty's per-user window
 * registries, keyed by UserID, to reuse an open window or close it rather than open a second one.
 */
using System;
using System.Linq;
using System.Windows;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        /// <summary>
        /// Routes a reply of the TCP side (TcpCore) on its MajorCmd, which is the request's, to
        /// its handler in TransMessageProcess.TcpCommands.cs. As in TransProcess, commands
        /// without a case are ignored and exceptions are swallowed.
        /// </summary>
        public static void TcpProcess(TransHeader header, byte[] ObjData)
        {
            // An exception from any handler is caught here and not passed back to TcpCore.Receive.
            // That loop catches only IOException, so such an exception would otherwise end the
            // reading thread.
            try
            {
                switch (header.MajorCmd)
                {
                    // MinorCmd 0 answers the sender; the rest of the school gets the change.
                    case NetCmd.Cmd_SetSchool:
                        if (header.MinorCmd == 0)
                            MessageProcess_Code_SetSchoolFinished(ObjData);
                        else
                            MessageProcess_Code_UpdateSchoolFinished(ObjData);
                        return;

                    // All three attention commands share one handler, which reads the school
                    // attention info from ObjData whichever change produced it.
                    case NetCmd.Cmd_CleintAddSchoolAttention:
                    case NetCmd.Cmd_InsertAttention:
                    case NetCmd.Cmd_DeleteAttention:
                        MessageProcess_Code_SchoolAttentionInfo(ObjData);
                        return;

                    case NetCmd.Cmd_UploadOneSignature:
                        MessageProcess_Code_UploadSignatureFinished(ObjData);
                        return;

                    case NetCmd.Cmd_UpdateOneSignature:
                        MessageProcess_Code_UpdateSignatureFinished(ObjData);
                        return;

                    case NetCmd.Cmd_DeleteOneSignature:
                        MessageProcess_Code_DeleteSignatureFinished(ObjData);
                        return;

                    case NetCmd.Cmd_UpdateGroup:
                        MessageProcess_Code_UpdateGroupFinished(ObjData);
                        return;

                    case NetCmd.Cmd_DeleteGroup:
                        MessageProcess_Code_DeleteGroupFinished(ObjData);
                        return;

                    case NetCmd.Cmd_UpdateFriend:
                        MessageProcess_Code_UpdateFriendsFinished(ObjData);
                        return;

                    case NetCmd.Cmd_DeleteFriend:
                        MessageProcess_Code_DeleteFriendsFinished(ObjData);
                        return;

                    // Result 0 is a finished upload, any other value a failed one.
                    case NetCmd.Cmd_UploadTaskFileFailed:
                        if (header.Result == 0)
                            MessageProcess_Code_UploadTaskFileFinished(ObjData);
                        else
                            MessageProcess_Code_UploadTaskFileFailed(ObjData);
                        return;

                    case NetCmd.Cmd_TestPaper:
                        MessageProcess_Code_TestPaperFinished(ObjData);
                        return;

                    case NetCmd.Cmd_OneSchoolInfo:
                        MessageProcess_Code_SuperSchool(ObjData);
                        return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 学校搜索结果显示之后；界面已由调用方复位
        /// </summary>
        public static void AfterSchoolSearchShown(SchoolMain sm)
        {
        }

        /// <summary>
        /// 打开或激活与发送者的聊天窗口
        /// </summary>
        public static void AddNewWindow(SendUserMessage sum)
        {
            // Invoke blocks the caller until the delegate has run on the UI thread, so a network
            // thread can call this method. WPF windows must be created and activated on that
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                // An open chat window for this sender is only brought to the front, so there is
                // never a second window for the same user.
                if (PublicFunction.ChatWindowIsExists(sum.FromUserID))
                {
                    PublicProperty.UserChatWindows[sum.FromUserID].Activate();
                    return;
                }
                // SingleOrDefault yields null when the sender is not in the friend list, and
                // throws when two friends share the same UserID.
                UserFriend uf = OAuthUserInfo.lFirend.Where(p => p.ToUser.UserID == sum.FromUserID).SingleOrDefault();
                ChatWindow chatwindow = new ChatWindow(uf);
                chatwindow.Show();
            }));
        }

        /// <summary>
        /// 关闭该用户已打开的资料窗口(窗口关闭时自行注销)
        /// </summary>
        public static void ModifyAndRemoveUserDialog(User u)
        {
            // If this user has no registered info window, nothing happens.
            if (PublicFunction.UserInfoWindowIsExists(u.UserID))
            {
                Window userInfo = PublicProperty.UserInfoWindows[u.UserID];
                // Close is marshalled to the window's own dispatcher, because a WPF window may
                // only be touched from the thread that owns it.
                userInfo.Dispatcher.Invoke(new Action(userInfo.Close));
            }
        }
    }
}
