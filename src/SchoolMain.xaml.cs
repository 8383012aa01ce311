/*
 * A WPF window for a school chat view that binds its controls to shared user, school and font
 * objects when it loads and talks to the server through byte commands sent on a shared socket.
 * Loading registers the window in a global table under its type name, and closing sends an exit
 * command and removes that entry. Double-clicking a class or exam in the tree asks the server for
 * its members when the current user is not already among them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Linq;
using System.Threading;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Reflection;
using MahApps.Metro.Controls;
using TransCommand;
using TelroNor.Model;
using TelroNor.Net;
using TelroNor.OAuth;
using TelroNor.Public;
using TelroNor.ChatRichTextBox;
using TelroNor.Other;
using System.Threading.Tasks;
using TelroNor.BrowserCommon.MemoryShare;
using TelroNor.Controls;
using ClientEngine.Simple;
using System.Data.SQLite;

namespace TelroNor
{
    /// <summary>
    /// Interaction logic for SchoolMain.xaml
    /// </summary>
    public partial class SchoolMain : MetroWindow
    {
        SchoolChatVM ViewMode;
        public SchoolMain()
        {
            ViewMode = new SchoolChatVM();
            InitializeComponent();
            this.Closed += SchoolMain_Closed;
            // The send grid gets the view model directly, so it keeps it after the load handler
            // sets the window's own DataContext to the current school.
            gridSend.DataContext = ViewMode;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The key is the type name, and the Closed handler removes the same key, so the entry
            // lasts as long as the window does.
            PublicProperty.GlobalWindows.Add(this.GetType().Name, this);
            this.InitFontName();
            BD_FontSetting.DataContext = AppCommon.SchoolFont;
            btnSend.DataContext = AppCommon.SchoolQuick;
            UserSchoolList list = new UserSchoolList { GroupName = "", SchoolList = OAuthUserInfo.SchoolAttentionList };
            BtnFollow.DataContext = list;
            this.DataContext = OAuthUserInfo.CurrentSchool;
            spPaperTitle.DataContext = OAuthUserInfo.MyUser;
            BtnReady.DataContext = OAuthUserInfo.MyUser;
            // The attach info is deserialized, changed and serialized back, so SchoolID is the
            // only IDS member whose value changes here.
            IDS ids = JsonConvert.DeserializeObject<IDS>(PublicProperty.PS.Md . AttachInfo);
            ids.SchoolID = OAuthUserInfo . CurrentSchool.ID;
            PublicProperty.PS.Md.AttachInfo = JsonConvert.SerializeObject(ids);
            // The handler is attached only after InitFontName has already set the initial color
            // index, so that first selection does not overwrite the saved font color.
            cbx_FontColor.SelectionChanged += cbx_FontColor_SelectionChanged;
            FillMoreMenu();
            Main_Permi();
            Kcgl_Permi();
        }

        private void SchoolMain_Closed(object sender, EventArgs e)
        {
            // Tells the server this user has left the form before the window is unregistered.
            byte[] command = MyClientSocket.CreateCommand(UserCommand.OutForm, OAuthUserInfo.MyUser);
            MyClientSocket.ws.Send(command, 0, command.Length);
            PublicProperty.GlobalWindows.Remove(this.GetType().Name);
        }

        public async void KillUserDialog()
        {
            string headPic = OAuthUserInfo.MyUser.IMG;
            // Only ".jpg" is swapped for ".gif"; a name without ".jpg" is used unchanged.
            headPic = headPic.Replace(".jpg", ".gif");
            Image image = new Image
            {
                Width = 80,
                Height = 80,
                Source = new BitmapImage(new Uri(PublicProperty.SystemImageUriPath + headPic))
            };
            UserExperienceAnimationWindow w = new UserExperienceAnimationWindow(image);
            w.Owner = this;
            w.Show();
            // The 4-second wait runs on a pool thread, so the UI stays responsive while the
            // animation window is shown, and it is closed afterwards.
            await Task.Factory.StartNew(() => Thread.Sleep(4000));
            w.Close();
        }

        private void cbx_FontColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Media.Color color = (cbx_FontColor.SelectedItem as ChatColors).ColorBrush;
            // Color.ToString gives the "#AARRGGBB" form, for example Colors.Red becomes
            // "#FFFF0000".
            AppCommon.SchoolFont.FontColor = color.ToString();
        }

        //初始化字体
        private void InitFontName()
        {
            //初始化字体
            cbx_FontFamily.ItemsSource = System.Drawing.FontFamily.Families;
            //初始化字号
            for (int i = 8; i < 40; i++)
            {
                // Fills the sizes 8 through 39, because the upper bound 40 is excluded.
                cbx_FontSize.Items.Add(i);
            }
            //初始化颜色

            var colors = typeof(System.Windows.Media.Colors).GetMembers().Where(m => m.MemberType == MemberTypes.Property).Select(m => m.Name);
            // Each property name reflected from Colors is parsed back by ColorConverter, which
            // pairs every name with its Color value.
            var datas = colors.Select(p => new { ColorName = p, ColorBrush = (Color)ColorConverter.ConvertFromString(p) });
            var colorentities = datas.Select(p => new ChatColors { ColorBrush = p.ColorBrush, Name = p.ColorName });
            cbx_FontColor.ItemsSource = colorentities;

            // This picks the entry by its position in the reflected list, so the color it selects
            // depends on that order.
            cbx_FontColor.SelectedIndex = 7;
        }

        private void tvSchool_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.tvSchool.SelectedValue != null)
            {
                if (
                     tvSchool.SelectedValue is TreeViewItem
                     &&
                     ((TreeViewItem)tvSchool.SelectedValue).Header is O_School)
                { //加载这个班
                    O_School school = ((TreeViewItem)tvSchool.SelectedValue).Header as O_School;
                    // SingleOrDefault returns null when the user is absent, and throws if the same
                    // member ID appears more than once.
                    var user = school.users.Where(c => c.MemberID == OAuthUserInfo.MyUser.MemberID).SingleOrDefault();
                    if (user == null)
                    {
                        // For a class, the current user is sent as the payload, while the exam
                        // branch sends the exam's SSID.
                        byte[] command = MyClientSocket.CreateCommand(UserCommand.QueryUserBySchool, OAuthUserInfo.MyUser);
                        MyClientSocket.ws.Send(command, 0, command.Length);
                    }
                }
                else if (tvSchool.SelectedValue is O_Examination)
                {
                    O_Examination exam = tvSchool.SelectedValue as O_Examination;
                    // A null user list means the exam's members have not been loaded yet, so the
                    // query is sent either way.
                    if (exam.user != null)
                    {
                        var user = exam.user.Where(c => c.MemberID == OAuthUserInfo.MyUser.MemberID).SingleOrDefault();
                        if (user == null)
                        {
                            byte[] command = MyClientSocket.CreateCommand(UserCommand.QueryUserByExamination, exam.SSID);
                            MyClientSocket.ws.Send(command, 0, command.Length);
                        }
                    }
                    else
                    {
                        byte[] command = MyClientSocket.CreateCommand(UserCommand.QueryUserByExamination, exam.SSID);
                        MyClientSocket.ws.Send(command, 0, command.Length);
                    }

                }
            }
            TreeViewTools.ExpandObject(tvSchool, tvSchool.SelectedValue);
            // Marking the event handled stops the double-click from routing further after the tree
            // item has been expanded.
            e.Handled = true;
        }
    }
}
