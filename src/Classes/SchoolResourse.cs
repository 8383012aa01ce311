using System.Collections.Generic;
using System.Linq;
using TelroNor.Model;
using TelroNor.OAuth;
using TransCommand;

namespace TelroNor.Classes
{
    /// <summary>
    /// Texts of the school console; the permission texts are the PermissionName values the
    /// permission data gives the console's main functions.
    /// </summary>
    public static class QStrings
    {
        public const string FriendsPage_Dialog_Okz = "确定";
        public const string SchoolMain_ReLogin = "重新登录";
        public const string SchoolMain_ReLogin_Msg = "您已被强制下线，本窗口将关闭，请重新登录。";
        public const string SchoolMain_SendMsg = "发送消息";
        public const string SchoolMain_AddClass = "添加班级";
        public const string SchoolMain_ClassManage_ExportToExcle = "导出到Excel";
        public const string SchoolMain_ClassManage_ImportFromExcle = "从Excel导入";
        public const string SchoolMain_SER_Task_Through = "考试通过设置";
        public const string SchoolMain_SER_Task_Duration = "考试时长设置";
    }

    /// <summary>
    /// The school's resources for the signed-in user.
    /// </summary>
    public static class SchoolResourse
    {
        /// <summary>
        /// The main-function permissions (ClickType 1 to 3) the user's roles in the current school
        /// hold; an entry with no UG list is open to every role.
        /// </summary>
        public static IEnumerable<Permission> DownloadPermission
        {
            get
            {
                List<SchoolGroupPermission> pid = OAuthUserInfo.MyUser.PID ?? new List<SchoolGroupPermission>();
                List<UserGroup> groups = pid.Where(p => p.SchoolID == OAuthUserInfo.CurrentSchool.ID).Select(p => p.UserGroup).ToList();
                return PerList.PermissionList.Where(p => p.ClickType > 0 && (p.UG == null || p.UG.Intersect(groups).Any())).ToList();
            }
        }
    }
}
