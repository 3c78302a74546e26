/*
 * Holiday.Parse turns a country file line (name, day, month, free level, priority, state filter)
 * into a Holiday for a given year and state, or returns null and sets Holiday.ErrorText.
 * AbsoluteHolidayFileHandler reads yearly files copied into the settings folder, HolidaysOfYear
 * answers per date for the state in its static StateIndex, and Util and DateUtils supply Easter
 * Sunday and the calendar week. The class joins the SettingsFolder collection so that its tests
 * never run in parallel with other tests that change the settings folder or shared statics.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.Utilities;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Holiday lines of the country files, the yearly holiday files from the website and the
    /// calendar week shown once a week in the month view.
    /// </summary>
    [Collection(SettingsFolder.Collection)]
    public class HolidayTests
    {
        [Fact]
        public void Parse_AbsoluteLine_TakesNameDateFreeLevelAndPriority()
        {
            // The fields after the name are day 1, month 1, 'F' for a full free day, priority 1
            // read as High, and '-' where no state is listed. The name itself may contain spaces.
            Holiday hd = Holiday.Parse("New Year 1 1 F 1 -", 2026, "BY");

            Assert.Equal("New Year", hd.Name);
            Assert.Equal(new DateTime(2026, 1, 1), hd.Date);
            Assert.Equal(HolidayFreeLevelEn.Full, hd.HolFreeLevel);
            Assert.Equal(HolidayPriorityEn.High, hd.Priority);
        }

        [Fact]
        public void Parse_StateFilter_KeepsListedStateAndDropsOthers()
        {
            // A comma list keeps the holiday only for the listed states. A state left out gives
            // null without an error text, and a '!' prefix excludes the state it names.
            Assert.NotNull(Holiday.Parse("Epiphany 6 1 F 2 BW,BY,ST", 2026, "BY"));
            Assert.Null(Holiday.Parse("Epiphany 6 1 F 2 BW,BY,ST", 2026, "NW"));
            Assert.Equal(string.Empty, Holiday.ErrorText);
            Assert.Null(Holiday.Parse("Not in Bavaria 1 5 F 2 !BY", 2026, "BY"));
        }

        [Fact]
        public void Parse_InvalidDateOrTooFewFields_GivesErrorText()
        {
            // Day 31 of month 4 is no date, so Parse returns null with an error text naming the
            // date. A line that lacks the priority and state fields gives a text about the
            // minimum.
            Assert.Null(Holiday.Parse("No day 31 4 F 1 -", 2026, "BY"));
            Assert.Contains("Date", Holiday.ErrorText);
            Assert.Null(Holiday.Parse("Short 1 1 F", 2026, "BY"));
            Assert.Contains("Minimum", Holiday.ErrorText);
        }

        [Fact]
        public void GetContent_YearlyFileFromTheWebsite_MovingHolidaysOfThatYearOnTheirDates()
        {
            // The folder serves as the settings folder for the using block; the yearly files from
            // the website go into its Countries subfolder.
            using (SettingsFolder folder = new SettingsFolder())
            {
                string countries = Directory.CreateDirectory(Path.Combine(folder.Dir, "Countries")).FullName;
                foreach (string file in new[] { "Holidays_2026_BRA.txt", "Holidays_2027_BRA.txt" })
                    File.Copy(Website.PathOf("Countries", file), Path.Combine(countries, file));

                // Each line is parsed for the year and a state code. The expected dates are the
                // moving carnival days and the later October days of that year, and names with
                // accented characters come back unchanged.
                List<Holiday> hds = AbsoluteHolidayFileHandler.GetContent("BRA", 2026).ConvertAll(line => Holiday.Parse(line, 2026, "SP"));
                Assert.Equal(new[] { new DateTime(2026, 2, 16), new DateTime(2026, 2, 17), new DateTime(2026, 2, 18), new DateTime(2026, 10, 4), new DateTime(2026, 10, 25) },
                             hds.ConvertAll(hd => hd.Date));
                Assert.Equal("Carnival Monday", hds[0].Name);
                Assert.Equal("Eleições, 2º turno", hds[4].Name);
            }
        }

        [Fact]
        public void HolidaysOfYear_StateChange_ReformationDayFreeInMecklenburgVorpommernNotInBerlin()
        {
            DateTime reformationDay = new DateTime(2026, 10, 31);
            // Changing the static StateIndex changes the answer for the same year and date, so
            // GetInstance must reflect the state that is set when it is called.
            HolidaysOfYear.StateIndex = 7; // Mecklenburg-Vorpommern
            Assert.True(HolidaysOfYear.GetInstance(2026).GetHolidayName(reformationDay).IsFree);

            HolidaysOfYear.StateIndex = 2; // Berlin
            Assert.False(HolidaysOfYear.GetInstance(2026).GetHolidayName(reformationDay).IsFree);
        }

        [Fact]
        public void GetEasterSunday_BaseOfTheEasterRelativeHolidays()
        {
            // Easter Sunday anchors the holidays counted from Easter. The cases cover a March and
            // an April Easter, a late one, and the earliest possible date, 22 March.
            Assert.Equal(new DateTime(2024, 3, 31), PrivoVan.Util.GetEasterSunday(2024));
            Assert.Equal(new DateTime(2026, 4, 5), PrivoVan.Util.GetEasterSunday(2026));
            Assert.Equal(new DateTime(2038, 4, 25), PrivoVan.Util.GetEasterSunday(2038));
            Assert.Equal(new DateTime(2285, 3, 22), PrivoVan.Util.GetEasterSunday(2285));
        }

        [Fact]
        public void GetCalendarWeek_YearEnd_BelongsToTheRightYear()
        {
            // Runs under de-DE, whose week rule the expected numbers follow, and restores the old
            // culture in finally.
            System.Globalization.CultureInfo old = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // A Monday at the very end of December counts as week 1 of the next year, and a
                // Sunday early in January as week 53 of the year before, so Year and Week must be
                // read together.
                DateUtils.CalendarWeek cw = DateUtils.GetCalendarWeek(new DateTime(2024, 12, 30));
                Assert.Equal(2025, cw.Year);
                Assert.Equal(1, cw.Week);

                cw = DateUtils.GetCalendarWeek(new DateTime(2021, 1, 3));
                Assert.Equal(2020, cw.Year);
                Assert.Equal(53, cw.Week);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = old; }
        }
    }
}
