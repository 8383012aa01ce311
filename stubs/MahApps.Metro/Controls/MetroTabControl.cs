// Stand-in for MahApps.Metro (the UI library), written for this project.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>A TabControl drawn with the system's TabControl style.</summary>
    public class MetroTabControl : TabControl
    {
        static MetroTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroTabControl), new FrameworkPropertyMetadata(typeof(TabControl)));
        }
    }
}
