// Stand-in for MahApps.Metro (the UI library), written for this project.
using System;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>The dialog of ShowProgressAsync: the message, a running bar and, if cancelable, a cancel button.</summary>
    internal class ProgressDialog : BaseMetroDialog
    {
        internal ProgressDialog(string title, string message, bool isCancelable, MetroDialogSettings settings)
        {
            Title = title;
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 10) });
            panel.Children.Add(new MetroProgressBar { IsIndeterminate = true, Height = 6, Margin = new Thickness(0, 0, 0, 10) });
            if (isCancelable)
            {
                var cancel = new Button { Content = settings.NegativeButtonText, MinWidth = 80, Padding = new Thickness(10, 3, 10, 3), HorizontalAlignment = HorizontalAlignment.Right };
                cancel.Click += (s, e) =>
                {
                    if (Canceled != null)
                    {
                        Canceled(this, EventArgs.Empty);
                    }
                };
                panel.Children.Add(cancel);
            }
            Content = panel;
        }

        /// <summary>Raised when the cancel button is pressed.</summary>
        internal event EventHandler Canceled;
    }
}
