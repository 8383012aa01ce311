/*
 * Login window. The constructor prepares the shared client socket. On load, the window registers
 * itself, binds saved accounts and closes if an update is reported. Login sends a LOGIN command
 * built from the typed or selected account and either an encrypted or an already-encoded password,
 * and records the sent credentials in OAuthFunc. Choosing a saved account fills the form and can
 * log in at once. The two RefreshUserLogin overloads show a server message and reload the saved
 * accounts.
 */
using System.Windows;
using System;
using System.Diagnostics;
using MahApps.Metro.Controls;
using TelroNor.OAuth;
using TelroNor.Net;
using TelroNor.Other;
using System.Windows.Controls;
using System.Windows.Navigation;
using TransCommand;
using System.Net.Http;
using Newtonsoft.Json;
using Qianji_Update;
using System.Reflection;
using System.Collections.Generic;
using WebSocket4Net;

namespace TelroNor
{
    public partial class UserLogin : MetroWindow
    {
        public UserLogin()
        {
            InitializeComponent();

            // The socket must exist before BtnLogin_Click sends through MyClientSocket.ws.
            MyClientSocket.InitSocket();

            this.BtnLogin.Click += this.BtnLogin_Click;
            this.Loaded += UserLogin_Loaded;
            this.Closing += UserLogin_Closing;
            this.Closed += UserLogin_Closed;

            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.linkRegister.NavigateUri = new Uri(PublicProperty.UserRegister);
            this.linkGetPassword.NavigateUri = new Uri(PublicProperty.GetPassword);
        }

        private void UserLogin_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 窗体关闭从List中移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserLogin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Registration is removed on Closing; the Closed handler does nothing.
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        /// <summary>
        /// 窗体加载后检查更新以及绑定本地登录数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void UserLogin_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);

            List<LoalUserInfo> listUsers = DBOperation.GetUsers();
            txtUserName.ItemsSource = listUsers;


            //检查更新
            string upURL = await NetPublicFuncation.CheckUpdate(PublicProperty.UpdateURL, Assembly.GetExecutingAssembly().GetName().Version.ToString());

            if (!string.IsNullOrWhiteSpace(upURL))
            {
                MessageBoxEx updateNotice = new MessageBoxEx();
                updateNotice.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                updateNotice.Title = "错误";
                updateNotice.txtMessage.Text = "程序已更新！";
                // Only an absolute http or https address is handed to the shell, and only if the
                // dialog is confirmed.
                if ((bool)updateNotice.ShowDialog())
                {
                    Uri updateUri;
                    if (Uri.TryCreate(upURL.Trim(), UriKind.Absolute, out updateUri)
                        && (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(new ProcessStartInfo(updateUri.AbsoluteUri));
                    }
                }

                // The window closes whenever an update is reported, whether or not the dialog was
                // confirmed.
                this.Close();
            }
            e.Handled = true;
        }

        private void linkGetPassword_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void linkRegister_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {

            string account = string.Empty;

            // An empty text box falls back to the selected saved account; with no selection, focus
            // returns to the box and nothing is sent.
            if (txtUserName.Text.Length == 0)
            {
                if (txtUserName.SelectedValue == null)
                {
                    txtUserName.Focus();
                    return;
                }
                account = (txtUserName.SelectedValue as LoalUserInfo).Account;
            }
            else
            {
                account = txtUserName.Text;
            }


            if (txtPassword.Password.Length == 0)
            {
                txtPassword.Focus();
                return;
            }

            this.LabErrorInfo.Text = string.Empty;

            // 登录时的一些UI清零准备
            this.BtnLogin.IsEnabled = false;
            this.IsIndeterminatePB.Visibility = Visibility.Visible;

            Encrypt encrypt = new Encrypt();

            User user = new User();
            user.UserName = account;

            string newPass = string.Empty;

            // A password containing the PWD_CHANGED marker is taken as already encoded and only
            // has the marker stripped, so PWD_CHANGEDabc is sent as abc. Any other password is
            // encrypted first.
            if (txtPassword.Password.IndexOf("PWD_CHANGED") < 0)
            {
                newPass = encrypt.GetEncryptPassword(txtPassword.Password);
            }
            else
            {
                newPass = txtPassword.Password.Replace("PWD_CHANGED", "");
            }

            user.UserPassword = newPass;

             user.OS = System.Environment.OSVersion.Version.ToString();

            

            byte[] buffer = MyClientSocket.CreateCommand<User>(UserCommand.LOGIN, user);
            MyClientSocket.ws.Send(buffer, 0, buffer.Length);
            // The stored password is the encoded value that was sent, not the typed text.
            OAuthFunc.UserName = user.UserName;
            OAuthFunc.Password = user.UserPassword;

            e.Handled = true;
        }

        /// <summary>
        /// 注册成功后刷新登录窗口: shows the server's notice and reloads the saved accounts.
        /// </summary>
        public void RefreshUserLogin(byte[] ObjData)
        {
            // The decoded MessageInfoList value is used as a key into ReturnMessageInfoList.dic to
            // get the text shown.
            this.LabErrorInfo.Text = ReturnMessageInfoList.dic[NetPublicFuncation.Proto_BytesToObject<MessageInfoList>(ObjData)];
            txtUserName.ItemsSource = DBOperation.GetUsers();
        }

        /// <summary>
        /// 重新取回用户信息后刷新登录窗口: shows the reply's message and reloads the saved accounts.
        /// </summary>
        public void RefreshUserLogin(string json, WebSocket ws)
        {
            // The ws argument is not used; only the JSON message is read.
            this.LabErrorInfo.Text = JsonConvert.DeserializeObject<ShowMessage>(json).Message;
            txtUserName.ItemsSource = DBOperation.GetUsers();
        }

        private void txtUserName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                LoalUserInfo luInfo = e.AddedItems[0] as LoalUserInfo;

                if (luInfo != null)
                {
                    // Binding the form to the chosen account and copying its flags and stored
                    // password prepare a login without retyping.
                    this.DataContext = luInfo;
                    this.ckbIsRemember.IsChecked = luInfo.IsRemember;
                    this.ckbIsAutoLogin.IsChecked = luInfo.IsAutoLogin;
                    txtPassword.Password = luInfo.AccountPassword;

                    // Auto login needs both flags; it calls the click handler directly, which then
                    // reads the selection and password just set.
                    if(luInfo.IsRemember && luInfo.IsAutoLogin)
                    {
                        BtnLogin_Click(sender, e);
                    }
                }
            }

        }
    }
}
