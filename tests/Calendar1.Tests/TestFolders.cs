using System;
using System.IO;

using Calendar1.Data;

namespace Calendar1.Tests
{
    /// <summary>
    /// A new temporary settings folder that the program's Global paths point at (as CalendarStarter
    /// sets them) until Dispose, which restores them and deletes the folder. Global is static, so
    /// the tests using it share the collection <see cref="Collection"/> and do not run side by side.
    /// </summary>
    internal sealed class SettingsFolder : IDisposable
    {
        public const string Collection = "Settings folder";

        private readonly string _oldApplDir = Global.ApplDir;
        private readonly string _oldOptionsFilePath = Global.CalendarOptionsFilePath;

        public string Dir { get; private set; }

        public SettingsFolder()
        {
            Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Calendar1.Tests." + Guid.NewGuid().ToString("N"))).FullName;
            Global.ApplDir = Dir;
            Global.CalendarOptionsFilePath = Path.Combine(Dir, "C1_Options.xml");
        }

        public void Dispose()
        {
            Global.ApplDir = _oldApplDir;
            Global.CalendarOptionsFilePath = _oldOptionsFilePath;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The repository's website stand-in (stubs/website), found by walking up from the test assembly's folder.
    /// </summary>
    internal static class Website
    {
        public static string PathOf(params string[] pParts)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "website")))
                dir = dir.Parent;
            return Path.Combine(Path.Combine(dir.FullName, "stubs", "website"), Path.Combine(pParts));
        }
    }
}
