/*
 * Window listing one school's task papers five at a time. On load it registers itself in
 * PublicProperty.GlobalWindows under its type name, calls DBOperation.UpdateSchoolTask and binds
 * page 1 of DBOperation.GetAllSchoolTasks to lbTask; closing removes that registration. Each later
 * page is cut from the full list fetched again and appended. The context menu deletes one or all
 * tasks and then rebuilds from page 1. Starting a task rewrites the paper fields in the shared
 * AttachInfo JSON and opens an ExamWindow.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.Model;
using TelroNor.OAuth;
using TelroNor.Other;
using TelroNor.Public;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using TransCommand;
namespace TelroNor
{
    /// <summary>
    /// SchoolTask.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolTask : MetroWindow
    {
        /// <summary>
        /// Key for every DBOperation call here and for the lookup in the attention list.
        /// </summary>
        private string SchoolID;
        /// <summary>
        /// Bound as lbTask's DataContext; replaced with a new collection on every rebuild and
        /// appended to by load more.
        /// </summary>
        private ObservableCollection<TaskPaper> O_TaskPaperList;
        /// <summary>
        /// Receives the count of all tasks, before paging, from each GetMany call.
        /// </summary>
        private int totalRecord = 0;
        /// <summary>
        /// 1-based number of the page the load more button fetches next; set to 2 whenever page 1
        /// has just been shown.
        /// </summary>
        private int pageIndex;
        private int pageSize;
        public SchoolTask(string schoolId, string schoolName)
        {
            pageIndex = 1;
            pageSize = 5;
            this.InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            SchoolID = schoolId;
            this.Title = schoolName + "-学校任务";
            this.Loaded += SchoolTask_Loaded;
            this.Closed += SchoolTask_Closed;
        }

        /// <summary>
        /// Undoes the registration made in SchoolTask_Loaded, using the same type-name key.
        /// </summary>
        private void SchoolTask_Closed(object sender, EventArgs e)
        {
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        private void SchoolTask_Loaded(object sender, RoutedEventArgs e)

        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
            DBOperation.UpdateSchoolTask(SchoolID, true);
            School school = OAuthUserInfo.SchoolAttentionList.Where(p => p.ID == SchoolID).FirstOrDefault();

            if (school != null)

            {
                int index = OAuthUserInfo.SchoolAttentionList.IndexOf(school);
                school.ID = SchoolID;
                OAuthUserInfo.SchoolAttentionList[index].ID = school.ID;
            }
            var data = DBOperation.GetAllSchoolTasks(SchoolID);
            // Example: with 12 tasks, page 1 of size 5 holds tasks 1 to 5 and totalRecord becomes
            // 12.
            data = GetMany<TaskPaper>(data, 1, pageSize, out totalRecord);
            O_TaskPaperList = new ObservableCollection<TaskPaper>(data);
            lbTask.DataContext = O_TaskPaperList;
            // Page 1 is already bound, so the first load more click fetches page 2.
            pageIndex = 2;
        }

        private async void ContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's header text picks the action; any other header skips the switch
            // but still rebuilds the list below.
            string MenuAction = ((e.OriginalSource as MenuItem).Header).ToString();
            var dialogSetting = new MetroDialogSettings() { AffirmativeButtonText = "是", NegativeButtonText = "否", ColorScheme = MetroDialogOptions.ColorScheme };

            switch (MenuAction)
            {
                case "删除该套试卷":
                    {
                        // Acts on the selected item only; with nothing selected no dialog is
                        // shown.
                        TaskPaper schoolTask = lbTask.SelectedValue as TaskPaper;
                        if (schoolTask != null)
                        {
                            MessageDialogResult result = await this.ShowMessageAsync("操作提示", "是否删除该任务（" + schoolTask.PaperTitle + "）？", MessageDialogStyle.AffirmativeAndNegative, dialogSetting);
                            if (result == MessageDialogResult.Affirmative)
                            {
                                DBOperation.DeleteSchoolTask(schoolTask.ID);
                            }
                        }
                    }
                    break;

                case "清空全部套试卷":
                    {
                        MessageDialogResult result = await this.ShowMessageAsync("操作提示", "是否清空任务中心的全部试卷？", MessageDialogStyle.AffirmativeAndNegative, dialogSetting);
                        if (result == MessageDialogResult.Affirmative)
                        {
                            DBOperation.DeleteSchoolTaskAll(SchoolID);
                        }
                    }
                    break;
            }

            // After either action, or after the dialog is declined, the list is rebuilt from page
            // 1, so the next "load more" fetches page 2 again and its button is offered again.
            var data = DBOperation.GetAllSchoolTasks(SchoolID);
            data = GetMany<TaskPaper>(data, 1, pageSize, out totalRecord);
            O_TaskPaperList = new ObservableCollection<TaskPaper>(data);
            lbTask.DataContext = O_TaskPaperList;
            pageIndex = 2;
            btnLoadTask.Content = "加载更多";
            btnLoadTask.IsEnabled = true;
            btnLoadTask.Visibility = Visibility.Visible;

            // A school no longer followed has no entry in the attention list to refresh.
            School school = OAuthUserInfo.SchoolAttentionList.Where(p => p.ID == SchoolID).SingleOrDefault();
            if (school == null)
                return;
            int index = OAuthUserInfo.SchoolAttentionList.IndexOf(school);

            // Assigning a new string instance to ID and writing the item back into the list is
            // what lets bindings on the attention list see a change.
            school.ID = new string(school.ID.ToCharArray());//一定要赋值，不然绑定不了

            OAuthUserInfo.SchoolAttentionList[index] = school;
        }

        /// <summary>
        /// 任务栏加载更多按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoadTask_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).Content = "正在加载...";
            ((Button)sender).IsEnabled = false;

            var data = DBOperation.GetAllSchoolTasks(SchoolID);
            data = this.GetMany<TaskPaper>(data, pageIndex, pageSize, out totalRecord);
            // pageIndex advances even when the page comes back empty. Tracing 12 tasks: page 2
            // adds tasks 6 to 10 and pageIndex becomes 3, page 3 adds 11 and 12 and pageIndex
            // becomes 4, and page 4 is empty, which hides the button.
            Pager objPage = new Pager(++pageIndex, data.Count, pageSize);

            // An empty page means every paper has been shown, so the button is hidden until the
            // list is rebuilt.
            if (data.Count < 1)
            {
                ((Button)sender).Visibility = Visibility.Collapsed;
            }
            else
            {
                // A short but non-empty page, such as tasks 11 and 12, still re-enables the
                // button; only an empty page hides it.
                foreach (var task in data)
                {
                    O_TaskPaperList.Add(task);
                }

                ((Button)sender).Content = "加载更多";
                ((Button)sender).IsEnabled = true;
            }
        }

        /// <summary>
        /// 分页获取数据
        /// </summary>
        public List<T> GetMany<T>(List<T> listData, int pageIndex, int pageSize, out int totalRecord)
        {
            // The full list is counted before paging, so totalRecord never depends on pageIndex.
            totalRecord = listData.Count();
            if (totalRecord <= 0)
            {
                return new List<T>();
            }
            // Skips (pageIndex - 1) * pageSize items, for example 10 for page 3 of size 5, so a
            // page past the end gives an empty list.
            return listData.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// 启动任务
        /// </summary>
        private void btnStartTask_Click(object sender, RoutedEventArgs e)
        {
            // One exam window at a time: it registers under its type name when it loads.
            if (PublicFunction.GlobalWindowIsExists("ExamWindow"))
            {
                PublicProperty.GlobalWindows["ExamWindow"].Activate();
                return;
            }
            // The shared AttachInfo JSON is read, given the clicked paper's ID and title from the
            // hyperlink's Tag, and written back before the exam window is created.
            IDS ids = JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
            Hyperlink hyperlink = sender as Hyperlink;
            TaskPaper model = hyperlink.Tag as TaskPaper;
            ids.PaperID = model.PaperID;
            ids.PaperTitle = model.PaperTitle;
            PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(ids);
            // The exam window is given the constant "SchoolTask" as its constructor argument.
            ExamWindow examWindow = new ExamWindow("SchoolTask");
            examWindow.Show();
        }
    }
}
