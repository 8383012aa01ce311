using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace TelroNor
{
    /// <summary>
    /// Local folders of the exam path, and the conversions its handlers use on tree tags and ids.
    /// </summary>
    public static class MethodExtender
    {
        /// <summary>The user's local data folder of this app (downloaded modules, papers).</summary>
        public static string AppLocalFilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelroNor");

        /// <summary>Where the question papers (.answer files and published papers) are kept.</summary>
        public static string AppLocalFileQuestionsPath
        {
            get { return Path.Combine(AppLocalFilePath, "Questions"); }
        }

        /// <summary>Waits the given milliseconds on the calling thread.</summary>
        public static void Delay(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>
        /// Casts the value to T, or converts it: a tree Tag holding an id text is read both as a
        /// Guid and as a string. Null gives default(T).
        /// </summary>
        public static T DynamicCast<T>(this object value)
        {
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            if (typeof(T) == typeof(string))
                return (T)(object)value.ToString();
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value);
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.Parse(value);
        }

        /// <summary>Creates the folder the file path points into.</summary>
        public static void CreateFileDir(this string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }
    }
}
