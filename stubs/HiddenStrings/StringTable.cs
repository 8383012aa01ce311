// stand-in for the program's hidden-string lookup; returns the id it was given, decodes nothing
// (StringTable.Get, called from TelroNor.ChatRichTextBox).
namespace TelroNor
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString();
        }
    }
}
