/*
 * Window for taking one course's online exam. The constructor reads the shared attach info JSON as
 * IDS and fills in the exam, paper and course IDs. It writes the JSON back and points the embedded
 * browser at the exam password page. Loaded registers the window in GlobalWindows under its type
 * name, and Closed disposes the browser and removes that entry. NetSP_Exam hands a chosen exam to
 * RefreshCurrentExamOK.
 */
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.OAuth;
using TelroNor.Other;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TelroNor
{
    /// <summary>
    /// SelectPaper.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPaper : MetroWindow
    {
        public SelectPaper(O_Course course)
        {
            InitializeComponent();
            this.Loaded += SelectPaper_Loaded;
            this.Closed += SelectPaper_Closed;
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            IDS ids = JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
            ids.SchoolExaminationID = OAuthUserInfo.MyUser.ExamID;
            // SingleOrDefault gives null when no exam matches and throws when more than one does.
            O_Examination exam = course.exam.Where(p => p.ID == OAuthUserInfo.MyUser.ExamID).SingleOrDefault();
            // With no matching exam or no paper, PaperID becomes the Guid.Empty string.
            ids.PaperID = exam == null || exam.Paper == null ? Guid.Empty.ToString() : exam.Paper.ID;
            ids.CourseID = course.ClassID;
            this.Title = "在线考试-" + course.ClassName;
            // The updated IDs replace the shared attach info before the start URL is set.
            PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(ids);
            browser.StartUrl = PublicProperty.WelvidexMainHome + "/View/ExamCourse_password.aspx";
        }
        private void SelectPaper_Closed(object sender, EventArgs e)
        {
            browser.Dispose();
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        private void SelectPaper_Loaded(object sender, RoutedEventArgs e)
        {
            // Keyed by type name, so there is one entry per window class; Closed removes it.
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
        }

        /// <summary>
        /// 设置指定试卷之后返回: puts the paper into the page.
        /// </summary>
        public void NetSP_Exam(TransCommand.Examination exam)
        {
            TelroNor.Net.TransMessageProcess.RefreshCurrentExamOK(this, exam, this, null);
        }
    }
}
