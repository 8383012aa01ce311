using Newtonsoft.Json;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TelroNor.OAuth;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>The operations of the console's operation panel, in the order of its radio buttons.</summary>
    public enum WorkItemGame
    {
        None,
        考试,
        练习,
        成绩
    }

    /// <summary>How an exam window was left: handed in, or as a mock run that loads the exam again.</summary>
    public enum BtnTryExamAnswer
    {
        正式考试,
        模拟考试
    }

    /// <summary>The state of one exam run, shared by the console and the exam window.</summary>
    public class ExamParamDataContext
    {
        public DateTime BeginTime { get; set; }
        public O_Examination examination { get; set; }
        public WorkItemGame CurrentGameItem { get; set; }
        public BtnTryExamAnswer BtnTryExam { get; set; }
        public DateTime AnswerEndTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>Raised by an exam window; id "1" means the exam is over and the window may go.</summary>
    public class ExamClearEventArgs : EventArgs
    {
        public string id;
    }

    /// <summary>A rounded frame around one child.</summary>
    public class RoundedRectangle : Border
    {
        public RoundedRectangle()
        {
            CornerRadius = new CornerRadius(6);
        }
    }

    /// <summary>
    /// Builds the exam views from the loaded paper (PublicParam.ExamQuestionsTree): the questions,
    /// and beside them one answer box per question. A paper with no questions gives the
    /// questions view only. The first grid carries the run's ExamParamDataContext.
    /// </summary>
    public static class LoadingQuestionData
    {
        public static List<Grid> LoadingQuestionPaper(O_Examination exam)
        {
            ExamQuestionSet set = PublicParam.ExamQuestionsTree;
            StackPanel questions = new StackPanel { Margin = new Thickness(10) };
            questions.Children.Add(new TextBlock { Text = set.Title, FontSize = 16, FontWeight = FontWeights.Bold });
            StackPanel answers = new StackPanel { Margin = new Thickness(10) };
            for (int i = 0; i < set.Questions.Count; i++)
            {
                questions.Children.Add(new TextBlock { Text = (i + 1) + ". " + set.Questions[i].Content, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) });
                answers.Children.Add(new TextBlock { Text = (i + 1) + ".", Margin = new Thickness(0, 6, 0, 0) });
                answers.Children.Add(new TextBox());
            }
            List<Grid> grids = new List<Grid>();
            grids.Add(new Grid { DataContext = new ExamParamDataContext { examination = exam }, Children = { new ScrollViewer { Content = questions } } });
            if (set.Questions.Count > 0)
                grids.Add(new Grid { Children = { new ScrollViewer { Content = answers } } });
            return grids;
        }
    }

    /// <summary>
    /// An exam window: 模拟考试 ends a mock run, 交卷 hands the exam in; both raise Clear with id "1".
    /// </summary>
    public class AnsweringWindow : Window
    {
        public event EventHandler<ExamClearEventArgs> Clear;
        protected readonly Grid body = new Grid();

        public AnsweringWindow()
        {
            Width = 900;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button mock = new Button { Content = "模拟考试", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            Button hand = new Button { Content = "交卷", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            mock.Click += (s, e) => Finish(BtnTryExamAnswer.模拟考试);
            hand.Click += (s, e) => Finish(BtnTryExamAnswer.正式考试);
            DockPanel root = new DockPanel();
            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { mock, hand } };
            DockPanel.SetDock(bar, Dock.Bottom);
            root.Children.Add(bar);
            root.Children.Add(body);
            Content = root;
            Loaded += (s, e) =>
            {
                ExamParamDataContext param = DataContext as ExamParamDataContext;
                Title = param.examination.ExaminationName;
                if (body.Children.Count == 0)
                    body.Children.Add(new TextBlock { Text = "本考试没有试题，答卷完成后请交卷。", Margin = new Thickness(10) });
            };
        }

        private void Finish(BtnTryExamAnswer how)
        {
            (DataContext as ExamParamDataContext).BtnTryExam = how;
            Clear?.Invoke(this, new ExamClearEventArgs { id = "1" });
        }
    }

    /// <summary>The exam window of a paper with questions: questions left, answers right.</summary>
    public class ExamForeAndAnswerWindow : AnsweringWindow
    {
        public Grid ExamForeLeft = new Grid();
        public Grid ExamAnswerRight = new Grid();

        public ExamForeAndAnswerWindow()
        {
            body.ColumnDefinitions.Add(new ColumnDefinition());
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(300) });
            Grid.SetColumn(ExamAnswerRight, 1);
            body.Children.Add(ExamForeLeft);
            body.Children.Add(ExamAnswerRight);
        }
    }

    /// <summary>Asks whether the paper is published as the exam's paper or as its retake paper.</summary>
    public class PublilshWindow : Window
    {
        public TextBlock title = new TextBlock { Margin = new Thickness(10), FontSize = 14 };
        public Button Publish = new Button { Content = "发布", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
        public Button Replenish = new Button { Content = "补考", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };

        public PublilshWindow()
        {
            Title = "发布试卷";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new StackPanel
            {
                Children = { title, new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { Publish, Replenish } } }
            };
        }
    }

    /// <summary>
    /// Edits a question paper kept in the document's file. 保存 writes the file and closes with
    /// true; examQuestionSet is the paper.
    /// </summary>
    public class BuildExamination : Window
    {
        public ExamQuestionSet examQuestionSet;
        private readonly DoucmentModel document;
        private readonly ListBox list = new ListBox { DisplayMemberPath = "Content", Height = 200 };
        private readonly TextBox content = new TextBox { AcceptsReturn = true, Height = 60, TextWrapping = TextWrapping.Wrap };

        public BuildExamination(DoucmentModel document, ExamQuestionSet set, BuildModel mode)
        {
            this.document = document;
            examQuestionSet = set;
            if (mode == BuildModel.Edit && new FileInfo(document.FilePath).Length > 0)
                examQuestionSet = JsonConvert.DeserializeObject<ExamQuestionSet>(File.ReadAllText(document.FilePath));
            if (examQuestionSet.Title == null)
                examQuestionSet.Title = document.FileName;
            list.ItemsSource = examQuestionSet.Questions;
            Width = 500;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button add = new Button { Content = "添加", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            Button remove = new Button { Content = "删除", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            Button save = new Button { Content = "保存", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            Button cancel = new Button { Content = "取消", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2), IsCancel = true };
            add.Click += (s, e) =>
            {
                examQuestionSet.Questions.Add(new ExamQuestion { Content = content.Text });
                list.Items.Refresh();
                content.Text = "";
            };
            remove.Click += (s, e) =>
            {
                examQuestionSet.Questions.Remove(list.SelectedItem as ExamQuestion);
                list.Items.Refresh();
            };
            save.Click += (s, e) =>
            {
                File.WriteAllText(document.FilePath, JsonConvert.SerializeObject(examQuestionSet));
                DialogResult = true;
            };
            Content = new StackPanel
            {
                Margin = new Thickness(10),
                Children =
                {
                    list, new TextBlock { Text = "试题" }, content,
                    new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { add, remove, save, cancel } }
                }
            };
        }

        public string MainTitle
        {
            get { return Title; }
            set { Title = value; }
        }
    }

    /// <summary>
    /// Fetches a level's data before the game runs: besides the module files it copies the
    /// level database (LocalPath, under the app folder) into LocalDBFilePath, then starts the
    /// module's program for the level when IsRunGame is set.
    /// </summary>
    public class GameDownLoadDialog : Modules.DownLoadDialog
    {
        public string LocalDBFilePath { get; set; }
        public GameItem game { get; set; }
        public string LocalPath { get; set; }
        public bool Answer { get; set; }
        public bool IsPublish { get; set; }
        public bool IsRunGame { get; set; }

        protected override void Download()
        {
            base.Download();
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LocalPath);
            string target = Path.Combine(LocalDBFilePath, LocalPath);
            if (File.Exists(source))
            {
                target.CreateFileDir();
                File.Copy(source, target, true);
            }
            string program = Path.Combine(ModulePath, MiniCurrent + ".exe");
            if (IsRunGame && File.Exists(program))
                PublicFunction.RunExec(program, game.ID + " " + Answer + " " + IsPublish);
        }
    }
}

