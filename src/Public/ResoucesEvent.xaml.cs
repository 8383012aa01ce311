/*
 * Handles button clicks raised from this resource dictionary's templates. Each button's Tag
 * carries a User, and the action depends on that user's exam status. A resting or silent user
 * causes the current user to be sent to the server in a TransferUser command carrying the clicked
 * user's SID and SSID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TransCommand;
using TelroNor.OAuth;
using TelroNor.Net;

namespace TelroNor.Public
{
    /// <summary>
    /// ResoucesEvent.xaml 的交互逻辑
    /// </summary>
    public partial class ResoucesEvent : ResourceDictionary
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ResoucesEvent()
        {
        }

        /// <summary>
        /// 点击按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            // The Tag must hold a User, because the switch reads u without a null check.
            User u = bt.Tag as User;
            switch (u.ExamStatus)
            {
                case ExamStatus.Rest:
                case ExamStatus.Silence:
                    {
                        User MyUser = OAuthUserInfo.MyUser;
                        // SID and SSID go through Convert, so any value convertible to Int64 or
                        // Int32 is accepted.
                        MyUser.SID = Convert.ToInt64(u.SID);
                        MyUser.SSID = Convert.ToInt32(u.SSID);
                        byte[] buffer = MyClientSocket.CreateCommand(UserCommand.TransferUser, MyUser);
                        MyClientSocket.ws.Send(buffer, 0, buffer.Length);
                    }
                    break;

                // An interacting user, or any other status, sends nothing.
                case ExamStatus.Interacting:
                    break;
                default:
                    break;
            }
        }



    }
}
