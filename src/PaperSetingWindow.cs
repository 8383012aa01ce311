/*
 * Builds a course's paper-settings window in code: a table of course.exam bound by property paths,
 * with a select button docked at the bottom. On Loaded the window registers in
 * PublicProperty.GlobalWindows under its type name and removes itself on Closed; the button uses
 * the same registry to find an open SelectPaper window.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using TelroNor.OAuth;
using TelroNor.Other;
using TelroNor.TeacherExamControl;

namespace TelroNor
{
    /// <summary>
    /// Paper settings of a course: each exam with its paper, time and paper setter; 选择考卷 opens
    /// the paper choice for the course. Registers as "PaperSetingWindow".
    /// </summary>
    public class PaperSetingWindow : MetroWindow
    {
        public PaperSetingWindow(O_Course course)
        {
            Title = "考卷设置-" + course.ClassName;
            Width = 560;
            Height = 360;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button select = new Button { Content = "选择考卷", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2), HorizontalAlignment = HorizontalAlignment.Right };
            select.Click += (s, e) =>
            {
                // SelectPaper opens as a modal dialog only when none is registered; otherwise the
                // existing window is activated, so two are never open at once.
                if (!PublicFunction.GlobalWindowIsExists("SelectPaper"))
                    new SelectPaper(course).ShowDialog();
                else
                    PublicProperty.GlobalWindows["SelectPaper"].Activate();
            };
            DockPanel panel = new DockPanel();
            // The button is docked at the bottom and added first, so the table, added last, fills
            // the remaining space.
            DockPanel.SetDock(select, Dock.Bottom);
            panel.Children.Add(select);
            panel.Children.Add(FlyoutTable.Create(course.exam, "考试", "ExaminationName", "试卷", "Paper.PaperTitle", "时间(秒)", "Paper.ExamTime", "出卷人", "PaperSelectUserID"));
            Content = panel;
            Loaded += (s, e) => PublicProperty.GlobalWindows.Add(GetType().Name, this);
            Closed += (s, e) => PublicProperty.GlobalWindows.Remove(GetType().Name);
        }
    }
}
