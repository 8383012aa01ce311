/*
 * Runs the signed-in user's main window. It holds an embedded browser on the site's hall page,
 * tree views of friend, attention and fan groups and of followed and history schools, and a
 * digits-only box for entering a school by SID. Server actions are sent as commands built by
 * MyClientSocket.CreateCommand and written to MyClientSocket.ws: deleting or blacklisting
 * contacts, following, removing schools, entering an exam, and signing off when the window closes.
 * ShowFirendList fills the trees from OAuthUserInfo on the UI thread, and the trees' Loaded
 * handlers expand the first group once data is bound. Chat, user-info, study, school-task and
 * school-console windows are looked up in PublicProperty registries and activated rather than
 * opened twice.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using Newtonsoft.Json;
using TelroNor.BrowserCommon;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.Controls;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Other;
using TransCommand;
using Xilium.CefGlue.WPF;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace TelroNor {
    /// <summary>
    /// Welvidex_Main.xaml 的交互逻辑
    /// </summary>
    public partial class Welvidex_Main {
        #region 构造与关闭

        /// <summary>
        /// The browser navigates here in the constructor. Registration in GlobalWindows waits for
        /// MetroWindow_Loaded, so a window that is built but never loaded is not registered.
        /// </summary>
        public Welvidex_Main() {
            InitializeComponent();
            Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);

            //加载浏览器
            IntializeChromeBrowser();
            // WPF raises Closing before Closed, so the registry entry is removed first, and then
            // the logoff is sent and the browser disposed.
            Closed += Welvidex_Main_Closed;
            Closing += Welvidex_Main_Closing;
            tvHistoryList.Loaded += new RoutedEventHandler(tvHistoryList_Loaded);
            tvFirendList.Loaded += new RoutedEventHandler(tvFirendList_Loaded);
        }


        private void Welvidex_Main_Closing(object sender, CancelEventArgs e) {
            // The key is the runtime type name, the same key MetroWindow_Loaded adds. Removing it
            // stops registry lookups from finding this window while it closes.
            PublicProperty.GlobalWindows.Remove(GetType().Name);
        }

        private void Welvidex_Main_Closed(object sender, EventArgs e) {
            // Every close path ends here, including account switching and the menu's close item,
            // so the logoff command with MyUser is sent each time the window closes.
            var buffer = MyClientSocket.CreateCommand(UserCommand.UserLogoffQjMainForm,
                                                      OAuthUserInfo.MyUser);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            // The browser is disposed only after the command has been written to the socket.
            browser.Dispose();
        }
        #endregion
        #region 窗体加载
        //加载首页
        private void IntializeChromeBrowser() {
            // The home page is the hall index, opened at its "#top" fragment.
            browser.NavigateTo(PublicProperty.WelvidexMainHome + "/hall/indexnew#top");
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e) {
            // The key is "Welvidex_Main", which Welvidex_Main_Closing removes again.
            PublicProperty.GlobalWindows.Add(GetType().Name, this);
            // The tab strip binds to the shared PublicProperty.prompt object, so changes made to
            // that object elsewhere show up here.
            tabList.DataContext = PublicProperty.prompt;
        }
        #endregion
        #region 公用窗体方法

        /// <summary>
        /// 显示MessageDialog
        /// </summary>
        /// <param name="msg">提示信息</param>
        public async void ShowMessage(string msg) {
            // The method is async void, so the caller resumes at this await and cannot wait for
            // the dialog to be dismissed.
            await DialogManager.ShowMessageAsync(this, "系统提示", msg, MessageDialogStyle.Affirmative, new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                ColorScheme = MetroDialogOptions.ColorScheme
            });
        }

        /// <summary>
        /// 显示MessageDialog并关闭指定窗体
        /// </summary>
        /// <param name="msg">提示信息</param>
        public async void ShowMessageCloseWindow(string msg) {
            await DialogManager.ShowMessageAsync(this, "系统提示", msg, MessageDialogStyle.Affirmative, new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                ColorScheme = MetroDialogOptions.ColorScheme
            });
            // The window closes only after the user presses the single confirm button.
            Close();
        }

        /// <summary>
        /// 显示通知
        /// </summary>
        public async void NotifyMessage(string title, string msg) {
            // This is the same one-button dialog as ShowMessage, but with a title chosen by the
            // caller.
            await DialogManager.ShowMessageAsync(this, title, msg, MessageDialogStyle.Affirmative, new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                ColorScheme = MetroDialogOptions.ColorScheme
            });
        }

        /// <summary>
        /// 显示服务器返回的提示
        /// </summary>
        public void ShowMessageBox(MessageInfoList mil) {
            // A server result code is turned into its display text through
            // ReturnMessageInfoList.dic and shown with ShowMessage.
            ShowMessage(ReturnMessageInfoList.dic[mil]);
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e) {
            // This navigates the same embedded browser to the about page, replacing the hall page.
            browser.NavigateTo(PublicProperty.WelvidexMainHome + "/home/aboutus");
        }
        #region 初始化好友列表
        /// <summary>
        /// 显示好友列表
        /// </summary>
        public void ShowFirendList() {
            // Root holds the person groups and becomes tvFirendList's data, while the school
            // groups go to the other two trees.
            var Root = new ObservableCollection<UserFriendList>();
            // Each school tree gets a one-element collection, so index 0 always exists for the
            // ExpandObject calls made on it.
            var SchoolHistory = new ObservableCollection<UserSchoolList> {
                                                                             new UserSchoolList {
                                                                                                    GroupName =
                                                                                                        "我的学校",
                                                                                                    SchoolList =
                                                                                                        OAuthUserInfo
                                                                                                        .
                                                                                                        SchoolHistoryList
                                                                                                }
                                                                         };
            var SchoolAttention = new ObservableCollection<UserSchoolList> {
                                                                               new UserSchoolList {
                                                                                                      GroupName =
                                                                                                          "我关注的学校",
                                                                                                      SchoolList =
                                                                                                          OAuthUserInfo
                                                                                                          .
                                                                                                          SchoolAttentionList
                                                                                                  }
                                                                           };
            var attention = new UserFriendList {
                                                   FirendList = OAuthUserInfo.lAttention,
                                                   GroupName = "我的关注"
                                               };
            var firend = new UserFriendList {
                                                FirendList = OAuthUserInfo.lFirend,
                                                GroupName = "我的好友"
                                            };
            var fans = new UserFriendList {
                                              FirendList = OAuthUserInfo.lFans,
                                              GroupName = "我的粉丝"
                                          };
            // Insertion order fixes the display order: friends, then attention, then fans. Root[0]
            // is therefore the friends group, which tvFirendList_Loaded expands.
            Root.Add(firend);
            Root.Add(attention);
            Root.Add(fans);

            // Dispatcher.Invoke runs the block synchronously on the UI thread, so this method can
            // be called from another thread and returns only after the bindings are set.
            Dispatcher.Invoke(new ThreadStart(() => {
                DBOperation.SetPrompt();
                DBOperation.SetTaskPrompt();
                tvAttention.DataContext = SchoolAttention;
                // The attention tree is expanded here directly, while the history and friend trees
                // are expanded by their Loaded handlers.
                TreeViewTools.ExpandObject(tvAttention, SchoolAttention[0], true);
                tvHistoryList.DataContext = SchoolHistory;
                tvFirendList.DataContext = Root;
                // The raw HeadPic string is kept, because it is reused unchanged as UserHead in
                // AttachInfo below.
                string headPic = OAuthUserInfo.MyUser.HeadPic;
                Header.DataContext = OAuthUserInfo.MyUser;
                // An empty or whitespace HeadPic falls back to the loader's default picture for the
                // user's Sex. Otherwise HeadPic is JSON and its 72-pixel path is used.
                if (string.IsNullOrWhiteSpace(headPic))
                    ImageDecoder.SetSource(ImgHeadPic,
                                           OAuthUserInfo.MyUser.Sex != true ? "res://woman" : "res://man");
                else {
                    // If HeadPic holds text that is not valid JSON, JsonConvert throws here, and
                    // the rest of the block does not run.
                    var imagePathInfo = JsonConvert.DeserializeObject<ImagePathInfo>(headPic);
                    ImageDecoder.SetSource(ImgHeadPic, imagePathInfo.HeadPic_72);
                }
                if (PublicProperty.PS.Md == null) {
                    // Md is created on first use, so the AttachInfo check below never reads from a
                    // null object.
                    PublicProperty.PS.Md = new MemoryData();
                }
                // AttachInfo is filled only while empty. Later calls keep the first user ID, head
                // JSON and nickname written into it.
                if (string.IsNullOrEmpty(PublicProperty.PS.Md.AttachInfo))
                    PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(new IDS {
                                                                                              FromUserID =
                                                                                                  OAuthUserInfo
                                                                                                  .UserID,
                                                                                              UserHead = headPic,
                                                                                              NickName =
                                                                                                  OAuthUserInfo
                                                                                                  .MyUser
                                                                                                  .NickName
                                                                                          });
            }));

        }

        #endregion

        #region TreeView双击、右击
        private void tvFirendList_Expanded(object sender, RoutedEventArgs e) {

        }

        private void tvFirendList_Collapsed(object sender, RoutedEventArgs e) {

        }

        //好友聊天双击开启窗口
        private void tvFirendList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Only a left double-click opens a chat. Other buttons fall through and do nothing.
            if (e.ChangedButton == MouseButton.Left) {
                // Double-clicking a group header selects a UserFriendList, not a UserFriend, so
                // nothing happens in that case.
                if (tvFirendList.SelectedValue != null && tvFirendList.SelectedValue is UserFriend) {
                    var uf = (UserFriend)tvFirendList.SelectedValue;
                    // When no entry matches the user ID, SingleOrDefault returns a default pair
                    // whose Value is null, so a new chat window is opened.
                    if (PublicProperty.UserChatWindows.SingleOrDefault(p => p.Key == uf.ToUser.UserID).Value!=null) {
                        PublicProperty.UserChatWindows[uf.ToUser.UserID].Activate();
                        return;
                    }
                    var chatwindow = new ChatWindow(uf);
                    chatwindow.Show();
                }
            }
        }

        //单击头像显示个人资料
        private void HeadPic_MouseUp(object sender, MouseButtonEventArgs e) {
            // The own profile is keyed by the own UserID. UserInfo is built with null for the own
            // user, whereas other users are opened with their ID in miShowUserInfo_Click.
            if (PublicFunction.UserInfoWindowIsExists(OAuthUserInfo.MyUser.UserID)) {
                PublicProperty.UserInfoWindows[OAuthUserInfo.MyUser.UserID].Activate();
                return;
            }
            var userInfo = new UserInfo(null);
            userInfo.Show();
        }

        //打开我的学习
        private void MyStudy_Click(object sender, RoutedEventArgs e) {
            if (PublicFunction.GlobalWindowIsExists("MyStudy")) {
                PublicProperty.GlobalWindows["MyStudy"].Activate();
                return;
            }
            var button = sender as Button;
            // The clicked button's Tag is passed on as text. Because the registry key is always
            // "MyStudy", clicking a button with a different Tag still activates the open window.
            var myStudy = new MyStudy(button.Tag.ToString());
            myStudy.Show();
        }

        //右击好友TreeView菜单
        private void tvFirendMenu_Opened(object sender, RoutedEventArgs e) {
            // The menu is forced shut unless a person node is selected, so a right-click on a
            // group header shows nothing.
            if (tvFirendList.SelectedValue !=null && tvFirendList.SelectedValue is UserFriend) {
                tvFirendMenu.IsOpen = true;
            } else {
                tvFirendMenu.IsOpen = false;
            }
            e.Handled = true;
        }

        private void tvFirendList_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // The menu is detached first, so a right-click that misses a friend node leaves the
            // tree without a menu.
            tvFirendList.ContextMenu = null;
            // The search walks up from the element that was hit to its TreeViewItem. A click on
            // empty tree space finds none and returns.
            var treeViewItem =
                TreeViewTools.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem == null) { return; }
            
            // Focusing a TreeViewItem selects it, so SelectedValue refers to the right-clicked
            // node and not the previous selection.
            treeViewItem.Focus();
            var item = TreeViewTools.GetItemFromObject(tvFirendList, tvFirendList.SelectedValue);
            if(item.Header is UserFriend)
            {
                tvFirendList.ContextMenu = tvFirendMenu;
                // The menu is attached closed. Whether it opens is then decided by
                // tvFirendMenu_Opened.
                tvFirendList.ContextMenu.IsOpen = false;
                var parentItem = TreeViewTools.GetParentItem(treeViewItem);
                if (parentItem.Header is UserFriendList) {
                    var ufl = (UserFriendList) TreeViewTools.GetParentItem(treeViewItem).Header;
                    // Menu items are read by position: 0 is send message, 1 is follow, 3 is the
                    // delete item. Item 2 is left as it is.
                    var miDelete = (MenuItem) tvFirendList.ContextMenu.Items[3];
                    var miSendMessage = (MenuItem) tvFirendList.ContextMenu.Items[0];
                    var miAttention = (MenuItem) tvFirendList.ContextMenu.Items[1];
                    // The label set here selects the flag in miDelFriend_Click. For example,
                    // right-clicking a fan sets the label to "取消关注", which then sends Flag 3. An
                    // unknown group name leaves the menu as it was.
                    switch (ufl.GroupName) {
                        case "我的好友":
                            miAttention.Visibility = Visibility.Collapsed;
                            miSendMessage.Visibility = Visibility.Visible;
                            miDelete.Header = "屏蔽";
                            break;
                        case "我的粉丝":
                            miAttention.Visibility = Visibility.Visible;
                            miSendMessage.Visibility = Visibility.Collapsed;
                            miDelete.Header = "取消关注";
                            break;
                        case "我的关注":
                            miAttention.Visibility = Visibility.Collapsed;
                            miSendMessage.Visibility = Visibility.Collapsed;
                            miDelete.Header = "取消好友";
                            break;
                        default:
                            break;

                    }
                }
            }
            // Marking the event handled stops the right-click from being routed any further.
            e.Handled = true;
        }

        /// <summary>
        /// The walk uses the visual parent for Visual and Visual3D nodes and the logical parent for
        /// all others, so it can climb through content elements such as Run.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source) {
            // The type must match exactly, not as a subclass. If no match is found, the walk
            // reaches the root and returns null.
            while (source != null && source.GetType() != typeof(T)) {
                if (source is Visual || source is Visual3D) {
                    source = VisualTreeHelper.GetParent(source);
                } else {
                    source = LogicalTreeHelper.GetParent(source);
                }
            }
            return source;
        }

        private void miSendMessage_Click(object sender, RoutedEventArgs e) {
            // This relies on the selection that the right-click focus set. If the same chat is
            // already open, its window is activated instead of opening a second one.
            var uf = (UserFriend)tvFirendList.SelectedValue;
            if (PublicProperty.UserChatWindows.SingleOrDefault(p => p.Key == uf.ToUser.UserID).Value != null) {
                PublicProperty.UserChatWindows[uf.ToUser.UserID].Activate();
                return;
            }
            var chatwindow = new ChatWindow(uf);
            chatwindow.Show();

        }

        private void miShowUserInfo_Click(object sender, RoutedEventArgs e) {
            var uf = (UserFriend)tvFirendList.SelectedValue;
            // The window is matched by the friend's user ID, the same way as in the chat lookup.
            if (PublicProperty.UserInfoWindows.SingleOrDefault(p => p.Key == uf.ToUser.UserID).Value != null) {
                PublicProperty.UserInfoWindows[uf.ToUser.UserID].Activate();
                return;
            }
            var userInfo = new UserInfo(uf.ToUser.UserID);
            userInfo.Show();
        }

        private async void miDelFriend_Click(object sender, RoutedEventArgs e) {
            var settings = new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            // The friend is read before the await, so the confirmation and the command use the
            // node selected when the menu was clicked.
            var uf = (UserFriend)tvFirendList.SelectedValue;
            var dialogResult = await DialogManager.ShowMessageAsync(this, "系统提示", "确认要删除" + uf.ToUser.NickName + "吗?", MessageDialogStyle.AffirmativeAndNegative, settings);
            if (dialogResult == MessageDialogResult.Affirmative) {
                var menuItem = sender as MenuItem;
                // Flag starts at 2, so a sender that is not a MenuItem, or an unknown label, sends
                // the same flag as "屏蔽".
                var df = new DeleteFirend { ToUserID = uf.ToUser.UserID, Flag = 2 };
                if (menuItem != null) {
                    // The label set in tvFirendList_MouseRightButtonDown maps to a flag: "屏蔽"
                    // gives 2, "取消关注" gives 3, and "取消好友" gives 1.
                    switch (((menuItem.Header).ToString())) {
                        case "屏蔽":
                            df.Flag = 2;
                            break;
                        case "取消关注":
                            df.Flag = 3;
                            break;
                        case "取消好友":
                            df.Flag = 1;
                            break;
                        default:
                            break;
                    }
                }
                // Only the confirmed case sends anything. Choosing cancel leaves the friend lists
                // unchanged.
                var buffer = MyClientSocket.CreateCommand(UserCommand.DeleteFirend, df);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
        }

        private async void AddBlackList_Click(object sender, RoutedEventArgs e) {
            var settings = new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            var uf = (UserFriend)tvFirendList.SelectedValue;
            var dialogResult = await DialogManager.ShowMessageAsync(this, "系统提示", "确认要拉黑" + uf.ToUser.NickName + "吗?", MessageDialogStyle.AffirmativeAndNegative, settings);
            if (dialogResult == MessageDialogResult.Affirmative) {
                // The blacklist command carries only the target's UserID.
                var buffer = MyClientSocket.CreateCommand(UserCommand.AddBlacklist, uf.ToUser.UserID);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
        }
        #endregion
        private void tvHistoryList_Loaded(object sender, RoutedEventArgs e) {
            // The expansion waits until ShowFirendList has bound data. Until then the handler
            // stays attached and tries again on the next Loaded.
            if (tvHistoryList.DataContext != null && tvHistoryList.DataContext is ObservableCollection<UserSchoolList>) {
                var dc = tvHistoryList.DataContext as ObservableCollection<UserSchoolList>;
                TreeViewTools.ExpandObject(tvHistoryList, dc[0]);
                // The handler is detached after one successful expansion. Delegates for the same
                // method and target compare equal, so the new handler removes the one added in the
                // constructor.
                tvHistoryList.Loaded -= new RoutedEventHandler(tvHistoryList_Loaded);
            }
        }

        private void tvFirendList_Loaded(object sender, RoutedEventArgs e) {
            if (tvFirendList.DataContext != null && tvFirendList.DataContext is ObservableCollection<UserFriendList>) {
                var dc = tvFirendList.DataContext as ObservableCollection<UserFriendList>;
                // Root[0] is the friends group, so only that group opens on load.
                TreeViewTools.ExpandObject(tvFirendList, dc[0]);
                tvFirendList.Loaded -= new RoutedEventHandler(tvFirendList_Loaded);
            }
        }

        #region 综合搜索 关注的学校操作
        /// <summary>
        /// 单击菜单进入学校考试
        /// </summary>
        private void miEnterExam_Click(object sender, RoutedEventArgs e) {
            // An open school console is brought to the front; a second EnterExam reply would
            // build a second one.
            if (PublicFunction.GlobalWindowIsExists("SchoolMain")) {
                PublicProperty.GlobalWindows["SchoolMain"].Activate();
                return;
            }
            // Unlike the history version, this uses a direct cast, so the selection must be a
            // School.
            var school = (School)tvAttention.SelectedValue;
            var user = OAuthUserInfo.MyUser;
            // SID is written onto the shared MyUser object, which is then sent as the EnterExam
            // payload, so the value stays on that user object afterwards.
            user.SID = Convert.ToInt64(school.SID);
            var buffer = MyClientSocket.CreateCommand(UserCommand.EnterExam, user);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }
        #endregion

        #region 登录历史学校上下文菜单
        /// <summary>
        /// 单击菜单进入学校考试
        /// </summary>
        private void miHistoryEnterExam_Click(object sender, RoutedEventArgs e) {
            // Using "as" with a null check means a group header or empty selection does nothing.
            // This path is also used for double-clicks through tvHistoryList_MouseDoubleClick.
            var school = tvHistoryList.SelectedValue as School;
            if (school != null) {
                if (PublicFunction.GlobalWindowIsExists("SchoolMain")) {
                    PublicProperty.GlobalWindows["SchoolMain"].Activate();
                    return;
                }
                var user = OAuthUserInfo.MyUser;
                user.SID = Convert.ToInt64(school.SID);
                var buffer = MyClientSocket.CreateCommand(UserCommand.EnterExam, user);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
        }
        #endregion

        #region 关注学校右击菜单-删除
        private async void miDeleteSchool_Click(object sender, RoutedEventArgs e) {
            var settings = new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            var school = (School)tvAttention.SelectedValue;
            // With no selection, the handler returns before any dialog is shown.
            if (school == null) {
                return;
            }
            var dialogResult = await DialogManager.ShowMessageAsync(this, "系统提示", "确认要删除" + school.SchoolName + "吗?", MessageDialogStyle.AffirmativeAndNegative, settings);
            if (dialogResult == MessageDialogResult.Affirmative) {
                // Deletion sends the school's ID, while entering an exam uses SID. The attention
                // list uses the School command here, and the history list uses SchoolHistory.
                var buffer = MyClientSocket.CreateCommand(UserCommand.School, school.ID);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
        }
        #endregion

        #region 登录历史右击菜单---删除
        private async void miHistoryDeleteSchool_Click(object sender, RoutedEventArgs e) {
            var settings = new MetroDialogSettings {
                AffirmativeButtonText = "确定",
                NegativeButtonText = "取消",
                ColorScheme = MetroDialogOptions.ColorScheme
            };
            var school = (School)tvHistoryList.SelectedValue;
            if (school == null) {
                return;
            }
            var dialogResult = await DialogManager.ShowMessageAsync(this, "系统提示", "确认要删除" + school.SchoolName + "吗?", MessageDialogStyle.AffirmativeAndNegative, settings);
            if (dialogResult == MessageDialogResult.Affirmative) {
                // Same as the attention delete, but on the history command, so it removes the
                // school from the login history list.
                var buffer = MyClientSocket.CreateCommand(UserCommand.SchoolHistory, school.ID);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
        }
        #endregion

        #region 区分左右键事件
        private void tvHistoryList_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // Works the same way as the friend tree: the menu is detached, the clicked item is
            // focused, and the menu is re-attached only for a School node. This handler does not
            // mark the event handled.
            tvHistoryList.ContextMenu = null;
            var treeViewItem =
                TreeViewTools.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem == null) { return; }
            treeViewItem.Focus();
            var item = TreeViewTools.GetItemFromObject(tvHistoryList, tvHistoryList.SelectedValue);
            if (item.Header is School) {
                tvHistoryList.ContextMenu = tvHistoryMenu;
                // The menu is attached closed, and tvHistoryMenu_Opened then checks the selection.
                tvHistoryList.ContextMenu.IsOpen = false;
            }
        }

        private void tvAttention_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            tvAttention.ContextMenu = null;
            var treeViewItem =
                TreeViewTools.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem == null) { return; }
            treeViewItem.Focus();
            // Same steps as for the history tree, but attaching tvAttentionMenu.
            var item = TreeViewTools.GetItemFromObject(tvAttention, tvAttention.SelectedValue);
            if (item.Header is School) {
                tvAttention.ContextMenu = tvAttentionMenu;
                tvAttention.ContextMenu.IsOpen = false;
            }
        }

        //菜单打开
        private void tvAttentionMenu_Opened(object sender, RoutedEventArgs e) {
            // The attention menu opens only when a School is selected.
            if (tvAttention.SelectedValue != null && tvAttention.SelectedValue is School) {
                tvAttentionMenu.IsOpen = true;
            } else {
                tvAttentionMenu.IsOpen = false;
            }
            e.Handled = true;
        }

        //菜单打开
        private void tvHistoryMenu_Opened(object sender, RoutedEventArgs e) {
            // The history menu opens only when a School is selected.
            if (tvHistoryList.SelectedValue != null && tvHistoryList.SelectedValue is School) {
                tvHistoryMenu.IsOpen = true;
            } else {
                tvHistoryMenu.IsOpen = false;
            }
            e.Handled = true;
        }
        #endregion


        //我的关注-从右击菜单中关注
        private void miAttention_Click(object sender, RoutedEventArgs e) {
            // The friend is taken from the selected node's header, which the right-click focus
            // made current.
            var item = TreeViewTools.GetItemFromObject(tvFirendList, tvFirendList.SelectedValue);
            var uf = item.Header as UserFriend;
            var user = uf.ToUser;
            // The follow command carries only the UserID, so the fan group's follow item acts on
            // that ID alone.
            var buffer = MyClientSocket.CreateCommand(UserCommand.NewAttention, user.UserID);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
        }
        #region 显示关注学校
        /// <summary>
        /// 双击显示关注学校当前任务
        /// </summary>
        private void tvAttention_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (tvAttention.SelectedValue is School) {
                var school = (School)tvAttention.SelectedValue;
                // The choice depends on the local task count: above zero it opens the task list,
                // and at zero it enters the exam directly.
                if (DBOperation.GetSchoolTaskCount(school.ID) > 0) {
                    // The registry key is "SchoolTask" whatever the school, so an open task window
                    // for a different school is activated instead of opening this school's tasks.
                    if (PublicFunction.GlobalWindowIsExists("SchoolTask")) {
                        PublicProperty.GlobalWindows["SchoolTask"].Activate();
                        return;
                    }
                    var st = new SchoolTask(school.ID, school.SchoolName);
                    st.Show();
                } else {
                    if (PublicFunction.GlobalWindowIsExists("SchoolMain")) {
                        PublicProperty.GlobalWindows["SchoolMain"].Activate();
                        return;
                    }
                    // This follows the same EnterExam steps as the context menu.
                    var user = OAuthUserInfo.MyUser;
                    user.SID = Convert.ToInt64(school.SID);
                    var buffer = MyClientSocket.CreateCommand(UserCommand.EnterExam, user);
                    MyClientSocket.ws.Send(buffer, 0, buffer.Length);
                }
            }
        }

        /// <summary>
        /// 单击菜单显示关注学校当前任务
        /// </summary>
        private void miShowTask_Click(object sender, RoutedEventArgs e) {
            // Unlike the double-click, this opens the task window without checking the task count.
            var school = (School)tvAttention.SelectedValue;
            if (PublicFunction.GlobalWindowIsExists("SchoolTask")) {
                PublicProperty.GlobalWindows["SchoolTask"].Activate();
                return;
            }
            var st = new SchoolTask(school.ID, school.SchoolName);
            st.Show();
        }
        #endregion

        #region 综合搜索-双击进入考试
        private void tvHistoryList_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // A double-click on a history school enters the exam. On a group header, the null
            // check in miHistoryEnterExam_Click makes it do nothing.
            miHistoryEnterExam_Click(sender, e);
        }
        #endregion

        #region 不允许在文本框中粘贴非数字字符
        private void txtSID_Pasting(object sender, DataObjectPastingEventArgs e) {
            // Only string data is checked. Any other clipboard format is cancelled outright, as is
            // text that PublicFunction.isNumberic rejects.
            if (e.DataObject.GetDataPresent(typeof(String))) {
                var text = (String)e.DataObject.GetData(typeof(String));
                if (!PublicFunction.isNumberic(text)) {
                    e.CancelCommand();
                }
            } else {
                e.CancelCommand();
            }
        }

        private void txtSID_PreviewKeyDown(object sender, KeyEventArgs e) {
            // The empty check comes first, so when the box is empty neither Enter nor the Space
            // handling below takes effect.
            if (string.IsNullOrEmpty(txtSID.Text)) {
                return;
            }
            if (e.Key == Key.Enter) {
                // As with the school menus, an open school console is activated and no second
                // EnterExam is sent.
                if (PublicFunction.GlobalWindowIsExists("SchoolMain")) {
                    PublicProperty.GlobalWindows["SchoolMain"].Activate();
                    return;
                }
                var user = OAuthUserInfo.MyUser;
                // Convert.ToInt64 throws on text that is not a whole number within Int64 range.
                user.SID = Convert.ToInt64(txtSID.Text);
                var buffer = MyClientSocket.CreateCommand(UserCommand.EnterExam, user);
                MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            }
            if (e.Key == Key.Space) {
                // Space is swallowed here in PreviewKeyDown, which stops the box from taking a
                // space.
                e.Handled = true;
            }
        }

        private void txtSID_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Typed input is accepted only when PublicFunction.isNumberic accepts the typed text.
            if (!PublicFunction.isNumberic(e.Text)) {
                e.Handled = true;
            } else {
                e.Handled = false;
            }
        }

        private void txtSID_TextChanged(object sender, TextChangedEventArgs e) {
            var txt = sender as TextBox;
            // The changes are copied into an array so the first change can be read by index.
            var changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);
            // Offset and AddedLength describe the inserted span, for example typing "a" after "12"
            // gives offset 2 and length 1.
            int offset = changes[0].Offset;
            if (changes[0].AddedLength > 0) {
                Double num = 0;
                // The whole resulting text must parse as a Double. In the example above, "12a"
                // fails.
                if (!Double.TryParse(txt.Text, out num)) {
                    // The inserted span is removed, so "12a" becomes "12" with the caret back at
                    // offset 2. If the remaining text parses, the TextChanged raised by this
                    // assignment removes nothing more.
                    txt.Text = txt.Text.Remove(offset, changes[0].AddedLength);
                    txt.Select(offset, 0);
                }
            }
        }
        #endregion


        //考试觉习
        private void btnOption_Click(object sender, RoutedEventArgs e) {
            // The menu is opened explicitly and anchored to the button, because
            // btnOption_Initialized removed the button's own context menu.
            contentMenuMain.PlacementTarget = btnOption;
            contentMenuMain.IsOpen = true;
        }

        //菜单单击
        private void contentMenuMain_Click(object sender, RoutedEventArgs e) {
            // The action is chosen by the clicked item's header text, so renaming a header in XAML
            // stops its case from matching.
            var menuItem = e.OriginalSource as MenuItem;
            var header = (menuItem.Header).ToString();
            switch (header) {
                case "切换账号":
                    // Makes the login window the application's main window before this one closes.
                    // Entering a school closes the login window, so then a new one is opened on a new
                    // connection, and the signed-in one is closed (the server signs that user off).
                    // An open school console is closed first, so that its OutForm goes on the old connection.
                    if (PublicFunction.GlobalWindowIsExists("SchoolMain")) { PublicProperty.GlobalWindows["SchoolMain"].Close(); }
                    if (!PublicFunction.GlobalWindowIsExists("UserLogin")) { MyClientSocket.ws.Close(); }
                    // An existing login window is reused when one is registered. Otherwise a new
                    // one is created.
                    var loginWindow = PublicFunction.GlobalWindowIsExists("UserLogin") ? (UserLogin)PublicProperty.GlobalWindows["UserLogin"] : new UserLogin();
                    Application.Current.MainWindow = loginWindow;
                    loginWindow.Show();
                    Close();
                    break;
                case "关闭考试觉习":
                    // The main window's close signs off, and closing the main window ends the program.
                    Close();
                    break;
            }
        }

        private void btnOption_Initialized(object sender, EventArgs e) {
            // Clearing the button's own context menu stops a right-click from opening a menu, so
            // contentMenuMain opens only through btnOption_Click.
            btnOption.ContextMenu = null;
        }
    }
}
