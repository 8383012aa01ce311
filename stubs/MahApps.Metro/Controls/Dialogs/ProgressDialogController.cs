// Stand-in for MahApps.Metro (the UI library), written for this project.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>Handle to a dialog opened by ShowProgressAsync; CloseAsync takes it away.</summary>
    public class ProgressDialogController
    {
        private readonly MetroWindow window;
        private readonly ProgressDialog dialog;
        private readonly MetroDialogSettings settings;

        internal ProgressDialogController(MetroWindow window, ProgressDialog dialog, MetroDialogSettings settings)
        {
            this.window = window;
            this.dialog = dialog;
            this.settings = settings;
            // Cancel closes the dialog; a later CloseAsync then finds it gone and does nothing.
            dialog.Canceled += async (s, e) => await CloseAsync();
        }

        public Task CloseAsync()
        {
            return window.HideMetroDialogAsync(dialog, settings);
        }
    }
}
