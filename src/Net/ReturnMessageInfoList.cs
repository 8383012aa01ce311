/*
 * Maps each MessageInfoList result code to the prompt shown to the user, covering both successes
 * and errors, e.g. CheckMessageError gives "wrong user name or password". Indexing with a code
 * that has no entry throws KeyNotFoundException, so TryGetValue is needed where a code may be
 * absent.
 */
using System.Collections.Generic;
using TransCommand;

namespace TelroNor
{
    /// <summary>
    /// 服务器返回结果的提示文字
    /// </summary>
    public static class ReturnMessageInfoList
    {
        /// <summary>
        /// The initializer calls Add, so a duplicate key would throw during type initialization.
        /// The field is public and mutable, so any code can change entries at run time.
        /// </summary>
        public static Dictionary<MessageInfoList, string> dic = new Dictionary<MessageInfoList, string>
        {
            { MessageInfoList.SCHOOLMESSAGE_TYPE, "学校消息" },
            { MessageInfoList.PASSWD_UPDTAE, "密码修改成功" },
            { MessageInfoList.PASSWD_RESET, "密码已重置" },
            { MessageInfoList.REGISTER_USER, "用户注册成功" },
            { MessageInfoList.REGISTER_SCHOOL, "学校注册成功" },
            { MessageInfoList.SERVICE_ADD_EXAM, "考试添加成功" },
            { MessageInfoList.DEL_ROLE, "权限已撤消" },
            { MessageInfoList.FIRST_UPLOAD, "学习资源已上传" },
            { MessageInfoList.UPLOAD_RESOURCE, "资源上传成功" },
            { MessageInfoList.SCHOOL_NOTICE, "学校发布了新公告" },
            { MessageInfoList.NET_QUESTION, "你的好友申请已被同意" },
            { MessageInfoList.SCHOOL_LOGIN, "已进入学校" },
            { MessageInfoList.SERVICE_CHANGE_PAPER, "试卷已更换" },
            { MessageInfoList.CheckMessageError, "用户名或密码错误" },
            { MessageInfoList.UserServiceException, "服务异常，请重新登录" },
            { MessageInfoList.NotAttentionSchool, "您还没有关注该学校" },
            { MessageInfoList.AddAttentionOK, "保存成功" },
            { MessageInfoList.DeleteFirend, "已解除好友关系" },
            { MessageInfoList.SYSTEMBANSAY, "系统已禁言，暂时不能发送消息" },
            { MessageInfoList.USERBANSAY, "您已被禁言，暂时不能发送消息" }
        };
    }
}
