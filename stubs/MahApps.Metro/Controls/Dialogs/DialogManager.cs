// Stand-in for MahApps.Metro (the UI library), written for this project.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows dialogs inside a MetroWindow, over its content, which is disabled while any dialog
    /// is up. Settings left null are the window's MetroDialogOptions.
    /// </summary>
    public static class DialogManager
    {
        private static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(200);

        /// <summary>Shows the message with the settings' button texts; completes with the button pressed.</summary>
        public static async Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? window.MetroDialogOptions;
            var dialog = new MessageDialog(title, message, style, settings);
            await window.ShowMetroDialogAsync(dialog, settings);
            MessageDialogResult result = await dialog.WaitForButtonPressAsync();
            await window.HideMetroDialogAsync(dialog, settings);
            return result;
        }

        /// <summary>Shows the message with a running progress bar until the controller closes it.</summary>
        public static async Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            settings = settings ?? window.MetroDialogOptions;
            var dialog = new ProgressDialog(title, message, isCancelable, settings);
            await window.ShowMetroDialogAsync(dialog, settings);
            return new ProgressDialogController(window, dialog, settings);
        }

        /// <summary>Puts the dialog over the window's content; one already shown stays as it is.</summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            settings = settings ?? window.MetroDialogOptions;
            if (!window.AddDialog(dialog))
            {
                return Task.FromResult(true);
            }
            dialog.BeginAnimation(UIElement.OpacityProperty, null);
            if (!settings.AnimateShow)
            {
                return Task.FromResult(true);
            }
            return Fade(dialog, 0, 1);
        }

        /// <summary>Takes the dialog away from the window; one not shown is left alone.</summary>
        public static async Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog, MetroDialogSettings settings = null)
        {
            settings = settings ?? window.MetroDialogOptions;
            if (!window.ContainsDialog(dialog))
            {
                return;
            }
            if (settings.AnimateHide)
            {
                await Fade(dialog, dialog.Opacity, 0);
            }
            window.RemoveDialog(dialog);
            dialog.BeginAnimation(UIElement.OpacityProperty, null);
        }

        /// <summary>Starts the fade and completes when its time is up.</summary>
        private static Task Fade(UIElement element, double from, double to)
        {
            element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(from, to, new Duration(FadeTime)));
            return Task.Delay(FadeTime);
        }
    }
}
