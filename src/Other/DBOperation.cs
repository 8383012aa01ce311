/*
 * Local SQLite store for saved logins, chat messages and homework papers ("task papers"), with
 * each method building a fresh SQLiteHelper and running one or more parameterized statements.
 * Login rows live in the database at WelvidexDataPathConfig, while messages and task papers live
 * in the per-user database at UserDataPathConfig. Adding, and marking as read, refresh the shared
 * PublicProperty.prompt flags: messages drive Firend and task papers drive Attention, so the UI
 * indicators follow the unread counts. Add methods check for an existing row first and insert only
 * when the count is zero. Read methods map DataTable rows into model objects by column name.
 */
using TelroNor.Model;
using TelroNor.Public;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Windows;
using TransCommand;
using System.Data;

namespace TelroNor.Other
{
    /// <summary>
    /// 本地数据库增、删、改、查操作类
    /// </summary>
    public class DBOperation
    {
        #region   T_LOGIN
        /// <summary>
        /// 获取所有用户
        /// </summary>
        public static List<LoalUserInfo> GetUsers()
        {
            // Every call opens its own helper on the login database, so no connection or
            // transaction is shared between methods.
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.WelvidexDataPathConfig);

            String strsql = "select * from T_LOGIN ";
            // Tables[0] is the only result set, because the query is a single unfiltered select
            // over T_LOGIN.
            DataTable dt = sql_helper.ExecuteDataSet(strsql, CommandType.Text).Tables[0];
            List<LoalUserInfo> liststr = new List<LoalUserInfo>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // IsAutoLogin and IsRemember go through Convert.ToBoolean, so these columns are
                // expected to hold values convertible to bool rather than NULL.
                liststr.Add(new LoalUserInfo()
                {
                    ID = dt.Rows[i]["ID"].ToString(),
                    Account = dt.Rows[i]["Account"].ToString(),
                    AccountPassword = dt.Rows[i]["AccountPassword"].ToString(),
                    LastLoginDateTime = dt.Rows[i]["LastLoginDateTime"].ToString(),
                    IsAutoLogin = Convert.ToBoolean(dt.Rows[i]["IsAutoLogin"]),
                    IsRemember = Convert.ToBoolean(dt.Rows[i]["IsRemember"])
                });
            }
            // An empty table yields an empty list, not null.
            return liststr;
        }

        /// <summary>
        /// 增加登录用户
        /// </summary>
        public static bool AddUser(string UserName, string Password, bool? IsAutoLogin, bool? IsRemember)
        {
            // Saves or refreshes a remembered login, returning true when the insert or update
            // touched at least one row.
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.WelvidexDataPathConfig);
            string strsql = "insert into T_LOGIN(ID,Account,AccountPassword,LastLoginDateTime,IsAutoLogin,IsRemember) values (@ID,@Account,@AccountPassword,@LastLoginDateTime,@IsAutoLogin,@IsRemember)";
            // One parameter array serves the lookup, the insert and the update. ID and Account
            // both take UserName. The password gets a fixed suffix for both lookup and insert, so
            // an existing row matches only if it was stored by this method with the same password.
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@ID", UserName),
                        new SQLiteParameter("@Account", UserName),
                        new SQLiteParameter("@AccountPassword", Password+"PWD_CHANGED"),
                        new SQLiteParameter("@LastLoginDateTime", DateTime.Now),
                        new SQLiteParameter("@IsAutoLogin", IsAutoLogin),
                        new SQLiteParameter("@IsRemember", IsRemember)
                                   };
            // Existence is decided by account plus suffixed password together, not by account
            // alone.
            string s= "select count(*) from T_LOGIN where Account=@Account and AccountPassword=@AccountPassword";
            object o = sql_helper.ExecuteScalar(s, CommandType.Text, parameters);
            // A count of 0 means no matching row, so a new one is inserted with the current local
            // time as LastLoginDateTime.
            if (Convert.ToInt32(o) == 0)
            {
                int rows = sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
                if (rows <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // On a match only the two flags are rewritten; the password and LastLoginDateTime
                // are left as stored. The row is found by ID, which equals UserName.
                string updateSql = "update T_Login set IsAutoLogin=@IsAutoLogin,IsRemember=@IsRemember where ID=@ID";
                int rows = sql_helper.ExecuteNonQuery(updateSql, CommandType.Text, parameters);
                if (rows <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
        #region T_Message
        /// <summary>
        /// 增加消息
        /// </summary>
        public static void AddMessage(SendUserMessage sum,Boolean IsReader=false)
        {
            
            // Messages are kept in the per-user database, not the login database.
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            // The insert has no column list, so the six values must follow T_Message's column
            // order: ID, FromUserID, ToUserID, MessageContent, IsReader, SendDate.
            string strsql = "insert INTO 'T_Message' VALUES(@ID,@FromUserID,@ToUserID,@MessageContent,@IsReader,@SendDate)";
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@ID", string.IsNullOrEmpty(sum.ID)?Guid.NewGuid().ToString():sum.ID.ToString()),
                        new SQLiteParameter("@FromUserID",  sum.FromUserID.ToString()),
                        new SQLiteParameter("@ToUserID",  sum.ToUserID.ToString()),
                        new SQLiteParameter("@MessageContent",  sum.MessageContent),
                        new SQLiteParameter("@IsReader", IsReader),
                        new SQLiteParameter("@SendDate", DateTime.Parse(sum.SendDateTime)),
                                   };
            // Duplicates are detected by sender and send time. The same message arriving twice
            // with an identical timestamp is stored once.
            string s = "select count(*) from T_Message where FromUserID=@FromUserID and SendDate=@SendDate";
            object o = sql_helper.ExecuteScalar(s, CommandType.Text, parameters);
            if (Convert.ToInt32(o) == 0)
            {
                sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            }
            // The prompt is refreshed even when the insert was skipped as a duplicate.
            SetPrompt();
        }

        /// <summary>
        /// 获去未读消息总数
        /// </summary>
        public static int GetMessageCount(String FromUserID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@FromUserID",  FromUserID),
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // Counts only unread messages from one sender; this differs from SetPrompt, which
            // counts across all senders.
            string s = "select count(1) from T_Message where FromUserID=@FromUserID and IsReader=@IsReader";
            object o = sql_helper.ExecuteScalar(s, CommandType.Text, parameters);
            return Convert.ToInt32(o);
        }

        /// <summary>
        /// 获取所有消息
        /// </summary>
        public static List<SendUserMessage> GetAllMessages(String FromUserID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@FromUserID",  FromUserID),
                                   };
            // Rows come back in database order, since there is no ORDER BY. IsReader is not copied
            // into the returned objects.
            string strsql = "select * from T_Message  where FromUserID=@FromUserID";
            DataTable dt = sql_helper.ExecuteDataSet(strsql, CommandType.Text, parameters).Tables[0];
            List<SendUserMessage> liststr = new List<SendUserMessage>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                liststr.Add(new SendUserMessage()
                {
                    ID = dt.Rows[i]["ID"].ToString(),
                    FromUserID = dt.Rows[i]["FromUserID"].ToString(),
                    SendDateTime = dt.Rows[i]["SendDate"].ToString(),
                    MessageContent = dt.Rows[i]["MessageContent"].ToString(),
                    ToUserID = dt.Rows[i]["ToUserID"].ToString(),
                });
            }
            return liststr;
        }

        /// <summary>
        /// 获取未读消息
        /// </summary>
        public static List<SendUserMessage> GetNotReaderMessages(String FromUserID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@FromUserID",  FromUserID),
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // Same row mapping as GetAllMessages, restricted to this sender's unread rows.
            string strsql = "select * from T_Message where FromUserID=@FromUserID and IsReader=@IsReader";
            DataTable dt = sql_helper.ExecuteDataSet(strsql, CommandType.Text, parameters).Tables[0];
            List<SendUserMessage> liststr = new List<SendUserMessage>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                liststr.Add(new SendUserMessage()
                {
                    ID = dt.Rows[i]["ID"].ToString(),
                    FromUserID = dt.Rows[i]["FromUserID"].ToString(),
                    SendDateTime = dt.Rows[i]["SendDate"].ToString(),
                    MessageContent = dt.Rows[i]["MessageContent"].ToString(),
                    ToUserID = dt.Rows[i]["ToUserID"].ToString(),
                });
            }
            return liststr;
        }

        /// <summary>
        /// 更新消息已读
        /// </summary>
        public static void UpdateMessage(String FromUserID, Boolean IsReader)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@FromUserID",  FromUserID),
                        new SQLiteParameter("@IsReader",  IsReader),
                                   };
            // Only rows that are still unread are touched, so passing true marks all of the
            // sender's messages read, while passing false changes nothing.
            string strsql = "update  T_Message set IsReader=@IsReader where FromUserID=@FromUserID and IsReader=False";
            sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            
            // Recomputed after the update so the Firend indicator hides once the last unread
            // message is marked.
            SetPrompt();
        }

        /// <summary>
        /// 更新消息提示
        /// </summary>
        public static void SetPrompt()
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // Counts unread messages across every sender. For example, 3 unread rows give Visible
            // and 0 give Hidden; Hidden keeps the element's layout space, unlike Collapsed.
            string strsql = "select count(*) from T_Message where IsReader=@IsReader";
            object o = sql_helper.ExecuteScalar(strsql, CommandType.Text, parameters);
            if (Convert.ToInt32(o) > 0)
            {
                PublicProperty.prompt.Firend = Visibility.Visible;
            }
            else
            {
                PublicProperty.prompt.Firend = Visibility.Hidden;
            }
        }

        #endregion
        #region  T_TaskPaper
        public static void AddSchoolTask(TaskPaper tp, Boolean IsReader = false)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            // Unlike the message insert, this names its columns, so it does not depend on
            // T_TaskPaper's column order.
            string strsql = "insert INTO 'T_TaskPaper' (ID,SchoolID,PaperID,ToUserID,PaperTitle,Description,IsReader,SendDate) values(@ID,@SchoolID,@PaperID,@ToUserID,@PaperTitle,@Description,@IsReader,@SendDate)";
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@ID", string.IsNullOrEmpty(tp.ID)?Guid.NewGuid().ToString():tp.ID.ToString()),
                        new SQLiteParameter("@SchoolID",  tp.SchoolID.ToString()),
                        new SQLiteParameter("@PaperID",  tp.PaperID.ToString()),
                        new SQLiteParameter("@ToUserID",  tp.ToUserID.ToString()),
                        new SQLiteParameter("@PaperTitle",  tp.PaperTitle.ToString()),
                        new SQLiteParameter("@Description",  tp.DescriptionContent),
                        new SQLiteParameter("@IsReader", IsReader),
                        new SQLiteParameter("@SendDate", DateTime.Parse(tp.SendDateTime)),
                                   };
            // The duplicate check uses SendDate alone, across all schools, so two papers with the
            // same send time are stored only once.
            string s = "select count(*) from T_TaskPaper where SendDate=@SendDate";
            object o = sql_helper.ExecuteScalar(s, CommandType.Text, parameters);
            if (Convert.ToInt32(o) == 0)
            {
                sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            }
            // Refreshes the Attention flag whether or not a row was inserted.
            SetTaskPrompt();
        }

        /// <summary>
        /// 获去未读作业Pager总数
        /// </summary>
        public static int GetSchoolTaskCount(String SchoolID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SchoolID",  SchoolID),
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // The per-school unread count that SchoolTaskCountConvert shows as a badge.
            string s = "select count(1) from T_TaskPaper where SchoolID=@SchoolID and IsReader=@IsReader";
            object o = sql_helper.ExecuteScalar(s, CommandType.Text, parameters);
            return Convert.ToInt32(o);
        }

        /// <summary>
         /// 获取所有作业
         /// </summary>
        public static List<TaskPaper> GetAllSchoolTasks(String SchoolID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SchoolID",  SchoolID),
                                   };
            // Newest papers come first.
            string strsql = "select * from T_TaskPaper  where SchoolID=@SchoolID Order By SendDate Desc";
            DataTable dt = sql_helper.ExecuteDataSet(strsql, CommandType.Text, parameters).Tables[0];
            List<TaskPaper> liststr = new List<TaskPaper>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                liststr.Add(new TaskPaper()
                {
                    ID = dt.Rows[i]["ID"].ToString(),
                    ToUserID = dt.Rows[i]["ToUserID"].ToString(),
                    SendDateTime = dt.Rows[i]["SendDate"].ToString(),
                    DescriptionContent = dt.Rows[i]["Description"].ToString(),
                    PaperID = dt.Rows[i]["PaperID"].ToString(),
                    PaperTitle = dt.Rows[i]["PaperTitle"].ToString(),
                    SchoolID = dt.Rows[i]["SchoolID"].ToString(),
                });
            }
            return liststr;
        }

        /// <summary>
        /// 获取未读作业
        /// </summary>
        public static List<TaskPaper> GetNotReaderSchoolTask(String SchoolID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SchoolID",  SchoolID),
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // Unread papers only, newest first, with the same column mapping as GetAllSchoolTasks.
            string strsql = "select * from T_TaskPaper where SchoolID=@SchoolID and IsReader=@IsReader Order By SendDate Desc";
            DataTable dt = sql_helper.ExecuteDataSet(strsql, CommandType.Text, parameters).Tables[0];
            List<TaskPaper> liststr = new List<TaskPaper>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                liststr.Add(new TaskPaper()
                {
                    ID = dt.Rows[i]["ID"].ToString(),
                    ToUserID = dt.Rows[i]["ToUserID"].ToString(),
                    SendDateTime = dt.Rows[i]["SendDate"].ToString(),
                    DescriptionContent = dt.Rows[i]["Description"].ToString(),
                    PaperID = dt.Rows[i]["PaperID"].ToString(),
                    PaperTitle = dt.Rows[i]["PaperTitle"].ToString(),
                    SchoolID = dt.Rows[i]["SchoolID"].ToString(),
                });
            }
            return liststr;
        }

        /// <summary>
        /// 更新作业已读
        /// </summary>
        public static void UpdateSchoolTask(String SchoolID, Boolean IsReader)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SchoolID",  SchoolID),
                        new SQLiteParameter("@IsReader",  IsReader),
                                   };
            // As with messages, only unread rows change, so true marks the school's papers read
            // and false is a no-op. The Attention prompt is recomputed afterwards.
            string strsql = "update  T_TaskPaper set IsReader=@IsReader where SchoolID=@SchoolID and IsReader=False";
            sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            SetTaskPrompt();
        }

        /// <summary>
        /// 删除单条作业
        /// </summary>
        public static Boolean DeleteSchoolTask(string ID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@ID", ID)
                                   };
            string strsql = "Delete From T_TaskPaper Where ID=@ID";
            int rows = sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            // Returns false when no row has this ID, so it also reports an unknown or
            // already-deleted ID.
            if (rows <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 删除选择学校的作业
        /// </summary>
        public static Boolean DeleteSchoolTaskAll(string SchoolID)
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@SchoolID", SchoolID),//选择的学校ID
                        new SQLiteParameter("@IsReader", true)//已经阅读过的删除
                                   };
            // Only papers already read are removed; unread ones stay. It returns false when the
            // school has no read papers, even if unread ones remain.
            string strsql = "Delete From T_TaskPaper Where SchoolID=@SchoolID and IsReader=@IsReader";
            int rows = sql_helper.ExecuteNonQuery(strsql, CommandType.Text, parameters);
            if (rows <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 更新作业消息提示
        /// </summary>
        public static void SetTaskPrompt()
        {
            SQLiteHelper sql_helper = new SQLiteHelper(PublicProperty.UserDataPathConfig);
            SQLiteParameter[] parameters = {
                        new SQLiteParameter("@IsReader",  false),
                                   };
            // Counts unread papers across all schools, unlike GetSchoolTaskCount, so Attention
            // stays visible while any school has an unread paper.
            string strsql = "select count(*) from T_TaskPaper where IsReader=@IsReader";
            object o = sql_helper.ExecuteScalar(strsql, CommandType.Text, parameters);
            if (Convert.ToInt32(o) > 0)
            {
                PublicProperty.prompt.Attention = Visibility.Visible;
            }
            else
            {
                PublicProperty.prompt.Attention = Visibility.Hidden;
            }
        }
        #endregion
    }
}
