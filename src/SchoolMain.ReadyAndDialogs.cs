/*
 * Turns clicks on the SchoolMain window's exam button and dialog buttons into commands sent to the
 * server over MyClientSocket.ws. Each command is built as a byte array by
 * MyClientSocket.CreateCommand and sent whole. The ready button's caption serves as the exam state
 * and chooses which command goes out. Dialogs are fetched from the window's Resources by key and
 * hidden after use.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolMain : MetroWindow, IComponentConnector
    {
        private async void BtnReady_Click(object sender, RoutedEventArgs e)
        {
            // The caption is compared as exact text, so a caption matching none of the four labels
            // makes the click do nothing.
            if (this.BtnReady.Content.ToString().Equals("未开始考试"))
            {
                // SingleOrDefault gives null when no exam across all courses matches the user's room
                // (SSID), and throws if more than one matches.
                var o_Exam = OAuthUserInfo.O_Course.SelectMany(o => o.exam, (o, exam) => new { o, exam })
                    .Where(o => o.exam.SSID == OAuthUserInfo.MyUser.SSID).Select(o => o.exam).SingleOrDefault();
                // With no matching exam, nothing is sent and no message is shown.
                if (o_Exam != null)
                {
                    if (o_Exam.Paper != null)
                    {
                        var bs = MyClientSocket.CreateCommand<bool>(UserCommand.ReadyForExamination, true);
                        MyClientSocket.ws.Send(bs, 0, bs.Length);
                    }
                    else
                    {
                        // An exam without a paper opens paper selection instead of sending the
                        // ready command.
                        linkSelectPaper_Click(sender, e);
                    }
                }

            }
            else if (this.BtnReady.Content.ToString().Equals("已经开始考试"))
            {
                var bs = MyClientSocket.CreateCommand<bool>(UserCommand.PreviewExaminationPaper, true);
                MyClientSocket.ws.Send(bs, 0, bs.Length);
            }
            else if (this.BtnReady.Content.ToString().Equals("出卷(进行中)"))
            {
                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "是",
                    NegativeButtonText = "否",
                    ColorScheme = this.MetroDialogOptions.ColorScheme
                };
                // Asks for confirmation first, since force-starting submits the papers of everyone
                // in the class and ends the exam.
                MessageDialogResult result = await this.ShowMessageAsync("强制开始考试", "强制开始考试是将当前班级所有人提交试卷并结束考试，是否强制结束考试？",
                        MessageDialogStyle.AffirmativeAndNegative, mySettings);

                // Choosing "否" or closing the dialog sends nothing.
                if (result == MessageDialogResult.Affirmative)
                {
                    var bs = MyClientSocket.CreateCommand<bool>(UserCommand.ForceStartExamination, true);
                    MyClientSocket.ws.Send(bs, 0, bs.Length);
                }

            }
            else if (this.BtnReady.Content.ToString().Equals("查看详情"))
            {
                // Sends the same preview command as the "已经开始考试" caption.
                var bs = MyClientSocket.CreateCommand<bool>(UserCommand.PreviewExaminationPaper, true);
                MyClientSocket.ws.Send(bs, 0, bs.Length);
            }
        }

        private async void btnCreateTeamSet_Click(object sender, RoutedEventArgs e)
        {
            var messageProvider = this.Resources["TeamCreateTimeMessageProvider"] as BaseMetroDialog;
            // The chosen end time is read from the tpEndTime combo box's text, which is then used
            // as the key into the TimeModel.GetTimes() table.
            var cb = TreeHelper.FindChild<ComboBox>(messageProvider, "tpEndTime");
            var timeName = cb.Text.ToString();
            var times = TimeModel.GetTimes();
            var tv = times[timeName];
            // Uses the tree's selected user first and falls back to the list view. If neither has
            // a user selected, the command is still sent with a null user.
            var user = this.tvSchool.SelectedValue as TransCommand.User;
            if (user == null)
            {
                user = listViewMain.SelectedValue as TransCommand.User;
            }
            TransCommand.UserDateTime utd = new TransCommand.UserDateTime()
            {
                user = user,
                timeValue = tv
            };
            var bs = MyClientSocket.CreateCommand<TransCommand.UserDateTime>(TransCommand.UserCommand.AllowedUserCreateTeam, utd);
            MyClientSocket.ws.Send(bs, 0, bs.Length);
            // The dialog is hidden only after the command has been sent.
            await this.HideMetroDialogAsync(messageProvider);
        }

        private async void btnCancelTeamSet_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling hides the dialog without sending anything.
            var messageProvider = this.Resources["TeamCreateTimeMessageProvider"] as BaseMetroDialog;
            await this.HideMetroDialogAsync(messageProvider);
        }

        private async void btnCloseExamMessage_Click(object sender, RoutedEventArgs e)
        {
            var messageProvider = this.Resources["ExamMessageProvider"] as BaseMetroDialog;
            await this.HideMetroDialogAsync(messageProvider);
        }

        private async void btnCancelExamMessage_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as the close handler; both hide ExamMessageProvider.
            var messageProvider = this.Resources["ExamMessageProvider"] as BaseMetroDialog;
            await this.HideMetroDialogAsync(messageProvider);
        }

        /// <summary>
        /// Shows msg in a dialog titled with the force-start caption and returns without waiting,
        /// because the method is async void.
        /// </summary>
        private async void ShowForceStartMessage(string msg)
        {
            MetroDialogSettings mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "是",
                ColorScheme = this.MetroDialogOptions.ColorScheme
            };
            // No result is read, because the single-button dialog only acknowledges the notice.
            await this.ShowMessageAsync("强制开始考试", msg, MessageDialogStyle.Affirmative, mySettings);
        }
    }
}
