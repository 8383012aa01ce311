// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro
{
    /// <summary>
    /// The root namespace MahApps.Metro is imported by src/Welvidex_Main.xaml.cs and
    /// src/Net/TransMessageProcess.cs, but no type of it is used; this class exists so that the
    /// namespace is defined. It names where the theme dictionaries of this assembly are found.
    /// </summary>
    public static class MetroTheme
    {
        /// <summary>Pack path of the folder holding Controls.xaml, Fonts.xaml, Colors.xaml and Accents/.</summary>
        public const string StylesPath = "pack://application:,,,/MahApps.Metro;component/Styles/";
    }
}