namespace TelroNor.Modules
{
    /// <summary>Whether the download dialog shows its note that local (cached) files are used.</summary>
    public static class Cache
    {
        public static Visibility Visibility { get; set; } = Visibility.Visible;
    }

    /// <summary>
    /// Brings a module's files (WorkFile/{MiniCurrent} under the app folder) into the user's
    /// local folder, showing progress, and closes when done.
    /// </summary>
    public class DownLoadDialog : Window
    {
        public string MiniCurrent { get; set; }

        public DownLoadDialog()
        {
            Title = "下载";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            TextBlock status = new TextBlock { Margin = new Thickness(10) };
            TextBlock cache = new TextBlock { Text = "已下载的文件将从本地缓存读取", Margin = new Thickness(10, 0, 10, 10) };
            Content = new StackPanel { Children = { status, new ProgressBar { IsIndeterminate = true, Height = 12, Margin = new Thickness(10, 0, 10, 10) }, cache } };
            Loaded += async (s, e) =>
            {
                status.Text = "正在下载 " + MiniCurrent;
                cache.Visibility = Cache.Visibility;
                await Task.Run(() => Download());
                Close();
            };
        }

        protected string ModulePath
        {
            get { return Path.Combine(MethodExtender.AppLocalFilePath, MiniCurrent); }
        }

        protected virtual void Download()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkFile", MiniCurrent);
            if (!Directory.Exists(source))
                return;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(ModulePath, file.Substring(source.Length + 1));
                target.CreateFileDir();
                File.Copy(file, target, true);
            }
        }
    }
}
