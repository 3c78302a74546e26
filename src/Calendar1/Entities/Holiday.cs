/*
 * Describes holidays in two forms: a rule descriptor and a concrete dated Holiday. The descriptor
 * holds mode, day, month, free level, priority and states, and prints them as one fixed-column
 * row. Holiday.Parse turns one whitespace-separated text line into a Holiday for a given year and
 * state shortcut. On a format error Parse returns null and leaves a message in the static
 * ErrorText. A null result with an empty ErrorText means the state classifier filtered the line
 * out. Two static helpers map a detail level to a translated label and to a priority.
 */
using System;
using Calendar1.Data;
using Calendar1.Utilities;

namespace Calendar1.Entities {
    public class HolidayDescr
    {
        public const int MinFieldCount = 6;

        public enum ModusEn { FIX, RES, R4A, WDM, WDB };

        public string Name { get; set; }
        public ModusEn Modus { get; set; }
        public int Day { get; set; }
        public int Month { get; set; }
        public string SubsHolidayStr { get; set; }
        public HolidayFreeLevelEn HolFreeLevel { get; set; }
        public HolidayPriorityEn Priority { get; set; }
        public string States { get; set; }

        public HolidayDescr(string pName, ModusEn pModus, int pDay, int pMonth, HolidayFreeLevelEn pHolFreeLevel, HolidayPriorityEn pPriority, string pStates, string pSubstituteHoliday)
        {
            this.Name = pName;
            this.Modus = pModus;
            this.Day = pDay;
            this.Month = pMonth;
            this.Priority = pPriority;
            this.HolFreeLevel = pHolFreeLevel;
            this.States = pStates;
            this.SubsHolidayStr = pSubstituteHoliday;
        }

        public override string ToString()
        {
            // Builds one fixed-width row: name padded to 30, mode to 7, day and month
            // right-aligned in 4 each, the free level's enum name padded to 6, priority to 10,
            // then States; a name of 30 or more characters is not cut and shifts the later
            // columns.
            return  "  " + Name.PadRight(30) +
                    Modus.ToString().PadRight(7) +
                    Day.ToString().PadLeft(4) +
                    Month.ToString().PadLeft(4) +
                    "  " + HolFreeLevel.ToString("F").PadRight(6) +
                    Priority.ToString().PadRight(10) +
                    States;
        }
    }

    
    /// <summary>
    /// Holiday 
    /// </summary>
    public class Holiday
    {
        public string Name { get; private set; }
        public DateTime Date { get; private set; }
        public HolidayPriorityEn Priority { get; private set; }
        public HolidayFreeLevelEn HolFreeLevel { get; private set; }
        public bool IsFix { get; private set; }

        /// <summary>
        /// Parse clears this on entry and sets it only on a format error, so it reflects the last
        /// Parse call alone.
        /// </summary>
        public static string ErrorText { get; private set; }

        public Holiday(string pName, DateTime pDT, HolidayFreeLevelEn pHolFreeLevel, HolidayPriorityEn pPriority)
        {
            this.Name = pName;
            this.Date = pDT;
            this.HolFreeLevel = pHolFreeLevel;
            this.Priority = pPriority;
        }

        public override string ToString(){
            return Name + " ist am " + Date.ToShortDateString();
        }

        public static string DetailLevelString(HolidayDetailLevelEn pDetailEn) {
            switch (pDetailEn) {
                case HolidayDetailLevelEn.Low:
                    return TG.get("DetailLevel_Low");
                case HolidayDetailLevelEn.Medium:
                    return TG.get("DetailLevel_Medium");
                default:
                    return TG.get("DetailLevel_High");
            }
        }

        /// <summary>
        /// Maps in reverse order: High detail returns the Low priority, Medium returns Medium, and
        /// Low or any other value returns High.
        /// </summary>
        public static HolidayPriorityEn MaxPriority(HolidayDetailLevelEn pDetailLevel) {
            switch(pDetailLevel) {
                case HolidayDetailLevelEn.High:
                    return HolidayPriorityEn.Low;
                case HolidayDetailLevelEn.Medium:
                    return HolidayPriorityEn.Medium;
                default:
                    return HolidayPriorityEn.High;
            }
        }

