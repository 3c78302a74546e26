// Stand-in for Microsoft Outlook's object model (namespace Microsoft.Office.Interop.Outlook), which
// the program reaches on Windows through Outlook's COM interop and which NuGet does not serve. Only
// the members that PrivoVan/Util.cs reads for the import and the plain members that add an
// appointment for the export are here. Outlook's calendar and its sub-calendars are one text file
// under the user's local application data (see CalendarFile): the import reads it, the export
// appends to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderCalendar = 9 }

    public enum OlItemType { olAppointmentItem = 1 }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0,
        olRecursWeekly = 1,
        olRecursMonthly = 2,
        olRecursMonthNth = 3,
        olRecursYearly = 5,
        olRecursYearNth = 6
    }

    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

    public class Application
    {
        /// <summary>
        /// The stand-in knows only the "MAPI" namespace, which callers ask for.
        /// </summary>
        public NameSpace GetNamespace(string pType)
        {
            return new NameSpace();
        }

        /// <summary>
        /// A new appointment of the default calendar; Save adds it there.
        /// </summary>
        public AppointmentItem CreateItem(OlItemType pItemType)
        {
            return new AppointmentItem();
        }
    }

    public class NameSpace
    {
        /// <summary>
        /// The default calendar as the calendar file holds it now; the only default folder asked for.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders pFolderType)
        {
            return CalendarFile.Read();
        }
    }

    public class MAPIFolder
    {
        internal MAPIFolder(string pName)
        {
            Name = pName;
            Items = new Items();
            Folders = new Folders();
        }

        public string Name { get; private set; }
        public Items Items { get; private set; }
        public Folders Folders { get; private set; }
    }

    /// <summary>
    /// The appointments of a folder. A recurring series is held once, by its first occurrence,
    /// which is how Outlook enumerates it when IncludeRecurrences is false.
    /// </summary>
    public class Items : IEnumerable
    {
        internal readonly List<AppointmentItem> List = new List<AppointmentItem>();

        public bool IncludeRecurrences { get; set; }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class Folders : IEnumerable
    {
        internal readonly List<MAPIFolder> List = new List<MAPIFolder>();

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class RecurrencePattern
    {
        public OlRecurrenceType RecurrenceType { get; set; }
    }

    public class AppointmentItem
    {
        private RecurrencePattern _recurrence;

        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string Categories { get; set; } = string.Empty;
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDayEvent { get; set; }
        public OlSensitivity Sensitivity { get; set; }

        /// <summary>
        /// Name of the sub-calendar holding the item; empty for the default calendar.
        /// </summary>
        internal string FolderName { get; set; } = string.Empty;

        public bool IsRecurring
        {
            get { return _recurrence != null; }
        }

        /// <summary>
        /// As in Outlook, asking a single appointment for its pattern makes it a weekly series.
        /// </summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (_recurrence == null)
            {
                _recurrence = new RecurrencePattern { RecurrenceType = OlRecurrenceType.olRecursWeekly };
            }
            return _recurrence;
        }

        /// <summary>
        /// Appends the appointment to the calendar file.
        /// </summary>
        public void Save()
        {
            CalendarFile.Append(this);
        }
    }

    /// <summary>
    /// The stand-in's calendar file, UTF-8, one appointment a line with nine tab-separated fields:
    /// sub-calendar (empty for the default calendar), start and end ("yyyy-MM-dd HH:mm"), all day
    /// (0/1), recurrence (empty or an OlRecurrenceType name), sensitivity (an OlSensitivity name),
    /// categories, subject and body. Tabs, line breaks and backslashes in text are written as \t,
    /// \n and \\. Lines starting with '#' are comments.
    /// </summary>
    internal static class CalendarFile
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm";

        public static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "OutlookStandIn", "Calendar.txt");
            }
        }

        public static MAPIFolder Read()
        {
            var calendar = new MAPIFolder("Calendar");
            if (!File.Exists(FilePath))
            {
                return calendar;
            }
            int lineNo = 0;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                lineNo++;
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] f = line.Split('\t');
                if (f.Length != 9)
                {
                    throw new FormatException(FilePath + ", line " + lineNo + ": 9 tab-separated fields expected.");
                }
                var item = new AppointmentItem
                {
                    FolderName = f[0],
                    Start = DateTime.ParseExact(f[1], DateFormat, CultureInfo.InvariantCulture),
                    End = DateTime.ParseExact(f[2], DateFormat, CultureInfo.InvariantCulture),
                    AllDayEvent = f[3] == "1",
                    Sensitivity = (OlSensitivity)Enum.Parse(typeof(OlSensitivity), f[5]),
                    Categories = Unescape(f[6]),
                    Subject = Unescape(f[7]),
                    Body = Unescape(f[8])
                };
                if (f[4].Length > 0)
                {
                    item.GetRecurrencePattern().RecurrenceType = (OlRecurrenceType)Enum.Parse(typeof(OlRecurrenceType), f[4]);
                }
                MAPIFolder folder = calendar;
                if (f[0].Length > 0)
                {
                    folder = calendar.Folders.List.FirstOrDefault(x => x.Name == f[0]);
                    if (folder == null)
                    {
                        folder = new MAPIFolder(f[0]);
                        calendar.Folders.List.Add(folder);
                    }
                }
                folder.Items.List.Add(item);
            }
            return calendar;
        }

        public static void Append(AppointmentItem pItem)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var sb = new StringBuilder();
            if (!File.Exists(FilePath))
            {
                sb.AppendLine("# Sub-calendar\tStart\tEnd\tAll day\tRecurrence\tSensitivity\tCategories\tSubject\tBody");
            }
            string recurrence = pItem.IsRecurring ? pItem.GetRecurrencePattern().RecurrenceType.ToString() : string.Empty;
            sb.AppendLine(string.Join("\t", pItem.FolderName, pItem.Start.ToString(DateFormat, CultureInfo.InvariantCulture),
                pItem.End.ToString(DateFormat, CultureInfo.InvariantCulture), pItem.AllDayEvent ? "1" : "0", recurrence,
                pItem.Sensitivity, Escape(pItem.Categories), Escape(pItem.Subject), Escape(pItem.Body)));
            File.AppendAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        private static string Escape(string pText)
        {
            return (pText ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r\n", "\n").Replace("\n", "\\n");
        }

        private static string Unescape(string pText)
        {
            return Regex.Replace(pText, @"\\([\\tn])",
                m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : "\\");
        }
    }
}
