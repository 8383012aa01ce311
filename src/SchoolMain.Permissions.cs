/*
 * Applies the user's downloaded permission list to the school main window. Each check filters
 * SchoolResourse.DownloadPermission by ID, ClickType or PermissionName, and a non-empty match
 * enables a button or menu item or shows a column. Main_Permi handles the main toolbar and the
 * context menu of button_gd, and Kcgl_Permi handles the course-management panel.
 * ShowReLoginAndClose tells the user to log in again and then closes the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TransCommand;
using WS_Net;
using TelroNor.Classes;
using TelroNor.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using System.ServiceModel;
using TelroNor.OAuth;
using System.Data;
using TelroNor.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Markup;
using System.Windows.Interop;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolMain : MetroWindow
    {
        async public void ShowReLoginAndClose()
        {
            var mySettings = new MetroDialogSettings();

            mySettings.AffirmativeButtonText = QStrings.FriendsPage_Dialog_Okz;

            // Reuses the window's own dialog color scheme so the prompt matches the current theme.
            mySettings.ColorScheme = this.MetroDialogOptions.ColorScheme;

            await this.ShowMessageAsync(QStrings.SchoolMain_ReLogin,
                QStrings.SchoolMain_ReLogin_Msg,
                 MessageDialogStyle.Affirmative, mySettings);

            // Runs only after the awaited dialog returns, that is after the user presses its
            // single affirmative button.
            this.Close();
        }

        #region 下载权限
        //主界面权限
        private void Main_Permi()
        {
            //课程管理
            var Main_Kcgl = SchoolResourse.DownloadPermission.Where(p => p.ClickType == 1);
            // The queries are deferred, so Any() runs each one over the current list. The button
            // is enabled when at least one entry matches and disabled when none does.
            button_kcgl.IsEnabled = Main_Kcgl.Any();
            //创建课程
            var Main_Kccj = SchoolResourse.DownloadPermission.Where(p => p.ID == 12).Select(p => p.ID == 12);
            // The Select maps each match to a bool but filters nothing, so Any() is true whenever
            // an entry with ID 12 exists.
            button_cjkc.IsEnabled = Main_Kccj.Any();
            //管理课程
            var Main_Glkc = SchoolResourse.DownloadPermission.Where(p => p.ClickType == 2);
            button_glkc.IsEnabled = Main_Glkc.Any();
            //群管理
            var Main_Qgl = SchoolResourse.DownloadPermission.Where(p => p.ID == 14).Select(p => p.ID == 14);
            button_qgl.IsEnabled = Main_Qgl.Any();
            //发送消息
            var Main_Fsxx = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SendMsg).Select(p => p);
            button_fsxx.IsEnabled = Main_Fsxx.Any();
            //添加班级
            var Main_Tjbj = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_AddClass).Select(p => p);
            //查看计时
            button_ckjs.IsEnabled = Main_Tjbj.Any();
            var Main_Ckjs = SchoolResourse.DownloadPermission.Where(p => p.ClickType == 3).Select(p => p);
            //上传成绩
            button_scxs.IsEnabled = Main_Ckjs.Any();
            //监考老师权限设定
            var Main_Sgls = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_ClassManage_ExportToExcle);
            var Main_glrzzxjn = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_ClassManage_ImportFromExcle);
            // Union joins the two sequences and drops duplicates under the element type's default
            // equality. Only whether the combined set is empty matters further down.
            var Main_Glrzzxjn_a = Main_Sgls.Union(Main_glrzzxjn);
            var Main_glrzzxjn_b = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            var Main_glrzzxjn_c = Main_Glrzzxjn_a.Union(Main_glrzzxjn_b);
            var Main_User_Log = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Duration);
            var Main_Glrzzxjn_d = Main_glrzzxjn_c.Union(Main_User_Log);
            var Main_Gltgsykc = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            var Main_Glrzzxjn_e = Main_Glrzzxjn_d.Union(Main_Gltgsykc);
            var Main_Gltgsykc_a = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            var Main_Glrzzxjn_f = Main_Glrzzxjn_e.Union(Main_Gltgsykc_a);
            var Main_Gltgsykc_b = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Duration);
            var Main_Glrzzxjn_g = Main_Glrzzxjn_f.Union(Main_Gltgsykc_b);
            //考试通过设置
            var taskThrough = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            var scoreSettings = taskThrough.Union(Main_Glrzzxjn_g);
            var scoreSettingsList = scoreSettings.Select(p => p);
            // Unlike the buttons above, button_cjsz is only ever set to true here and keeps its
            // previous state when nothing matches.
            if (scoreSettingsList.Any())
            {
                button_cjsz.IsEnabled = true;
            }
            //根据权限数量大小依次对主界面权限菜单进行设置显示
            var menuPermissions = SchoolResourse.DownloadPermission.Where(p => p.ID != 3 && p.ID != 4);
            // Menu items are addressed by position, so a permission with ID 5 enables item 4. IDs
            // 3 and 4 are skipped. Every other ID must lie between 1 and the menu's item count,
            // with a MenuItem at that index, or the indexer or the cast throws. Items are only
            // enabled, never disabled.
            foreach (var Item in menuPermissions)
                ((MenuItem)button_gd.ContextMenu.Items[(Item.ID - 1)]).IsEnabled = true;
        }
        //课程管理权限
        private void Kcgl_Permi()
        {

            // Needs ClickType 3 together with an ID other than 3 or 4, the same two IDs left out
            // of the menu loop above.
            var Kcgl_Up = SchoolResourse.DownloadPermission.Where(p => p.ClickType == 3 && p.ID != 3
                    && p.ID != 4);
            if (Kcgl_Up.Any())
                this.icon_kcgl_up.IsEnabled = true;

            var Kcgl_Dc = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_ClassManage_ExportToExcle);
            if (Kcgl_Dc.Any())
            {
                this.icon_kcgl_dc.IsEnabled = true;
                // Column 1 appears only with the export permission; columns 0 and 2 follow the
                // duration and through checks below. Columns are shown here but never hidden.
                this.listCourse.Columns[1].Visibility = Visibility.Visible;
            }

            var Kcgl_Dr = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_ClassManage_ImportFromExcle);
            if (Kcgl_Dr.Any())
            {
                this.icon_kcgl_ImpTea.IsEnabled = true;
                this.button_createKC.IsEnabled = true;
            }

            var Kcgl_Zb = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            if (Kcgl_Zb.Any())
            {
                this.listCourse.Columns[2].Visibility = Visibility.Visible;
            }

            var Kcgl_Pc = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Duration);
            if (Kcgl_Pc.Any())
            {
                this.listCourse.Columns[0].Visibility = Visibility.Visible;
            }

            // Repeats the task-through test from above, so that one permission also enables class
            // transfer, shows IsAddStudent and enables course removal.
            var Main_Glkc_Zb_Yckc = SchoolResourse.DownloadPermission.Where(p => p.PermissionName == QStrings.SchoolMain_SER_Task_Through);
            if (Main_Glkc_Zb_Yckc.Any())
            {
                //转班权限
                this.icon_svc_zb.IsEnabled = true;

                this.IsAddStudent.Visibility = Visibility.Visible;
                //移除课程权限
                this.icon_removeCourse.IsEnabled = true;
            }


        }

        #endregion
    }
}
