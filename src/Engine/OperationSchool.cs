using System;

namespace Engine
{
    /// <summary>
    /// How the school console lists members after a role change: Add puts the operator's own row
    /// first (src/SchoolMain.ChatAndMemberList.cs, 转让班主任).
    /// </summary>
    public enum OperationSchoolTypeEnum
    {
        None,
        Add
    }

    /// <summary>
    /// The exam/course the console is working on; all null with the group of the unassigned
    /// members means "no class chosen".
    /// </summary>
    public class CurrentExamField
    {
        public string ClassID { get; set; }
        public string CourseClassID { get; set; }
        public string ExamID { get; set; }
        public string GID { get; set; }
    }

    /// <summary>
    /// A member group of the school; UnDivided is the group of members in no class (未分班人员).
    /// </summary>
    public class OperationSchoolType
    {
        public string GID { get; set; }
        public int ID { get; set; }
        public string TypeName { get; set; }

        public static OperationSchoolType UnDivided = new OperationSchoolType { GID = "3", ID = 3, TypeName = "未分班人员" };
    }

    /// <summary>
    /// A pair of numbers that names a group: the group itself and its kind.
    /// </summary>
    public class GroupID
    {
        public GroupID(int id, int type)
        {
            ID = id;
            Type = type;
        }

        public int ID { get; set; }
        public int Type { get; set; }
    }

    public class SchoolSession
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int SessionID { get; set; }
    }

    /// <summary>
    /// Who did an operation, and in which session.
    /// </summary>
    public class UserTracked
    {
        public SchoolSession SessionID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserToken { get; set; }
    }

    /// <summary>
    /// The operation the console last did on the school's members.
    /// </summary>
    public class OperationSchool
    {
        public GroupID GID { get; set; }
        public UserTracked UT { get; set; }
    }
}
