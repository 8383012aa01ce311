using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace TelroNor.Tests
{
    /// <summary>
    /// Points the program's folder (PublicProperty.WelvidexStartupPath) at a new temporary folder
    /// holding the shipped config.xml, for the length of a test class. The program joins paths with
    /// "\", which on this machine is part of a file name, so everything it writes lands as
    /// "app\..." files inside the temporary folder. Its Vista-and-later move of the databases to My
    /// Documents is kept out by showing the program an older OS version.
    /// </summary>
    public class ModelFolder : IDisposable
    {
        private static readonly FieldInfo OsField = typeof(Environment)
            .GetFields(BindingFlags.Static | BindingFlags.NonPublic).First(f => f.FieldType == typeof(OperatingSystem));
        private readonly object savedOs;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));

        public ModelFolder()
        {
            string app = Path.Combine(Root, "app");
            Directory.CreateDirectory(app);
            savedOs = OsField.GetValue(null);
            OsField.SetValue(null, new OperatingSystem(Environment.OSVersion.Platform, new Version(5, 1)));
            AppDomain.CurrentDomain.SetData("WelvidexStartupPath", app);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"), app + "\\config.xml");
            if (Path.DirectorySeparatorChar != '\\')
            {
                // XmlDocument.Load reads the "\" of GetAppConfig's path as a folder separator: app/config.xml.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"), Path.Combine(app, "config.xml"));
                // SQLiteHelper picks the login template by the file name "config.db", here "app\config.db": the
                // login database is made under its own name and moved to where the program looks for it.
                new TelroNor.Other.SQLiteHelper(Path.Combine(app, "config.db"));
                File.Move(Path.Combine(app, "config.db"), app + "\\config.db");
            }
        }

        public void Dispose()
        {
            OsField.SetValue(null, savedOs);
            AppDomain.CurrentDomain.SetData("WelvidexStartupPath", null);
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
