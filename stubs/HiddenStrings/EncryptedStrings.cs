// stand-in for the program's hidden-string lookup; returns the id it was given, decodes nothing
// (EncryptedStrings.Get, called from TelroNor.Net).
namespace TelroNor.Net
{
    public static class EncryptedStrings
    {
        public static string Get(int id)
        {
            return id.ToString();
        }
    }
}
