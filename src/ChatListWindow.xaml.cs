using System;
using System.Windows;
using MahApps.Metro.Controls;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>
    /// ChatListWindow.xaml 的交互逻辑: the chat list the message handlers fill; registered in
    /// PublicProperty.GlobalWindows as "ChatListWindow" while it is open.
    /// </summary>
    public partial class ChatListWindow : MetroWindow
    {
        /// <summary>
        /// 已更新的学校数 and 学校总数: when the first reaches the second, the school IP is sent.
        /// </summary>
        public int schoolUpdatedCount = 0;
        public int schoolCount = 0;

        public ChatListWindow()
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            this.Loaded += ChatListWindow_Loaded;
            this.Closed += ChatListWindow_Closed;
        }

        private void ChatListWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
        }

        private void ChatListWindow_Closed(object sender, EventArgs e)
        {
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }
    }
}
