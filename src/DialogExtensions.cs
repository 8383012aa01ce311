using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;
using TelroNor.TeacherExamControl;

namespace TelroNor
{
    /// <summary>
    /// The console's own dialog helpers on top of the MetroWindow dialogs.
    /// </summary>
    public static class MetroWindowDialogExtensions
    {
        /// <summary>A progress dialog with a waiting caption; close it through the controller.</summary>
        public static Task<ProgressDialogController> ShowLoadingAsync(this MetroWindow window, string message)
        {
            return window.ShowProgressAsync("请稍候", message);
        }

        /// <summary>
        /// Shows the ban dialog with the settings the caller adjusts (button texts) and completes
        /// with true when it is confirmed.
        /// </summary>
        public static async Task<bool> ShowDialogAsync(this MetroWindow window, BanMessage dialog, Action<MetroDialogSettings> configure)
        {
            MetroDialogSettings settings = new MetroDialogSettings { ColorScheme = window.MetroDialogOptions.ColorScheme };
            configure(settings);
            dialog.AffirmativeButton.Content = settings.AffirmativeButtonText;
            dialog.NegativeButton.Content = settings.NegativeButtonText;
            await window.ShowMetroDialogAsync(dialog, settings);
            bool confirmed = await dialog.Result;
            await window.HideMetroDialogAsync(dialog, settings);
            return confirmed;
        }
    }
}
