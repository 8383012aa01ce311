/*
 * Holds one course record: class and school identifiers plus the course's examinations.
 */
using System.Collections.ObjectModel;

namespace TelroNor.OAuth
{
    public class O_Course
    {
        /// <summary>
        /// ID=ClassID+UserMobile
        /// </summary>
        public string ID { get; set; }

        public string ClassID { get; set; }

        public string ClassName { get; set; }

        public string SchoolID { get; set; }

        /// <summary>
        /// exams returns this same collection, so changes made through either name are seen by
        /// both.
        /// </summary>
        public ObservableCollection<O_Examination> exam { get; set; }

        /// <summary>
        /// 同exam
        /// </summary>
        public ObservableCollection<O_Examination> exams { get { return exam; } }
    }
}
