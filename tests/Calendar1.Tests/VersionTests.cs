using System;
using System.Reflection;

using Calendar1.Data;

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
            // NewVersionChecker is internal to the program; its public method is called by name.
            MethodInfo read = typeof(Global).Assembly.GetType("Calendar1.Handler.NewVersionChecker").GetMethod("GetVersionFromK1VersionFile");
            Assert.Equal(new Version(1, 1, 0, 0), read.Invoke(null, new object[] { Website.PathOf("Menue", "Versionen.html"), null }));
        }
    }
}
