// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>The button that closed a message dialog.</summary>
    public enum MessageDialogResult
    {
        Affirmative,
        Negative
    }
}
