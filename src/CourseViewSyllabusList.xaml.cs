using System.Collections.Generic;
using MahApps.Metro.Controls;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>
    /// CourseViewSyllabusList.xaml 的交互逻辑: lists an exam's syllabus rows.
    /// </summary>
    public partial class CourseViewSyllabusList : MetroWindow
    {
        private List<SYLLABUS_DISPLAY> list_SYLLABUS;

        public CourseViewSyllabusList()
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
        }

        /// <summary>
        /// 大纲列表; setting it shows the new rows.
        /// </summary>
        public List<SYLLABUS_DISPLAY> List_SYLLABUS
        {
            get { return list_SYLLABUS; }
            set
            {
                list_SYLLABUS = value;
                dgSyllabus.ItemsSource = value;
            }
        }
    }

    /// <summary>
    /// One row of CourseViewSyllabusList: a syllabus entry with its task count and total score.
    /// </summary>
    public class SYLLABUS_DISPLAY
    {
        public string SSLID_Note { get; set; }
        public string SSLID_SerialNo { get; set; }
        public string ExamID { get; set; }
        public int SYID_TaskNumber { get; set; }
        public int SYID_TotalScore { get; set; }
    }
}
