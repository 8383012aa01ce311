// Test-only stand-in holding just the WPF type names that mono needs to load the program's classes in tests;
// never used on Windows.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }

    public class UIElement
    {
    }
}
