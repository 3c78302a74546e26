/*
 * Exercises Entry without a group: splitting a period into begin and end halves, writing entries
 * as calendar file lines, pasting copies through K1ClipBoard, reading the ID value, and building
 * and sorting DisplayEntry list lines. Each date string is produced and compared under an explicit
 * culture set by InCulture, because the expected lines are written in German date form. The tests
 * link the halves with LinkToPartner before copying or writing them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Handler;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// The entry model as far as it runs without a group (Group reads the WPF-bound Consts statics):
    /// period halves, the entry file line and the group list lines.
    /// </summary>
    public class EntryTests
    {
        [Fact]
        public void PeriodHalves_WriteCopyOfBeginHalfCarriesTheEndIntoTheFileLine()
        {
            // The arguments after the name are the note, an alarm value and a text marker; the
            // expected file line shows them as the text after '#', 'Alarm=3' and the 'TM=' value.
            Entry period = new Entry(null, new DateTime(2025, 3, 5, 10, 30, 0), new DateTime(2025, 3, 7), "Trip", "passport", 3, Consts.TM.Green);
            Entry from = period.FromEntry();
            Entry to = period.ToEntry();
            from.LinkToPartner(to);

            // FromEntry and ToEntry split the period, and after linking the end half points back
            // at the begin half.
            Assert.True(from.IsBeginOfPeriod && to.IsEndOfPeriod && to.PartnerEntry == from);
            // The begin half holds no end date of its own, and the end half takes the period's end
            // as its Date.
            Assert.Equal(DateTime.MinValue, from.ToDate);
            Assert.Equal(new DateTime(2025, 3, 7), to.Date);
            // Here the begin carries its 10:30 time, while the midnight end is written as a day
            // alone.
            Assert.Equal("05.03.2025 10:30 - 07.03.2025", InCulture("de-DE", period.DatesToEditDlgStr));
            // The write copy of the begin half carries the period end, so the line reads begin -
            // end, then the name, the note between '#' marks, the alarm and the marker value.
            Assert.Equal("05.03.2025 10:30 - 07.03.2025 Trip   # passport  #*  Alarm=3 TM=2", InCulture("de-DE", () => from.CloneForWrite().ToCalFileLine(4)));
            // Checked again after writing: the end date lives only in the written clone, and the
            // begin half itself still has none.
            Assert.Equal(DateTime.MinValue, from.ToDate);
        }

        [Fact]
        public void CopiesOf_PastedPeriodHalvesFormOnePeriod_ALoneHalfBecomesAPlainEntry()
        {
            Entry period = new Entry(null, new DateTime(2026, 3, 3), new DateTime(2026, 3, 5), "Trip", null);
            Entry from = period.FromEntry();
            Entry to = period.ToEntry();
            from.LinkToPartner(to);

            // Copy records the entries and the start of the copied area, which here is the begin
            // date. Pasting shifts each copy by target minus that start: 10 minus 3 gives seven
            // days.
            K1ClipBoard.Copy(new List<Entry> { from, to }, from.Date);
            List<Entry> pasted = Entry.CopiesOf(K1ClipBoard.EntryBuffer, new DateTime(2026, 3, 10) - K1ClipBoard.SourceAreaStartDate);
            // The pasted halves are linked to each other, while the originals keep their own link.
            Assert.Same(pasted[1], pasted[0].PartnerEntry);
            Assert.Same(pasted[0], pasted[1].PartnerEntry);
            Assert.Same(to, from.PartnerEntry);
            // The written clone of the pasted begin spans the shifted period, with both ends moved
            // by seven days.
            Assert.Equal("10.03.2026 - 12.03.2026 Trip", InCulture("de-DE", () => pasted[0].CloneForWrite().ToCalFileLine(0)));

            // Copying the end half without its begin, shifted by one day, drops the period role:
            // the copy has no partner and is written as a single dated line.
            Entry lone = Entry.CopiesOf(new List<Entry> { to }, TimeSpan.FromDays(1))[0];
            Assert.False(lone.IsEndOfPeriod || lone.IsBeginOfPeriod || lone.PartnerEntry != null);
            Assert.Equal("06.03.2026 Trip", InCulture("de-DE", () => lone.ToCalFileLine(0)));
        }

        [Fact]
        public void ToCalFileLine_SingleDateWithoutAlarm_DeactivatedAsCommentLine()
        {
            Entry single = new Entry(null, new DateTime(2025, 12, 24), DateTime.MinValue, "Xmas", null);
            Assert.Equal("24.12.2025 Xmas", InCulture("de-DE", () => single.ToCalFileLine(0)));

            // A deactivated entry writes the same line behind a '#x' prefix, so it stays in the
            // file as a comment line.
            single.Deaktivated = true;
            Assert.Equal("#x 24.12.2025 Xmas", InCulture("de-DE", () => single.ToCalFileLine(0)));
        }

        [Fact]
        public void ToCalFileLine_DateReadsBackAsTheParserReadsIt_UnderTheCurrentCulture()
        {
            Entry single = new Entry(null, new DateTime(2025, 12, 24), DateTime.MinValue, "Xmas", null);
            foreach (string culture in new[] { "de-DE", "en-US", "ja-JP", "th-TH" })
            {
                // Only the first space-separated field is parsed back, with DateTime.TryParse
                // under the same culture. The written date must therefore round-trip in each
                // culture, including th-TH, whose default calendar counts Buddhist-era years.
                DateTime read = InCulture(culture, () => { DateTime d; DateTime.TryParse(single.ToCalFileLine(0).Split(' ')[0], out d); return d; });
                Assert.Equal(single.Date, read);
            }
        }

        /// <summary>
        /// Runs pFunc with the thread culture switched to pCulture and restores the old culture in
        /// finally, so an exception inside pFunc cannot leave the culture changed for later tests.
        /// </summary>
        private static T InCulture<T>(string pCulture, Func<T> pFunc)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(pCulture);
            try { return pFunc(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void ID_IsReadFromNameAndDate_ACopyDoesNotChangeTheEntry()
        {
            Entry e = new Entry(null, new DateTime(2025, 5, 1, 9, 0, 0), DateTime.MinValue, "Dentist ", null);
            // ID hands out a value that is read fresh from the entry, so changing that value does
            // not touch the entry.
            Entry.IDStruct id = e.ID;
            id.DateNTime = id.DateNTime.AddDays(2);
            Assert.Equal(new DateTime(2025, 5, 1, 9, 0, 0), e.ID.DateNTime);

            // Moving the entry's Date moves its ID with it, and the ID name comes without the
            // trailing space.
            e.Date = e.Date.AddDays(2);
            Assert.Equal(id.DateNTime, e.ID.DateNTime);
            Assert.Equal("Dentist", id.Name);
            Assert.Null(new Entry.IDStruct(null).Name);
        }

        [Fact]
        public void DisplayEntry_BirthdaysShowFromTheirYearOn_AppointmentsOnlyInTheirYear()
        {
            // Global.Today anchors the years, so the test holds whatever the current year is.
            int year = Global.Today.Year;
            Entry birthday = new Entry(null, new DateTime(year - 40, 1, 2), DateTime.MinValue, "Anna", null);
            Entry appointment = new Entry(null, new DateTime(year, 1, 2), DateTime.MinValue, "Dentist", null);

            // A birthday shows in every year from its own year on. At forty years the line counts
            // as round and one year later it does not, while a year before the birth gives an
            // empty text.
            DisplayEntry round = new DisplayEntry(birthday, year, SortBy.Datum, SortDir.Up, Group.Kinds.Birthday, 6);
            Assert.Contains("Anna", round.DisplayText);
            Assert.True(round.isRound);
            Assert.False(new DisplayEntry(birthday, year + 1, SortBy.Datum, SortDir.Up, Group.Kinds.Birthday, 6).isRound);
            Assert.Equal(string.Empty, new DisplayEntry(birthday, year - 41, SortBy.Datum, SortDir.Up, Group.Kinds.Birthday, 6).DisplayText);

            // An appointment (Kinds.Termin) shows only in its own year and gives an empty text in
            // the next one.
            Assert.Contains("Dentist", new DisplayEntry(appointment, year, SortBy.Datum, SortDir.Up, Group.Kinds.Termin, 6).DisplayText);
            Assert.Equal(string.Empty, new DisplayEntry(appointment, year + 1, SortBy.Datum, SortDir.Up, Group.Kinds.Termin, 6).DisplayText);
        }

        [Fact]
        public void DisplayEntry_SortsByDayOfYearOrName_DownReverses()
        {
            Entry march = new Entry(null, new DateTime(1980, 3, 1), DateTime.MinValue, "Bert", null);
            Entry january = new Entry(null, new DateTime(1990, 1, 15), DateTime.MinValue, "Carl", null);
            Entry may = new Entry(null, new DateTime(1970, 5, 9), DateTime.MinValue, "Anna", null);

            // Sorting by date compares the day of the year and ignores the birth year, so January
            // comes before March before May. Down reverses that order, and Name sorts
            // alphabetically.
            Assert.Equal(new[] { "Carl", "Bert", "Anna" }, SortedNames(SortBy.Datum, SortDir.Up, march, january, may));
            Assert.Equal(new[] { "Anna", "Bert", "Carl" }, SortedNames(SortBy.Datum, SortDir.Down, march, january, may));
            Assert.Equal(new[] { "Anna", "Bert", "Carl" }, SortedNames(SortBy.Name, SortDir.Up, march, january, may));
        }

        /// <summary>
        /// Wraps each entry in a DisplayEntry for a fixed year with the given key and direction,
        /// sorts with DisplayEntry's own comparison, and returns the names in the resulting order.
        /// </summary>
        private static string[] SortedNames(SortBy pSortBy, SortDir pSortDir, params Entry[] pEntries)
        {
            List<DisplayEntry> list = new List<DisplayEntry>();
            foreach (Entry e in pEntries)
                list.Add(new DisplayEntry(e, 2020, pSortBy, pSortDir, Group.Kinds.Birthday, 4));
            list.Sort();
            return list.ConvertAll(de => de.Entry.Name).ToArray();
        }
    }
}
