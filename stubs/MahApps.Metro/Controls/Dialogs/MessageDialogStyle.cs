// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>Which buttons a message dialog offers.</summary>
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }
}
