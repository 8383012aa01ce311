/*
 * Builds and handles the right-click menu of the school tree (tvSchool) and the operation buttons
 * of the SchoolMain window. The right-click handler selects the clicked node and takes entries of
 * that node's kind from PerList.PermissionList. It trims them by follow, message and role state,
 * filters them by the operator's group for the node's class key, and binds them to
 * tvSchoolContextMenu. The menu click handler reads the chosen Permission back. It either runs the
 * exam flow (lock command, paper download, answer window, unlock command) or passes the Permission
 * to OperateTreeItem. The button handlers send UserCommand or PromoteRole messages through
 * MyClientSocket, several of them behind a per-handler Guid field that ignores repeated clicks,
 * and all of them depend on tvSchool.SelectedItem, which the right-click handler sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TransCommand;

using TelroNor.Model;

using System.Data;
using System.Linq;
using TelroNor.Net;
using MahApps.Metro.Controls;
using TelroNor.Other;
using Newtonsoft.Json;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑
    /// </summary> 考试管理
    public partial class SchoolMain : MetroWindow
    {
        /// <summary>
        /// 右键可以进行的操作列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvSchool_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the menu first means every early return below leaves the tree with no
            // context menu, so a menu built for an earlier node never opens on a node it was not
            // built for.
            tvSchool.ContextMenu = null;
            // Walks up from the clicked visual element to the enclosing TreeViewItem; a click on
            // empty tree space yields null and ends the handler here.
            TreeViewItem tvItem = TreeViewTools.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (tvItem == null)
            {
                return;
            }
            // Focusing and selecting the item makes tvSchool.SelectedItem the clicked node, which
            // tvSchoolContextMenu_Click and the button handlers read instead of the click
            // position.
            tvItem.Focus();
            tvItem.IsSelected = true;

            //设置显示右键菜单之前先判断当前所在节点，以确定设置何种右键菜单
            List<Model.Permission> lP = new List<Model.Permission>();
            // sgp is the operator's list of per-class permission records; ClassID, set per node
            // type below, is the key that picks one of them, and ssgp holds the target user's
            // record when the node is a user.
            List<SchoolGroupPermission> sgp = OAuth.OAuthUserInfo.MyUser.PID;
            SchoolGroupPermission ssgp = null;
            string ClassID = null;
            string CourseClassID = null;
            // A school node uses the empty Guid string as its class key, so the operator's
            // school-level record decides the final filter.
            if (tvItem.Header is OAuth.O_School)
            {
                // The Type filter copies entries of the node's kind out of the global list into
                // lP; the removals that follow change only lP's membership.
                lP = Model.PerList.PermissionList.Where((pL) => { return pL.Type == AllowedType.学校; }).ToList();
                OAuth.O_School o_School = tvItem.Header as OAuth.O_School;
                ClassID = Guid.Empty.ToString();
                // The label of the expand entry follows the node state: an open node relabels the
                // "Expanded" entry as 收起, a closed one relabels the "Expand" entry as 展开, and the
                // other entry stays in the list unchanged.
                if (tvItem.IsExpanded)
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expanded") == 0; }).SingleOrDefault();
                    PL.PermissionName = "收起";
                }
                else
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expand") == 0; }).SingleOrDefault();
                    PL.PermissionName = "展开";
                }

                // Only the option that changes the current message state remains: with
                // AllowedMessage true "允许消息" is removed and "禁止消息" kept, and the reverse when it
                // is false.
                if (o_School.AllowedMessage)
                {
                    Model.Permission PN = lP.Where((pp) => { return string.Compare(pp.OpName, "允许消息") == 0; }).SingleOrDefault();
                    lP.Remove(PN);
                }
                else
                {
                    Model.Permission PN = lP.Where((pp) => { return string.Compare(pp.OpName, "禁止消息") == 0; }).SingleOrDefault();
                    lP.Remove(PN);
                }
            }
            else if (tvItem.Header is OAuth.O_Course)
            {
                lP = Model.PerList.PermissionList.Where((pL) => { return pL.Type == AllowedType.课程; }).ToList();
                OAuth.O_Course O_Course = tvItem.Header as OAuth.O_Course;
                // A course node keys the operator lookup by its own ClassID.
                ClassID = O_Course.ClassID;
                CourseClassID = O_Course.ClassID;
                if (tvItem.IsExpanded)
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expanded") == 0; }).SingleOrDefault();
                    PL.PermissionName = "收起";
                }
                else
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expand") == 0; }).SingleOrDefault();
                    PL.PermissionName = "展开";
                }
            }
            else if (tvItem.Header is OAuth.O_Examination)
            {
                lP = Model.PerList.PermissionList.Where((pL) => { return pL.Type == AllowedType.考试; }).ToList();
                OAuth.O_Examination O_Examination = tvItem.Header as OAuth.O_Examination;
                // An examination node's parent is read as a course for CourseClassID, while the
                // examination's own ID, not the course's ClassID, becomes the key for the
                // operator's record.
                CourseClassID = TreeViewTools.GetParentItem(tvItem).Header.DynamicCast<OAuth.O_Course>().ClassID;
                ClassID = O_Examination.ID;
                if (tvItem.IsExpanded)
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expanded") == 0; }).SingleOrDefault();
                    PL.PermissionName = "收起";
                }
                else
                {
                    Model.Permission PL = lP.Where((pp) => { return string.Compare(pp.OpName, "Expand") == 0; }).SingleOrDefault();
                    PL.PermissionName = "展开";
                }

                // Same message toggle as for the school node, driven by the examination's
                // AllowedMessage flag.
                if (O_Examination.AllowedMessage)
                {
                    Model.Permission PN = lP.Where((pp) => { return string.Compare(pp.OpName, "允许消息") == 0; }).SingleOrDefault();
                    lP.Remove(PN);
                }
                else
                {
                    Model.Permission PN = lP.Where((pp) => { return string.Compare(pp.OpName, "禁止消息") == 0; }).SingleOrDefault();
                    lP.Remove(PN);
                }
            }
            else if (tvItem.Header is User)
            {
                lP = Model.PerList.PermissionList.Where((pL) => { return pL.Type == AllowedType.用户; }).ToList();

                User user = tvItem.Header as User;
                List<SchoolGroupPermission> usgp = user.PID;
                // The parent node decides further down whether the target user is judged at school
                // level or inside an examination.
                TreeViewItem p_TVItem = TreeViewTools.GetParentItem(tvItem);

                // No menu is offered on the operator's own entry; ContextMenu was already cleared,
                // so nothing opens.
                if (user.UserID == OAuth.OAuthUserInfo.MyUser.UserID)
                {
                    return;
                }

                #region 获取当前操作用户与目标用户关系的权限

                // The target is counted in both the attention and friend lists; any match at all
                // counts as already followed, so only "取注" is offered.
                int followCount = OAuth.OAuthUserInfo.lAttention.Where((p) => { return p.UserID.ToString() == user.UserID; }).Count();
                followCount += OAuth.OAuthUserInfo.lFirend.Where((p) => { return p.UserID.ToString() == user.UserID; }).Count();
                if (followCount > 0)
                {
                    Model.Permission PF = lP.Where((pp) => { return string.Compare(pp.OpName, "关注") == 0; }).SingleOrDefault();
                    lP.Remove(PF);
                }
                else
                {
                    Model.Permission PF = lP.Where((pp) => { return string.Compare(pp.OpName, "取注") == 0; }).SingleOrDefault();
                    lP.Remove(PF);
                }
                #endregion

                #region 获取目标用户的权限

                // The school's list holds the school-wide bans: a banned target is offered "允许",
                // any other (a null list included) "禁言".
                if (OAuth.OAuthUserInfo.CurrentSchool.AllowedMessageList == null)
                {
                    Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "允许") == 0; }).SingleOrDefault();
                    lP.Remove(UN);
                }
                else if (OAuth.OAuthUserInfo.CurrentSchool.AllowedMessageList.Where(p=>p.UserID.ToString()==user.UserID).Count() > 0)
                {
                    Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "禁言") == 0; }).SingleOrDefault();
                    lP.Remove(UN);
                }
                else
                {
                    Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "允许") == 0; }).SingleOrDefault();
                    lP.Remove(UN);
                }


                // The examination-level options "十" and "解" are trimmed by the first course whose
                // exam list holds an entry with ID equal to the target's UserID; every branch
                // breaks, so later courses are not checked, and if no course matches both entries
                // stay.
                foreach (OAuth.O_Course c in OAuth.OAuthUserInfo.O_Course)
                {
                    OAuth.O_Examination o_e = c.exam.Where(p=>p.ID==user.UserID).SingleOrDefault();
                    if (o_e!=null)
                    {
                        // A null list, or a list without the target, removes "十"; a list that
                        // contains the target removes "解".
                        if (o_e.AllowedMessageList == null)
                        {
                            Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "十") == 0; }).SingleOrDefault();
                            lP.Remove(UN);
                            break;
                        }
                        else if (o_e.AllowedMessageList.Where(p => p.UserID.ToString() == user.UserID).Count() > 0)
                        {
                            Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "解") == 0; }).SingleOrDefault();
                            lP.Remove(UN);
                            break;
                        }
                        else
                        {
                            Model.Permission UN = lP.Where((pp) => { return string.Compare(pp.OpName, "十") == 0; }).SingleOrDefault();
                            lP.Remove(UN);
                            break;
                        }
                    }
                }
                #endregion

                #region 获取操作用户与当前菜单所属节点的权限

                // Under a school node the key becomes the empty Guid string, only entries of type
                // 学校 are kept, and the Select step appends a suffix to each kept entry's
                // PermissionName.
                if (p_TVItem.Header is OAuth.O_School)
                {
                    ClassID = Guid.Empty.ToString();
                    lP = lP.Where((pL) =>
                    {
                        return pL.Type == AllowedType.学校;
                    }).Select((pL) =>
                    {
                        pL.PermissionName += "（学校，班级，学生）";
                        return pL;
                    }).ToList();
                }
                else
                {
                    // Otherwise the parent is taken to be an examination: its ID becomes the key,
                    // and its own parent course supplies CourseClassID.
                    OAuth.O_Examination e_Header = p_TVItem.Header as OAuth.O_Examination;
                    ClassID = e_Header.ID;
                    CourseClassID = TreeViewTools.GetParentItem(p_TVItem).Header.DynamicCast<OAuth.O_Course>().ClassID;
                }
                #endregion

                #region 获取操作用户在目标用户上的权限

                // Role entries are relabelled only when the target has permission records: ssgp is
                // the target's record for the same key, and each Flag entry whose Group equals the
                // target's group switches from "设置权限为" to "取消权限为", so the menu offers to revoke
                // the role the target already holds.
                if (usgp != null)
                {
                    ssgp = usgp.Where(p => { return p.ClassID == ClassID; }).SingleOrDefault();

                    foreach (Model.Permission p in lP)
                    {
                        Model.Permission item = p;
                        if (item.Flag && ssgp != null)
                        {
                            if (item.Group.GetValueOrDefault() == ssgp.UserGroup && item.Group != null)
                            {
                                item.PermissionName = item.PermissionName.Replace("设置权限为", "取消权限为");
                            }
                        }
                    }
                }
                #endregion

            }

            // The operator's record for the chosen key drives the final filter; SingleOrDefault
            // throws if two records share that ClassID, and with no list or no match the else
            // branch below keeps only student-group entries.
            SchoolGroupPermission OperationSGP = null;
            //获取操作当前菜单用户的权限
            if (sgp != null)
            {
                OperationSGP = sgp.Where(p=>p.ClassID==ClassID).SingleOrDefault();
            }
            if(OperationSGP!=null)
            {
                //根据用户权限过滤菜单选项
                lP = lP.Where((p) =>
                {
                    // An entry passes when the operator's group value is less than or equal to the
                    // entry's group value, so smaller UserGroup values reach more entries. For
                    // example, an entry grouped 老师 passes for an operator whose UserGroup compares
                    // at most 老师 and is dropped for any group that compares greater. Entries with
                    // no Group, or any group not listed, pass through default.
                    switch (p.Group)
                    {
                        case UserGroup.校长:
                            return OperationSGP.UserGroup <= UserGroup.校长;
                        case UserGroup.老师:
                            return OperationSGP.UserGroup <= UserGroup.老师;
                        case UserGroup.管理员:
                            return OperationSGP.UserGroup <= UserGroup.管理员;
                        case UserGroup.学生:
                            // "发布过关卷(Admin)" is grouped as 学生 but is held to the 老师 threshold
                            // instead.
                            if(p.OpName== "发布过关卷(Admin)")
                            {
                                return OperationSGP.UserGroup <= UserGroup.老师;
                            }
                            return OperationSGP.UserGroup <= UserGroup.学生;
                        case UserGroup.家长:
                            return OperationSGP.UserGroup <= UserGroup.家长;
                        default:
                            return true;
                    }
                }).ToList();


                // When the operator's group value is greater than the target's, every entry whose
                // label now carries "取消权限为" is dropped, so such an operator is not offered a
                // revoke on that target; ssgp is set only for user nodes, so other nodes skip this
                // step.
                if (ssgp!=null&&OperationSGP.UserGroup > ssgp.UserGroup)
                {
                    //过滤权限选项，只能添加等于或小于自身权限的权限，无法添加大于自身权限的权限
                    List<Model.Permission> lP_Filter = lP.Where( (pL) => 
                    {
                        // Matching is on PermissionName, where the relabelling above puts
                        // the revoke wording.
                        return pL.PermissionName.IndexOf("取消权限为") != -1;
                    }).ToList();

                    // The matches are collected first with ToList and removed afterwards, so lP is
                    // not modified while it is being enumerated.
                    for(int i = 0; i < lP_Filter.Count; i++)
                    {
                        lP.Remove(lP_Filter[i]);
                    }
                }
            }
            else
            {
                // Without an operator record for the key, only entries grouped 学生 remain.
                lP = lP.Where((pL) => { return pL.Group == UserGroup.学生; }).ToList();
            }


            // Items show OpName through DisplayMemberPath, and each generated MenuItem gets its
            // Permission as DataContext, which tvSchoolContextMenu_Click reads back.
            tvSchoolContextMenu.ItemsSource = lP;
            tvSchoolContextMenu.DisplayMemberPath = "OpName";
            tvSchool.ContextMenu = tvSchoolContextMenu;

        }
        /// <summary>
        /// 右键菜单操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void tvSchoolContextMenu_Click(object sender, RoutedEventArgs e)
        {
                // The chosen Permission comes from the clicked MenuItem's DataContext, and the
                // target node comes from the selection that the right-click handler set.
                Model.Permission per = (e.Source as MenuItem).DataContext as Model.Permission;
                TreeViewItem tvItem = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem);
                // Operations whose OpName contains "发布" or "新建" act on the parent of the selected
                // node rather than on the node itself.
                if ((per.OpName.IndexOf("发布") != -1) ||
                    (per.OpName.IndexOf("新建") != -1))
                {
                     tvItem = TreeViewTools.GetParentItem(tvItem);
                }
                //选择考试过程加载试卷答案
                if (per.OpName == "进入考试")
                {
                    // An examination named "补考闯关" opens no paper; it asks the server for the game
                    // list, with ID taken from the Tag of the selected node's parent, and returns.
                    if (tvItem.Header.DynamicCast<OAuth.O_Examination>().ExaminationName == "补考闯关")
                    {

                        #region 显示关卡

                        UserCommand gameUc = new UserCommand();
                        gameUc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                        gameUc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                        gameUc.ID = TreeViewTools.GetParentItem(TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem)).Tag.DynamicCast<string>();
                        gameUc.AllowedGatherMessage = false;
                        gameUc.AllowedP2PMessage = false;
                        gameUc.ShowGameList = true;
                        byte[] gameData = MyClientSocket.CreateCommand<UserCommand>(UserCommand.AllowedGetDataInfo, gameUc);
                        MyClientSocket.SendData(gameData);

                        #endregion
                        return;
                    }
                    #region 开始考试过程记录

                    //记录考试开始时间
                    DateTime BeginTime = DateTime.Now;
                    // 提交到服务器开始考试

                    OAuth.O_Examination o_Examination = tvItem.Header as OAuth.O_Examination;
                    // uc is built once and reused after every exam window closes, so the end
                    // command keeps the same OpUserID and TargetUserID as this start command.
                    UserCommand uc = new UserCommand();
                    uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                    uc.TargetUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                    uc.ID = o_Examination.ID;
                    uc.BeginTime = BeginTime;
                    uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                    // SubmitLockLoginDeviceType is sent once, before the loop, carrying the start
                    // time; MethodExtender.Delay(100) runs between this send and the paper
                    // download.
                    byte[] data = MyClientSocket.CreateCommand<UserCommand>(UserCommand.SubmitLockLoginDeviceType, uc);
                    MyClientSocket.ws.Send(data, 0, data.Length);
                    MethodExtender.Delay(100);
                    #endregion
                    ExamParamDataContext exam_Param = null;
                    // Each pass downloads the paper, shows it, and sends the unlock command; the
                    // loop repeats while the closed window left BtnTryExam at 模拟考试, so a practice
                    // run reopens the same examination without a new lock command.
                    do
                    {

                        #region 获取考试卷

                        OAuth.O_School CurrentSchool = OAuth.OAuthUserInfo.CurrentSchool;
                        // The download dialog runs modally with MiniCurrent "PickSaveBestWork"
                        // before LocalDBMethod.GetExamQuestions loads the paper for this
                        // examination and the current school.
                        Modules.DownLoadDialog downLoadDialog = new Modules.DownLoadDialog();
                        downLoadDialog.Owner = this;
                        Modules.Cache.Visibility = Visibility.Collapsed;
                        downLoadDialog.MiniCurrent = "PickSaveBestWork";
                        Modules.Cache.Visibility = Visibility.Visible;
                        downLoadDialog.ShowDialog();
                        LocalDBMethod.GetExamQuestions(o_Examination,CurrentSchool);

                        #endregion

                        #region 显示考试界面

                        // LoadingQuestionPaper returns the grids to show; the first grid's
                        // DataContext is the ExamParamDataContext shared by the window, stamped
                        // here with the examination and the start time recorded before the lock
                        // command.
                        List<Grid> lgrid = LoadingQuestionData.LoadingQuestionPaper(o_Examination);
                        Window examWindow;

                        exam_Param = lgrid[0].DataContext as ExamParamDataContext;
                        exam_Param.BeginTime = BeginTime;
                        exam_Param.examination = o_Examination;

                        // Two or more grids open the split window with questions on the left and
                        // answers on the right, and PublicParam.QuestionGrid and AnswerGrid point
                        // at those panels; a single grid opens AnsweringWindow instead.
                        if (lgrid.Count > 1)
                        {

                            ExamForeAndAnswerWindow ExamForeAndAnswerWindow = new ExamForeAndAnswerWindow();
                            ExamForeAndAnswerWindow.DataContext = exam_Param;
                            ExamForeAndAnswerWindow.Closing += ExamForeAndAnswerWindow_Closing;
                            // Clear with id "1" closes the window without running
                            // ExamForeAndAnswerWindow_Closing, because that handler is detached
                            // first. The grids are removed from their panels before closing, then
                            // the main window is restored. When a game item is set, the radio
                            // button in spOperation whose index is the WorkItemGame value is
                            // checked.
                            ExamForeAndAnswerWindow.Clear += (t, arg) =>
                                {
                                    if (arg.id == "1")
                                    {
                                        ExamForeAndAnswerWindow.Closing -= ExamForeAndAnswerWindow_Closing;
                                        ExamForeAndAnswerWindow.ExamForeLeft.Children.Remove(lgrid[0]);
                                        ExamForeAndAnswerWindow.ExamAnswerRight.Children.Remove(lgrid[1]);
                                        ExamForeAndAnswerWindow.Close();
                                        ExamForeAndAnswerWindow = null;
                                        this.WindowState = System.Windows.WindowState.Normal;
                                        if (exam_Param.CurrentGameItem!=WorkItemGame.None)
                                        {
                                            RoundedRectangle RR = (this.spOperation.Children[0] as Border).Child.DynamicCast<RoundedRectangle>();
                                            StackPanel sp = RR.Child.DynamicCast<StackPanel>();
                                            (sp.Children[(int)exam_Param.CurrentGameItem] as RadioButton).IsChecked = true;
                                        }
                                    }
                                };
                            ExamForeAndAnswerWindow.ExamForeLeft.Children.Add(lgrid[0]);
                            ExamForeAndAnswerWindow.ExamAnswerRight.Children.Add(lgrid[1]);
                            PublicParam.QuestionGrid = ExamForeAndAnswerWindow.ExamForeLeft;
                            PublicParam.AnswerGrid = ExamForeAndAnswerWindow.ExamAnswerRight;
                            examWindow = ExamForeAndAnswerWindow;
                        }
                        else
                        {
                            
                            AnsweringWindow AnsweringWindow = new AnsweringWindow() { DataContext = exam_Param };

                            AnsweringWindow.Closing += AnsweringWindow_Closing;
                            // Same close path as the split window, with no grids to detach.
                            AnsweringWindow.Clear += (t, arg) =>
                            {
                                if (arg.id == "1")
                                {
                                    AnsweringWindow.Closing -= AnsweringWindow_Closing;
                                    AnsweringWindow.Close();
                                    AnsweringWindow = null;
                                    this.WindowState = System.Windows.WindowState.Normal;

                                    if (exam_Param.CurrentGameItem != WorkItemGame.None)
                                    {
                                        RoundedRectangle RR = (this.spOperation.Children[0] as Border).Child.DynamicCast<RoundedRectangle>();
                                        StackPanel sp = RR.Child.DynamicCast<StackPanel>();
                                        (sp.Children[(int)exam_Param.CurrentGameItem] as RadioButton).IsChecked = true;
                                    }
                                }
                            };
                            examWindow = AnsweringWindow;
                        }


                        // The main window is minimized while the modal exam window runs;
                        // ShowDialog blocks until it closes, and the Clear handlers restore the
                        // window state.
                        this.WindowState = System.Windows.WindowState.Minimized;
                        examWindow.ShowDialog();


                        #endregion


                        //提交到服务器考试结束
                        uc.ID = o_Examination.ID;
                        uc.EndTime = DateTime.Now;
                        uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                        // SubmitUnLockLoginDeviceType is sent after every close, practice passes
                        // included, with EndTime set and the other fields kept from the start
                        // command.
                        data = MyClientSocket.CreateCommand<UserCommand>(UserCommand.SubmitUnLockLoginDeviceType, uc);
                        MyClientSocket.ws.Send(data, 0, data.Length);

                        // Practice runs record AnswerEndTime and other runs record EndTime; both
                        // durations are measured from BeginTime.
                        if (exam_Param.BtnTryExam==BtnTryExamAnswer.模拟考试)
                        {
                            //计算考试时长
                            exam_Param.AnswerEndTime = DateTime.Now;
                            // Hours, Minutes and Seconds are components of the span, so whole days
                            // drop out; a span of 1 h 5 min 3 s formats as "答卷用时01:05:03".
                            TimeSpan AnswerEndTime = exam_Param.AnswerEndTime - exam_Param.BeginTime;
                            var hours = Math.Abs(AnswerEndTime.Hours);
                            var minutes = Math.Abs(AnswerEndTime.Minutes);
                            var seconds = Math.Abs(AnswerEndTime.Seconds);
                            string str_date = "答卷用时" + hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00") + "";
                        }
                        else
                        {
                            //计算考试时长
                            exam_Param.EndTime = DateTime.Now;
                            TimeSpan Sub = exam_Param.EndTime - exam_Param.BeginTime;
                            var hours = Math.Abs(Sub.Hours);
                            var minutes = Math.Abs(Sub.Minutes);
                            var seconds = Math.Abs(Sub.Seconds);
                            string str_date = "答卷用时" + hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
                        }

                    }
                    while (exam_Param!=null&&exam_Param.BtnTryExam==BtnTryExamAnswer.模拟考试);
                }
                else
                {
                    // Every other operation goes to OperateTreeItem with the Permission and the
                    // node chosen above.
                    OperateTreeItem(per, tvItem);
                }
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="SelectValue"></param>
        /// <param name="ug"></param>
        /// <param name="uc"></param>
        public void CreateRole(object SelectValue,UserGroup ug, UserCommand uc)
        {
            // With nothing selected, no command is sent.
            if (SelectValue == null) return;

            TreeViewItem SelectItem = TreeViewTools.GetItemFromObject(tvSchool, SelectValue);

            TreeViewItem item = null;
            Guid ClassID = Guid.Empty;
            // The class key depends on the role: 管理员 takes the ClassID of the selected user's
            // grandparent course, 老师 takes the ID of the parent examination, and any other group
            // sends the empty Guid.
            switch (ug)
            {
                case UserGroup.管理员://只有课程为管理员的条件
                    item = TreeViewTools.GetParentItem(TreeViewTools.GetParentItem(SelectItem));
                    ClassID = (item.Header as OAuth.O_Course).ClassID.ToGuid();
                    break;

                case UserGroup.老师://只有考试为老师的条件
                    item = TreeViewTools.GetParentItem(SelectItem);
                    ClassID = (item.Header as OAuth.O_Examination).ID.ToGuid();
                    break;
            }
            // The selected node must hold a User; its UserID and the requested group go into the
            // PromoteRole.
            User user = SelectItem.Header as User;

            PromoteRole promoteRole = new PromoteRole();
            promoteRole.UserID = user.UserID;
            promoteRole.Group = ug;
            promoteRole.ClassID = ClassID.ToString();
            promoteRole.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
            // uc fills the command slot of CreateCommand, so the caller decides which command
            // carries the PromoteRole.
            byte[] data = MyClientSocket.CreateCommand<PromoteRole>(uc, promoteRole);
            MyClientSocket.ws.Send(data, 0, data.Length);
            
        }
        /// <summary>
        /// Holds the game ID from a first click until the game dialog is reached or skipped;
        /// Guid.Empty means no click is in progress.
        /// </summary>
        private Guid __OperationButton_ClickID = Guid.Empty;
        private async void OperationButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler dispatches on the button's Content text, so the captions "开始闯关", "出卷",
            // "选择考卷" and "全部点赞" must match exactly.
            if (sender.DynamicCast<Button>().Content.ToString()== "开始闯关")
            {
                // Without a current game setting, or without a game master, nothing happens.
                if (OAuth.OAuthUserInfo.CurrentGameSetting == null)
                {
                    return;
                }
                if (PublicParam.hasGameMaster)
                {
                    // The first click stores the current game ID. Any click while an ID is stored
                    // returns at once. The ID is cleared again whether or not PublicParam.Current
                    // matches it.
                    if (__OperationButton_ClickID == Guid.Empty)
                    {
                        __OperationButton_ClickID = PublicParam.HasGame.ID.ToGuid();
                    }
                    else
                    {
                        return;
                    }
                    if (PublicParam.Current.ID.ToGuid() == __OperationButton_ClickID)
                    {
                        __OperationButton_ClickID = Guid.Empty;
                        GameDownLoadDialog downLoadDialog = new GameDownLoadDialog();
                        downLoadDialog.Owner = this;
                        downLoadDialog.LocalDBFilePath = MethodExtender.AppLocalFilePath;

                        //改为在游戏目录下加载素材,在Resource/WorkFile中加载
                        downLoadDialog.game = PublicParam.HasGame;
                        downLoadDialog.LocalPath = "WorkFile/SourceData/schooldata.db";
                        // Progress 2, 3 and 14 open the dialog without running the game; 14 also
                        // sets Answer and IsPublish, 15 sets Answer only, and every other value
                        // leaves both false. For example, Progress 15 gives IsRunGame true, Answer
                        // true and IsPublish false.
                        var runGame = (PublicParam.Current.Progress == 2||PublicParam.Current.Progress == 3||PublicParam.Current.Progress == 14) ? false : true;
                        downLoadDialog.IsPublish = false;
                        downLoadDialog.Answer = false;
                        if (PublicParam.Current.Progress == 14)
                        {
                            downLoadDialog.Answer = true;
                            downLoadDialog.IsPublish = true;
                        }
                        if (PublicParam.Current.Progress == 15)
                        {
                            downLoadDialog.Answer = true;
                            downLoadDialog.IsPublish = false;
                        }
                        downLoadDialog.IsRunGame = runGame;
                        Modules.Cache.Visibility = Visibility.Collapsed;
                        downLoadDialog.MiniCurrent = "DaoshiGuanKa";
                        Modules.Cache.Visibility = Visibility.Visible;
                        downLoadDialog.ShowDialog();

                        // Progress is reset to 0 after the dialog closes, so the next click starts
                        // from the default flags.
                        PublicParam.Current.Progress = 0;
                    }
                    else
                    {
                        __OperationButton_ClickID = Guid.Empty;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                #region 界面改动
                    if (sender.DynamicCast<Button>().Content.ToString() == "出卷")
                {
                    // Both buttons of the publish window add PublicParam.ExamQuestionsTree, as 发布
                    // or as 补考, then clear it so it cannot be added twice; with no tree they only
                    // close the window.
                    PublilshWindow publilshWindow = new PublilshWindow();
                    Modules.Cache.Visibility = Visibility.Collapsed;
                    publilshWindow.title.Text = "发布试卷完成";
                    Modules.Cache.Visibility = Visibility.Visible;
                    publilshWindow.Owner = this;
                    publilshWindow.Publish.Click += (t, arg) =>
                      {
                          if (PublicParam.ExamQuestionsTree!=null)
                          {
                              ExamPublish.Examination.AddExamination(PublicParam.ExamQuestionsTree, ExamPublish.Examination.Exam.发布);
                              PublicParam.ExamQuestionsTree = null;
                          }
                          publilshWindow.Close();
                      };
                    publilshWindow.Replenish.Click += (t, arg) =>
                      {
                          if (PublicParam.ExamQuestionsTree != null)
                          {
                              ExamPublish.Examination.AddExamination(PublicParam.ExamQuestionsTree, ExamPublish.Examination.Exam.补考);
                              PublicParam.ExamQuestionsTree = null;
                          }
                          publilshWindow.Close();
                      };
                    publilshWindow.ShowDialog();
                }
                else if (sender.DynamicCast<Button>().Content.ToString() == "选择考卷")
                {
                    //新建考卷文件想
                    DoucmentModel doucmentModel = new DoucmentModel() { FileName = "新建考卷", Type = AllowedType.全部 };
                    // The file name is yyyyMMddhhmmss (hh is the 12-hour clock), then the first 8
                    // hex digits of a new Guid in N format, then ".answer"; the directory is made
                    // and an empty file created so that BuildExamination opens an existing path.
                    string DocName = DateTime.Now.ToString("yyyyMMddhhmmss") + Guid.NewGuid().ToString("N").Substring(0, 8) + ".answer";
                    string PathAnswer = MethodExtender.AppLocalFileQuestionsPath + "/" + DocName;
                    PathAnswer.CreateFileDir();
                    File.Create(PathAnswer).Close();
                    doucmentModel.FilePath = PathAnswer;
                    doucmentModel.PastTime = DateTime.Now;

                    BuildExamination buildExamination = new BuildExamination(doucmentModel, new ExamQuestionSet(), BuildModel.Edit);
                    buildExamination.MainTitle = "出卷";
                    buildExamination.Owner = this;
                    // Publishing happens only when the editor's dialog result casts to true.
                    if (buildExamination.ShowDialog().DynamicCast<bool>())
                    {
                        //发布试卷
                        ExamPublish.Examination.AddExamination(buildExamination.examQuestionSet, ExamPublish.Examination.Exam.发布);
                    }
                }
                else if (sender.DynamicCast<Button>().Content.ToString() == "全部点赞")
                {
                    // 全部点赞 sends RunState for PublicParam.Current.ID with a fixed data payload.
                    UserCommand uc = new UserCommand();
                    uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                    uc.ID = PublicParam.Current.ID;
                    uc.Data = new byte[10] { 6, 0, 0, 0, 0, 1, 0, 0, 0, 1 };
                    uc.SendTime = DateTime.Now;
                    uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                    byte[] data = MyClientSocket.CreateCommand<UserCommand>(UserCommand.RunState, uc);
                    MyClientSocket.ws.Send(data, 0, data.Length);
                }
                #endregion
            }
        }
        /// <summary>
        /// KillUser Active
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private Guid __btnKillUserOk_ClickID = Guid.Empty;
        /// <summary>
        /// The guard stores the selected node's Tag as a Guid, the compare below reads the same
        /// selected node again, and the field is cleared before the command is sent.
        /// </summary>
        private async void btnKillUserOk_Click(object sender, RoutedEventArgs e)
        {
            // The same click guard as in OperationButton_Click: a second click while an ID is stored is
            // ignored.
            if (__btnKillUserOk_ClickID == Guid.Empty)
            {
                __btnKillUserOk_ClickID = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem).Tag.DynamicCast<Guid>();
            }
            else
            {
                return;
            }
            TreeViewItem tvItem = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem);
            if (tvItem.Tag.DynamicCast<Guid>() == __btnKillUserOk_ClickID)
            {
                __btnKillUserOk_ClickID = Guid.Empty;
                UserCommand uc = new UserCommand();
                uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                uc.TargetUserID = tvItem.Header.DynamicCast<User>().UserID;
                // ClassID is the node's Tag read as a string, the same Tag that the guard reads as
                // a Guid.
                uc.ClassID = tvItem.Tag.DynamicCast<string>();
                uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                MyClientSocket.SendData(MyClientSocket.CreateCommand<UserCommand>(UserCommand.KillUser, uc));
            }
        }
        /// <summary>
        /// KillUser Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private Guid __btnKillUserCancel_ClickID = Guid.Empty;
        /// <summary>
        /// Cancel uses the same guard and sends the same KillUser command, with the same fields, as
        /// btnKillUserOk_Click.
        /// </summary>
        private async void btnKillUserCancel_Click(object sender, RoutedEventArgs e)
        {
                if (__btnKillUserCancel_ClickID==Guid.Empty)
                {
                    __btnKillUserCancel_ClickID = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem).Tag.DynamicCast<Guid>();
                }
                else
                {
                    return;
                }
            TreeViewItem tvItem = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem);
            if (tvItem.Tag.DynamicCast<Guid>()==__btnKillUserCancel_ClickID)
            {
                __btnKillUserCancel_ClickID = Guid.Empty;
                UserCommand uc = new UserCommand();
                uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                uc.TargetUserID = tvItem.Header.DynamicCast<User>().UserID;
                uc.ClassID = tvItem.Tag.DynamicCast<string>();
                uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                MyClientSocket.SendData(MyClientSocket.CreateCommand<UserCommand>(UserCommand.KillUser, uc));
            }
        }
        /// <summary>
        /// AllowedMassage OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private Guid __btnAllowedOk_ClickID = Guid.Empty;
        private async void btnAllowedOk_Click(object sender, RoutedEventArgs e)
        {
            if (__btnAllowedOk_ClickID == Guid.Empty)
            {
                __btnAllowedOk_ClickID = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem).Tag.DynamicCast<Guid>();
            }
            else
            {
                return;
            }
            TreeViewItem tvItem = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem);
            if (tvItem.Tag.DynamicCast<Guid>()==__btnAllowedOk_ClickID)
            {
                __btnAllowedOk_ClickID = Guid.Empty;
                UserCommand uc = new UserCommand();
                uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                uc.TargetUserID = tvItem.Header.DynamicCast<User>().UserID;
                // The class key is the ID of the parent examination, so the selected user must sit
                // under an examination node.
                uc.ClassID = (TreeViewTools.GetParentItem(tvItem).Header as OAuth.O_Examination).ID;
                uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                MyClientSocket.SendData(MyClientSocket.CreateCommand<UserCommand>(UserCommand.AllowedMessage, uc));
            }
            
        }
        /// <summary>
        /// AllowedMassage Cancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private Guid __btnAllowedCancel_ClickID = Guid.Empty;
        private async void btnAllowedCancel_Click(object sender, RoutedEventArgs e)
        {
            if (__btnAllowedCancel_ClickID == Guid.Empty)
            {
                __btnAllowedCancel_ClickID = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem).Tag.DynamicCast<Guid>();
            }
            else
            {
                return;
            }
            TreeViewItem tvItem = TreeViewTools.GetItemFromObject(tvSchool, tvSchool.SelectedItem);
            if (tvItem.Tag.DynamicCast<Guid>() == __btnAllowedCancel_ClickID)
            {
                __btnAllowedCancel_ClickID = Guid.Empty;
                UserCommand uc = new UserCommand();
                uc.OpUserID = OAuth.OAuthUserInfo.MyUser.UserID;
                uc.TargetUserID = tvItem.Header.DynamicCast<User>().UserID;
                uc.SchoolID = OAuth.OAuthUserInfo.MyUser.SchoolID;
                // Unlike the OK path, this AllowedMessage command carries no ClassID, only a fixed
                // data payload and a send time.
                uc.Data = new byte[10] { 5, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
                uc.SendTime = DateTime.Now;
                byte[] data = MyClientSocket.CreateCommand<UserCommand>(UserCommand.AllowedMessage, uc);
                MyClientSocket.SendData(data);
            }
        }
    }
}
