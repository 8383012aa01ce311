// Stand-in for MahApps.Metro (the UI library), written for this project.
// The default styles of the controls live in Themes/Generic.xaml of this assembly.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
