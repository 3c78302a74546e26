/*
 * Tests the XML settings kept in the settings folder, which SettingsFolder points at a temporary
 * directory for each test. CalendarOptions fall back to defaults when no file exists and come back
 * unchanged after SaveToXML. StickerSetup.LoadFromXML reads the notes and window placement back
 * from the file named by StickerXML_Fn.
 */
using System.IO;

using Calendar1.Data;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Settings the program keeps as XML in its settings folder: the calendar options and the
    /// sticker notes.
    /// </summary>
    [Collection(SettingsFolder.Collection)]
    public class SetupTests
    {
        [Fact]
        public void CalendarOptions_MissingFileGivesDefaults_SavedOptionsLoadBack()
        {
            using (new SettingsFolder())
            {
                CalendarOptions options = CalendarOptions.LoadFromXML();
                // Without a file, LoadFromXML returns defaults: reminding at computer start and
                // showing empty messages are on, and the flexible time range is chosen over the
                // fixed one.
                Assert.True(options.AtComputerStart_DoRemind && options.Reminding_ShowEmptyMsgToo && options.TimeRange_Flexible);
                Assert.False(options.AtComputerStart_DoStartCalendar || options.AtProgramStart_DoRemind || options.Reminding_OnlyOnceADay || options.TimeRange_Fix);

                options.AtComputerStart_DoStartCalendar = true;
                options.Reminding_ShowEmptyMsgToo = false;
                // SetTimeRange(-2) switches to the fixed range, as the reloaded options show with
                // TimeRange_Fix true and TimeRange_Flexible false.
                options.SetTimeRange(-2);
                Assert.True(options.SaveToXML());

                // The reload returns both the changed values and the untouched defaults.
                CalendarOptions read = CalendarOptions.LoadFromXML();
                Assert.True(read.AtComputerStart_DoStartCalendar && read.AtComputerStart_DoRemind && read.TimeRange_Fix);
                Assert.False(read.Reminding_ShowEmptyMsgToo || read.TimeRange_Flexible);
            }
        }

        [Fact]
        public void StickerSetup_LoadFromXML_SavedNotesComeBackWithVisibilityAndPosition()
        {
            using (SettingsFolder folder = new SettingsFolder())
            {
                // StickerSetup.SaveToXML takes the WPF sticker window, so the setup is written with
                // the call it makes.
                StickerSetup saved = new StickerSetup { WdwIsVisible = true, WdwLeft = 12.5, WdwTop = -30, WdwHeigth = 200, WdwWidth = 150, Notes = "Call Anna\nBuy milk" };
                // Writes straight to the file name that LoadFromXML reads, so only the load path
                // is under test.
                Assert.True(PrivoVan.Util.WriteToXML(saved, Path.Combine(folder.Dir, StickerSetup.StickerXML_Fn)));

                StickerSetup read = StickerSetup.LoadFromXML();
                Assert.Equal("Call Anna\nBuy milk", read.Notes);
                Assert.True(read.WdwIsVisible);
                // Negative and fractional window values come back unchanged.
                Assert.Equal(new[] { 12.5, -30, 200, 150 }, new[] { read.WdwLeft, read.WdwTop, read.WdwHeigth, read.WdwWidth });
            }
        }
    }
}
