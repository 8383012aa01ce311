/*
 * Gives every command a fixed int code and doubles as the protobuf request that some commands
 * carry. The received codes take 1 to 44 and the sent codes 45 to 90, so no value is used twice.
 * Code has no ProtoMember, so it is never part of the serialized request. The numbered properties
 * are the only request fields that reach the wire. The implicit conversion from int lets a bare
 * code stand in wherever a UserCommand is expected, with all request fields left at their
 * defaults.
 */
using System;
using ProtoBuf;

namespace TransCommand
{
    /// <summary>
    /// Holds both the command codes (the constants, carried in CommandData.CMD) and the request
    /// that some commands send. A code converts to a UserCommand whose Code is that code, so a
    /// code can be passed wherever a UserCommand is expected.
    /// </summary>
    [ProtoContract]
    public class UserCommand
    {
        #region 接收的命令码 (received codes)
        /// <summary>
        /// These values run from 1 to 44 with no gaps. A new code must take an unused number,
        /// because a value that is already taken makes the receiver read the new command as the old
        /// one.
        /// </summary>
        public const int 查询学校拥有者 = 1;
        public const int 创建学校 = 2;
        public const int 申请加入指定学校 = 3;
        public const int 教师主动退出学校 = 4;
        public const int 踢出班级 = 5;
        public const int 班级已经被删除 = 6;
        public const int 踢出班级异常 = 7;
        public const int 用户群发消息 = 8;
        public const int 删除试卷 = 9;
        public const int 删除试卷成绩 = 10;
        public const int 查询好友 = 11;
        public const int 增加自己的粉丝 = 12;
        public const int 增加好友 = 13;
        public const int 关注所有者 = 14;
        public const int 删除指定关注 = 15;
        public const int 删除学校关注 = 16;
        public const int 删除指定历史 = 17;
        public const int 关注学校 = 18;
        public const int 解除黑名单 = 19;
        public const int 发送单独信息 = 20;
        public const int 发送讨论组信息 = 21;
        public const int 发布班级详情 = 22;
        public const int 修改学校配置 = 23;
        public const int 查询所有权限 = 24;
        public const int 获取所有黑名单 = 25;
        public const int 删除指定黑名单 = 26;
        public const int 添加试卷返回 = 27;
        public const int 开始试卷 = 28;
        public const int 用户状态改变 = 29;
        public const int 修改用户资料 = 30;
        public const int 强制在线用户下线 = 31;
        public const int 班级已经被删除关闭 = 32;
        public const int 学校添加权限 = 33;
        public const int 设置指定试卷之后返回 = 34;
        public const int 解除经验绑定 = 35;
        public const int 开启科目私信返回 = 36;
        public const int 开启用户用户私信返回 = 37;
        public const int 科目变换返回 = 38;
        public const int 发布通知给学生 = 39;
        public const int 用戶修改成绩 = 40;
        public const int 终止考试广播 = 41;
        public const int 获取考试信息 = 42;
        public const int 分享功能 = 43;
        public const int 修改考试题库用户 = 44;
        #endregion

        #region 发送的命令码 (sent codes)
        /// <summary>
        /// The sent codes continue at 45, one past the last received code, and end at 90. Both
        /// groups share one number space, because each code travels in the same CommandData.CMD
        /// field.
        /// </summary>
        public const int LOGIN = 45;
        public const int UserLogoffQjMainForm = 46;
        public const int EnterExam = 47;
        public const int School = 48;
        public const int SchoolHistory = 49;
        public const int NewAttention = 50;
        public const int DeleteFirend = 51;
        public const int AddBlacklist = 52;
        public const int OutForm = 53;
        public const int QueryUserBySchool = 54;
        public const int QueryUserByExamination = 55;
        public const int POST_USER_EXAMINATION_PERMISSION = 56;
        public const int DELETE_USER_EXAMINATION_PERMISSION = 57;
        public const int DOWN_EXAMID = 58;
        public const int DELETE_CLASSID = 59;
        public const int GET_EXAMINATION_USERS = 60;
        public const int GET_SCHOOL_USERS = 61;
        public const int CREATE_USER = 62;
        public const int POST_SCHOOLS_IDS = 63;
        public const int DELETE_USER_NICK = 64;
        public const int COURSE_SENDTOROOM_REQUEST = 65;
        public const int OPEN_ARRANGEMENTPLAN = 66;
        public const int AllowedGetDataInfo = 67;
        public const int SubmitLockLoginDeviceType = 68;
        public const int SubmitUnLockLoginDeviceType = 69;
        public const int RunState = 70;
        public const int KillUser = 71;
        public const int AllowedMessage = 72;
        public const int SENDGROUPMESSAGE = 73;
        public const int SaveUserFollowState = 74;
        public const int ReadyForExamination = 75;
        public const int PreviewExaminationPaper = 76;
        public const int ForceStartExamination = 77;
        public const int AllowedUserCreateTeam = 78;
        public const int Unmute = 79;
        public const int Muted = 80;
        public const int DeleteUser = 81;
        public const int UnSetJob = 82;
        public const int GetSchoolBlackList = 83;
        public const int GetSchoolUserPermission = 84;
        public const int UpdateSchool = 85;
        public const int RemoveSchoolBlackUser = 86;
        public const int ChangelAssistant = 87;
        public const int NEW_EXAM = 88;
        public const int ExamWindowClosed = 89;
        public const int TransferUser = 90;
        #endregion

        /// <summary>
        /// The command code this instance stands for. It travels in CommandData.CMD, not in the
        /// request.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Tags 1 to 12 are what the protobuf bytes carry, not the property names. Renumbering or
        /// reusing a tag makes bytes written under the old number land in a different property, or
        /// be skipped.
        /// </summary>
        [ProtoMember(1)]
        public string OpUserID { get; set; }

        [ProtoMember(2)]
        public string TargetUserID { get; set; }

        [ProtoMember(3)]
        public string ID { get; set; }

        [ProtoMember(4)]
        public string SchoolID { get; set; }

        [ProtoMember(5)]
        public string ClassID { get; set; }

        /// <summary>
        /// BeginTime, EndTime and SendTime use tags 6 to 8. A request built only from a code leaves
        /// them at default(DateTime).
        /// </summary>
        [ProtoMember(6)]
        public DateTime BeginTime { get; set; }

        [ProtoMember(7)]
        public DateTime EndTime { get; set; }

        [ProtoMember(8)]
        public DateTime SendTime { get; set; }

        /// <summary>
        /// Data is an opaque byte array inside the request, separate from CommandData.Data, which
        /// holds the bytes of this whole request.
        /// </summary>
        [ProtoMember(9)]
        public byte[] Data { get; set; }

        [ProtoMember(10)]
        public bool AllowedGatherMessage { get; set; }

        [ProtoMember(11)]
        public bool AllowedP2PMessage { get; set; }

        [ProtoMember(12)]
        public bool ShowGameList { get; set; }

        /// <summary>
        /// The conversion sets only Code. For example, UserCommand c = UserCommand.EnterExam; gives
        /// Code 47 with OpUserID, SchoolID and every other request field at its default.
        /// </summary>
        public static implicit operator UserCommand(int code)
        {
            // Each conversion builds a new instance. Setting fields on one converted value never
            // changes another value converted from the same code.
            return new UserCommand { Code = code };
        }
    }
}
