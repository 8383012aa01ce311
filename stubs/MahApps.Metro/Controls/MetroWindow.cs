// Stand-in for MahApps.Metro (the UI library), written for this project.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A Window that draws its own title bar (see Themes/Generic.xaml): icon, title, the left
    /// WindowCommands, the RightWindowCommands and the caption buttons. Below the title bar the
    /// content is shown with the Flyouts over it, and dialogs are shown over both.
    /// </summary>
    [TemplatePart(Name = PART_ContentArea, Type = typeof(UIElement))]
    [TemplatePart(Name = PART_MetroDialogContainer, Type = typeof(Grid))]
    public class MetroWindow : Window
    {
        private const string PART_ContentArea = "PART_ContentArea";
        private const string PART_MetroDialogContainer = "PART_MetroDialogContainer";

        public static readonly DependencyProperty ShowIconOnTitleBarProperty =
            DependencyProperty.Register("ShowIconOnTitleBar", typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty WindowCommandsProperty =
            DependencyProperty.Register("WindowCommands", typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty RightWindowCommandsProperty =
            DependencyProperty.Register("RightWindowCommands", typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register("Flyouts", typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null));

        private UIElement contentArea;
        private Grid dialogContainer;

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public MetroWindow()
        {
            MetroDialogOptions = new MetroDialogSettings();
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(this)));
        }

        /// <summary>Whether the window icon is drawn at the left of the title bar.</summary>
        public bool ShowIconOnTitleBar
        {
            get { return (bool)GetValue(ShowIconOnTitleBarProperty); }
            set { SetValue(ShowIconOnTitleBarProperty, value); }
        }

        /// <summary>Commands shown at the left of the title bar, after the title.</summary>
        public WindowCommands WindowCommands
        {
            get { return (WindowCommands)GetValue(WindowCommandsProperty); }
            set { SetValue(WindowCommandsProperty, value); }
        }

        /// <summary>Commands shown at the right of the title bar, before the caption buttons.</summary>
        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        /// <summary>The flyouts laid over the window content.</summary>
        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        /// <summary>The settings this window's dialogs start from; never null.</summary>
        public MetroDialogSettings MetroDialogOptions { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            contentArea = GetTemplateChild(PART_ContentArea) as UIElement;
            dialogContainer = GetTemplateChild(PART_MetroDialogContainer) as Grid;
        }

        /// <summary>Puts the dialog over the content; the content is disabled while a dialog is shown.</summary>
        internal bool AddDialog(BaseMetroDialog dialog)
        {
            Grid container = GetDialogContainer();
            if (container.Children.Contains(dialog))
            {
                return false;
            }
            container.Children.Add(dialog);
            container.Visibility = Visibility.Visible;
            if (contentArea != null)
            {
                contentArea.IsEnabled = false;
            }
            return true;
        }

        internal bool ContainsDialog(BaseMetroDialog dialog)
        {
            return dialogContainer != null && dialogContainer.Children.Contains(dialog);
        }

        /// <summary>Takes the dialog away; with no dialog left the content is enabled again.</summary>
        internal void RemoveDialog(BaseMetroDialog dialog)
        {
            if (dialogContainer == null)
            {
                return;
            }
            dialogContainer.Children.Remove(dialog);
            if (dialogContainer.Children.Count == 0)
            {
                dialogContainer.Visibility = Visibility.Collapsed;
                if (contentArea != null)
                {
                    contentArea.IsEnabled = true;
                }
            }
        }

        private Grid GetDialogContainer()
        {
            if (dialogContainer == null)
            {
                ApplyTemplate();
            }
            if (dialogContainer == null)
            {
                throw new InvalidOperationException("The window's template has no " + PART_MetroDialogContainer + ".");
            }
            return dialogContainer;
        }
    }
}
