/*
 * Handles clicks on the main window's member menu, where the clicked item's permission name picks
 * an action for the member selected in listViewMain. Most actions build a command with
 * MyClientSocket.CreateCommand and send the whole byte buffer over the shared socket ws. Deletion
 * first asks for confirmation in a Metro message dialog, and the private-message entry only opens
 * a dialog kept in the window resources.
 */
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
            // Each menu item is expected to carry a Model.Permission as its Header, and its
            // PermissionName is matched against the literal strings below.
            var permission = (e.OriginalSource as MenuItem).Header as Model.Permission;
            // Holds the button texts and the window's colour scheme for confirmation, and only the
            // delete case uses these settings.
            var dialogSettings = new MetroDialogSettings
            {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = this.MetroDialogOptions.ColorScheme
            };
            // Every entry acts on the member selected in the list; with none selected nothing is done.
            if (this.listViewMain.SelectedValue == null)
                return;
            switch (permission.PermissionName)
            {
                //解除禁言
                case "软锁":
                    var unmuteUser = this.listViewMain.SelectedValue as TransCommand.User;
                    // Mute and unmute commands carry just the UserID, while delete and unset-job
                    // pass the whole User object.
                    var unmuteCommand = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.Unmute, unmuteUser.UserID);
                    Net.MyClientSocket.ws.Send(unmuteCommand, 0, unmuteCommand.Length);
                    break;
                //禁言
                case "禁言":
                    var muteUser = this.listViewMain.SelectedValue as TransCommand.User;
                    var muteCommand = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.Muted, muteUser.UserID);
                    Net.MyClientSocket.ws.Send(muteCommand, 0, muteCommand.Length);
                    break;
                //发送私信
                case "私信":
                    var inputDialog = (BaseMetroDialog)this.Resources["UserInputDialog"];
                    // Nothing is sent here; this case only awaits showing the UserInputDialog
                    // resource.
                    await this.ShowMetroDialogAsync(inputDialog);
                    break;
                //删除用户
                case "删除":
                    var userToDelete = this.listViewMain.SelectedValue as TransCommand.User;
                    var deleteAnswer = await this.ShowMessageAsync("删除用户",
                       "你确定要删除：" + userToDelete.NickName + "？",
                       MessageDialogStyle.AffirmativeAndNegative, dialogSettings);
                    // Only the affirmative answer sends the delete command; cancelling leaves the
                    // member untouched.
                    if (deleteAnswer == MessageDialogResult.Affirmative)
                    {
                        var deleteCommand = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.DeleteUser, userToDelete);
                        Net.MyClientSocket.ws.Send(deleteCommand, 0, deleteCommand.Length);
                    }
                    break;
                //取消职务
                case "撤":
                    var userToUnset = this.listViewMain.SelectedValue as TransCommand.User;
                    var unsetJobCommand = TelroNor.Net.MyClientSocket.CreateCommand(TransCommand.UserCommand.UnSetJob, userToUnset);
                    Net.MyClientSocket.ws.Send(unsetJobCommand, 0, unsetJobCommand.Length);
                  
                    break;
                // Permission names not listed above are ignored.
                default: break;
            }
        }
    }
}
