using System;
using System.IO;

using Calendar1.Handler;
using Calendar1.Utilities;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// The version check: the newest version read from the website's version table
    /// (stubs/website/Menue/Versionen.html) as the check reads its download.
    /// </summary>
    public class VersionTests
    {
        [Fact]
        public void GetVersionFromK1VersionFile_NewestVersionOfTheWebsiteTable()
        {
            Assert.Equal(new Version(1, 1, 0, 0), NewVersionChecker.GetVersionFromK1VersionFile(Website.PathOf("Menue", "Versionen.html"), null));
        }

        [Fact]
        public void GetFromHtmlFile_CellWithoutClosingTag_GivesNoVersion()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[] { "<table>", "<td>1.2.0.0" });
                Assert.Null(new VersionX().GetFromHtmlFile(path));
            }
            finally { File.Delete(path); }
        }
    }
}
