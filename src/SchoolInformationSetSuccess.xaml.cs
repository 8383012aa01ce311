/*
 * Shows a message window whose text is filled in the constructor from the given school's
 * SchoolName; the OK button's click handler only closes it.
 */
using System.Windows;
using MahApps.Metro.Controls;
using TelroNor.Other;

namespace TelroNor
{
    /// <summary>
    /// SchoolInformationSetSuccess.xaml 的交互逻辑: modal notice that the school's settings were
    /// saved.
    /// </summary>
    public partial class SchoolInformationSetSuccess : MetroWindow
    {
        public SchoolInformationSetSuccess(TransCommand.School school)
        {
            InitializeComponent();
            // The embedded logo Bitmap is converted to a WPF image for the window icon, but
            // ShowIconOnTitleBar set to false keeps it off the title bar.
            this.Icon = PublicFunction.BitmapToBitmapImage(Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
            this.txtMsg.Text = "学校“" + school.SchoolName + "”设置成功！";
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
