// Stand-in for MahApps.Metro (the UI library), written for this project.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>A ProgressBar drawn with the system's ProgressBar style.</summary>
    public class MetroProgressBar : ProgressBar
    {
        static MetroProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroProgressBar), new FrameworkPropertyMetadata(typeof(ProgressBar)));
        }
    }
}
