using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Qianji_Update;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;
using Xunit;

namespace TelroNor.Tests
{
    // The local SQLite store as the windows and the message handlers use it, on a temporary folder.
    public class ModelStoreTests : IDisposable
    {
        private readonly ModelFolder folder = new ModelFolder();

        public ModelStoreTests()
        {
            OAuthUserInfo.MyUser = new User { UserID = Guid.NewGuid().ToString() };
        }

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void A_saved_login_is_remembered_and_its_password_signs_in_again()
        {
            string sent = new Encrypt().GetEncryptPassword("admin123");
            Assert.True(DBOperation.AddUser("admin", sent, true, true));

            LoalUserInfo saved = DBOperation.GetUsers().Single();
            Assert.Equal("admin", saved.Account);
            Assert.True(saved.IsRemember && saved.IsAutoLogin);
            // UserLogin sends a password holding PWD_CHANGED as it is, less the marker.
            Assert.Contains("PWD_CHANGED", saved.AccountPassword);
            Assert.Equal(sent, saved.AccountPassword.Replace("PWD_CHANGED", ""));

            // The next login with the same password updates the flags of that row.
            Assert.True(DBOperation.AddUser("admin", sent, false, false));
            saved = DBOperation.GetUsers().Single();
            Assert.False(saved.IsRemember || saved.IsAutoLogin);
        }

        [Fact]
        public void Chat_history_stores_a_message_once_and_counts_it_unread_until_read()
        {
            var sum = new SendUserMessage { FromUserID = "f1", ToUserID = OAuthUserInfo.MyUser.UserID, MessageContent = "你好", SendDateTime = "2024-05-01 10:00:00" };
            DBOperation.AddMessage(sum);
            DBOperation.AddMessage(sum);
            DBOperation.AddMessage(new SendUserMessage { FromUserID = "f1", ToUserID = sum.ToUserID, MessageContent = "在吗", SendDateTime = "2024-05-01 10:01:00" });
            Assert.Equal(2, DBOperation.GetMessageCount("f1"));

            DBOperation.UpdateMessage("f1", true);
            Assert.Equal(0, DBOperation.GetMessageCount("f1"));
            Assert.Empty(DBOperation.GetNotReaderMessages("f1"));
            Assert.Equal(new[] { "你好", "在吗" }, DBOperation.GetAllMessages("f1").Select(m => m.MessageContent));
        }

        [Fact]
        public void School_tasks_are_listed_newest_first_read_and_deleted()
        {
            for (int i = 1; i <= 3; i++)
                DBOperation.AddSchoolTask(Task("S1", i));
            DBOperation.AddSchoolTask(Task("S2", 4));
            Assert.Equal(3, DBOperation.GetSchoolTaskCount("S1"));
            Assert.Equal(new[] { "试卷3", "试卷2", "试卷1" }, DBOperation.GetAllSchoolTasks("S1").Select(t => t.PaperTitle));

            DBOperation.UpdateSchoolTask("S1", true);
            Assert.Equal(0, DBOperation.GetSchoolTaskCount("S1"));

            Assert.True(DBOperation.DeleteSchoolTask("S1-1"));
            Assert.Equal(2, DBOperation.GetAllSchoolTasks("S1").Count);

            // Clearing S1's window removes its read tasks; S2's unread task stays.
            Assert.True(DBOperation.DeleteSchoolTaskAll("S1"));
            Assert.Empty(DBOperation.GetAllSchoolTasks("S1"));
            Assert.Single(DBOperation.GetNotReaderSchoolTask("S2"));
        }

        // A missing config.db gets the login template, any other database the message template.
        [Fact]
        public void New_databases_get_their_template_and_paging_reads_the_asked_page()
        {
            Assert.Equal(0L, new SQLiteHelper(Path.Combine(folder.Root, "config.db")).ExecuteScalar("select count(*) from T_LOGIN", CommandType.Text));

            var helper = new SQLiteHelper(Path.Combine(folder.Root, "data", "u1_user.db"));
            for (int i = 1; i <= 5; i++)
                helper.ExecuteNonQuery("insert into T_TaskPaper(ID,SchoolID,SendDate) values(@ID,'S1',@SendDate)", CommandType.Text,
                    new SQLiteParameter("@ID", "t" + i), new SQLiteParameter("@SendDate", new DateTime(2024, 5, i)));
            helper.ExecuteNonQuery("insert into T_TaskPaper(ID,SchoolID,SendDate) values('s2','S2',@SendDate)", CommandType.Text, new SQLiteParameter("@SendDate", new DateTime(2024, 4, 30)));

            // The total counts the rows the filter keeps, as the page does.
            int total;
            DataTable page = helper.SelectPaging("T_TaskPaper", "ID", "and SchoolID='S1'", "SendDate desc", 2, 2, out total);
            Assert.Equal(5, total);
            Assert.Equal(new[] { "t3", "t2" }, page.Rows.Cast<DataRow>().Select(r => r["ID"]));
            Assert.Single(helper.SelectPaging("T_TaskPaper", "ID", "", "SendDate desc", 5, 2, out total).Rows.Cast<DataRow>());
            Assert.Equal(6, total);
        }

        // 查看资料's AreasConvert reads the area of the server's users (AreasID 1 in data.json), its city and its
        // province from the config.db template.
        [Fact]
        public void The_config_template_holds_the_area_chain_of_the_server_users()
        {
            var areas = new SQLiteHelper(Path.Combine(folder.Root, "config.db")).ExecuteDataSet(SQlLText.GetAllAreas, CommandType.Text).Tables[0].Rows.Cast<DataRow>().ToList();
            Func<object, DataRow> area = id => areas.Single(r => Convert.ToInt32(r["Area_ID"]) == Convert.ToInt32(id));
            DataRow county = area(1), city = area(county["Parent_ID"]), province = area(city["Parent_ID"]);
            Assert.Equal(new[] { 2, 1, 0 }, new[] { county, city, province }.Select(r => Convert.ToInt32(r["Area_Type"])));
        }

        private static TaskPaper Task(string schoolId, int n)
        {
            return new TaskPaper { ID = schoolId + "-" + n, SchoolID = schoolId, PaperID = "p" + n, ToUserID = OAuthUserInfo.MyUser.UserID, PaperTitle = "试卷" + n, DescriptionContent = "", SendDateTime = "2024-05-0" + n + " 08:00:00" };
        }
    }
}
