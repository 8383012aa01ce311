/*
 * Holds a school's state for data binding: name, logo, announcement, online count, member users
 * and message-sending rules. The setters for SchoolName, Announcement, OnlineUserCount,
 * AllowedMessage and SendTimeInterval raise PropertyChanged only on a real change. SID and
 * LogoPath raise it on every assignment. The remaining auto-properties and the public fields
 * change without notification, and User returns the same collection as users.
 */
using TransCommand;
using System.Collections.ObjectModel;

namespace TelroNor.OAuth
{
    public class O_School : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Private backing fields, reachable only through their notifying properties.
        /// </summary>
        private string schoolName;
        private long? sID;
        private string logoPath;
        private string announcement;
        private int onlineUserCount = 0;
        /// <summary>
        /// Public fields that default to true and 0. Writing them directly skips the AllowedMessage
        /// and SendTimeInterval notifications.
        /// </summary>
        public bool allowedMessage = true;
        public int sendTimeInterval = 0;
        public string ID { get; set; }


        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                if (schoolName == value)
                {
                    return;
                }
                schoolName = value;
                OnPropertyChanged("SchoolName");
            }
        }

        public long? SID
        {
            get
            {
                return sID;
            }
            // Always notifies, so assigning the same SID twice still raises two events.
            set
            {
                sID = value;
                OnPropertyChanged("SID");
            }
        }

        public string CreateUserID { get; set; }

        public string LogoPath
        {
            get
            {
                return logoPath;
            }
            // Raises LogoPath even when the path is unchanged.
            set
            {
                logoPath = value;
                OnPropertyChanged("LogoPath");
            }
        }

        public string Announcement
        {
            get
            {
                return announcement;
            }
            set
            {
                if (announcement == value)
                {
                    return;
                }
                announcement = value;
                OnPropertyChanged("Announcement");
            }
        }


        public string AddDateTime { get; set; }

        public int OnlineUserCount
        {
            get { return onlineUserCount; }
            set
            {
                // Unchanged counts are ignored. For example, going from 5 to 5 raises nothing,
                // while going from 5 to 6 raises the event once.
                if (onlineUserCount == value)
                {
                    return;
                }
                onlineUserCount = value;
                OnPropertyChanged("OnlineUserCount");
            }
        }

        /// <summary>
        /// Not initialized, so users and User stay null until a caller assigns a collection.
        /// </summary>
        public ObservableCollection<User> users { get; set; }

        /// <summary>
        /// 同users
        /// </summary>
        public ObservableCollection<User> User { get { return users; } }

        /// <summary>
        /// 学校的群组ID（JoinGroup.GID）
        /// </summary>
        public string GroupID { get; set; }

        public string SchoolIP { get; set; }

        /// <summary>
        /// 更改是否允许学生发送消息
        /// </summary>
        public bool AllowedMessage
        {
            get { return allowedMessage; }
            set
            {
                if (allowedMessage == value)
                {
                    return;
                }
                allowedMessage = value;
                OnPropertyChanged("AllowedMessage");
            }
        }
        /// <summary>
        /// 更改允许发送时间间隔
        /// </summary>
        public int SendTimeInterval
        {
            get
            {
                return sendTimeInterval;
            }
            set
            {
                // Equal intervals are ignored, so the default 0 stays silent until a different
                // value arrives.
                if (sendTimeInterval == value)
                {
                    return;
                }
                sendTimeInterval = value;
                OnPropertyChanged("SendTimeInterval");
            }
        }

        public ObservableCollection<AllowedUserMessage> AllowedMessageList { get; set; }

        public int SharedCount { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event with the given property name, but only when a handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
