/*
 * Tests Util.GetOutlookCalendarEntries against items saved through the Outlook interop classes
 * into a calendar under a temporary data folder. Save writes all-day items, and each call reads
 * them back with different flags, a sub-calendar list and a category filter. The test then appends
 * one raw line to place an item in a sub-calendar. XDG_DATA_HOME is restored in finally before the
 * folder is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Office.Interop.Outlook;

using Xunit;

namespace Calendar1.Tests
{
    /// <summary>
    /// Import of Outlook appointments, over a calendar written through the Outlook stand-in. The
    /// stand-in keeps its calendar under the local application data folder, which Mono takes from
    /// XDG_DATA_HOME; the test points that at a temporary folder.
    /// </summary>
    [Collection(SettingsFolder.Collection)]
    public class OutlookTests
    {
        [Fact]
        public void GetOutlookCalendarEntries_FiltersByBirthdaysDateRangeCategoriesAndSubCalendars()
        {
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            using (SettingsFolder folder = new SettingsFolder())
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Dir);
                try
                {
                    // Guards the redirection: if LocalApplicationData does not resolve inside the
                    // temporary folder, the test stops before any item is written.
                    Assert.StartsWith(folder.Dir, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                    // Four items: a yearly birthday with two categories, an appointment inside the
                    // range, and one each in the years before and after, which the date range must
                    // leave out.
                    Save("Anna", new DateTime(1980, 3, 4), true, "Work;Private");
                    Save("Dentist", new DateTime(2026, 3, 10), false, "Work");
                    Save("Last year", new DateTime(2025, 6, 1), false);
                    Save("Next year", new DateTime(2027, 1, 5), false);

                    DateTime from = new DateTime(2026, 1, 1), to = new DateTime(2026, 12, 31);
                    // With the sixth argument true only the yearly item comes back. With it false,
                    // the appointment in range joins it, and the items of other years stay out.
                    Assert.Equal(new[] { "Anna" }, Subjects(PrivoVan.Util.GetOutlookCalendarEntries(from, to, true, false, null, true, false, false, false, null)));
                    Assert.Equal(new[] { "Anna", "Dentist" }, Subjects(PrivoVan.Util.GetOutlookCalendarEntries(from, to, true, false, null, false, false, false, false, null)));
                    // The category filter keeps items with Work and drops those that also carry
                    // Private, so the birthday with both categories falls out.
                    Assert.Equal(new[] { "Dentist" }, Subjects(PrivoVan.Util.GetOutlookCalendarEntries(from, to, true, false, null, false, false, false, false, "Work, !Private")));
                    // The stand-in saves into the main calendar only, so this line puts "Standup" into the sub-calendar "Work".
                    File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutlookStandIn", "Calendar.txt"),
                                       "Work\t2026-05-04 09:00\t2026-05-04 10:00\t0\t\tolNormal\t\tStandup\t\n");
                    // With the third argument false, the fourth true and 'Holiday, Work' as the
                    // list, only the item from the Work sub-calendar comes back and the
                    // main-calendar items do not.
                    Assert.Equal(new[] { "Standup" }, Subjects(PrivoVan.Util.GetOutlookCalendarEntries(from, to, false, true, "Holiday, Work", false, false, false, false, null)));
                }
                finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome); }
            }
        }

        /// <summary>
        /// Saves one all-day item spanning a single day. When pYearly is set, a yearly recurrence
        /// is set before Save; the birthday item depends on this.
        /// </summary>
        private static void Save(string pSubject, DateTime pStart, bool pYearly, string pCategories = "")
        {
            AppointmentItem ai = new Application().CreateItem(OlItemType.olAppointmentItem);
            ai.Subject = pSubject;
            ai.AllDayEvent = true;
            ai.Start = pStart;
            ai.End = pStart.AddDays(1);
            ai.Categories = pCategories;
            if (pYearly)
                ai.GetRecurrencePattern().RecurrenceType = OlRecurrenceType.olRecursYearly;
            ai.Save();
        }

        private static string[] Subjects(List<AppointmentItem> pItems)
        {
            return pItems.ConvertAll(ai => ai.Subject).ToArray();
        }
    }
}
