using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace TelroNor.Tests
{
    /// <summary>
    /// A test that loads PublicProperty (directly, or through DBOperation's database paths and
    /// OAuthFunc's settings): its static fields are WPF types, which Mono cannot load, so there the
    /// test is skipped; it runs on Windows.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
                Skip = "PublicProperty's static fields are WPF types, which Mono cannot load";
        }
    }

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
