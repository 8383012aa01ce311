/*
 * Static, process-wide state: a pipe server, a prompt list, window registries keyed by string, and
 * paths and URLs built from the startup folder. Each URL getter rereads config.xml through
 * GetAppConfig, so an edit to the file shows up on the next read. ConfigDBHelper is built while
 * the type initializes, so its database path is fixed the first time any member is touched, and
 * test AppDomain data must be set before then. UserDataPathConfig and UserID read
 * OAuthUserInfo.MyUser, so they are only usable after a user is set there.
 */
using Newtonsoft.Json.Linq;
using TelroNor.BrowserCommon.Pipe;
using TelroNor.Model;
using TelroNor.OAuth;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Xml;

namespace TelroNor.Other
{
    public class PublicProperty
    {
        /// <summary>
        /// Built during type initialization, so the first access to any PublicProperty member
        /// constructs it.
        /// </summary>
        public static TelroNor.BrowserCommon.Pipe.PipeServer PS = new PipeServer();

        public static ListPrompt prompt = new ListPrompt();

        /// <summary>
        /// The public setters below replace these dictionaries outright, so code still holding the
        /// old instance does not see entries added to the new one.
        /// </summary>
        static Dictionary<string, Window> _userChatWindows = new Dictionary<string, Window>();
        static Dictionary<string, Window> globalWindows = new Dictionary<string, Window>();//存放全局窗口
        static Dictionary<string, Window> userInfoWindows = new Dictionary<string, Window>();//存放用户窗口

        /// <summary>
        /// 群聊窗口，按GroupID
        /// </summary>
        public static Dictionary<string, SchoolMain> AtGroupchat = new Dictionary<string, SchoolMain>();

        /// <summary>
        /// 好友列表上的标记，按UserID
        /// </summary>
        public static Dictionary<string, UIElement> UserPoints = new Dictionary<string, UIElement>();
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public PublicProperty()
        {
        }
        #endregion

        /// <summary>
        /// 获取config.xml中Server节点的参数
        /// </summary>
        /// <param name="appKey"></param>
        /// <returns></returns>
        public static string GetAppConfig(string appKey)
        {
            // The file is loaded and parsed on every call, with no caching; a missing config.xml
            // throws instead of returning empty.
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(WelvidexStartupPath + "\\config.xml");
            XmlNode xNode;
            XmlElement xElem1;
            // If the root element is not Config, xNode is null and the next line throws.
            xNode = xDoc.SelectSingleNode("Config");
            // The leading "//" searches the whole document, not just under Config, and returns the
            // first match in document order. The key is spliced into the XPath, so it must not
            // contain a single quote.
            xElem1 = (XmlElement)xNode.SelectSingleNode("//Server[@key='" + appKey + "']");
            if (null != xElem1)
            {
                // A matching Server element without a value attribute throws here; a key that
                // matches no element gives string.Empty.
                return xElem1.Attributes["value"].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// 登录更新url
        /// </summary>
        public static string UpdateURL
        {
            get { return GetAppConfig("UpdateURL"); }
            // The setter is empty, so assignments are ignored and the value always comes from
            // config.xml.
            set
            {
            }
        }

        /// <summary>
        /// 获取Token的URL
        /// </summary>
        public static string TokenURL
        {
            get { return GetAppConfig("TokenURL"); }
            set
            {
            }
        }

        /// <summary>
        /// 获取API的URL
        /// </summary>
        public static string Api_URL
        {
            get { return GetAppConfig("Api_URL"); }
            set
            {
            }
        }

        /// <summary>
        /// 获取图片的URL
        /// </summary>
        public static string Image_URL
        {
            get { return GetAppConfig("Image_URL"); }
            set
            {
            }
        }
        /// <summary>
        /// 头像图片的URL
        /// </summary>
        public static string SystemImageUriPath
        {
            // Gives the same configured value as Image_URL.
            get { return Image_URL; }
        }
        /// <summary>
        /// 获取用户注册的URL
        /// </summary>
        public static string UserRegister
        {
            get { return GetAppConfig("UserRegister"); }
            set
            {
            }
        }
        /// <summary>
        /// 获取找回密码的URL
        /// </summary>
        public static string GetPassword
        {
            get { return GetAppConfig("GetPassword"); }
            set
            {
            }
        }
        /// <summary>
        /// 获取QianjiMainHome的URL
        /// </summary>
        public static string WelvidexMainHome
        {
            get { return GetAppConfig("WelvidexMainHome"); }
            set
            {
            }
        }
        /// <summary>
        /// 获取报名的URL
        /// </summary>
        public static string ApplySchool
        {
            // If WelvidexMainHome is unset, this returns just "/signup/signup".
            get { return GetAppConfig("WelvidexMainHome") + "/signup/signup"; }
            set
            {
            }
        }
        /// <summary>
        /// 获取程序启动路径
        /// </summary>
        public static string WelvidexStartupPath
        {
            get
            {
                // This is the directory of the running executable, which can differ from the
                // working directory. Tests point it at a folder of their own through the
                // AppDomain's data under this name.
                return (AppDomain.CurrentDomain.GetData("WelvidexStartupPath") as string) ?? Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }
        /// <summary>
        /// 获取SQLite配置数据库的路径
        /// </summary>
        public static string WelvidexDataPathConfig
        {
            // The config database sits directly in the startup folder, and GetDBPath receives the
            // joined path.
            get { return PublicFunction.GetDBPath(WelvidexStartupPath + "\\config.db"); }
        }
        /// <summary>
        /// 获取SQLite用户数据库的路径
        /// </summary>
        public static string UserDataPathConfig
        {
            // For UserID "42" this passes <startup>\data\42_user.db to GetDBPath, so the path
            // follows whichever user is current when it is read.
            get { return PublicFunction.GetDBPath(WelvidexStartupPath + "\\data\\" + UserID + "_user.db"); }
        }
        /// <summary>
        /// 获取用户ID
        /// </summary>
        public static string UserID
        {
            get { return OAuthUserInfo.MyUser.UserID; }
        }

        /// <summary>
        /// SQLite配置库
        /// </summary>
        public static SQLiteHelper ConfigDBHelper = new SQLiteHelper(PublicProperty.WelvidexDataPathConfig);

        /// <summary>
        /// 存放当前用户窗口实例
        /// </summary>
        public static Dictionary<string, Window> UserChatWindows
        {
            get
            {
                return _userChatWindows;
            }
            // Replacing the dictionary drops every window registered in the old one from this
            // lookup.
            set
            {
                _userChatWindows = value;
            }
        }
        /// <summary>
        /// 全局窗口容器 
        /// </summary>
        public static Dictionary<string, Window> GlobalWindows
        {
            get
            {
                return globalWindows;
            }
            set
            {
                globalWindows = value;
            }
        }
        /// <summary>
        /// 用户信息窗口容器
        /// </summary>
        public static Dictionary<string, Window> UserInfoWindows
        {
            get
            {
                return userInfoWindows;
            }
            set
            {
                userInfoWindows = value;
            }
        }
    }
}
