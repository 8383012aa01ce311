/*
 * Shows the current user's activity list in an embedded browser and, as each page finishes
 * loading, injects script chosen by that page's host. For most listed hosts, it hides the tab bar
 * and one element, clicks a button twice and binds a page function to that button. One host gets a
 * single script call, and unlisted hosts get nothing. The window registers itself in
 * PublicProperty.GlobalWindows under its type name on load, and on closing it removes itself and
 * disposes the browser.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TelroNor.OAuth;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>
    /// ShareWindow.xaml 的交互逻辑
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "<挂起>")]
    public partial class ShareWindow : MahApps.Metro.Controls.MetroWindow
    {

        public ShareWindow()
        {
            InitializeComponent();
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            // The random r parameter makes the start URL differ each time a window is opened.
            browser.StartUrl = PublicProperty.WelvidexMainHome + "/Pages/SportList.aspx?UID=" +
                OAuthUserInfo.MyUser.UserID + "&r=" + new Random().Next();
            this.Loaded += ShareWindow_Loaded;
            this.Closing += ShareWindow_Closing;
            browser.LoadEnd += browser_LoadEnd;
            browser.LoadStart += browser_LoadStart;


        }


        void ShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
        }

        void ShareWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
            browser.Dispose();
        }



        void browser_LoadStart(object sender, Xilium.CefGlue.WPF.LoadStartEventArgs e)
        {
        }

        /// <summary>
        /// The host is taken from the URL of the frame that finished loading, but every script runs
        /// in the main frame.
        /// </summary>
        void browser_LoadEnd(object sender, Xilium.CefGlue.WPF.LoadEndEventArgs e)
        {
            Uri uri = new Uri(e.Frame.Url);
            string id = "";
            string jsfuncname = "";

            // Each listed host sets id to "elementToHide,buttonToClick" and names a page function.
            // Any host not listed leaves both strings empty.
            switch (uri.Host)
            {
                case "signup-a.example":
                    id = "divActSR,btnSignUp";
                    jsfuncname = "ShowSignUpDialog";
                    break;
                case "signup-b.example":
                    // This host gets a single call and leaves id empty, so the block below is
                    // skipped for it.
                    browser.Browser.GetMainFrame().ExecuteJavaScript("scriptSportItSetEasy()", null, 0);
                    break;
                case "signup-c.example":
                    id = "divBtnReg,btnEnroll";
                    jsfuncname = "GoSignUpInfo";
                    break;
                case "signup-d.example":
                    id = "divSignup,btnSignup";
                    jsfuncname = "ClickToSignup";
                    break;
                case "signup-e.example":
                    id = "sign_shares_btn_isSigned,ty_sign_btn_signNow";         
                    jsfuncname = "signNow";
                    break;
                case "signup-f.example":
                    //文字
                    id = "tyAll_sign_weiXiangXiangQing,ty_sign_tiJiao";
                    jsfuncname = "GoSignUpDetail";
                    break;
            }
            //判断是否需要ID和方法名
            if (!string.IsNullOrWhiteSpace(id) && !string.IsNullOrWhiteSpace(jsfuncname))
            {
                // For example, "divSignup,btnSignup" hides divSignup, clicks btnSignup and binds
                // ClickToSignup to it.
                string[] idarr = id.Split(new char[1] { ',' });
                String filter_content = "$('.rui-nav_Tabbar').hide();$('#" + idarr[0] + "').hide();";
                browser.Browser.GetMainFrame().ExecuteJavaScript(filter_content, null, 0);

                // The button is clicked at once and again 600 milliseconds later.
                string click_content = "$('#" + idarr[1] + "').click();" +
                    "setTimeout(function(){$('#" + idarr[1] + "').click();},600);";
                browser.Browser.GetMainFrame().ExecuteJavaScript(click_content, null, 0);


                if (idarr.Length > 1)
                {
                    // The page function, named without quotes, is bound to the button's click.
                    string bindScript = "$('#"+idarr[1]+"')." + "bind('click'," +
                    jsfuncname + ");";
                    browser.Browser.GetMainFrame().ExecuteJavaScript(bindScript, null, 0);
                }
                
            }
        }


  

    }
}
