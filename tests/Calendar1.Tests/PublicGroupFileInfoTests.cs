using System;

using Calendar1.Constants;
using Calendar1.Entities;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Text markers that the user sets on the entries of a public group, kept in its file info.
    /// </summary>
    public class PublicGroupFileInfoTests
    {
        [Fact]
        public void CheckData_OnLoad_ANewMarkerKeepsItsOwnColour()
        {
            PublicGroupFileInfo pgfi = new PublicGroupFileInfo("http://127.0.0.1:8080/PublicEvents/Sport/WorldCup_2026.txt", null, true);
            Entry x = new Entry(null, new DateTime(2026, 6, 11), DateTime.MinValue, "Abertura", null);
            Entry y = new Entry(null, new DateTime(2026, 7, 19), DateTime.MinValue, "Final", null);
            pgfi.AddMarkedEntry(x, Consts.TM.Green);

            pgfi.CheckData();
            pgfi.AddMarkedEntry(y, Consts.TM.Blue);

            Assert.Equal(Consts.TM.Blue, pgfi.GetTextmarkerValue(y));
            Assert.Equal(Consts.TM.NotSet, pgfi.GetTextmarkerValue(x));
        }
    }
}
