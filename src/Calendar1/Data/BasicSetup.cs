/*
 * Holds the user's persistent program settings (language, holiday country and state, moon phases,
 * alarm defaults, proxy and the Outlook import filters) and stores them as XML at
 * Global.BasicSetupFilePath. LoadFromXML reads that file. If reading yields null, it builds a
 * default instance and writes it back, and in either case it applies the stored proxy through
 * Util.SetProxy. Clone and Equals copy and compare the same set of properties, so a dialog can
 * edit a copy and later detect whether anything changed. The static ErrorText holds the message of
 * the latest SaveToXML call and is shared by every instance.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Calendar1.Utilities;
using Calendar1.Entities;
using PrivoVan;

namespace Calendar1.Data
{
    public class BasicSetup
    {
        private const bool OK = true;
        private const bool ERROR = false;

        public string Language { get; set; }
        public string CountryShortcut { get; set; }
        public int StateIndex { get; set; }
        public HolidayDetailLevelEn DetailLevel { get; set; }
        public bool ShowMoonPhases { get; set; }
        public AlarmJob.RingToneEn RingTone { get; set; }
        public AlarmJob.TimeChooseModeEn TimeChooseMode { get; set; }
        /// <summary>
        /// Serialized backing value of RemindAt; the TimeSpan property is XmlIgnore, so only this
        /// tick count reaches the XML file.
        /// </summary>
        public long RemindAtTicks { get; set; }

        /// <summary>
        /// Wenn gefüllt, muß sich ein Server-Knoten-ID (IP o.ä.) oder der Servername befinden
        /// </summary>
        public string ProxyNodeName { get; set; }

        /// <summary>
        /// Proxy-Server-Dienst-Port, 
        /// gültig nur, wenn ProxyNodeName gefüllt ist
        /// </summary>
        public int ProxyPortNr { get; set; }

        /// <summary>
        /// Defaults to the text that TG.get returns for the key "AlarmJobNew_DefaultMessage".
        /// </summary>
        public string ShorttermReminderText { get; set; }

        // die folgenden Daten sind auf die Outlook-Termine-Ladefunktion bezogen
        //==============================================================
        public bool OL_LoadMainCal { get; set; }
        public bool OL_LoadSubCals { get; set; }
        public string OL_SubCalsFilter { get; set; }
        public int OL_DaysBack { get; set; }
        public int OL_DaysForw { get; set; }
        public string OL_GroupName { get; set; }
        public bool OL_BirthdaysOnly { get; set; }
        public bool OL_NoBirthdays { get; set; }
        public bool OL_PrivateOnly { get; set; }
        public bool OL_NoPivates { get; set; }
        public string OL_Categories { get; set; }
        public bool OL_LoadAtProgramStart { get; set; }

        // Min-& Max-Festlegungen für Ausleseeinstellungen
        public const int OutlookDaysBack_MIN = 0;
        /// <summary>
        /// Upper limits passed to the Outlook dialog's TextBoxToInt validation; that dialog uses a
        /// literal 0 as the lower limit rather than the _MIN constants.
        /// </summary>
        public const int OutlookDaysBack_MAX = 365;
        public const int OutlookDaysForw_MIN = 0;
        public const int OutlookDaysForw_MAX = 3650;


        public string SpecialEntryFilePath { get; set; }
        //==============================================================

        [XmlIgnoreAttribute]
        public TimeSpan RemindAt
        {
            // Converts ticks to a TimeSpan and back; for example, the default 12:00 is stored as
            // 432,000,000,000 ticks (12 × 3600 × 10,000,000).
            get { return new TimeSpan(RemindAtTicks); }
            set { RemindAtTicks = value.Ticks; }
        }

        /// <summary>
        /// Same tick-based storage as RemindAtTicks; the default of 30 minutes is kept as
        /// 18,000,000,000 ticks.
        /// </summary>
        public long RemindInTicks { get; set; }

        [XmlIgnoreAttribute]
        public TimeSpan RemindIn
        {
            get { return new TimeSpan(RemindInTicks); }
            set { RemindInTicks = value.Ticks; }
        }

        /// <summary>
        /// Empty after a successful save, otherwise it holds the path plus Util.ErrorText; being
        /// static, the last save by any instance wins.
        /// </summary>
        public static string ErrorText { get; set; }


        /// <summary>
        /// Defaults used on first run and whenever the settings file cannot be read; Clone also
        /// runs this before overwriting every value.
        /// </summary>
        public BasicSetup()
        {
            // im ersten Lauf Spracheinstellung aus System übernehmen
            string slcOfCountry = "en";
            // slcOfCountry is fixed to "en", so the language is "en" whenever Global.LANGUAGES
            // contains it, otherwise the first listed language.
            Language = (Global.LANGUAGES.Contains(slcOfCountry)) ? slcOfCountry : Global.LANGUAGES[0];

            CountryShortcut = Global.COUNTRY_SHORTNAMES[0];
            StateIndex = 0;
            DetailLevel = HolidayDetailLevelEn.High;
            ShowMoonPhases = true;

            ProxyNodeName = "";  // ohne den
            // An empty node name together with port -1 is passed unchanged to Util.SetProxy by
            // LoadFromXML.
            ProxyPortNr = -1;    // geht es nicht weiter


            OL_LoadMainCal = OL_LoadSubCals = true;
            OL_SubCalsFilter = null;
            OL_LoadAtProgramStart = false;

            OL_DaysBack = 31;
            // The forward window starts at 365 days, the value of OutlookDaysBack_MAX, well below
            // the 3650 allowed by OutlookDaysForw_MAX.
            OL_DaysForw = OutlookDaysBack_MAX;
            OL_GroupName = "Outlook";
            OL_Categories = null;    // alle Kategorien nehmen
            OL_PrivateOnly = OL_NoPivates =
                OL_BirthdaysOnly = OL_NoBirthdays = false;

            SpecialEntryFilePath = string.Empty;


            RingTone = AlarmJob.RingToneEn.AlarmClock;
            RemindAt = new TimeSpan(12, 0, 0);
            RemindIn = new TimeSpan(0, 30, 0);
            TimeChooseMode = AlarmJob.TimeChooseModeEn.At;
            // Looked up through TG.get on every construction, so the text follows whatever
            // language table TG has active at that moment.
            ShorttermReminderText = TG.get("AlarmJobNew_DefaultMessage");
        }


        /// <summary>
        /// Serializes this instance with Util.WriteToXML and records the outcome in the static
        /// ErrorText before returning the same flag.
        /// </summary>
        public bool SaveToXML()
        {
            bool ok = Util.WriteToXML<BasicSetup>(this, Global.BasicSetupFilePath);

            if (ok)
                ErrorText = String.Empty;
            else
                ErrorText = "Kann BasicSetup nicht auf <" + Global.BasicSetupFilePath + "> speichern !\n-------------------\n" +
                   Util.ErrorText;

            return ok;
        }

        public static BasicSetup LoadFromXML()
        {
            BasicSetup bs = Util.ReadFromXML<BasicSetup>(Global.BasicSetupFilePath);
            if (bs == null) // dann einfach neu schreiben mit Default-Setting
            {
                bs = new BasicSetup();
                // The result of this save is not checked, so defaults are returned even when the
                // file could not be written.
                bs.SaveToXML();
            }
            // ggf. zuletzt gespeicherten Proy-Server setzen
            Util.SetProxy(bs.ProxyNodeName, bs.ProxyPortNr);

            return bs;
        }

        /// <summary>
        /// The object initializer runs after the parameterless constructor, so defaults (including
        /// the TG.get lookup) are computed first and then replaced. Strings are shared by
        /// reference, which is harmless because they are immutable.
        /// </summary>
        public BasicSetup Clone()
        {
            return new BasicSetup()
            {
                ProxyNodeName = ProxyNodeName,
                ProxyPortNr = ProxyPortNr,

                OL_LoadMainCal = OL_LoadMainCal,
                OL_LoadSubCals = OL_LoadSubCals,
                OL_SubCalsFilter = OL_SubCalsFilter,
                OL_LoadAtProgramStart = OL_LoadAtProgramStart,
                OL_DaysBack = OL_DaysBack,
                OL_DaysForw = OL_DaysForw,
                OL_GroupName = OL_GroupName,
                OL_BirthdaysOnly = OL_BirthdaysOnly,
                OL_NoBirthdays = OL_NoBirthdays,
                OL_PrivateOnly = OL_PrivateOnly,
                OL_NoPivates = OL_NoPivates,
                OL_Categories = OL_Categories,

                CountryShortcut = CountryShortcut,
                StateIndex = StateIndex,
                DetailLevel = DetailLevel,
                ShowMoonPhases = ShowMoonPhases,
                SpecialEntryFilePath = SpecialEntryFilePath,
                Language = Language,

                ShorttermReminderText = ShorttermReminderText,
                RingTone = RingTone,
                RemindAt = RemindAt,
                RemindIn = RemindIn,
                TimeChooseMode = TimeChooseMode

            };
        }

        /// <summary>
        /// Compares field by field; strings compare by value, and null and "" count as different.
        /// RemindAt and RemindIn compare their tick counts. other must not be null, because its
        /// members are read directly.
        /// </summary>
        public bool Equals(BasicSetup other)
        {
            return
                other.ProxyNodeName == ProxyNodeName &&
                other.ProxyPortNr == ProxyPortNr &&

                other.OL_LoadMainCal == OL_LoadMainCal &&
                other.OL_LoadSubCals == OL_LoadSubCals &&
                other.OL_SubCalsFilter == OL_SubCalsFilter &&
                other.OL_LoadAtProgramStart == OL_LoadAtProgramStart &&
                other.OL_DaysForw == OL_DaysForw &&
                other.OL_DaysBack == OL_DaysBack &&
                other.OL_GroupName == OL_GroupName &&
                other.OL_BirthdaysOnly == OL_BirthdaysOnly &&
                other.OL_NoBirthdays == OL_NoBirthdays &&
                other.OL_PrivateOnly == OL_PrivateOnly &&
                other.OL_NoPivates == OL_NoPivates &&
                other.OL_Categories == OL_Categories &&

                other.CountryShortcut == CountryShortcut &&
                other.StateIndex == StateIndex &&
                other.DetailLevel == DetailLevel &&
                other.ShowMoonPhases == ShowMoonPhases &&
                other.SpecialEntryFilePath == SpecialEntryFilePath &&
                other.Language == Language &&

                other.ShorttermReminderText == ShorttermReminderText &&
                other.RingTone == RingTone &&
                other.RemindAt == RemindAt &&
                other.RemindIn == RemindIn &&
                other.TimeChooseMode == TimeChooseMode;
        }

        /// <summary>
        /// Updates the proxy fields and saves immediately, showing an error box with ErrorText on
        /// failure. It does not call Util.SetProxy, so the new proxy takes effect only when
        /// LoadFromXML next runs.
        /// </summary>
        public void StoreProxyData(string pServName, int pPortNr)
        {
            ProxyNodeName = pServName;
            ProxyPortNr = pPortNr;

            bool ok = SaveToXML();
            if (!ok)
                MsgBoxes.Error("Fehler beim Speichern der Einstellungen !\n\n" + ErrorText);
        }
    }
}
