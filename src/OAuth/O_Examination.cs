/*
 * Carries one examination for data binding: identifiers, paper, enrolled users, syllabus, message
 * permissions and score list. The alias properties ExamID, ExamId, User and userinfos read the
 * same backing values as ID and user, so each name reaches the same object. Only AllowedMessage,
 * IsExam and PaperSelectUserID raise PropertyChanged. Every other property and the public fields
 * change silently. Syllabus holds a list of SyllabusTask entries, each carrying a full score.
 */
using TransCommand;
using System.Collections.ObjectModel;

namespace TelroNor.OAuth
{
    public class O_Examination : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Public backing field that defaults to true. Assigning it directly skips the
        /// PropertyChanged notification that the AllowedMessage setter raises.
        /// </summary>
        public bool allowedMessage = true;
        /// <summary>
        /// 是否是考试
        /// </summary>
        public bool isExam = false;
        /// <summary>
        /// Backing field for PaperSelectUserID, starting as null. Writing it directly bypasses
        /// notification.
        /// </summary>
        public string paperSelectUserID;
        public string ID { get; set; }
        public string ExaminationName { get; set; }
        public string ClassID { get; set; }
        public string CreateUserID { get; set; }
        public string SchoolID { get; set; }
        public int SSID { get; set; }
        public string SchoolCourseID { get; set; }
        public ExamPaper Paper { get; set; }
        public string ExamProcessID { get; set; }
        public ObservableCollection<User> user { get; set; }
        /// <summary>
        /// ExamID、ExamId同ID，User、userinfos同user
        /// </summary>
        public string ExamID { get { return ID; } }
        public string ExamId { get { return ID; } }
        /// <summary>
        /// The setter replaces the shared user field, so userinfos also returns the new collection
        /// afterwards. No change event is raised.
        /// </summary>
        public ObservableCollection<User> User { get { return user; } set { user = value; } }
        public ObservableCollection<User> userinfos { get { return user; } }
        /// <summary>
        /// 可选的出卷老师
        /// </summary>
        public System.Collections.Generic.List<User> selectUser { get; set; }
        public User PaperSelectUser { get; set; }
        public string SampleFile { get; set; }
        /// <summary>
        /// Starts as an empty list, so readers need no null check unless a caller assigns null.
        /// </summary>
        public System.Collections.Generic.List<string> GroupIDsList { get; set; } = new System.Collections.Generic.List<string>();
        /// <summary>
        /// 考试大纲
        /// </summary>
        public System.Collections.Generic.List<Syllabus> syllabus { get; set; }
        /// <summary>
        /// 更改是否允许学生发送消息
        /// </summary>
        public bool AllowedMessage
        {
            get { return allowedMessage; }
            set
            {
                // Skips the event when the value is unchanged. For example, setting true while it
                // is already true notifies nobody.
                if (allowedMessage == value)
                {
                    return;
                }
                allowedMessage = value;
                OnPropertyChanged("AllowedMessage");
            }
        }
        /// <summary>
        /// 允许消息列表
        /// </summary>
        public ObservableCollection<AllowedUserMessage> AllowedMessageList { get; set; }
        public ObservableCollection<ExamScoreInfo> ExamScoreInfoList { get; set; }

        public bool IsExam
        {
            get
            {
                return isExam;
            }
            // Unlike AllowedMessage, this setter raises IsExam on every assignment, even when the
            // value is the same.
            set
            {
                isExam = value;
                OnPropertyChanged("IsExam");
            }
        }

        public long? SID
        {
            get;
            set;
        }

        /// <summary>
        /// 共计可分享二维码次数
        /// </summary>
        public int SharedCount
        {
            get;
            set;
        }

        public string PaperSelectUserID
        {
            get
            {
                return paperSelectUserID;
            }
            set
            {
                // String equality compares contents, so reassigning an equal ID raises nothing.
                // This includes assigning null when the value is already null.
                if (paperSelectUserID == value)
                {
                    return;
                }
                paperSelectUserID = value;
                OnPropertyChanged("PaperSelectUserID");
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public string SchoolLogo { get; set; }
        public int OnlineUserCount { get; set; }
    }

    /// <summary>
    /// 考试大纲的一节及其题目
    /// </summary>
    public class Syllabus
    {
        public string ExamInfo { get; set; }
        public string SerialNO { get; set; }
        public string SID { get; set; }
        public System.Collections.Generic.List<SyllabusTask> task { get; set; }
    }

    public class SyllabusTask
    {
        public double FullScore { get; set; }
    }
}
