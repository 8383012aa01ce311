namespace TransCommand
{
    /// <summary>
    /// A member's role. A smaller value ranks higher: the code compares roles with &lt;= and &gt;.
    /// Each spelling the code uses is its own role, except ADMIN and MASTER, which are the
    /// 管理员 and 老师 that CreateRole keys on.
    /// </summary>
    public enum UserGroup
    {
        系统管理员 = 0,
        校长 = 1,
        校管理员 = 2,
        SchoolAdmin = 3,
        Admin = 4,
        ADMINISTRATOR = 5,
        Administrator = 6,
        OP_ADMIN = 7,
        管理员 = 8,
        ADMIN = 管理员,
        CLASSLEADER = 9,
        老师 = 10,
        MASTER = 老师,
        Teacher = 11,
        SchoolOfficial = 12,
        SchoolInvigilator = 13,
        学生 = 14,
        MEMBER = 15,
        SchoolRegular = 16,
        家长 = 17
    }

    /// <summary>
    /// A user's or an exam's state. Each group of names below is read by its own screen; the
    /// groups share no values.
    /// </summary>
    public enum ExamStatus
    {
        None,
        Ready,
        Start,
        Finish,

        Rest,
        Silence,
        Interacting,

        UnOpen,
        IsOpen,
        AllowReopen,
        Ok,

        待开考,
        等下考,
        正开考,
        已开考,

        作答中,
        结束考试
    }

    /// <summary>
    /// The result and notice codes the server returns.
    /// </summary>
    public enum MessageInfoList
    {
        SCHOOLMESSAGE_TYPE,
        PASSWD_UPDTAE,
        PASSWD_RESET,
        REGISTER_USER,
        REGISTER_SCHOOL,
        SERVICE_ADD_EXAM,
        DEL_ROLE,
        FIRST_UPLOAD,
        UPLOAD_RESOURCE,
        SCHOOL_NOTICE,
        NET_QUESTION,
        SCHOOL_LOGIN,
        SERVICE_CHANGE_PAPER,
        CheckMessageError,
        UserServiceException,
        NotAttentionSchool,
        AddAttentionOK,
        DeleteFirend,
        SYSTEMBANSAY,
        USERBANSAY
    }

    public enum MessageTypeStatus
    {
        Normal
    }

    /// <summary>
    /// A time limit in whole hours.
    /// </summary>
    public enum TimeValue
    {
        OneTime = 1,
        TwoTime = 2,
        ThreeTime = 3,
        FourTime = 4,
        FiveTime = 5,
        SixTime = 6
    }
}
