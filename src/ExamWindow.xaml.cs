/*
 * Hosts an embedded browser for an exam session and keeps it in step with the exam server. On
 * load, the Action string picks a path: "view" fetches the paper's progress and topic offsets,
 * "scoring" makes no request, and any other action posts a Doing or Restart status to get a
 * progress ID. Both requests write their result back into the shared
 * PublicProperty.PS.Md.AttachInfo JSON. In view mode with an exam object, a one-second
 * DispatcherTimer counts the paper's time down and pushes each remaining value to page script.
 * Closing waits for a confirmation dialog, then notifies the server over the socket and releases
 * the browser.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelroNor.Other;
using TelroNor.OAuth;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.BrowserCommon.MemoryShare;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// ExamWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "<挂起>")]
    public partial class ExamWindow : MetroWindow
    {
        /// <summary>
        /// Compared against "view", "re" and "scoring" on load, and also passed to the page as its
        /// action query parameter.
        /// </summary>
        String Action = string.Empty;
        private DispatcherTimer timerExamTask = new DispatcherTimer();
        bool closeConfirmed = false;

        //试卷对象
        O_Examination exam;

        //学生考试课程
        O_Course course;

        //窗体进入模式
        public ExamWindow(String Action, O_Examination exam, O_Course course)
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            this.Action = Action;
            this.exam = exam;            
            this.course = course;
            this.Loaded += ExamWindow_Loaded;
            this.PreviewKeyDown += ExamWindow_PreviewKeyDown;
            this.Closing += ExamWindow_Closing;
            // The title reads the course and the exam's Paper, so a null course, exam or Paper
            // throws a NullReferenceException here.
            this.Title = OAuthUserInfo.CurrentSchool.SchoolName + " - " + course.ClassName + " - " + exam.Paper.PaperTitle;
            // Navigation starts during construction, before Loaded fires, so the page is requested
            // before the server calls in the Loaded handler finish.
            btnRef_Click(null, null);
        }
        public ExamWindow(string Action)
        {
            InitializeComponent();
            this.Action = Action;
            this.Loaded += ExamWindow_Loaded;
            this.PreviewKeyDown += ExamWindow_PreviewKeyDown;
            this.Closing += ExamWindow_Closing;
            btnRef_Click(null, null);
            // This constructor leaves exam and course null and takes the title from the JSON held
            // in AttachInfo instead.
            IDS ids = Newtonsoft.Json.JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
            this.Title = ids.PaperTitle;

        }

        void ExamWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Repeats are ignored so that holding Tab does not flip the flyout open and shut.
            // Marking the event handled keeps Tab from moving keyboard focus.
            if (e.Key == Key.Tab && !e.IsRepeat)
            {
                flyoutScoreList.IsOpen = !flyoutScoreList.IsOpen;
                e.Handled = true;
            }
        }

        //窗口加载事件 
        async void ExamWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //添加到全局窗口集合
            PublicProperty.GlobalWindows.Add(GetType().Name, this);

            //考试环节
            if (Action == "view")
            {
                // The view path reads the current IDs from AttachInfo, asks the server for
                // progress and topic offsets, and writes the updated object back so later readers
                // of AttachInfo see the new values.
                IDS md = Newtonsoft.Json.JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
                var GetAnswer = TelroNor.OAuth.OAuthFunc.Get("http://" + URLConfig.Dic_URL["ExamHost"] + "/EA/PaperCollection.ashx?PaperID=" + md.PaperID +
                    "&ProgID=" + md.ProgressID);
                TopicOffsetIndex Result = Newtonsoft.Json.JsonConvert.DeserializeObject<TopicOffsetIndex>(await GetAnswer);
                // ProgressID is stored as its string form, the same form the other path stores
                // from reply.Message.
                md.ProgressID = Result.ProgressID.ToString();
                md.TopicIDOffset = Result.TopicIDOffset;
                md.TopicIndex = Result.TopicIndex;
                PublicProperty.PS.Md.AttachInfo = Newtonsoft.Json.JsonConvert.SerializeObject(md);
            }
            else if (Action != "scoring")
            {
                // For example, Action "re" sends Restart, and any other action that is neither
                // view nor scoring sends Doing.
                String StatusCode = "Doing";
                //抛卷 重做
                if (Action == "re")
                {
                    StatusCode = "Restart";
                }
                else
                {
                    StatusCode = "Doing";
                }

                //get过程
                IDS md = Newtonsoft.Json.JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);

                var param = new Dictionary<String, String>() {
                        {"StatusCode" , StatusCode},
                        {"PaperID",md.PaperID}
                        };
                var postData = OAuthFunc.PostForm("http://" + URLConfig.Dic_URL["ExamHost"] + "/EA/ExamPaper.ashx", param);
                String getData = await postData;

                // The reply's Message carries the new progress ID, which replaces md.ProgressID
                // before AttachInfo is rewritten.
                var reply = Newtonsoft.Json.JsonConvert.DeserializeObject<ShowMessage>(getData);
                md.ProgressID = reply.Message;
                PublicProperty.PS.Md.AttachInfo = Newtonsoft.Json.JsonConvert.SerializeObject(md);
            }

            // The countdown only runs in view mode for a window given its exam; the AttachInfo
            // constructor has no exam, so it shows no countdown.
            if (Action.Equals("view") && exam != null)
            {


                //倒计时显示试卷时间
                timerExamTask.Interval = new TimeSpan(0, 0, 1);
                timerExamTask.Tag = e;
                // The closure captures timeCount, so every tick decrements the same variable. With
                // ExamTime 3, the first three ticks send 2, 1 and 0; the fourth sees 0, stops the
                // timer and calls sdk__finish.
                int timeCount = exam.Paper.ExamTime;//记录当前倒计时间，方便回传前台
                timerExamTask.Tick += delegate(object tsender, EventArgs tEvent)
                {
                    if (timeCount == 0)
                    {
                        timerExamTask.Stop();
                        this.browser.ExecuteJavaScript("sdk__finish();");
                        return;
                    }
                    timeCount--;
                    if (this.browser != null)
                    {
                        //回传剩余时间到前台js中
                        this.browser.ExecuteJavaScript("ClientEngine_InvokeSubmitFunction(\"20\",\"" + timeCount + "\");");
                    }
                };

                //启动
                timerExamTask.Start();
            }
        }


        //关闭窗口事件      
        async void ExamWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The first close attempt is always cancelled because closeConfirmed starts false; the
            // dialog then decides, and the Close call below re-enters this handler with it set, so that
            // pass is let through without asking again.
            e.Cancel = !closeConfirmed;
            if (closeConfirmed)
                return;
            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                AnimateShow = true,
                AnimateHide = false,
                ColorScheme = MetroDialogOptions.ColorScheme
            };

            // e.Cancel is set before this await because the Closing event reads it when the
            // handler first yields, not after the dialog answers.
            MessageDialogResult result = await this.ShowMessageAsync("您确定关闭嘛？", "关闭窗口后，考试会被迫终止",
                MessageDialogStyle.AffirmativeAndNegative, mySettings);
            // Only an affirmative answer sets closeConfirmed, so cancelling the dialog leaves the window
            // open and the next close asks again.
            closeConfirmed = (result == MessageDialogResult.Affirmative);
            if (closeConfirmed)
            {
                // Removes the entry that Loaded added under the same type-name key.
                PublicProperty.GlobalWindows.Remove(this.GetType().Name);//从全局窗口集合移除

                //向服务器发送消息
                byte[] buffer = MyClientSocket.CreateCommand(UserCommand.ExamWindowClosed, true);
                // The closure command goes to the server before the timer stops and the window
                // closes.
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);

                //客户端停止计时
                timerExamTask.Stop();
                // The browser is disposed before Close, so nothing should touch it once closeConfirmed
                // is true.
                browser.Dispose();
                this.Close();
            }
        }

        //刷新按钮事件
        private void btnRef_Click(object sender, RoutedEventArgs e)
        {
            // Action is passed as the action query parameter, so the page can tell the mode.
            browser.NavigateTo(PublicProperty.WelvidexMainHome + "/Pages/CoursewareDownload.aspx?action=" + Action);
        }


        //按钮成绩列表点击
        private void btnScoreList_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the Tab key, which toggles the flyout, this only opens it.
            flyoutScoreList.IsOpen = true;
        }




    }
}