        /// <summary>
        /// Expected tokens are name words, day, month, free level, priority and an optional state
        /// classifier. For example "New Year 1 1 F 1" gives "New Year" on 1 January of pYear, full
        /// free level, priority value 0. Any tokens after the classifier are ignored.
        /// </summary>
        public static Holiday Parse(string pHolStr, int pYear, string pStateShortcut)
        {
            char[] separators = { ' ', '\t' };
            string[] subStr = pHolStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            string pName;
            DateTime pDate;
            int pDay = 0;
            int pMonth = 0;
            ErrorText = string.Empty;
            HolidayFreeLevelEn pHolFreeLevel;

            // subStr[0] ... Name
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool takeOk = false;
            int count;
            // Tokens up to the first integer join the name with single spaces, and that integer is
            // the day. Afterwards count points one past the day token, because the increment runs
            // before the condition ends the loop.
            for (count = 0; !takeOk && count != subStr.Length; count++) {
                takeOk = int.TryParse(subStr[count], out pDay);
                if (!takeOk) {
                    sb.Append(subStr[count]);
                    sb.Append(" ");
                }
            }
            if (!takeOk) {
                ErrorText = "Error parsing holiday: No holiday name found\n in line [" + pHolStr + "]";
                return null;
            }
            pName = sb.ToString().Trim();

            // Month, free level and priority must follow the day, so Length must be at least count
            // + 3; only the state classifier may be missing.
            if (count + 2 > subStr.Length-1) {
                ErrorText = "Error parsing holiday: Minimum 5 paramters required, only " + (subStr.Length - count + 2) + " found\n in line [" + pHolStr + "]";
                return null;
            }

            // subStr[1] ... month
            takeOk = int.TryParse(subStr[count], out pMonth);
            count++;
            
            // A failed month parse above leaves pMonth at 0, and impossible dates such as 30 in
            // month 2 also make the constructor throw; both end here with ErrorText set.
            try {
                pDate = new DateTime(pYear, pMonth, pDay);
            } catch (Exception)
            {
                ErrorText = "Error parsing holiday: Date not found or not valid!\n in line [" + pHolStr + "]";
                return null;
            }

            // subStr[2] ... free level
            switch (subStr[count])
            {
                case "F":
                case "f":
                    pHolFreeLevel = HolidayFreeLevelEn.Full; break;
                case "H":
                case "h":
                    pHolFreeLevel = HolidayFreeLevelEn.Half; break;
                case "W":
                case "w":
                    pHolFreeLevel = HolidayFreeLevelEn.WorkDay; break;
                default:
                    pHolFreeLevel = HolidayFreeLevelEn.No; break;
            }
            count++;

            // subStr[3] ... priority
            int i = 3;
            // Only 1 to 3 are accepted, anything else falls back to 3; the cast below turns "2"
            // into (HolidayPriorityEn)1.
            takeOk = int.TryParse(subStr[count], out i);
            if (!takeOk || i < 1 || i > 3) {
                i = 3;
            }
            HolidayPriorityEn pPriority = (HolidayPriorityEn)(i - 1);

            count++;

            // subStr[4] ... state classifier
            bool takeHoliday = true;
            // The test is a substring match, so shortcut "BY" matches "BY,BW", and a leading "!"
            // inverts it, so "!BY" keeps every state except BY. Without a shortcut, a classifier
            // token or with a token starting with "-", the holiday is kept.
            if (!string.IsNullOrEmpty(pStateShortcut) && count < subStr.Length && !subStr[count].StartsWith("-")) {
                string classif = subStr[count];
                if (!classif.Contains(pStateShortcut))
                    takeHoliday = false;
                if (classif.StartsWith("!"))
                    takeHoliday = !takeHoliday;
            }
            // Returns null without touching ErrorText, so callers can tell a filtered line from a
            // format error.
            if (!takeHoliday)
                return null;

            return new Holiday(pName, pDate, pHolFreeLevel, pPriority);
        }
    }
}
