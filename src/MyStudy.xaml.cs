/*
 * Hosts a browser window on a server exam-content page. Before the page loads, it writes the
 * current user's ID into the shared attach info. While the window is open it is held in the global
 * window registry under its type name, and closing it removes that entry and disposes the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using TelroNor.OAuth;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;
using TelroNor.Other;
using TelroNor.BrowserCommon;
using TelroNor.BrowserCommon.MemoryShare;
using Newtonsoft.Json;

namespace TelroNor
{
    /// <summary>
    /// MyStudy.xaml 的交互逻辑
    /// </summary>
    public partial class MyStudy : MahApps.Metro.Controls.MetroWindow
    {
        public MyStudy(String Action)
        {
            InitializeComponent();
            Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            ShowIconOnTitleBar = false;
            // The attach info is held as a JSON string, so it is parsed into IDS, has ToUserID
            // set, and is serialized back in place, which leaves the current user as ToUserID for
            // anything that reads it later.
            IDS ids = JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md.AttachInfo);
            ids.ToUserID = OAuthUserInfo.MyUser.UserID;
            PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(ids);
            // Action is appended with no separator, so the caller supplies it; for example,
            // "?id=5" yields ".../_Content?id=5".
            this.browser.StartUrl = PublicProperty.WelvidexMainHome + "/api/ExamPlateform/_Content" + Action;
        }

        /// <summary>
        /// 当窗口关闭时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // The key is the type name, "MyStudy", the same key added in MetroWindow_Loaded.
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
            this.browser.Dispose();
        }
        /// <summary>
        /// 当窗口载入时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
        }
    }
}
