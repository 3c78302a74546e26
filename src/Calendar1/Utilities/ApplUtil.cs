/*
 * Static helpers used across the application: message boxes that forward to MsgBoxes, merging of
 * "Anfang"/"Ende" entry pairs into one multi-day entry, date text built from the Consts name
 * arrays, a full-moon test and full-moon stepping, and a timing log. The log writes nothing until
 * LogInit has set a path; the other methods are independent of each other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Calendar1.Constants;
using Calendar1.Entities;
using PrivoVan;

namespace Calendar1.Utilities {
   public static class ApplUtil {

      public static string Error { get; private set; }

      #region Messages, MessageBoxen
      public static void InfoMsgBox(string pMsg, string pTitle) {
         MsgBoxes.Info(pMsg);
      }

      public static void WarningMsgBox(string pMsg, string pTitle) {
         MsgBoxes.Warning(pMsg);
      }

      public static void ErrorMsgBox(string pMsg, string pTitle) {
         MsgBoxes.Error(pMsg);
      }

      public static MessageBoxResult QuestionBox(string pQuestionStr, string pTitel) {
         return (MsgBoxes.Question(pQuestionStr, pTitel));
      }
      #endregion

      #region interne Helpers
      /// <summary>
      /// Works on clones, so the group's own entries keep their names and dates. Matched "Ende"
      /// entries, however, are removed both from the copy and, through RemoveEntryPlus, from the
      /// group itself. For each name starting with "Anfang", the loop searches forward for an
      /// "Ende" entry with the same suffix: "Anfang Urlaub" on day 1 and "Ende Urlaub" on day 14
      /// become "Urlaub" with ToDate day 15, the day after the end.
      /// </summary>
      public static List<Entry> CompressEntriesForOutlook(Group g) {
         var newCopy = new List<Entry>();
         foreach (Entry e in g.Entries) {
            newCopy.Add(e.Clone());
         }
         int i = 0;
         // One counter shared by both loops, which limits the total number of steps to 10000.
         int max = 10000;
         for (; i < newCopy.Count - 1 && max-- > 0; i++) {
            Entry e1 = newCopy[i];
            string name1 = e1.Name.Trim();
            if (!name1.StartsWith("Anfang"))
               continue;
            string post1 = name1.Replace("Anfang", "").Trim();
            int j = i + 1;
            bool multiDayTerminFound = false;
            while (j < newCopy.Count && !multiDayTerminFound && max-- > 0) {
               Entry e2 = newCopy[j];
               string name2 = e2.Name.Trim();
               if (name2.StartsWith("Ende")) {
                  string post2 = name2.Replace("Ende", "").Trim();
                  if (post2 == post1) {
                     e1.Name = post1;
                     e1.ToDate = e2.Date.AddDays(1);
                     newCopy.Remove(e2);
                     g.RemoveEntryPlus(e2);
                     multiDayTerminFound = true;
                     // With the flag set, the while condition ends the search without advancing j.
                     continue;

                  }
               }
               j++;
            }
         }
         return newCopy;
      }

      /// <summary>
      /// Copies layout only: font size, margin, wrapping and dock side, but not the text.
      /// </summary>
      public static void CopyTbl(TextBlock pTbl1, TextBlock pTbl2) {
         pTbl2.FontSize = pTbl1.FontSize;

         pTbl2.Margin = pTbl1.Margin;
         pTbl2.TextWrapping = pTbl1.TextWrapping;
         DockPanel.SetDock(pTbl2, DockPanel.GetDock(pTbl1));
      }

      /// <summary>
      /// The day name is indexed by DayOfWeek, where Sunday is 0, and the month name by Month - 1;
      /// two spaces separate the date from the hour and minute.
      /// </summary>
      public static string CurDateTimeStr(DateTime pDT) {
         return (Consts.DayShortNames[(int) pDT.DayOfWeek] + ", " +
                 pDT.Day + ". " + Consts.MonthNames[pDT.Month - 1] + " " + pDT.Year
                 + "  " + Util.HourMinuteStr(pDT.TimeOfDay));
      }

      public static string CurDateStr(DateTime pDT) {
         return (Consts.DayShortNames[(int) pDT.DayOfWeek] + ", " +
                 pDT.Day + ". " + Consts.MonthNames[pDT.Month - 1] + " " + pDT.Year);
      }

      #region Mondphasen
      public enum MoonPhase { No, New, Full };

      /// <summary>
      /// Only Full or No is ever returned. The date becomes a day count; above 2299160 the century
      /// correction corr is subtracted. The fraction of a 29.530588853-day cycle since the
      /// reference day 2451550.1 gives an age in days, and the phase is Full for ages between about
      /// 12.92 and 16.61.
      /// </summary>
      public static MoonPhase GetMoonPhase(DateTime pDate) {
         int n;
         int i;
         int a;
         int b;
         int corr;
         int bigt;
         double remain;
         double strt;
         MoonPhase retVal;
         const double aplus = 12.9196326231875d;
         const double aminus = 16.6109562298125d;
         // (12 - Month) / 10 is 1 only for January and February, so those count toward the
         // previous year; i puts March at 0 and February at 11.
         n = pDate.Year - (12 - pDate.Month) / 10;
         i = pDate.Month + 9;
         if (i >= 12)
            i = i - 12;
         a = (int) (365.25 * (n + 4712));
         b = (int) (30.6 * i + 0.5);
         corr = (int) ((n / 100 + 49) * 0.75) - 38;
         bigt = a + b + pDate.Day + 59;
         if (bigt > 2299160)
            bigt = bigt - corr;
         remain = (bigt - 2451550.1d) / 29.530588853d;
         // Keeps only the fractional part; dates before the reference give negative values, which
         // the next step raises by one cycle.
         remain = remain - (int) remain;
         if (remain < 0)
            remain = remain + 1.0;

         strt = remain * 29.53;
         if (strt > aplus && strt <= aminus)
            retVal = MoonPhase.Full;
         else
            retVal = MoonPhase.No;
         return (retVal);
      }

      /// <summary>
      /// Steps from Consts.FirstFullMoonDT by SynodischerMonatTS, forward or backward. Both
      /// branches return the first step at or after pCurDate.
      /// </summary>
      public static DateTime NextFullMoonAfter(DateTime pCurDate) {
         DateTime retVal = Consts.FirstFullMoonDT;
         if (pCurDate > Consts.FirstFullMoonDT) {
            while (retVal < pCurDate)
               retVal += Consts.SynodischerMonatTS;
         }
         else {
            while (retVal > pCurDate)
               retVal -= Consts.SynodischerMonatTS;
            if (retVal < pCurDate)
               retVal += Consts.SynodischerMonatTS;
         }
         return (retVal);
      }
      #endregion Mondphasen

      #region Logging
      /// <summary>
      /// Null or empty means Log does nothing.
      /// </summary>
      private static string _logFilePath = null;
      private static DateTime _loglastTime;

      public static void LogInit(string pLogFilePath) {
         _logFilePath = pLogFilePath;
         _loglastTime = DateTime.Now;
      }

      public static void Log(string pMsg) {
         if (string.IsNullOrEmpty(_logFilePath))
            return;
         var dt = DateTime.Now;
         // Each line starts with the seconds since the previous Log or LogInit, right-aligned in
         // seven characters with three decimals, such as "  1.250"; the file is written as UTF-16.
         var deltaStr = string.Format("{0,7:F3}", (dt - _loglastTime).TotalSeconds);
         _loglastTime = dt;
         Util.WriteToTextFile(_logFilePath, Util.FileWriteMode.Append, Encoding.Unicode, deltaStr + "   " + pMsg + "\n");
      }
      #endregion Logging

      #endregion interne Helpers
   }
}
