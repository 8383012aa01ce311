/*
 * Each nested class carries data that a network handler decoded, and its Run (for
 * UserExamStatusUpdate, UpdateMainWindow and UpdateSchoolMain) applies that data to the shared
 * state in OAuthUserInfo or to controls of the window it was given. Several updates change an item
 * of an ObservableCollection in place and then assign it back to the same index. That raises a
 * Replace notification, so the bound list redraws the row. The Reply classes hold only the decoded
 * payload; the window-update class paired with each one receives it together with its target
 * window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;

namespace TelroNor.Net
{
    /// <summary>
    /// The state the handlers of TransMessageProcess.cs hand to the window dispatchers. Each Run
    /// executes on the dispatcher of the window its handler names.
    /// </summary>
    public static partial class TransMessageProcess
    {
        /// <summary>
        /// 修改考试题库用户
        /// </summary>
        private sealed class ExamSelectPaperUserUpdate
        {
            public TransCommand.Examination exam;
            public O_Examination o_exam;

            public void Run()
            {
                foreach (O_Course course in OAuthUserInfo.O_Course)
                {
                    // Every course is scanned, and each exam whose ID matches o_exam's ID receives
                    // the new PaperSelectUserID.
                    foreach (O_Examination e in course.exam.Where(p => p.ID == o_exam.ID))
                    {
                        e.PaperSelectUserID = o_exam.PaperSelectUserID;
                    }
                }
            }
        }

        /// <summary>
        /// 分享功能
        /// </summary>
        private sealed class ShareSiteUpdate
        {
            public TransCommand.School s;
            public SchoolMain sm;

            public void Run()
            {
                // Only SharedCount is taken from the received school; the user counts shown in sm
                // are then recomputed from the current school.
                OAuthUserInfo.CurrentSchool.SharedCount = s.SharedCount;
                PublicFunction.UpdateSchoolUserCount(sm);
            }
        }

        private sealed class ExamInfoReply
        {
            public List<MainExamInfoGroup> Data;
        }

        /// <summary>
        /// 获取考试信息：主窗口没有显示考试信息的地方
        /// </summary>
        private sealed class ExamInfoWindowUpdate
        {
            public ExamInfoReply Reply;
            public Welvidex_Main gWin;

            public void Run()
            {
            }
        }

        /// <summary>
        /// AbortExam没有命令码
        /// </summary>
        private sealed class AbortExamUpdate
        {
            public TransCommand.Examination exam;

            public void Run()
            {
            }
        }

        private sealed class StopExamReply
        {
            public TransCommand.Examination exam;
        }

        /// <summary>
        /// 终止考试广播：与考试窗口倒计时结束时一样交卷
        /// </summary>
        private sealed class StopExamWindowUpdate
        {
            public StopExamReply Reply;
            public ExamWindow eWin;

            public void Run()
            {
                // The script runs in the browser hosted by eWin, so this must execute on eWin's
                // dispatcher.
                eWin.browser.ExecuteJavaScript("sdk__finish();");
            }
        }

        /// <summary>
        /// 用戶修改成绩：替换或添加考试成绩表中该用户的成绩
        /// </summary>
        private sealed class UserExamInfoUpdate
        {
            public ExamScoreInfo esi;

            public void Run()
            {
                foreach (O_Course course in OAuthUserInfo.O_Course)
                {
                    foreach (O_Examination e in course.exam.Where(p => p.ID == esi.ExamID))
                    {
                        // The score is replaced at its old index, so the table keeps its row
                        // order, and only the first entry for this UserID is touched. Example: if
                        // the list is [A, B], a new score for B gives [A, B'], while a score for C
                        // gives [A, B, C].
                        ExamScoreInfo old = e.ExamScoreInfoList.Where(p => p.UserID == esi.UserID).FirstOrDefault();
                        if (old != null)
                        {
                            e.ExamScoreInfoList[e.ExamScoreInfoList.IndexOf(old)] = esi;
                        }
                        else
                        {
                            e.ExamScoreInfoList.Add(esi);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 用户状态改变：考试、考场与状态写入各列表中的该用户
        /// </summary>
        private sealed class UserExamStatusUpdate
        {
            public User u;

            /// <summary>
            /// 好友、关注与粉丝列表；写回原位置使该行重绘
            /// </summary>
            public void UpdateMainWindow()
            {
                // The three lists are handled alike, so a user who appears in several of them (for
                // example as a friend and as a fan) is updated in each.
                foreach (ObservableCollection<UserFriend> list in new[] { OAuthUserInfo.lFirend, OAuthUserInfo.lAttention, OAuthUserInfo.lFans })
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].ToUser.UserID == u.UserID)
                        {
                            // Copy changes ToUser in place; putting friend back at list[i] raises
                            // the Replace notification that makes the row redraw.
                            UserFriend friend = list[i];
                            Copy(friend.ToUser);
                            list[i] = friend;
                        }
                    }
                }
            }

            /// <summary>
            /// 学校成员与各考试的成员
            /// </summary>
            public void UpdateSchoolMain()
            {
                // The school's member list is handled first, then the user list of every exam in
                // every course.
                Update(OAuthUserInfo.CurrentSchool.users);
                foreach (O_Course course in OAuthUserInfo.O_Course)
                {
                    foreach (O_Examination e in course.exam)
                    {
                        Update(e.user);
                    }
                }
            }

            private void Update(ObservableCollection<User> users)
            {
                for (int i = 0; i < users.Count; i++)
                {
                    // Every matching entry is updated, not just the first one.
                    if (users[i].UserID == u.UserID)
                    {
                        User user = users[i];
                        Copy(user);
                        users[i] = user;
                    }
                }
            }

            /// <summary>
            /// Only ExamID, SSID and ExamStatus are copied; all other fields of the stored User
            /// keep their values.
            /// </summary>
            private void Copy(User user)
            {
                user.ExamID = u.ExamID;
                user.SSID = u.SSID;
                user.ExamStatus = u.ExamStatus;
            }
        }

        /// <summary>
        /// 自己进入作答：重新绑定学校窗口上显示自己状态的部分
        /// </summary>
        private sealed class OwnExamStatusSchoolUpdate
        {
            public UserExamStatusUpdate StatusUpdate;
            public SchoolMain SchoolMain;

            public void Run()
            {
                // DataContext is cleared before the same object is set again. Reassigning the same
                // reference would not count as a change, so the bindings would not re-read MyUser.
                SchoolMain.BtnReady.DataContext = null;
                SchoolMain.BtnReady.DataContext = OAuthUserInfo.MyUser;
                SchoolMain.spPaperTitle.DataContext = null;
                SchoolMain.spPaperTitle.DataContext = OAuthUserInfo.MyUser;
            }
        }

        /// <summary>
        /// 发布通知给学生：学校写回关注列表，使任务数重新读取
        /// </summary>
        private sealed class SchoolTaskUpdate
        {
            public TaskPaper tp;

            public void Run()
            {
                TransCommand.School school = OAuthUserInfo.SchoolAttentionList.Where(p => p.ID == tp.SchoolID).SingleOrDefault();
                int index = OAuthUserInfo.SchoolAttentionList.IndexOf(school);
                // ID keeps the same text but becomes a new string instance. The school is then put
                // back at its own index, which raises a Replace notification on the attention
                // list.
                school.ID = new string(school.ID.ToCharArray());
                OAuthUserInfo.SchoolAttentionList[index] = school;
            }
        }

        /// <summary>
        /// 删除指定黑名单
        /// </summary>
        private sealed class DeleteSchoolBlackUserUpdate
        {
            public byte[] ObjData;

            public void Run()
            {
                // Only the decoded UserID is used to match. If no entry matches, item is null and
                // Remove leaves the list unchanged.
                SchoolBlackUser removed = NetPublicFuncation.Proto_BytesToObject<SchoolBlackUser>(ObjData);
                SchoolBlackUser item = OAuthUserInfo.O_SchoolBlackUser.Where(p => p.UserID == removed.UserID).FirstOrDefault();
                OAuthUserInfo.O_SchoolBlackUser.Remove(item);
            }
        }

        private sealed class SchoolBlackUserReply
        {
            public List<SchoolBlackUser> result;
        }

        /// <summary>
        /// 获取所有黑名单
        /// </summary>
        private sealed class SchoolBlackUserWindowUpdate
        {
            public SchoolBlackUserReply Reply;
            public SchoolSetting ss;

            public void Run()
            {
                // A new collection replaces the old one, so ItemsSource must be reassigned or the
                // list view keeps showing the old collection. Later removals by
                // DeleteSchoolBlackUserUpdate act on this new collection.
                OAuthUserInfo.O_SchoolBlackUser = new ObservableCollection<SchoolBlackUser>(Reply.result);
                ss.lvBlackList.ItemsSource = OAuthUserInfo.O_SchoolBlackUser;
            }
        }

        private sealed class SchoolAllRoleReply
        {
            public List<SchoolUserPermission> result;
        }

        /// <summary>
        /// 查询所有权限
        /// </summary>
        private sealed class SchoolAllRoleWindowUpdate
        {
            public SchoolAllRoleReply Reply;
            public SchoolSetting ss;

            public void Run()
            {
                // As with the blacklist, the new permission collection is both stored and bound,
                // so later reads of O_SchoolUserPermission see what the list view shows.
                OAuthUserInfo.O_SchoolUserPermission = new ObservableCollection<SchoolUserPermission>(Reply.result);
                ss.lvPermissionManager.ItemsSource = OAuthUserInfo.O_SchoolUserPermission;
            }
        }

        /// <summary>
        /// 修改学校配置
        /// </summary>
        private sealed class SchoolSettingUpdate
        {
            public TransCommand.School s;

            public void Run()
            {
                // Only Announcement and SendTimeInterval are taken from the received school; other
                // settings of CurrentSchool stay as they were.
                OAuthUserInfo.CurrentSchool.Announcement = s.Announcement;
                OAuthUserInfo.CurrentSchool.SendTimeInterval = s.SendTimeInterval;
            }
        }

        /// <summary>
        /// 关注学校：IsDelete时按ID移除，否则加入；关注按钮恢复可用
        /// </summary>
        private sealed class AttentionSchoolUpdate
        {
            public byte[] ObjData;
            public SchoolMain SchoolMain;

            public void Run()
            {
                SchoolAttention sa = NetPublicFuncation.Proto_BytesToObject<SchoolAttention>(ObjData);
                if (sa.IsDelete)
                {
                    // The school is matched by ID rather than by reference, because sa.school is a
                    // freshly decoded object and never the instance held in the list.
                    TransCommand.School removeITEM = OAuthUserInfo.SchoolAttentionList.Where(p => p.ID == sa.school.ID).SingleOrDefault();
                    OAuthUserInfo.SchoolAttentionList.Remove(removeITEM);
                }
                else
                {
                    OAuthUserInfo.SchoolAttentionList.Add(sa.school);
                }
                SchoolMain.BtnFollow.IsEnabled = true;
            }
        }
    }
}
