using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using TelroNor.Public;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelroNor
{
    /// <summary>
    /// SchoolMain.xaml 的交互逻辑
    /// </summary>
    public partial class SchoolMain : MetroWindow
    {
        private async void MenuItemClick(object sender, RoutedEventArgs e)
        {
            // The menu item's Header must be a Model.Permission, because its PermissionName picks
            // the action below.
            var x = (e.OriginalSource as MenuItem).Header as Model.Permission;
            // The delete confirmation uses these settings so its buttons and colours match this
            // window.
            var dialogSettings = new MetroDialogSettings
            {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = this.MetroDialogOptions.ColorScheme
            };
            // Every entry acts on the member selected in the list; with none selected nothing is done.
            if (this.listViewMain.SelectedValue == null)
                return;
            switch (x.PermissionName)
            {
                //解除禁言
                case "软锁":
                    var u1 = this.listViewMain.SelectedValue as TransCommand.User;
                    var m1 = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.Unmute, u1.UserID);
                    // The whole command buffer is sent, from offset 0 to its length.
                    Net.MyClientSocket.ws.Send(m1, 0, m1.Length);
                    break;
                //禁言
                case "禁言":
                    var u2 = this.listViewMain.SelectedValue as TransCommand.User;
                    var m2 = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.Muted, u2.UserID);
                    Net.MyClientSocket.ws.Send(m2, 0, m2.Length);
                    break;
                //发送私信
                case "私信":
                    var dialog1 = (BaseMetroDialog)this.Resources["UserInputDialog"];
                    // This only opens the private message input dialog. Nothing is sent to the
                    // server from this method for this case.
                    await this.ShowMetroDialogAsync(dialog1);
                    break;
                //删除用户
                case "删除":
                    var u4 = this.listViewMain.SelectedValue as TransCommand.User;
                    var r3 = await this.ShowMessageAsync("删除用户",
                       "你确定要删除：" + u4.NickName + "？",
                       MessageDialogStyle.AffirmativeAndNegative, dialogSettings);
                    // The delete command is sent only when the administrator confirms. Cancelling
                    // or closing the dialog sends nothing.
                    if (r3 == MessageDialogResult.Affirmative)
                    {
                        // Delete and unset-job commands carry the whole selected User object,
                        // while mute and unmute carry only its UserID.
                        var m4 = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DeleteUser, u4);
                        Net.MyClientSocket.ws.Send(m4, 0, m4.Length);
                    }
                    break;
                //取消职务
                case "撤":
                    var u5 = this.listViewMain.SelectedValue as TransCommand.User;
                    var m5 = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.UnSetJob, u5);
                    Net.MyClientSocket.ws.Send(m5, 0, m5.Length);
                  
                    break;
                default: break;
            }
        }
    }
}
