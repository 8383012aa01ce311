/*
 * Callbacks that run when the server answers attention, friend-removal, exam and notice messages.
 * Each one hands its work to the WPF UI thread through App.Current.Dispatcher.Invoke. It then
 * edits the shared lists in OAuth.OAuthUserInfo or the window passed as sender. The attention and
 * removal handlers keep the fans, friend and attention lists in step and then call the supplied
 * refresh delegate. The exam handlers find an exam by course and exam id inside
 * OAuthUserInfo.O_Course, store the received paper or scores there, and push them into a browser
 * page or score window. The public handlers are static and marked Synchronized, so they share one
 * lock on the class type and two of them never run at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WS_Net;
using TransCommand;
using System.Windows;
using System.Runtime.CompilerServices;
using TelroNor.OAuth;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace TelroNor.Net
{
    public static partial class TransMessageProcess
    {
        /// <summary>
        /// 添加关注成功时处理方法
        /// </summary>
        /// <param name="school">关注的学校</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="e">用于查看返回参数，如返回中有错误提示应显示给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void AddAttentionSchoolOK(
            School school, object sender, ReturnMessageEventArgs e)
        {
            //添加关注成功后进行UI更新
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                // A null school skips the removal, but the dispatcher call still runs and
                // completes.
                if (school != null)
                {
                    // The removal runs inside the dispatcher delegate, so the list changes on the
                    // UI thread.
                    OAuth.OAuthUserInfo.SchoolAttentionList.Remove(school);
                }
            }));
        }
        /// <summary>
        /// 添加关注成功时处理方法
        /// </summary>
        /// <param name="u">用户好友列表</param>
        /// <param name="UserId">用户ID</param>
        /// <param name="refresh">添加关注后自动刷新列表方法</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="e">用于查看返回参数，如返回中有错误提示应显示给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void AttentionUserOK(User u, string UserId, Action refresh,
            object sender, ReturnMessageEventArgs e)
        {
            //添加关注成功后进行UI更新
            UserFriend fan = OAuth.OAuthUserInfo.lFans.Where(p => p.ToUser.UserID == UserId).SingleOrDefault();
            // The three lookups run on the calling thread before Invoke. SingleOrDefault gives
            // null when no entry has UserId and throws if two entries share it, which ends the
            // handler before any list is changed.
            UserFriend firend = OAuth.OAuthUserInfo.lFirend.Where(p => p.ToUser.UserID == UserId).SingleOrDefault();
            UserFriend attention = OAuth.OAuthUserInfo.lAttention.Where(p => p.ToUser.UserID == UserId).SingleOrDefault();
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                // The user may sit in any of the three lists. Each entry found is removed on its
                // own, so a user in none of them changes nothing.
                if (fan != null)
                {
                    OAuth.OAuthUserInfo.lFans.Remove(fan);
                }

                if (firend != null)
                {
                    OAuth.OAuthUserInfo.lFirend.Remove(firend);
                }

                if (attention != null)
                {
                    OAuth.OAuthUserInfo.lAttention.Remove(attention);
                }
            }));
            // refresh runs after Invoke returns, so the lists are already updated when it reads
            // them.
            refresh();
        }
        /// <summary>
        /// 对方删除我成功后处理方法
        /// </summary>
        /// <param name="df">接收删除消息</param>
        /// <param name="refresh">删除后更新UI方法</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="e">用于查看返回参数，如返回中有错误提示应给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void RemoveAttentionOK(DeleteFirend df, Action refresh,
            object sender, ReturnMessageEventArgs e)
        {
            //在服务器端未抛出异常，解除关系成功后进行UI更新
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                // Flags 2 and 4 move an entry out of the friend list, into fans or into attention.
                // Flags 1 and 3 only remove. Any other flag changes nothing, but refresh still runs.
                switch (df.Flag)
                {
                    // Flag 1 drops the attention entry whose ToUser matches df.ToUserID.
                    case 1:
                        UserFriend attention = OAuth.OAuthUserInfo.lAttention.Where(p => p.ToUser.UserID == df.ToUserID).SingleOrDefault();
                        OAuth.OAuthUserInfo.lAttention.Remove(attention);
                        break;
                    // Flag 2 example: a friend entry with ToUserID 42 is removed from lFirend, and
                    // the same object is appended to lFans, so it keeps its data but now counts as
                    // a fan.
                    case 2:
                        UserFriend friendToFan = OAuth.OAuthUserInfo.lFirend.Where(p => p.ToUser.UserID == df.ToUserID).SingleOrDefault();
                        OAuth.OAuthUserInfo.lFirend.Remove(friendToFan);
                        // For flags 2 and 4, a missing friend entry moves nothing.
                        if (friendToFan != null)
                            OAuth.OAuthUserInfo.lFans.Add(friendToFan);
                        break;
                    case 3:
                        // Flag 3 removes the matching entry from lFans only.
                        UserFriend fan = OAuth.OAuthUserInfo.lFans.Where(p => p.ToUser.UserID == df.ToUserID).SingleOrDefault();
                        OAuth.OAuthUserInfo.lFans.Remove(fan);
                        break;
                    case 4:
                        // Flag 4 works like flag 2, but appends the friend entry to lAttention
                        // instead of lFans.
                        UserFriend friendToAttention = OAuth.OAuthUserInfo.lFirend.Where(p => p.ToUser.UserID == df.ToUserID).SingleOrDefault();
                        OAuth.OAuthUserInfo.lFirend.Remove(friendToAttention);
                        if (friendToAttention != null)
                            OAuth.OAuthUserInfo.lAttention.Add(friendToAttention);
                        break;
                }
            }));
            // refresh runs on the thread that called this handler, after the list changes have
            // finished on the UI thread.
            refresh();
        }
        /// <summary>
        /// 考试信息接收方法
        /// </summary>
        /// <param name="e">考试实体</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="ex">用于查看返回参数，如返回中有错误提示应显示给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReceiveExamMsg(Examination e, object sender,
            ReturnMessageEventArgs ex)
        {
            // Everything here runs on the UI thread, including the cast of sender to SchoolMain. A
            // sender of another type throws InvalidCastException before any lookup.
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                ((SchoolMain)sender).WindowState = WindowState.Minimized;
                O_Course ExamCourse = null;
                O_Examination ExamExam = null;
                // Searches every course for the exam with e.ID. The loop does not break, so if
                // several courses hold that exam, the last one found wins.
                for (int j = 0; j < OAuth.OAuthUserInfo.O_Course.Count; j++)
                {
                    O_Examination temp = OAuth.OAuthUserInfo.O_Course[j].exam.Where(
                    p => p.ID == e.ID).SingleOrDefault();
                    if (temp != null)
                    {
                        ExamCourse = OAuth.OAuthUserInfo.O_Course[j];
                        ExamExam = temp;
                    }
                }
                // With no matching exam the window stays minimized and no ExamWindow opens.
                if (ExamCourse == null || ExamExam == null)
                {
                    return;
                }
                // The window gets the found exam and course and opens in ScoringAction mode before
                // its score grid is filled.
                ExamWindow winExamWindow = new ExamWindow(BrowserCommon.CONST.ScoringAction, ExamExam, ExamCourse);
                winExamWindow.Show();
                winExamWindow.Activate();

                // This second pass stops at the first course that holds the exam. It replaces that
                // exam's ExamScoreInfoList with a new collection built from e.ScoreInfo and binds
                // the grid to it, so the grid and the stored exam share one collection.
                for (int i = 0; i < OAuth.OAuthUserInfo.O_Course.Count; i++)
                {
                    O_Examination exam = OAuth.OAuthUserInfo.O_Course[i].exam.Where(
                        p => p.ID == e.ID).SingleOrDefault();
                    if (exam != null)
                    {
                        int index = OAuth.OAuthUserInfo.O_Course[i].exam.IndexOf(exam);
                        OAuth.OAuthUserInfo.O_Course[i].exam[index].ExamScoreInfoList =
                            new ObservableCollection<ExamScoreInfo>(e.ScoreInfo);
                        winExamWindow.dgScoreList.ItemsSource = OAuth.OAuthUserInfo.O_Course[i].exam[index].ExamScoreInfoList;
                        winExamWindow.txtExamInfo.Text = "考试已完成,学员分数如下表所示：";
                        break;
                    }
                }

            }));
        }
        /// <summary>
        /// 接收考试信息成功后执行的方法，更新课件Exam的试卷信息与考试用户Exam字段
        /// </summary>
        /// <param name="e">接收到的考试信息实体，含链接地址</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="ex">用于查看返回参数，如返回中有错误提示应显示给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReadyForOneExamOK(Examination e, object sender,
            ReturnMessageEventArgs ex)
        {
            // The course is chosen by e.SchoolCourseID, then the exam inside it by e.ID.
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                //从OAuth.OAuthUserInfo中找到Course，然后将接受到的Exam填充到Course
                O_Course ExamCourse = OAuth.OAuthUserInfo.O_Course.Where(p => p.ID == e.SchoolCourseID).SingleOrDefault();
                O_Examination ExamExam = ExamCourse.exam.Where(p => p.ID == e.ID).SingleOrDefault();
                // The two indexes let the edited exam be written back into the same slot of the
                // same course further down.
                int eIndex = ExamCourse.exam.IndexOf(ExamExam);
                int cIndex = OAuth.OAuthUserInfo.O_Course.IndexOf(ExamCourse);
                ExamExam.Paper = e.Paper;
                // AttachInfo holds JSON text for BrowserCommon.MemoryShare.IDS. It is parsed, its
                // PaperID is replaced, and the object is serialized back into the same property.
                BrowserCommon.MemoryShare.IDS ids = JsonConvert.DeserializeObject<BrowserCommon.MemoryShare.IDS>(Other.PublicProperty.PS.Md.AttachInfo);
                // With no paper, PaperID becomes Guid.Empty as a string. Otherwise it comes from
                // ExamExam.Paper, which was just set from e.Paper.
                ids.PaperID = e.Paper == null ? Guid.Empty.ToString() : ExamExam.Paper.ID;
                Other.PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(ids);
                OAuth.OAuthUserInfo.O_Course[cIndex].exam[eIndex] = ExamExam;
                // Marks this exam as the current one for the signed-in user.
                OAuth.OAuthUserInfo.MyUser.ExamID = ExamExam.ID;
            }));
        }
        /// <summary>
        /// 更新当前考试信息,根据小程序端试卷信息更新课件Exam数据
        /// </summary>
        /// <param name="sp">当前考试选择试卷窗体上下文</param>
        /// <param name="e">课件Exam实体</param>
        /// <param name="sender">用于调起UI窗体</param>
        /// <param name="ex">用于查看返回参数，如返回中有错误提示应显示给用户</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void RefreshCurrentExamOK(SelectPaper sp, Examination e, object sender,
            ReturnMessageEventArgs ex)
        {
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
                //获取指定试卷后更新页面
                ExamPaper p = e.Paper;
                // A paper sent with the message comes first: the page is filled from it and the
                // stored course data is not read.
                if (p != null)
                {
                    // Each script sets the PaperID field again before its own change: enabling
                    // btnStart, disabling btnHandPaper, then writing the title into lblPaperTitle.
                    // The values go through EscapeJs because they sit inside single-quoted
                    // JavaScript literals.
                    sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(p.ID) + "';");
                    sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(p.ID) + @"';document.getElementById('btnStart').disabled='';");
                    sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(p.ID) + @"';document.getElementById('btnHandPaper').disabled='disabled';");
                    sp.browser.ExecuteJavaScript(@"var pTitle=document.getElementById('lblPaperTitle');pTitle.innerHTML='" + EscapeJs(p.PaperTitle) + @"';");
                    return;
                }
                //如未获取指定试卷，则根据考试ID获取试卷信息
                ExamPaper Paper = OAuth.OAuthUserInfo.O_Course.SelectMany(
                    course => course.exam, (course, exam) => new { course, exam })
                    .Where(b => b.course.ID == e.SchoolCourseID && b.exam.ID == e.ID)
                    .Select(b => b.exam.Paper).SingleOrDefault();
                // With no course and exam pair, or no paper stored for it, there is no paper to
                // put into the page.
                if (Paper == null)
                    return;
                // The same four scripts as above, fed from the paper stored for this course and
                // exam.
                sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(Paper.ID) + "';");
                sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(Paper.ID) + @"';document.getElementById('btnStart').disabled='';");
                sp.browser.ExecuteJavaScript(@"document.getElementById('PaperID').value='" + EscapeJs(Paper.ID) + @"';document.getElementById('btnHandPaper').disabled='disabled';");
                sp.browser.ExecuteJavaScript(@"var pTitle=document.getElementById('lblPaperTitle');pTitle.innerHTML='" + EscapeJs(Paper.PaperTitle) + @"';");
            }));
        }
        /// <summary>
        /// 转义写入JavaScript字符串中的值
        /// </summary>
        /// <param name="value">原始值</param>
        private static string EscapeJs(string value)
        {
            // A null value stays null. Joined into a script it becomes an empty string, so the
            // field is set to ''.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled first, so the backslashes added for quotes and line breaks
            // are not doubled again. For example, a'b\c becomes a\'b\\c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
        /// <summary>
        /// 接收考试消息返回结果后方法，显示提示信息
        /// </summary>
        /// <param name="mil">返回结果枚举</param>
        /// <param name="sender">用于调取主窗体</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReceiveMessageExaminationOK(MessageInfoList mil, object sender, ReturnMessageEventArgs ex)
        {
            // Only CheckMessageError and UserServiceException are handled; any other code does
            // nothing.
            switch (mil)
            {
                // On a check error, sender is the login window. The progress bar is hidden, the
                // text from ReturnMessageInfoList.dic is shown, and the login button is enabled
                // again.
                case MessageInfoList.CheckMessageError:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        UserLogin u = (UserLogin)sender;
                        u.IsIndeterminatePB.Visibility = Visibility.Collapsed;
                        u.LabErrorInfo.Text = ReturnMessageInfoList.dic[mil];
                        u.LabErrorInfo.Visibility = Visibility.Visible;
                        u.BtnLogin.IsEnabled = true;
                    }));
                    break;
                // For a service exception, sender must be Welvidex_Main, which receives the
                // message text through ShowMessageCloseWindow.
                case MessageInfoList.UserServiceException:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        Welvidex_Main Welvidex_Main = (Welvidex_Main)sender;
                        Welvidex_Main.ShowMessageCloseWindow(ReturnMessageInfoList.dic[mil]);
                    }));
                    break;
            }
        }
        /// <summary>
        /// 接收通知成功后方法，显示通知Message
        /// </summary>
        /// <param name="u">当前用户实体</param>
        /// <param name="mil">返回结果枚举</param>
        /// <param name="sender">用于调取主窗体</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReceiveMessageOK(User u, MessageInfoList mil, object sender, ReturnMessageEventArgs ex)
        {
            // Each handled code expects a different window as sender: SchoolMain for
            // NotAttentionSchool and DeleteFirend, AddExamWindow for AddAttentionOK, and
            // Welvidex_Main for UserServiceException. Other codes are ignored.
            switch (mil)
            {
                case MessageInfoList.NotAttentionSchool:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        // The notice text is passed, together with the txtGroupMessageList box of
                        // SchoolMain, to RichTextBoxRealization.AddToMySelf.
                        TelroNor.ChatRichTextBox.RichTextBoxRealization.AddToMySelf(((SchoolMain)sender).txtGroupMessageList, ReturnMessageInfoList.dic[mil]);
                    }));
                    break;
                // AddAttentionOK writes the message into the AddExamWindow and enables its save
                // button again, with the caption 确定.
                case MessageInfoList.AddAttentionOK:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        ((AddExamWindow)sender).txtMsg.Text = ReturnMessageInfoList.dic[mil];
                        ((AddExamWindow)sender).btnSave.Content = "确定";
                        ((AddExamWindow)sender).btnSave.IsEnabled = true;
                    }));
                    break;
                case MessageInfoList.DeleteFirend:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        TelroNor.ChatRichTextBox.RichTextBoxRealization.AddToMySelf(((SchoolMain)sender).txtGroupMessageList, ReturnMessageInfoList.dic[mil]);
                    }));
                    break;
                case MessageInfoList.UserServiceException:
                    App.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        ((Welvidex_Main)sender).ShowMessage(ReturnMessageInfoList.dic[mil]);
                    }));
                    break;
            }
        }
    }
}
