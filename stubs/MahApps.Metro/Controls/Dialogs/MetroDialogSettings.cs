// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>How a dialog looks and behaves: its button texts, colours and fade in/out.</summary>
    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "OK";
            NegativeButtonText = "Cancel";
            ColorScheme = MetroDialogColorScheme.Theme;
            AnimateShow = true;
            AnimateHide = true;
        }

        public string AffirmativeButtonText { get; set; }

        public string NegativeButtonText { get; set; }

        /// <summary>Carried from window to dialog (callers copy MetroDialogOptions.ColorScheme); the dialogs
        /// of this stand-in are drawn in the window's colours whichever is chosen.</summary>
        public MetroDialogColorScheme ColorScheme { get; set; }

        /// <summary>Whether the dialog fades in when shown.</summary>
        public bool AnimateShow { get; set; }

        /// <summary>Whether the dialog fades out when hidden.</summary>
        public bool AnimateHide { get; set; }
    }
}
