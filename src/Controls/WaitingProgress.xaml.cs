/*
 * Shows an animated image while work runs. The constructor fetches a storyboard from the control's
 * resources, the image's Loaded handler starts it, and Stop pauses it and hides the control.
 */
using System.Windows;
using System.Windows.Controls;
using tyTKN2BYZ5sBj56Hwy;

namespace TelroNor.Controls
{
    /// <summary>
    /// WaitingProgress.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingProgress : UserControl
    {
        private System.Windows.Media.Animation.Storyboard story;

        public WaitingProgress()
        {
            InitializeComponent();
            story = this.Resources[q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok(18100)] as System.Windows.Media.Animation.Storyboard;
        }

        private void Image_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Passing true makes the storyboard controllable, which the later Pause call on the
            // same image depends on.
            story.Begin(this.image, true);
        }

        public void Stop()
        {
            // BeginInvoke queues the work on the UI thread and returns without waiting, so Stop
            // can be called from any thread.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                story.Pause(this.image);
                this.Visibility = Visibility.Collapsed;
            }), new object[0]);
        }
    }
}
