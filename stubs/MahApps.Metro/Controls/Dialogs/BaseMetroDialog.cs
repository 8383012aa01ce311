// Stand-in for MahApps.Metro (the UI library), written for this project.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// A dialog shown inside a MetroWindow, over its content, by DialogManager.ShowMetroDialogAsync
    /// and taken away by HideMetroDialogAsync: a band across the window with the Title above the
    /// Content (style in Themes/Generic.xaml).
    /// </summary>
    public class BaseMetroDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(null));

        static BaseMetroDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseMetroDialog), new FrameworkPropertyMetadata(typeof(BaseMetroDialog)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
