/*
 * Builds the controls the teacher console shows in its flyouts and dialogs: a ban prompt, score
 * and question-record tables, a chat history view, an exam-transfer panel and a group list. The
 * score views all go through FlyoutTable, which narrows each exam's ExamScoreInfoList to one user
 * and turns header/path pairs into GridView columns. The course views take a position in
 * OAuthUserInfo.O_Course rather than a course ID. BanMessage reports its outcome through a
 * TaskCompletionSource, and AddSCF sends its change straight over MyClientSocket.ws.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TelroNor.ChatRichTextBox;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.TeacherExamControl
{
    /// <summary>Builds the tables the console's flyouts show.</summary>
    internal static class FlyoutTable
    {
        /// <summary>A list of the items with one column per (header, binding path) pair.</summary>
        public static ListView Create(IEnumerable items, params string[] headersAndPaths)
        {
            GridView view = new GridView();
            // headersAndPaths must have an even length, read in pairs: the header at i and the
            // binding path at i + 1, so ("得分", "UserScore") makes a column titled 得分 that shows
            // each item's UserScore.
            for (int i = 0; i < headersAndPaths.Length; i += 2)
                view.Columns.Add(new GridViewColumn { Header = headersAndPaths[i], DisplayMemberBinding = new System.Windows.Data.Binding(headersAndPaths[i + 1]) });
            return new ListView { View = view, ItemsSource = items };
        }

        /// <summary>The score records of the user in the exams.</summary>
        public static List<ExamScoreInfo> Scores(IEnumerable<O_Examination> exams, string userID)
        {
            // Exams whose ExamScoreInfoList is null are skipped, so a user with no records gets an
            // empty list rather than an exception.
            return exams.Where(e => e.ExamScoreInfoList != null).SelectMany(e => e.ExamScoreInfoList).Where(s => s.UserID == userID).ToList();
        }
    }

    /// <summary>
    /// Asks for the length and reason of a ban. Shown as a dialog (ShowDialogAsync) or in the
    /// console's left flyout; Result completes with true on 确认 and false on 取消.
    /// </summary>
    public class BanMessage : BaseMetroDialog
    {
        /// <summary>
        /// Completes only once; because Finish uses TrySetResult, only the first button click
        /// decides Result and later clicks are ignored.
        /// </summary>
        private readonly TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
        public Flyout internalLeftWindow { get; set; }
        public Button AffirmativeButton = new Button { Content = "确认", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
        public Button NegativeButton = new Button { Content = "取消", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
        /// <summary>
        /// Offers the keys of TimeModel.GetTimes() with the first one preselected, so a length is
        /// always chosen.
        /// </summary>
        private readonly ComboBox time = new ComboBox { ItemsSource = TimeModel.GetTimes().Keys, SelectedIndex = 0, Margin = new Thickness(0, 0, 0, 5) };
        private readonly TextBox reason = new TextBox();

        public BanMessage()
        {
            Title = "禁言";
            AffirmativeButton.Click += (s, e) => Finish(true);
            NegativeButton.Click += (s, e) => Finish(false);
            Content = new StackPanel
            {
                Children =
                {
                    new TextBlock { Text = "禁言时长" }, time, new TextBlock { Text = "禁言原因" }, reason,
                    new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { AffirmativeButton, NegativeButton } }
                }
            };
        }

        public Task<bool> Result
        {
            get { return result.Task; }
        }

        private void Finish(bool confirmed)
        {
            // internalLeftWindow is set only when the prompt sits in the left flyout; when it is
            // shown as a dialog it stays null, and the caller must hide the dialog itself.
            result.TrySetResult(confirmed);
            if (internalLeftWindow != null)
                internalLeftWindow.IsOpen = false;
        }
    }

    /// <summary>The user's mock-paper records (模拟卷): his scores in the exams of the course.</summary>
    public class HistoryUserPaperInfo : UserControl
    {
        public HistoryUserPaperInfo(User user, int examindex, Flyout internalLeftWindow)
        {
            // examindex is a position in O_Course, not an ID; an index outside the list throws
            // before any table is built.
            O_Course course = OAuthUserInfo.O_Course[examindex];
            Content = FlyoutTable.Create(FlyoutTable.Scores(course.exam, user.UserID), "考试", "ExamID", "得分", "UserScore", "满分", "FullScore", "及格分", "PassMark");
            // The header is set on Loaded, after OpenFlyout has copied the tab header, so this
            // title replaces it; the name falls back to the account only when NickName is null.
            Loaded += (s, e) => internalLeftWindow.Header = (user.NickName ?? user.UserName) + " 的模拟卷记录 - " + course.ClassName;
        }
    }

    /// <summary>The user's question records (做题): right and wrong answers in the exams of the course.</summary>
    public class HistoryUserTestInfo : UserControl
    {
        public HistoryUserTestInfo(User user, int examindex, Flyout internalLeftWindow)
        {
            O_Course course = OAuthUserInfo.O_Course[examindex];
            Content = FlyoutTable.Create(FlyoutTable.Scores(course.exam, user.UserID), "考试", "ExamID", "答对", "RightTopicCount", "答错", "ErrorTopicCount");
            // Uses the same score records as the mock-paper view, but shows the right and wrong
            // answer counts instead of the marks.
            Loaded += (s, e) => internalLeftWindow.Header = (user.NickName ?? user.UserName) + " 的做题记录 - " + course.ClassName;
        }
    }

    /// <summary>The user's result in one exam.</summary>
    public class HistoryUserPaperScore : UserControl
    {
        public HistoryUserPaperScore(string examID, string userID)
        {
            // Matches the exam ID across every course, so if several exam entries share the ID,
            // their records are merged into one table.
            IEnumerable<O_Examination> exams = OAuthUserInfo.O_Course.SelectMany(c => c.exam).Where(e => e.ID == examID);
            Content = FlyoutTable.Create(FlyoutTable.Scores(exams, userID), "得分", "UserScore", "满分", "FullScore", "及格分", "PassMark", "答对", "RightTopicCount", "答错", "ErrorTopicCount");
        }
    }

    /// <summary>The stored messages FromUserID sent to ToUserID, shown as in the chat box.</summary>
    public class ChatHistory : UserControl
    {
        public string FromName { get; set; }
        public string ToName { get; set; }
        public string FromUserID { get; set; }
        public string ToUserID { get; set; }

        /// <summary>
        /// The four properties are filled after construction, so the history is read on Loaded,
        /// when they are already set.
        /// </summary>
        public ChatHistory()
        {
            RichTextBox box = new RichTextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Content = box;
            Loaded += (s, e) =>
            {
                // The box is cleared first, so loading again, for example when the flyout is
                // reopened, does not repeat the messages.
                box.Document.Blocks.Clear();
                // Reads all stored messages of FromUserID and keeps only those sent to ToUserID;
                // each MessageContent is a JSON list of MessageContent parts.
                foreach (SendUserMessage message in DBOperation.GetAllMessages(FromUserID).Where(m => m.ToUserID == ToUserID))
                    RichTextBoxRealization.AppendRecvRichTextBoxEx(box, FromName + " → " + ToName, FromUserID, JsonConvert.DeserializeObject<List<MessageContent>>(message.MessageContent), ShowTime.Server, HeaderColor.Green, message.SendDateTime);
            };
        }
    }

    /// <summary>
    /// 同科补录: moves the user into another exam of the course his exam belongs to.
    /// </summary>
    public class AddSCF : UserControl
    {
        public AddSCF(User user)
        {
            // The course is the one that contains the user's current exam; with none, the list
            // stays empty and 补录 can send nothing.
            O_Course course = OAuthUserInfo.O_Course.FirstOrDefault(c => c.exam.Any(e => e.ID == user.ExamID));
            // The user's current exam is left out, so he can only be moved to a different exam.
            ListBox exams = new ListBox { DisplayMemberPath = "ExaminationName", ItemsSource = course == null ? null : course.exam.Where(e => e.ID != user.ExamID).ToList() };
            Button add = new Button { Content = "补录", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2), HorizontalAlignment = HorizontalAlignment.Right };
            add.Click += (s, e) =>
            {
                O_Examination exam = exams.SelectedItem as O_Examination;
                if (exam == null)
                    return;
                // Only the identity fields are copied, plus the target exam's ExamID, SSID and
                // SID; a null SID is sent as 0.
                User moved = new User { UserID = user.UserID, UserName = user.UserName, NickName = user.NickName, SchoolID = user.SchoolID, ExamID = exam.ID, SSID = exam.SSID, SID = exam.SID.GetValueOrDefault() };
                byte[] cmd = MyClientSocket.CreateCommand(UserCommand.TransferUser, moved);
                MyClientSocket.ws.Send(cmd, 0, cmd.Length);
            };
            DockPanel panel = new DockPanel();
            // The button is docked at the bottom and added first, so the exam list, as the last
            // child, fills the rest of the panel.
            DockPanel.SetDock(add, Dock.Bottom);
            panel.Children.Add(add);
            panel.Children.Add(exams);
            Content = panel;
        }
    }

    /// <summary>
    /// 课程班管理: the groups of the course class and the school's groups.
    /// </summary>
    public class ManagerLXTeacher : UserControl
    {
        public ManagerLXTeacher(IEnumerable group, IEnumerable groupsList)
        {
            Content = new StackPanel
            {
                Children =
                {
                    new TextBlock { Text = "本班群组" }, new ListBox { ItemsSource = group, Height = 200 },
                    new TextBlock { Text = "学校群组" }, new ListBox { ItemsSource = groupsList, Height = 200 }
                }
            };
        }
    }
}
