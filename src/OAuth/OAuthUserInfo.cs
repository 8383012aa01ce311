/*
 * Holds the logged-in user's session state in static properties that any part of the application
 * reads and writes: the user, friend and fan lists, schools, courses, exams, permissions and
 * similar collections. Nothing here loads these values; other code sets them, and the
 * reference-typed ones start null except AllBanUserOnline. The setters raise no change
 * notifications, so bindings see a replaced collection only when they read the property again. The
 * smaller classes below pair a friend or school list with a group name, and UserSchoolList
 * notifies bindings when its list is replaced.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using Engine;
using tyTKN2BYZ5sBj56Hwy;

namespace TelroNor.OAuth
{
    /// <summary>
    /// The event and its raiser belong to each instance, while all the data lives in static members
    /// shared by the whole process.
    /// </summary>
    public class OAuthUserInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// UserInfo reads and writes this field; the two names differ but refer to the same table.
        /// </summary>
        private static DataTable _DBSource;
        /// <summary>
        /// 用户所在的学校信息
        /// </summary>
        public static DataTable UserInfo
        {
            get { return OAuthUserInfo._DBSource; }
            set { OAuthUserInfo._DBSource = value; }
        }

        /// <summary>
        /// UserID
        /// </summary>
        public static string UserID
        {
            // Derived from MyUser, so reading UserID throws NullReferenceException until MyUser
            // has been set.
            get { return MyUser.UserID; }
        }
        /// <summary>
        /// 学校用户信息
        /// </summary>
        private static TransCommand.User _MyUser;

        /// <summary>
        /// LocalUser reads and writes this same field, so setting either property changes both.
        /// </summary>
        public static TransCommand.User MyUser
        {
            get { return OAuthUserInfo._MyUser; }
            set { OAuthUserInfo._MyUser = value; }
        }


        /// <summary>
        /// 粉丝列表
        /// </summary>
        private static ObservableCollection<TransCommand.UserFriend> _lFans;

        /// <summary>
        /// Assigning a new collection replaces the instance without notice, and views still bound
        /// to the old instance keep showing it. The same holds for lFirend and lAttention below.
        /// </summary>
        public static ObservableCollection<TransCommand.UserFriend> lFans
        {
            get { return OAuthUserInfo._lFans; }
            set { OAuthUserInfo._lFans = value; }
        }

        /// <summary>
        /// 好友列表
        /// </summary>
        private static ObservableCollection<TransCommand.UserFriend> _lFirend;

        public static ObservableCollection<TransCommand.UserFriend> lFirend
        {
            get { return OAuthUserInfo._lFirend; }
            set { OAuthUserInfo._lFirend = value; }
        }

        /// <summary>
        /// 最近关注的好友
        /// </summary>
        private static ObservableCollection<TransCommand.UserFriend> _lAttention;

        public static ObservableCollection<TransCommand.UserFriend> lAttention
        {
            get { return OAuthUserInfo._lAttention; }
            set { OAuthUserInfo._lAttention = value; }
        }

        /// <summary>
        /// 历史联系的学校列表
        /// </summary>
        private static ObservableCollection<TransCommand.School> _SchoolHistoryList;

        public static ObservableCollection<TransCommand.School> SchoolHistoryList
        {
            get { return OAuthUserInfo._SchoolHistoryList; }
            set { OAuthUserInfo._SchoolHistoryList = value; }
        }

        /// <summary>
        /// 收藏的学校
        /// </summary>
        private static ObservableCollection<TransCommand.School> _SchoolAttentionList;

        public static ObservableCollection<TransCommand.School> SchoolAttentionList
        {
            get { return OAuthUserInfo._SchoolAttentionList; }
            set { OAuthUserInfo._SchoolAttentionList = value; }
        }

        /// <summary>
        /// 当前学校
        /// </summary>
        private static O_School _CurrentSchool;

        /// <summary>
        /// Held separately from ThisSchool, which has a different type; setting one does not update
        /// the other.
        /// </summary>
        public static O_School CurrentSchool
        {
            get { return OAuthUserInfo._CurrentSchool; }
            set { OAuthUserInfo._CurrentSchool = value; }
        }

        /// <summary>
        /// 课程
        /// </summary>
        private static ObservableCollection<O_Course> _O_Course;

        public static ObservableCollection<O_Course> O_Course
        {
            get { return OAuthUserInfo._O_Course; }
            set { OAuthUserInfo._O_Course = value; }
        }

        /// <summary>
        /// 考试
        /// </summary>
        private static ObservableCollection<O_Examination> _O_Exam;

        public static ObservableCollection<O_Examination> O_Exam
        {
            get { return OAuthUserInfo._O_Exam; }
            set { OAuthUserInfo._O_Exam = value; }
        }

        /// <summary>
        /// 学校用户权限
        /// </summary>
        private static ObservableCollection<TransCommand.SchoolUserPermission> _O_SchoolUserPermission;

        public static ObservableCollection<TransCommand.SchoolUserPermission> O_SchoolUserPermission
        {
            get { return OAuthUserInfo._O_SchoolUserPermission; }
            set { OAuthUserInfo._O_SchoolUserPermission = value; }
        }

        /// <summary>
        /// 学校黑名单
        /// </summary>
        private static ObservableCollection<TransCommand.SchoolBlackUser> _O_SchoolBlackUser;

        public static ObservableCollection<TransCommand.SchoolBlackUser> O_SchoolBlackUser
        {
            get { return OAuthUserInfo._O_SchoolBlackUser; }
            set { OAuthUserInfo._O_SchoolBlackUser = value; }
        }

        /// <summary>
        /// 当前登录用户（同MyUser）
        /// </summary>
        public static TransCommand.User LocalUser { get { return MyUser; } set { MyUser = value; } }

        public static TransCommand.UserFriend CurrentFriend { get; set; }

        public static TransCommand.GroupChatPicture GroupChat { get; set; }

        /// <summary>
        /// Kept apart from O_Exam, so the selected exam need not be a member of that collection.
        /// </summary>
        public static O_Examination CurrentExam { get; set; }

        public static ObservableCollection<TransCommand.UserFriend> O_Friend { get; set; }

        public static ObservableCollection<TransCommand.Group> O_Group { get; set; }

        /// <summary>
        /// O_UserGroup and O_ExamUserGroup have the same element type but are independent
        /// collections.
        /// </summary>
        public static ObservableCollection<TransCommand.ExamUserGroup> O_UserGroup { get; set; }

        public static ObservableCollection<TransCommand.ExamUserGroup> O_ExamUserGroup { get; set; }

        public static ObservableCollection<TransCommand.Signature> O_Signature { get; set; }

        public static ObservableCollection<TransCommand.AllowedUserMessage> O_AllowedUserMessage { get; set; }

        public static ObservableCollection<TransCommand.MyScore> lScore { get; set; }

        /// <summary>
        /// 自定义声音
        /// </summary>
        public static ObservableCollection<CustomMusic> lSound { get; set; }

        public static TransCommand.School ThisSchool { get; set; }

        public static ObservableCollection<TransCommand.School> allschool { get; set; }

        /// <summary>
        /// Starts false until some code sets it.
        /// </summary>
        public static bool fileIsUpLoad { get; set; }

        /// <summary>
        /// Typed as object, so readers must cast it to whatever type the writer stored.
        /// </summary>
        public static object CurrentGameSetting { get; set; }

        /// <summary>
        /// 被禁言的在线用户
        /// </summary>
        public static System.Collections.IList AllBanUserOnline { get; set; } = new System.Collections.Generic.List<TransCommand.User>();

        public static DataSet GroupMemberData { get; set; }

        /// <summary>
        /// Starts at zero and changes only when assigned; nothing here counts users.
        /// </summary>
        public static int CurrentUserCount { get; set; }

        /// <summary>
        /// SchoolType, OperationSchool, OperationSchoolType and OperationSchoolCurrentExamField are
        /// set independently; nothing keeps them consistent with one another.
        /// </summary>
        public static OperationSchoolTypeEnum SchoolType { get; set; }

        public static OperationSchool OperationSchool { get; set; }

        public static OperationSchoolType OperationSchoolType { get; set; }

        public static CurrentExamField OperationSchoolCurrentExamField { get; set; }
    }

    /// <summary>
    /// 自定义声音，Auth为声音文件路径
    /// </summary>
    public class CustomMusic
    {
        public string Auth { get; set; }
    }

    public class UserFriendList
    {
        /// <summary>
        /// 分组列表
        /// </summary>
        private ObservableCollection<TransCommand.UserFriend> _FriendList;

        /// <summary>
        /// The class does not implement INotifyPropertyChanged, so replacing this collection after
        /// binding does not refresh the view. Changes inside the collection still notify through
        /// ObservableCollection.
        /// </summary>
        public ObservableCollection<TransCommand.UserFriend> FirendList
        {
            get { return _FriendList; }
            set { _FriendList = value; }
        }



        /// <summary>
        /// 分组名称
        /// </summary>
        private string _GroupName;

        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }
    }

    public class UserSchoolList : INotifyPropertyChanged
    {
        #region Construct PropertyChange

        private ObservableCollection<TransCommand.School> schoolList;
        public ObservableCollection<TransCommand.School> SchoolList
        {
            get { return schoolList; }
            set
            {
                // Compares references: assigning the same instance raises nothing, while a
                // different instance raises the event even if its contents are equal. Adding or
                // removing items is reported by the collection itself, not by this event.
                if (schoolList != value)
                {
                    schoolList = value;
                    OnPropertyChanged(q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18440));
                }
            }
        }

        private string _GroupName;

        /// <summary>
        /// Unlike SchoolList, setting GroupName raises no change notification.
        /// </summary>
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }

        //接口方法
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
