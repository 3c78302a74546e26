/*
 * Tests PublicGroupFileInfo: text markers that are kept per entry of a public group and checked on
 * load, and the lock file written next to a group file.
 */
using System;
using System.IO;

using Calendar1.Constants;
using Calendar1.Entities;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Public groups: the text markers that the user sets on their entries, kept in the file info,
    /// and the lock file of a group being edited.
    /// </summary>
    [Collection(SettingsFolder.Collection)]
    public class PublicGroupFileInfoTests
    {
        [Fact]
        public void CheckData_OnLoad_ANewMarkerKeepsItsOwnColour()
        {
            PublicGroupFileInfo pgfi = new PublicGroupFileInfo("http://127.0.0.1:8080/PublicEvents/Sport/WorldCup_2026.txt", null, true);
            Entry x = new Entry(null, new DateTime(2026, 6, 11), DateTime.MinValue, "Abertura", null);
            Entry y = new Entry(null, new DateTime(2026, 7, 19), DateTime.MinValue, "Final", null);
            pgfi.AddMarkedEntry(x, Consts.TM.Green);

            // CheckData runs as it would on load; afterwards the marker of x, set before it, reads
            // NotSet, while the marker set for y after it keeps its own colour.
            pgfi.CheckData();
            pgfi.AddMarkedEntry(y, Consts.TM.Blue);

            Assert.Equal(Consts.TM.Blue, pgfi.GetTextmarkerValue(y));
            Assert.Equal(Consts.TM.NotSet, pgfi.GetTextmarkerValue(x));
        }

        [Fact]
        public void RemoveLock_OwnFileOnly_LeavesTheLockOfAnotherUser()
        {
            using (SettingsFolder folder = new SettingsFolder())
            {
                PublicGroupFileInfo pgfi = new PublicGroupFileInfo(Path.Combine(folder.Dir, "Team.txt"));
                // The lock sits at the group path plus '.LOCKED'. After pgfi removes its own lock,
                // a second instance can lock the file again.
                Assert.True(pgfi.WriteGroupLockFile());
                pgfi.RemoveLock(PublicGroupFileInfo.OwnFileOnly);
                Assert.True(new PublicGroupFileInfo(pgfi.Path).WriteGroupLockFile());

                // The second instance's lock is not pgfi's own, so OwnFileOnly leaves the lock
                // file in place.
                pgfi.RemoveLock(PublicGroupFileInfo.OwnFileOnly);
                Assert.True(File.Exists(pgfi.Path + ".LOCKED"));
            }
        }
    }
}
