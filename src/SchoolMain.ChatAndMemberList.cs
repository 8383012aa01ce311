/*
 * Drives the school window's group chat and member list. A message typed in txtSend goes through
 * the key handler into SendGroupMessage. That method checks ban flags and the send interval, then
 * sends the message over MyClientSocket.ws and echoes it into txtGroupMessageList. The member
 * context menu is rebuilt on each Loaded from PerList.PermissionList, filtered by friendship, ban
 * state and group role. Its Click handler reads the chosen Permission's ID and acts on the user in
 * listViewMain.SelectedValue: banning, lifting bans, opening history flyouts or handing over the
 * class-leader role. All of this reads and writes the static OAuthUserInfo state (MyUser,
 * CurrentSchool, O_Course, AllBanUserOnline).
 */
using TelroNor.ChatRichTextBox;
using EIMClient;
using Engine;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Properties;
using TelroNor.ServerWCF;
using TelroNor.TeacherExamControl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using TransCommand;
using Xilium.CefGlue.WPF;

namespace TelroNor
{
    public partial class SchoolMain
    {
        /// <summary>
        /// Shows or hides the font settings panel and resizes the last row of gridRight by the
        /// panel's height plus its top and bottom margins. Visibility is flipped first, so the
        /// check below sees the new state. For example, with a panel height of 40 and margins of 5
        /// and 5, the row and its MinHeight grow by 50 when the panel appears and shrink by 50 when
        /// it collapses.
        /// </summary>
        private void btnFont_Click(object sender, RoutedEventArgs e)
        {
            BD_FontSetting.Visibility = BD_FontSetting.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            // Both values are read before either is changed. Because new GridLength(double) builds
            // a pixel length, the row becomes fixed-pixel after the first toggle, whatever its
            // unit was before.
            var height = gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].Height;
            var mheight = gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].MinHeight;
            if (BD_FontSetting.Visibility == Visibility.Collapsed)
            {
                gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].Height = new GridLength(height.Value - BD_FontSetting.Height - (BD_FontSetting.Margin.Top + BD_FontSetting.Margin.Bottom));
                gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].MinHeight = (mheight - BD_FontSetting.Height - (BD_FontSetting.Margin.Top + BD_FontSetting.Margin.Bottom));
            }
            else
            {
                // When expanding, MinHeight is raised before Height; when collapsing, Height is
                // lowered before MinHeight. Each pair moves by the same amount, so repeated
                // toggles return the row to its starting size.
                gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].MinHeight = (mheight + BD_FontSetting.Height + (BD_FontSetting.Margin.Top + BD_FontSetting.Margin.Bottom));
                gridRight.RowDefinitions[gridRight.RowDefinitions.Count - 1].Height = new GridLength(height.Value + BD_FontSetting.Height + (BD_FontSetting.Margin.Top + BD_FontSetting.Margin.Bottom));
            }
        }

        /// <summary>
        /// Opens the shared `menu` as a popup anchored to the send button, so it opens on a normal
        /// click.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            menu.PlacementTarget = btnSend;
            menu.IsOpen = true;
        }


        /// <summary>
        /// Removes the button's own context menu at initialization, so right-clicking it shows
        /// nothing; `menu` is opened only from btnSend_Click.
        /// </summary>
        private void btnSend_Initialized(object sender, EventArgs e)
        {
            btnSend.ContextMenu = null;
        }
        /// <summary>
        /// Returns false and posts a notice to the sender's own chat view when fewer than
        /// CurrentSchool.SendTimeInterval seconds have passed since LastSendMessageTime. The caller
        /// must make sure LastSendMessageTime is non-empty, because DateTime.Parse reads it
        /// directly; SendGroupMessage writes it in "yyyy-MM-dd HH:mm:ss" form.
        /// </summary>
        public bool SendMessageTime()
        {
            var last = DateTime.Parse(OAuthUserInfo.MyUser.LastSendMessageTime);
            if ((DateTime.Now - last).TotalSeconds < OAuthUserInfo.CurrentSchool.SendTimeInterval)
            {

                // The cast truncates the elapsed seconds toward zero before subtracting. With an
                // interval of 10 and 3.7 seconds elapsed, elapsed becomes 3 and the notice reports
                // 7 seconds left.
                var currenttime = (int)((DateTime.Now - last).TotalSeconds);
                currenttime = OAuthUserInfo.CurrentSchool.SendTimeInterval - currenttime;
                RichTextBoxRealization.AddToMySelf(txtGroupMessageList, "发言间隔不能小于" + currenttime + "秒<br>");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs the ban and interval checks first, then validates and sends the typed content. Any
        /// failed check posts a notice into txtGroupMessageList and returns without sending. A
        /// successful send transmits the message, echoes it locally and stamps the send time.
        /// </summary>
        public void SendGroupMessage()
        {

            #region 判断发送规则（发言间隔，是否允许发言）

            // Users with SSID 0 are checked against the school-wide settings; everyone else is
            // checked against the settings of the exam that matches their own ExamID. In both
            // cases a true AllowedMessage blocks sending for everyone, and appearing in
            // AllowedMessageList blocks just that user.
            if (OAuthUserInfo.MyUser.SSID == 0)//普通用户
            {
                if (OAuthUserInfo.CurrentSchool.AllowedMessage)
                {
                    RichTextBoxRealization.AddToMySelf(txtGroupMessageList, ReturnMessageInfoList.dic[MessageInfoList.SYSTEMBANSAY]);
                    return;
                }
                if (OAuthUserInfo.CurrentSchool.AllowedMessageList != null)
                {
                    // Any entry whose UserID equals the sender's counts as a personal ban, so even
                    // one match stops the send.
                    int folg = OAuthUserInfo.CurrentSchool.AllowedMessageList.Where(c => c.UserID == OAuthUserInfo.MyUser.UserID).Count();
                    if (folg > 0)
                    {
                        RichTextBoxRealization.AddToMySelf(txtGroupMessageList, ReturnMessageInfoList.dic[MessageInfoList.USERBANSAY]);
                        return;
                    }
                }
            }
            else
            {
                #region 科目 设置禁言信息
                // Only the first course holding an exam with the sender's ExamID decides; the loop
                // breaks after checking it. If no course holds that exam, no ban check applies.
                // SingleOrDefault throws if one course lists that ExamID twice.
                foreach (var item in OAuthUserInfo.O_Course)
                {
                    var allEaxm = item.exam.Where(c => c.ExamID.Equals(OAuthUserInfo.MyUser.ExamID)).SingleOrDefault();
                    if (allEaxm != null)
                    {
                        if (allEaxm.AllowedMessage)
                        {
                            RichTextBoxRealization.AddToMySelf(txtGroupMessageList, ReturnMessageInfoList.dic[MessageInfoList.SYSTEMBANSAY]);
                            return;
                        }
                        else
                        {
                            if (allEaxm.AllowedMessageList!=null && allEaxm.AllowedMessageList.Where(c => c.UserID == OAuthUserInfo.MyUser.UserID).Count() > 0)
                            {
                                RichTextBoxRealization.AddToMySelf(txtGroupMessageList, ReturnMessageInfoList.dic[MessageInfoList.USERBANSAY]);
                                return;
                            }
                        }
                        //发送普通科目消息
                        break;
                    }
                }

                #endregion
            }

            // The interval check is skipped when the user has never sent, which also keeps
            // DateTime.Parse in SendMessageTime away from an empty value.
            if (!string.IsNullOrEmpty(OAuthUserInfo.MyUser.LastSendMessageTime))
            {
                List<SchoolGroupPermission> item = OAuthUserInfo.MyUser.PID;
                if (item != null && item.Count > 0)
                {
                    // A user holding any non-MEMBER role in the current group is exempt from the
                    // interval. For example, one PID entry for this GroupID with ADMINISTRATOR
                    // gives adminflog 1, so SendMessageTime is not called. A user with no PID
                    // entries is always checked.
                    int adminflog = item.Where(Q => Q.JGID.GID == OAuthUserInfo.CurrentSchool.GroupID && Q.UserGroup != UserGroup.MEMBER).Count();
                    if (adminflog < 1)
                    {
                        if (!SendMessageTime())
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (!SendMessageTime())
                    {
                        return;
                    }
                }
            }
            #endregion 



            #region 发送信息

            // Sends nothing, and shows nothing, when the document has no logical children. A
            // document holding only an empty block still passes this test and is caught by the
            // length check below.
            var contents = LogicalTreeHelper.GetChildren(txtSend.Document);
            if (contents.GetEnumerator().MoveNext())
            {
                string name = string.IsNullOrWhiteSpace(OAuthUserInfo.MyUser.NickName) ? OAuthUserInfo.MyUser.UserName : OAuthUserInfo.MyUser.NickName;
                // The JSON built here is used twice: it is deserialized only to measure its text,
                // and the same string is what goes to the server.
                var msg = RichTextBoxRealization.GetSendMessageContent(txtSend, OAuthUserInfo.MyUser.UserID, AppCommon.SchoolFont, HeaderColor.Blue);
                List<MessageContent> Messagelist = JsonConvert.DeserializeObject<List<MessageContent>>(msg);

                StringBuilder field = new StringBuilder();
                foreach (var ms in Messagelist)
                {
                    field.Append(ms.messageContent);
                }
                // The limit applies to the combined messageContent of all parts. A total of 153
                // characters is rejected, 2 or fewer counts as empty, and anything from 3 to 152
                // is sent.
                if (field.Length > 152)
                {
                    RichTextBoxRealization.AddToMySelf(txtGroupMessageList, "发送的消息不能超过<br>50个汉字和2个表情");
                    return;
                }
                else if (field.Length <= 2)
                {
                    RichTextBoxRealization.AddToMySelf(txtGroupMessageList, "发送的消息不能为空");
                    return;
                }

                SendGroupMessage send = new SendGroupMessage();
                send.MessageContent = msg;

                // The command goes out over the socket and the message is echoed locally straight
                // away, without waiting for any server reply.
                var cmd = MyClientSocket.CreateCommand(UserCommand.SENDGROUPMESSAGE, send);
                MyClientSocket.ws.Send(cmd, 0, cmd.Length);

                //窗口显示信息
                RichTextBoxRealization.AddToMySelf(txtSend, name, txtGroupMessageList, AppCommon.SchoolFont, OAuthUserInfo.MyUser.UserID, HeaderColor.Blue);
                // This stamp, written only after a send, is what SendMessageTime parses on the
                // next attempt.
                OAuthUserInfo.MyUser.LastSendMessageTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            #endregion
        }
        /// <summary>
        /// Because this is a window-level preview handler, it sees Enter presses from any focused
        /// control, not just txtSend. In Ctrl+Enter mode, only Ctrl+Enter sends and a plain Enter
        /// reaches the editor. In Enter mode, Ctrl+Enter inserts a line break at the caret and any
        /// other Enter sends.
        /// </summary>
        private void MetroWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (AppCommon.SchoolQuick.IsCtrlEnter)
            {
                // The comparison needs Control alone, so Ctrl+Shift+Enter neither sends here nor
                // is marked handled.
                if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Enter)
                {
                    e.Handled = true;
                    SendGroupMessage();
                }
            }
            else if (AppCommon.SchoolQuick.IsEnter)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Enter)
                {
                    if (txtSend != null)
                    {
                        // InsertLineBreak returns the position after the new break, and moving the
                        // caret there keeps typing after it. e.Handled is not set on this path.
                        var head = this.txtSend.CaretPosition;
                        var next = head.InsertLineBreak();
                        this.txtSend.CaretPosition = next;
                    }
                }
                else
                {
                    // Only the key is tested here, so Shift+Enter or Alt+Enter also send in this
                    // mode.
                    if (e.Key == Key.Enter)
                    {
                        e.Handled = true;
                        SendGroupMessage();
                    }
                }

            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await the dialog or catch its exceptions; the
        /// dialog shows only the affirmative button.
        /// </summary>
        public async void ShowMessage(string msg)
        {
            await this.ShowMessageAsync("标题：", msg, MessageDialogStyle.Affirmative);
        }

        /// <summary>
        /// Rebuilds the member-list context menu each time it loads. It starts from every
        /// permission without the ALL flag, then removes entries based on friendship, the target's
        /// ban state and group roles, and may add the student-management entry. It returns early,
        /// leaving the menu emptied, when nothing is selected or the selection is the current user.
        /// </summary>
        private void listViewMainContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            listViewMain.ContextMenu.ItemsSource = null;
            List<Model.Permission> list_Permissions = new List<Model.Permission>();
            List<SchoolGroupPermission> me = OAuthUserInfo.MyUser.PID;
            #region 不需要选中用户的权限
            //获取系统菜单
            SchoolGroupPermission ssgp = null;
            string ClassID = OAuthUserInfo.MyUser.ExamID;
            string CourseClassID = null;

            // Where plus ToList copies the references into a new list, so later removals leave
            // PerList.PermissionList intact, but edits to the items themselves reach the shared
            // objects.
            list_Permissions = PerList.PermissionList.Where(Q => Q.PID.HasFlag(PermissionEnum.ALL) == false).ToList();

            if (listViewMain.SelectedValue == null)
            {
                return;
            }
            #endregion

            var user = listViewMain.SelectedValue as User;

            List<SchoolGroupPermission> userPID = user.PID;

            if (user.UserID == OAuthUserInfo.MyUser.UserID)
            {
                return;
            }

            CourseClassID = (from op in OAuthUserInfo.O_Course
                             from ep in op.exam
                             where ep.PaperSelectUserID.Equals(user.UserID) && ep.ExamID.Equals(user.ExamID)
                             select op.ClassID).SingleOrDefault();



            #region 如果选中对象是我的好友
            // A match in either the attention list or the friend list counts, so exactly one of
            // the entries with ID 33 and ID 34 is dropped. If that entry is absent, Remove(null)
            // simply returns false.
            var frind = OAuthUserInfo.lAttention.Where(ad => ad.UserID == user.UserID).Count();
            frind += OAuthUserInfo.lFirend.Where(ad => ad.UserID == user.UserID).Count();
            if (frind > 0)
            {
                Model.Permission entry = list_Permissions.Where(w => w.ID == 33).SingleOrDefault();
                list_Permissions.Remove(entry);
            }
            else
            {
                Model.Permission entry = list_Permissions.Where(w => w.ID == 34).SingleOrDefault();
                list_Permissions.Remove(entry);
            }
            #endregion
            #region 第二步，判断选中权限是否被禁言
            // The first course holding the target's exam decides, and at most one entry is
            // removed. A null AllowedMessageList removes ID 71, a target listed in it removes ID
            // 61, and otherwise ID 81 goes. If no course holds the exam, all three stay.
            foreach (var items in OAuthUserInfo.O_Course)
            {
                var allEaxm = items.exam.Where(c => c.ExamID == user.ExamID).SingleOrDefault();
                if (allEaxm != null)
                {
                    if (allEaxm.AllowedMessageList == null)
                    {
                        Model.Permission entry = list_Permissions.Where(w => w.ID == 71).SingleOrDefault();
                        list_Permissions.Remove(entry);
                        break;
                    }
                    if (allEaxm.AllowedMessageList.Where(Q => Q.UserID.Equals(user.UserID)).Count() > 0)
                    {
                        Model.Permission entry = list_Permissions.Where(w => w.ID == 61).SingleOrDefault();
                        list_Permissions.Remove(entry);
                        break;
                    }
                    Model.Permission g = list_Permissions.Where(w => w.ID == 81).SingleOrDefault();
                    list_Permissions.Remove(g);
                    break;
                }
            }
            #endregion
            //第三步，判断是否在群组中
            if (userPID != null)
            {
                //获取对方在群中权限
                ssgp = userPID.Where(Q => Q.JGID.GID == OAuthUserInfo.CurrentSchool.GroupID).SingleOrDefault();
                //判断权限中是否有群组专有权限
                foreach (var item in list_Permissions)
                {
                    // The single & evaluates both sides, but the && after it still stops before
                    // ssgp.UserGroup when ssgp is null. The rename writes through to the shared
                    // permission objects, as noted for the list copy above.
                    if (item.Flag == true & ssgp != null && item.Group == ssgp.UserGroup && item.Group != null)
                    {
                        item.PermissionName = item.PermissionName.Replace("踢出群", "移除群管理员");
                    }
                }
            }


            //获取操作者和选中对象权限
            SchoolGroupPermission OperationSGP = null;
            #region 判断权限
            // Every branch below keeps only entries whose Group is null, so group-specific entries
            // never reach the menu from PermissionList.
            if (me != null)
            {
                OperationSGP = me.Where(Q => Q.JGID.GID.Equals(OAuthUserInfo.CurrentSchool.GroupID)).SingleOrDefault();

                if (OperationSGP != null)
                {

                    //不需要群权限
                    list_Permissions = list_Permissions.Where(Q => Q.Group == null).ToList();
                    //判断对方权限是否小于操作者权限

                    //如果对方是群管理员，本人不是群主，不允许操作
                    //原群主变为群管理员，与现群管理员操作
                    if (ssgp != null && OperationSGP.UserGroup > ssgp.UserGroup)
                    {
                        var adminEntries = list_Permissions.Where(Q => Q.Group == UserGroup.ADMINISTRATOR).ToList();
                        for (int i = 0; i < adminEntries.Count; i++)
                        {
                            list_Permissions.Remove(adminEntries[i]);
                        }
                    }
                }
                else
                {
                    //不需要群权限
                    list_Permissions = list_Permissions.Where(Q => Q.Group == null).ToList();
                }
            }
            else
            {
                //不需要群权限
                list_Permissions = list_Permissions.Where(Q => Q.Group == null).ToList();
            }
            //判断是否是自己的学生
            foreach (var item in OAuthUserInfo.O_Course)
            {
                var allExam = item.exam.Where(c => c.ExamID.Equals(OAuthUserInfo.MyUser.ExamID)).SingleOrDefault();
                if (allExam != null && OAuthUserInfo.MyUser.UserID.Equals(allExam.PaperSelectUserID))
                {
                    list_Permissions.Add(new Model.Permission { ClickType = 0, Flag = true, Group = UserGroup.ADMINISTRATOR, ID = 100, PermissionName = "管理学生", UG = new UserGroup[] { UserGroup.ADMINISTRATOR } });
                    break;
                }
            }
            // The generated menu items take each Permission as their DataContext, which is what
            // listViewMainContextMenu_Click reads back.
            listViewMainContextMenu.ItemsSource = list_Permissions;
            listViewMainContextMenu.DisplayMemberPath = "PermissionName";
            listViewMain.ContextMenu = listViewMainContextMenu;
            #endregion
        }
        /// <summary>
        /// Dispatches on the clicked Permission's ID and acts on listViewMain.SelectedValue. IDs 6,
        /// 61 and 66 ban or lift bans and then refresh AllBanUserOnline. IDs 11, 12, 14, 15, 16 and
        /// 100 open flyouts, 13 hands over the class-leader role, 4 clears the selection, 5 clears
        /// the clipboard, and 7 to 10 do nothing.
        /// </summary>
        private async void listViewMainContextMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = e.OriginalSource as MenuItem;
            var item = (menuItem.DataContext as Model.Permission);
            if (item.ID == 4)
            {
                //聊天开始
                listViewMain.SelectedValue = null;
            }
            else if (item.ID == 6)
            {
                //禁言
                var user = listViewMain.SelectedValue as User;

                // The progress dialog is closed before the result is checked, so each failure path
                // below shows its message with no progress dialog open.
                var controller = await this.ShowProgressAsync(user.NickName + "", "获取被禁言次数...");
                var banList = await AccountHelper.QueryUserBanMessage(user.UserID, user.ExamID);
                await controller.CloseAsync();
                if (banList == null)
                {
                    await this.ShowMessageAsync("操作失败", "获取信息失败");
                    return;
                }
                else if (banList.Length <= 0)
                {
                    await this.ShowMessageAsync("此学员无不良记录", "该学员没有被禁言过");
                    return;
                }
                else
                {
                    // Only records with IsHistory false count as active. If all of them are
                    // historical, the handler reports that the ban is already lifted and makes no
                    // call.
                    banList = banList.Where(Q => Q.IsHistory == false).ToArray();
                    if (banList.Length <= 0)
                    {
                        await this.ShowMessageAsync("此学员禁言已解除", "该学员禁言已解除");
                        return;
                    }
                    // The two dates come from the first and last active records in the order the
                    // server returned them. With 3 active records, the text shows 3 and the dates
                    // of banList[0] and banList[2].
                    controller = await this.ShowProgressAsync(user.NickName + "", string.Format("此学员被禁言{0}次...<br>历史记录为：{1}<br>最新记录为：{2}<br>进行解除禁言", banList.Length, banList[0].StartTime.ToString("yyyy年MM月dd日"), banList[banList.Length - 1].StartTime.ToString("yyyy年MM月dd日")), isCancelable: true);
                    // Lifts the ban through BanSpeak(false, …), passing the operator's own ExamID
                    // and an empty list; a null result counts as failure.
                    var jiechu = await AccountHelper.BanSpeak(false, user.UserID, OAuthUserInfo.MyUser.ExamID, new List<string>() { });

                    await controller.CloseAsync();

                    if (jiechu == null)
                    {
                        await this.ShowMessageAsync("操作失败", "解除禁言失败");
                        return;
                    }
                    else
                    {
                        controller = await this.ShowProgressAsync(user.NickName + "", "更新系统数据");
                        var banUsers = await AccountHelper.GetAllBanUserOnline();
                        await controller.CloseAsync();
                        if (banUsers == null)
                        {
                            await this.ShowMessageAsync("操作失败", "更新系统数据失败");
                        }
                        else
                        {
                            // Clear empties the existing collection object, so any other holder of
                            // that reference sees it empty, and then the field is pointed at the
                            // fresh array.
                            OAuthUserInfo.AllBanUserOnline.Clear();
                            OAuthUserInfo.AllBanUserOnline = banUsers;
                            WriteUserNotice("解除禁言<br>对象" + (user.NickName + "(" + user.UserName + ")") + "<br>禁言时长(小时) 0<br>禁言类型 科目", user.UserID);
                            await this.ShowMessageAsync(user.NickName + "", "成功");
                        }
                    }
                    return;
                }
            }
            else if (item.ID == 61)
            {
                //禁言
                if (AccountHelper.SelectedSchool.GroupType == GroupType.MESSAGE)
                {
                    OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, new BanMessage() { internalLeftWindow = internalLeftWindow });
                    return;
                }
                var user = listViewMain.SelectedValue as User;
                var controller = await this.ShowProgressAsync(user.NickName + "", "获取被禁言次数...");
                var banList = await AccountHelper.QueryUserBanMessage(user.UserID, user.ExamID);
                await controller.CloseAsync();
                string tittle, msg;
                // A null history aborts the ban. An empty or all-historical history only changes
                // the confirmation wording, and the flow carries on either way.
                if (banList == null)
                {
                    await this.ShowMessageAsync("操作失败", "获取历史信息异常<br>无法进行禁言操作", MessageDialogStyle.Affirmative);
                    return;
                }
                else if (banList.Length <= 0)
                {
                    tittle = user.NickName + "此学员未被禁言";
                    msg = "此学员未被禁言<br>是否进行禁言操作";
                }
                else
                {
                    banList = banList.Where(Q => Q.IsHistory == false).ToArray();
                    if (banList.Length <= 0)
                    {
                        tittle = "此学员未被禁言";
                        msg = "此学员未被禁言<br>是否进行禁言操作";
                    }
                    else
                    {
                        tittle = string.Format("此学员禁言{0}次", banList.Length);
                        msg = string.Format("此学员被禁言{0}次<br>历史记录为：{1}<br>最新记录为：{2}<br>是否进行禁言操作", banList.Length, banList[0].StartTime.ToString("yyyy年MM月dd日"), banList[banList.Length - 1].StartTime.ToString("yyyy年MM月dd日"));
                    }
                }
                var r = await this.ShowMessageAsync(tittle, msg, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings() { AffirmativeButtonText = "禁言", NegativeButtonText = "取消" });
                if (r == MessageDialogResult.Negative)
                {
                    return;
                }
                // banList.Length is the number of active records, or 0 when there were none, so a
                // first ban shows 0 here.
                controller = await this.ShowProgressAsync(user.NickName + "", string.Format("此学员被禁言{0}次<br>进行禁言", banList.Length), isCancelable: true);
                // The packet sent with the ban is marked ADMINSYSTEM and carries the same text
                // both as a type-2 entry and as a details entry.
                var main = new SChatMessageContentPacket();
                var two = new SChatMessageContentPacketType2();
                two.AdditionsodcialValue = "禁言";
                two.IsFirst = false;
                main.InfoType = ShareInfoType.ADMINSYSTEM;
                main.MessagePacket.Add(two);
                main.DetailsMessagePacket.Add("禁言");


                // The ban is applied on the server before the BanMessage dialog appears, so it is
                // already in effect while the operator decides.
                var banUser = await AccountHelper.BanSpeak(true, user.UserID, AccountHelper.SelectedSchool.ClassID, main);
                await controller.CloseAsync();
                if (banUser != null)
                {
                    WriteUserNotice("禁言<br>"+ user.NickName + "(" + user.UserName + ")" + "<br>禁言时长(小时) 禁言时长需选择<br>禁言类型 科目<br>禁言原因 禁言原因需选择", user.UserID);

                    var confirmed = await this.ShowDialogAsync(new BanMessage() { internalLeftWindow = internalLeftWindow }, new Action<MetroDialogSettings>(c =>
                    {
                        c.AffirmativeButtonText = "确认";
                        c.NegativeButtonText = "取消";
                    }));
                    // A cancelled dialog reverses the ban with BanSpeak(false, …) and a single
                    // "--" entry, and records a failure notice; its result is not checked.
                    if (!confirmed)
                    {
                        await AccountHelper.BanSpeak(false, user.UserID, AccountHelper.SelectedSchool.ClassID, new List<string>() { "--" });
                        WriteUserNotice(user.NickName + "(" + user.UserName + ")" + "<br>禁言失败", user.UserID);
                        return;
                    }
                    controller = await this.ShowProgressAsync(user.NickName + "", "更新系统数据");
                    var banUsers = await AccountHelper.GetAllBanUserOnline();
                    await controller.CloseAsync();
                    if (banUsers == null)
                    {
                        await this.ShowMessageAsync("操作失败", "更新系统数据失败");
                    }
                    else
                    {
                        OAuthUserInfo.AllBanUserOnline.Clear();
                        OAuthUserInfo.AllBanUserOnline = banUsers;
                        await this.ShowMessageAsync(user.NickName + "", "成功");
                    }
                }
                else
                {
                    await this.ShowMessageAsync("操作失败", "发言监控系统异常");
                }
            }
            else if (item.ID == 66)
            {
                //解除禁言
                var user = listViewMain.SelectedValue as User;

                var controller = await this.ShowProgressAsync(user.NickName + "", "获取被禁言次数...");
                var banList = await AccountHelper.QueryUserBanMessage(user.UserID, user.ExamID);
                await controller.CloseAsync();
                if (banList == null)
                {
                    await this.ShowMessageAsync("操作失败", "获取信息失败");
                    return;
                }
                else if (banList.Length <= 0)
                {
                    await this.ShowMessageAsync("此学员无不良记录", "该学员没有被禁言过");
                    return;
                }
                else
                {
                    banList = banList.Where(Q => Q.IsHistory == false).ToArray();
                    if (banList.Length <= 0)
                    {
                        await this.ShowMessageAsync("此学员禁言已解除", "该学员禁言已解除");
                        return;
                    }
                    controller = await this.ShowProgressAsync(user.NickName + "", string.Format("此学员被禁言{0}次...<br>历史记录为：{1}<br>最新记录为：{2}<br>进行解除禁言", banList.Length, banList[0].StartTime.ToString("yyyy年MM月dd日"), banList[banList.Length - 1].StartTime.ToString("yyyy年MM月dd日")), isCancelable: true);
                    var jiechu = await AccountHelper.BanSpeak(false, user.UserID, OAuthUserInfo.MyUser.ExamID, new List<string>() { });

                    await controller.CloseAsync();

                    if (jiechu == null)
                    {
                        await this.ShowMessageAsync("操作失败", "解除禁言失败");
                        return;
                    }
                    else
                    {
                        WriteUserNotice("解除禁言<br>对象" + (user.NickName + "(" + user.UserName + ")") + "<br>禁言时长(小时) 禁言时长需选择<br>禁言类型 科目<br>禁言原因无", user.UserID);
                        controller = await this.ShowProgressAsync(user.NickName + "", "更新系统数据");
                        var banUsers = await AccountHelper.GetAllBanUserOnline();
                        await controller.CloseAsync();
                        if (banUsers == null)
                        {
                            await this.ShowMessageAsync("操作失败", "更新系统数据失败");
                        }
                        else
                        {
                            OAuthUserInfo.AllBanUserOnline.Clear();
                            OAuthUserInfo.AllBanUserOnline = banUsers;
                            await this.ShowMessageAsync(user.NickName + "", "成功");
                        }
                    }
                    return;
                }
            }
            else if (item.ID == 5)
            {
                //清楚剪切板内容
                Clipboard.SetText("");
            }
            else if (item.ID == 7)
            {
            }
            else if (item.ID == 8)
            {
            }
            else if (item.ID == 9)
            {
            }
            else if (item.ID == 10)
            {
            }
            else if (item.ID == 11)
            {
                #region 查看他的模拟卷记录

                var user = listViewMain.SelectedValue as User;
                int examindex = 0;
                // examindex is the index of the first course holding the target's exam. It stays 0
                // when none matches, so the flyout then opens on the first course.
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    if (OAuthUserInfo.O_Course[i].exam.Where(Q => Q.ExamID.Equals(user.ExamID)).Count() > 0)
                    {
                        examindex = i; break;
                    }
                }

                HistoryUserPaperInfo hist = new HistoryUserPaperInfo(user, examindex, internalLeftWindow);
                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, hist);

                #endregion
            }
            else if (item.ID == 12)
            {
                #region 查看他的做题记录

                var user = listViewMain.SelectedValue as User;
                int examindex = 0;
                for (int i = 0; i < OAuthUserInfo.O_Course.Count; i++)
                {
                    if (OAuthUserInfo.O_Course[i].exam.Where(Q => Q.ExamID.Equals(user.ExamID)).Count() > 0)
                    {
                        examindex = i; break;
                    }
                }

                HistoryUserTestInfo hist = new HistoryUserTestInfo(user, examindex, internalLeftWindow);
                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, hist);

                #endregion
            }
            else if (item.ID == 13)
            {
                #region 转让班主任
                var user = listViewMain.SelectedValue as User;

                // Continues only when the server reports no existing managers for the target's
                // exam. Otherwise, a null result reports failure and a non-empty list reports that
                // only institution administrators may do this.
                var controller = await this.ShowLoadingAsync("获取管理员数量...");
                var healthManger = await AccountHelper.LoadSchoolUserHealthManager(user.ExamID, AccountHelper.SelectedSchool.GroupID);
                await controller.CloseAsync();
                if (healthManger == null)
                {
                    await this.ShowMessageAsync("操作失败", "获取管理员信息失败");
                    return;
                }
                else
                {
                    if (healthManger.Length <= 0)
                    {
                        var result = await this.ShowMessageAsync("班主任", "该学员将成为该班级班主任是否确定此操作", MessageDialogStyle.AffirmativeAndNegative);
                        if (result == MessageDialogResult.Affirmative)
                        {
                            var updateResult = await AccountHelper.UpdateSchoolUserHealthManager(user.ExamID, user.UserID);
                            if (updateResult == null)
                            {
                                await this.ShowMessageAsync("操作失败", "更新失败");
                                return;
                            }
                            else
                            {
                                #region 刷新界面
                                // The local refresh and the reset of the operation state to the
                                // "undivided" type run only when ErrorMessage is true. The member
                                // list rebuild below runs in either case.
                                if (updateResult.ErrorMessage)
                                {
                                    //刷新数据库
                                    var refreshed = AccountHelper.RefreshAllUserInfo(AccountHelper.daSqlite);
                                    if (refreshed)
                                    {
                                        await this.ShowMessageAsync(user.NickName + "", "转让成功");

                                        OAuthUserInfo.SchoolType = OperationSchoolTypeEnum.Add;
                                        #region 处理未分班人员显示问题
                                        CurrentExamField currentExam = new CurrentExamField();
                                        currentExam.ClassID = null;
                                        currentExam.CourseClassID = null;
                                        currentExam.ExamID = null;
                                        // These fields are written together as the current
                                        // operation context. The GroupID values are used exactly
                                        // as given.
                                        currentExam.GID = OperationSchoolType.UnDivided.GID;
                                        OAuthUserInfo.OperationSchoolCurrentExamField = currentExam;
                                        OperationSchool operation = new OperationSchool();
                                        operation.GID = new GroupID(97002353, 109);
                                        SchoolSession session = new SchoolSession();
                                        session.StartTime = DateTime.Now;
                                        session.EndTime = DateTime.Now;
                                        session.SessionID = 0;
                                        operation.UT = new UserTracked() { SessionID = session, UserID = "", UserName = "", UserToken = "" };
                                        OAuthUserInfo.OperationSchool = operation;
                                        OperationSchoolType type = new OperationSchoolType();
                                        type.GID = "3";
                                        type.ID = 3;
                                        type.TypeName = "未分班人员";
                                        OAuthUserInfo.OperationSchoolType = type;
                                        #endregion
                                    }
                                }







                                #region 界面刷新
                                // Rebuilds listUser from the first table of GroupMemberData,
                                // filtered to the current group and the current user's UserID,
                                // then rebinds listViewMain.
                                if (OAuthUserInfo.GroupMemberData != null && OAuthUserInfo.GroupMemberData.Tables.Count > 0)
                                {
                                    DataView dv = OAuthUserInfo.GroupMemberData.Tables[0].DefaultView;
                                    dv.RowFilter = "GID='" + AccountHelper.SelectedSchool.GroupID + "' and UserID='" + OAuthUserInfo.MyUser.UserID + "'";
                                    if (dv.Count > 0)
                                    {
                                        // ToTable copies the filtered rows, so the sorting and the
                                        // UserGroup rewrite below change only the copy and leave
                                        // GroupMemberData untouched.
                                        DataTable itemTab = dv.ToTable();
                                        DataView tabView = itemTab.DefaultView;
                                        tabView.Sort = "MemberPidGroup";
                                        DataTable tab2 = tabView.ToTable();
                                        for (int i = 0; i < tab2.Rows.Count; i++)
                                        {
                                            // In the copy, any UserGroup above 6 is rewritten to 2
                                            // before the User is built; for example, a row with 7
                                            // becomes 2.
                                            if (Convert.ToInt32(tab2.Rows[i]["UserGroup"]) > 6)
                                            {
                                                tab2.Rows[i]["UserGroup"] = 2;
                                            }
                                        }
                                        User user1 = new User(tab2, 0, tab2.Rows.Count);

                                        OAuthUserInfo.CurrentUserCount = tab2.Rows.Count;
                                        listUser.Clear();
                                        listUser.Add(user1);
                                    }
                                    else
                                    {
                                        listUser.Clear();
                                        // When the filter finds no rows, listUser stays empty
                                        // unless SchoolType is Add, which is set above only after
                                        // a successful refresh.
                                        if (OAuthUserInfo.SchoolType == OperationSchoolTypeEnum.Add)
                                        {
                                            DataTable dat = new DataTable();
                                            dat.Columns.Add("PassWord");
                                            dat.Columns.Add("UserName");
                                            dat.Columns.Add("NickName");
                                            dat.Columns.Add("UserID");
                                            dat.Columns.Add("ExamID");
                                            dat.Columns.Add("UserDesc");
                                            dat.Columns.Add("UserGroup");
                                            dat.Columns.Add("UserToken");
                                            dat.Columns.Add("MemberPidGroup");
                                            dat.Columns.Add("GID");
                                            dat.Columns.Add("MemberPid");
                                            dat.Columns.Add("PassTime");
                                            dat.Columns.Add("Flag");
                                            dat.Columns.Add("IsCustomRecommend");
                                            dat.Columns.Add("NowPage");
                                            dat.Columns.Add("Sex");
                                            // Cells are filled by index, so each dr[i] must follow
                                            // the Columns.Add order above. Adding or moving a
                                            // column means updating the indexes in both copies of
                                            // this block.
                                            DataRow dr = dat.NewRow();
                                            dr[0] = OAuthUserInfo.MyUser.PassWord;
                                            dr[1] = OAuthUserInfo.MyUser.UserName;
                                            dr[2] = OAuthUserInfo.MyUser.NickName;
                                            dr[3] = OAuthUserInfo.MyUser.UserID;
                                            dr[4] = OAuthUserInfo.MyUser.ExamID;
                                            dr[5] = OAuthUserInfo.MyUser.UserDesc;
                                            dr[6] = 0;
                                            dr[7] = OAuthUserInfo.MyUser.UserToken;
                                            dr[8] = null;
                                            dr[9] = OAuthUserInfo.MyUser.UserGroup;
                                            dr[10] = OAuthUserInfo.MyUser.MemberPid;
                                            dr[11] = OAuthUserInfo.MyUser.PassTime;
                                            dr[12] = OAuthUserInfo.MyUser.Flag;
                                            dr[13] = OAuthUserInfo.MyUser.IsCustomRecommend;
                                            dr[14] = OAuthUserInfo.MyUser.NowPage;
                                            dr[15] = OAuthUserInfo.MyUser.Sex;
                                            dat.Rows.Add(dr);

                                            DataView tabView = dat.DefaultView;
                                            tabView.Sort = "UserGroup";
                                            DataTable tab2 = tabView.ToTable();

                                            User user1 = new User(tab2, 0, tab2.Rows.Count);
                                            OAuthUserInfo.CurrentUserCount = tab2.Rows.Count;
                                            listUser.Insert(0, user1);
                                        }

                                    }
                                    listViewMain.ItemsSource = listUser;
                                }
                                else
                                {
                                    // With no member data at all, the list is always replaced by a
                                    // single row built from the current user's own fields.
                                    listUser.Clear();
                                    DataTable dat = new DataTable();
                                    dat.Columns.Add("PassWord");
                                    dat.Columns.Add("UserName");
                                    dat.Columns.Add("NickName");
                                    dat.Columns.Add("UserID");
                                    dat.Columns.Add("ExamID");
                                    dat.Columns.Add("UserDesc");
                                    dat.Columns.Add("UserGroup");
                                    dat.Columns.Add("UserToken");
                                    dat.Columns.Add("MemberPidGroup");
                                    dat.Columns.Add("GID");
                                    dat.Columns.Add("MemberPid");
                                    dat.Columns.Add("PassTime");
                                    dat.Columns.Add("Flag");
                                    dat.Columns.Add("IsCustomRecommend");
                                    dat.Columns.Add("NowPage");
                                    dat.Columns.Add("Sex");
                                    DataRow dr = dat.NewRow();
                                    dr[0] = OAuthUserInfo.MyUser.PassWord;
                                    dr[1] = OAuthUserInfo.MyUser.UserName;
                                    dr[2] = OAuthUserInfo.MyUser.NickName;
                                    dr[3] = OAuthUserInfo.MyUser.UserID;
                                    dr[4] = OAuthUserInfo.MyUser.ExamID;
                                    dr[5] = OAuthUserInfo.MyUser.UserDesc;
                                    dr[6] = 0;
                                    dr[7] = OAuthUserInfo.MyUser.UserToken;
                                    dr[8] = null;
                                    dr[9] = OAuthUserInfo.MyUser.UserGroup;
                                    dr[10] = OAuthUserInfo.MyUser.MemberPid;
                                    dr[11] = OAuthUserInfo.MyUser.PassTime;
                                    dr[12] = OAuthUserInfo.MyUser.Flag;
                                    dr[13] = OAuthUserInfo.MyUser.IsCustomRecommend;
                                    dr[14] = OAuthUserInfo.MyUser.NowPage;
                                    dr[15] = OAuthUserInfo.MyUser.Sex;
                                    dat.Rows.Add(dr);

                                    DataView tabView = dat.DefaultView;
                                    tabView.Sort = "UserGroup";
                                    DataTable tab2 = tabView.ToTable();

                                    User user1 = new User(tab2, 0, tab2.Rows.Count);
                                    OAuthUserInfo.CurrentUserCount = tab2.Rows.Count;
                                    listUser.Insert(0, user1);

                                    listViewMain.ItemsSource = listUser;
                                }
                                #endregion





                                #endregion
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        await this.ShowMessageAsync("操作失败", "转让班主任，只有院校管理员操作");
                        return;
                    }
                }
                // ChangePermission runs only after UpdateSchoolUserHealthManager returned a result.
                // Paths that cancel, fail, or find existing managers return before this line.
                var selectedUser = listViewMain.SelectedValue as User;
                // Reads the selection again after the awaits instead of reusing `user`, and passes
                // CLASSLEADER for both role arguments.
                ChangePermission(selectedUser, OAuthUserInfo.CurrentSchool.GroupID, 0, UserGroup.CLASSLEADER, UserGroup.CLASSLEADER);
                #endregion
            }
            else if (item.ID == 14)
            {
                #region 聊天纪录
                var user = listViewMain.SelectedValue as User;
                // Opens the chat history between the selected member and the current user, with
                // the member as the "from" side.
                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, new ChatHistory() { FromName = user.NickName, ToName = OAuthUserInfo.MyUser.NickName, FromUserID = user.UserID, ToUserID = OAuthUserInfo.MyUser.UserID });
                #endregion
            }
            else if (item.ID == 15)
            {
                #region 同科补录

                #region 获取科目
                var user = listViewMain.SelectedValue as User;
                #endregion


                AddSCF adds = new AddSCF(user);

                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, adds);
                #endregion
            }
            else if (item.ID == 16)
            {
                #region 考试信息
                var user = listViewMain.SelectedValue as User;

                string ExamID = user.ExamID;
                // Shows exam scores for the selected member's ExamID.
                HistoryUserPaperScore hop = new HistoryUserPaperScore(ExamID, user.UserID);
                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, hop);
                #endregion
            }
            else if (item.ID == 100)
            {
                var user = listViewMain.SelectedValue as User;

                // Collects the GroupIDsList of each course's exam matching the target's ExamID,
                // skipping courses without it. The result is null when no course matches, and
                // SingleOrDefault throws if more than one distinct value remains.
                var group = OAuthUserInfo.O_Course.Select(c => c.exam.Where(W => W.ExamID.Equals(user.ExamID)).SingleOrDefault()).Where(ex => ex != null).Select(ex => ex.GroupIDsList).Distinct().SingleOrDefault();
                var adds = new ManagerLXTeacher(group, groupsList);//课程班管理
                // Opens with extend set to false, unlike the other flyouts in this handler.
                OpenFlyout(Tabcontrol_SchoolMessage.Items[0] as MetroTabItem, adds, extend: false);
            }
        }
        /// <summary>
        /// Sends a follow request with the value true and disables the button, so it can be sent
        /// only once per window; no reply is awaited.
        /// </summary>
        private void BtnFollow_Click(object sender, RoutedEventArgs e)
        {
            //人工客服关注
            byte[] cmd = MyClientSocket.CreateCommand(UserCommand.SaveUserFollowState, true);
            MyClientSocket.ws.Send(cmd, 0, cmd.Length);
            BtnFollow.IsEnabled = false;
            return;
        }
    }
}
