// stand-in for the program's hidden-string lookup; returns the id it was given, decodes nothing
// (q3uifC6dT931xg0UY6.KYJngMCOCJNSf8T7gH.Ushn1vyok).
namespace tyTKN2BYZ5sBj56Hwy
{
    public static class q3uifC6dT931xg0UY6
    {
        public static class KYJngMCOCJNSf8T7gH
        {
            public static string Ushn1vyok(int id)
            {
                return id.ToString();
            }
        }
    }
}
