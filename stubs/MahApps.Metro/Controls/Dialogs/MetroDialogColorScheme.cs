// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MetroDialogColorScheme
    {
        Theme
    }
}
