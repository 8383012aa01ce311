using System.Runtime.InteropServices;

namespace TransCommand
{
    /// <summary>
    /// The 16-byte head of a TCP frame. Length counts the head and the protobuf body; picture and
    /// chat frames carry raw bytes after Length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TransHeader
    {
        public int Length;
        public NetCmd MajorCmd;
        /// <summary>
        /// 0 on a request and on the reply to its sender; 1 on a copy sent on to the rest of the school.
        /// </summary>
        public int MinorCmd;
        /// <summary>
        /// 0 when the request succeeded.
        /// </summary>
        public int Result;
    }

    /// <summary>
    /// The requests sent over the TCP side.
    /// </summary>
    public enum NetCmd
    {
        Cmd_SinglePictrue = 1,
        Cmd_GroupPictrue,
        Cmd_SetSchool,
        Cmd_CleintAddSchoolAttention,
        Cmd_IsOpenChatInCurrentExam,
        Cmd_GetAuthorCode,
        Cmd_MyFriendList,
        Cmd_SingleMessage,
        Cmd_GroupMessage,
        Cmd_BroadMessage,
        Cmd_UploadOneSignature,
        Cmd_UpdateOneSignature,
        Cmd_DeleteOneSignature,
        Cmd_UpdateGroup,
        Cmd_DeleteGroup,
        Cmd_UpdateFriend,
        Cmd_DeleteFriend,
        Cmd_InsertAttention,
        Cmd_DeleteAttention,
        Cmd_UploadTaskFileFailed,
        Cmd_TestPaper,
        Cmd_DeleteUser,
        Cmd_InsertUser,
        Cmd_OneSchoolInfo,
        Cmd_LastVersionInfo
    }
}
