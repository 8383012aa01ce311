/*
 * Fills a score grid with 100 generated rows once the window has loaded, and lets a button toggle
 * a flyout; ScoreListRow is the plain row type the grid binds to.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using TelroNor.OAuth;
using System.Collections.Generic;
using System.Windows;


namespace TelroNor
{
    /// <summary>
    /// Metro.xaml 的交互逻辑
    /// </summary>
    public partial class Metro : MetroWindow
    {
        public Metro()
        {
            InitializeComponent();

            // The grid is filled in the Loaded handler rather than here, and each time Loaded
            // fires a new list replaces ItemsSource.
            this.Loaded += Metro_Loaded;
        }

        private void Metro_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScoreListRow> rows = new List<ScoreListRow>();

            // Rows 0 to 99 share one fixed timestamp and differ only in the number appended to the
            // nickname.
            for (int i = 0; i < 100;i++ )
            {
                rows.Add(new ScoreListRow()
                {
                    AddDateTime = "2016-08-12 17:08:12",
                    NickName = "韩 " + i
                });
            }

            dgScoreList.ItemsSource = rows;

        }

        private void btntest_Click(object sender, RoutedEventArgs e)
        {
            // Inverting the current state lets one button both open and close the flyout.
            flyoutScoreList.IsOpen = !flyoutScoreList.IsOpen;
        }
    }


    public class ScoreListRow
    {
        public string NickName { get; set; }
        public string AddDateTime { get; set; }
    }
}
