using System.Windows;

namespace TelroNor
{
    /// <summary>
    /// The program: its first window is UserLogin (StartupUri), and it ends when the main window closes.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }
    }
}
