using System;
using System.Linq;
using System.Windows;
using MahApps.Metro.Controls;
using TelroNor.OAuth;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>
    /// UserInfo.xaml 的交互逻辑: shows the profile of a friend, or with a null id the user's own;
    /// registered in PublicProperty.UserInfoWindows under that user's ID while it is open.
    /// </summary>
    public partial class UserInfo : MetroWindow
    {
        string userId;

        public UserInfo(string userId)
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            // A dictionary key cannot be null, so the own profile is kept under the own ID.
            this.userId = userId ?? OAuthUserInfo.MyUser.UserID;
            if (userId == null)
                this.DataContext = OAuthUserInfo.MyUser;
            else
                // 查看资料 is offered on the whole friend tree: friends, followed users and fans.
                this.DataContext = OAuthUserInfo.lFirend.Concat(OAuthUserInfo.lAttention).Concat(OAuthUserInfo.lFans)
                    .Where(p => p.ToUser.UserID == userId).FirstOrDefault().ToUser;
            this.Loaded += UserInfo_Loaded;
            this.Closed += UserInfo_Closed;
        }

        private void UserInfo_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.UserInfoWindows.Add(userId, this);
        }

        private void UserInfo_Closed(object sender, EventArgs e)
        {
            PublicProperty.UserInfoWindows.Remove(userId);
        }
    }
}
