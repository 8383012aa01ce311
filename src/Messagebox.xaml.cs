/*
 * A confirmation dialog window. Its constructor sets the window icon from the embedded logo but
 * hides it on the title bar. Each button sets DialogResult to true or false and closes, so a
 * ShowDialog caller can read the user's choice.
 */
using MahApps.Metro.Controls;
using TelroNor.Other;
using TelroNor.Properties;
using System.Windows;
using System.Windows.Controls;

namespace TelroNor
{
    /// <summary>
    /// MessageBoxEx.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxEx : MetroWindow
    {
        public MessageBoxEx()
        {
            InitializeComponent();
            this.Icon = TelroNor.Other.PublicFunction.BitmapToBitmapImage(TelroNor.Properties.Resources.logo_48);
            this.ShowIconOnTitleBar = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {         
            // WPF allows DialogResult to be set only on a window opened with ShowDialog and throws
            // otherwise.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {         
            this.DialogResult = false;
            this.Close();
        }
    }
}
