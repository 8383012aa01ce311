using System.Windows;
using System.Windows.Controls;

namespace ClientEngine.Simple
{
    /// <summary>
    /// A small borderless window that shows one picture (the animated head picture) over its
    /// owner until it is closed.
    /// </summary>
    public class UserExperienceAnimationWindow : Window
    {
        public UserExperienceAnimationWindow(Image image)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            Content = image;
        }
    }
}
