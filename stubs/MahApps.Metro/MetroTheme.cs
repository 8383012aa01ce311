// Stand-in for MahApps.Metro (the UI library), written for this project.
namespace MahApps.Metro
{
    /// <summary>
    /// The root namespace MahApps.Metro is imported by src/Welvidex_Main.xaml.cs and
    /// src/Net/TransMessageProcess.cs, but no type of it is used; this class exists so that the
    /// namespace is defined.
    /// </summary>
    public static class MetroTheme
    {
    }
}
