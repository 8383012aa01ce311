// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro.Controls
{
    /// <summary>The window edge a Flyout is docked to.</summary>
    public enum Position
    {
        Left,
        Right
    }
}
