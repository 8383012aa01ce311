using System.Drawing;
using System.IO;

namespace TelroNor.Properties
{
    /// <summary>
    /// The pictures and database templates that ship inside the assembly. The files are in
    /// Properties/Resources and are embedded as TelroNor.Properties.Resources.&lt;file name&gt;.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap logo_48 { get { return new Bitmap(Open("logo_48.png")); } }

        internal static Bitmap defalutHead_man45 { get { return new Bitmap(Open("defalutHead_man45.png")); } }

        internal static Bitmap defalutHead_woman45 { get { return new Bitmap(Open("defalutHead_woman45.png")); } }

        /// <summary>
        /// Template of config.db: T_LOGIN and T_Areas.
        /// </summary>
        internal static byte[] Config { get { return ReadAll("Config.db"); } }

        /// <summary>
        /// Template of data\&lt;UserID&gt;_user.db: T_Message and T_TaskPaper.
        /// </summary>
        internal static byte[] msg { get { return ReadAll("msg.db"); } }

        // The stream stays open: a Bitmap needs it for its whole lifetime.
        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("TelroNor.Properties.Resources." + name);
        }

        private static byte[] ReadAll(string name)
        {
            using (Stream stream = Open(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
