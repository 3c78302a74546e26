using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Calendar1.Data;
using Calendar1.Handler;
using Calendar1.Utilities;
using Calendar1.Constants;
using PrivoVan;

namespace Calendar1.Entities
{
    /// <summary>
    /// This is a birthday or appointment group. It owns its entries, and a period entry is stored
    /// as two linked begin/end entries.
    /// </summary>
    public class Group
    {
        #region const
        /// <summary>
        /// These are the file prefixes for the birthday and appointment group kinds, each followed
        /// by a colon.
        /// </summary>
        public static String[] KIND_TAGS = {Consts.BirthDayGroupSign + ":", Consts.EventGroupSign + ":"};
        private const Boolean NOT_PUBLIC = false;
        #endregion const

        #region Enum

        public enum Kinds { Birthday, Termin, UnKnown }

        #endregion Enum

        #region fields
        /// <summary> Eindeutiger Name des Ereignis- oder Geburtstags-Kalenders innereb halb eines Kalenden-Profils.
        /// </summary>
        private String _name;
        private String _groupSign;
        private Kinds _kind;
        /// <summary> Liste der in einem Kalender enthaltenen Ereignisse
        /// </summary>
        private List<Entry> _entries;
        private List<String> _commentLines;
        private Consts.TM _textmarkerValue;

        // the following fields need not to be saved to file (they will be not _saved to file):
        private static char[] SPLIT_CHARS = { ' ' };

        #endregion fields

        #region properties

        /// <summary> beu öffentlichen Gruppen wird noch ein * angezeigt, die '*' direkt nach dem Namen identifiziert Datei-Gruppen.
        /// </summary>
        public String Name
        {
            get
            {
                // Suffixes are checked in order: shared gives "**", own gives "***", other public
                // gives "*". The suffix is only appended for public groups; a non-public group
                // returns the bare name.
                String _suffix = IsShared ? "**" : IsOwn ? "***" : IsPublic ? "*" : String.Empty;
                if (IsPublic)
                {
                    // A user-given name from the file info takes priority over the stored name.
                    if (PublGrFiInfo == null || String.IsNullOrEmpty(PublGrFiInfo.GroupNameByUser))
                        return _name + _suffix;
                    else
                        return PublGrFiInfo.GroupNameByUser + _suffix;
                }
                return _name;
            }
        }

        public String GroupSign
        {
            // Only birthday groups have a sign. If none was parsed, the default birthday sign is
            // used.
            get { return Kind == Kinds.Birthday ? (_groupSign == null ? Consts.BirthDayGroupSign : _groupSign) : String.Empty; }
            set { _groupSign = value; }
        }
        /// <summary> gibt den einfachen Gruppen-Namen zurück.
        /// </summary>
        public String NamePure { get { return _name; } }
        /// <summary> gibt den Gruppen-Namen zurück, der Gruppenname wird ggfs. um die GruppenKennung ergänzt.
        /// </summary>
        public String NameWithPrefix
        {
            get
            {
                if (Kind != Kinds.Birthday)
                    return Name;
                else
                    return GroupSign + ": " + Name;
            }
        }
        // wird in der GroupTable gesetzt:
        /// <summary> Vordergrundfarbe der Gruppe, als Index, es wird im Array consts.GroupColors nachgesehen, welcher Farbe "dahinter" liegt.
        /// </summary>
        public int GroupFgColorIdx { get; set; }
        /// <summary> Hintergrundfarbeder Gruppe, als Index, es wird im Array consts.GroupColors nachgesehen, welcher Farbe "dahinter" liegt.
        /// </summary>
        public int GroupBgColorIdx { get; set; }

        /// <summary> Boldness of group name
        /// </summary>
        public Boolean IsBold { get; set; }

        /// <summary> statt Text-Backround nun Textmarker!
        /// </summary>
        public Consts.TM TextmarkerValue
        {
            get { return _textmarkerValue; }
            set { _textmarkerValue = value; }
        }

        /// <summary> flag: Gruppe gewählt
        /// </summary>
        public Boolean IsSelected { get; set; }
        /// <summary> flag: Kollisions anzeigen
        /// </summary>
        public Boolean ShowCollision { get; set; }

        /// <summary> Liste der Ereignisse in der Gruppe
        /// </summary>
        public Entry[] Entries
        {
            // This returns a copy, so changing the array does not change the group. Use AddEntry
            // or RemoveEntry for that.
            get { return _entries.ToArray(); }
        }
        
        public List<String> CommentLines
        {
            get { return _commentLines; }
        }

        /// <summary> Informationen zu einer externen Gruppe.
        /// </summary>
        public PublicGroupFileInfo PublGrFiInfo { get; set; }
        /// <summary> falls die Gruppe eine Datei-Gruppe ist, hier der / die Autor(en) der Datei
        /// </summary>
        public String Author { get; set; }
        /// <summary> aktuelle, real Gruppe besteht aus Geburtstägen der enthaltenen Personen
        /// </summary>
        public Kinds Kind { get { return _kind; } set { _kind = value; } }
        /// <summary> Flag (true/False) Gruppe kommt "von Aussen", ist also nur im Programm geladen, keine Änderungen möglich.
        /// </summary>
        public Boolean IsPublic { get; set; }
        /// <summary> Falag (true/false) Gruppe ist im aktuell eingeloggten Windows-User gehört.
        /// </summary>
        public Boolean IsOwn { get; set; }
        public Boolean IsShared { get; set; }
        /// <summary> Gruppe ist zum änderen geeignet, das ist sie nur wenn sie nicht öffentlich ist oder eigene Gruppe ist.
        /// </summary>
        public Boolean IsWritable { get { return (!IsPublic || IsOwn || IsShared); } }
        /// <summary> Gruppe ist eine Datei-Gruppe, also NICHT im Internet abgelegt
        /// </summary>
        public Boolean IsDiskGroup
        {
            get { return PublGrFiInfo != null && !PublGrFiInfo.IsInternetFile; }
        }
        /// <summary> Gruppe ist im Internet abgelegt
        /// </summary>
        public Boolean IsNetGroup
        {
            get { return PublGrFiInfo != null && PublGrFiInfo.IsInternetFile; }
        }

        public String ErrorText {get; private set;}

        public int AlarmLevel {get; set;}

        /// <summary> controls saving to a file.
        /// </summary>
        public Boolean IsOutlookGroup { get; set; }

        /// <summary> set if st all entries have been written to the EntryFile
        /// </summary>
        public Boolean EntriesLoaded { get; set; }

        #endregion properties

        #region ctors

        /// <summary>
        ///  standard ctor
        /// </summary>
        /// <param name="pName">user defined group name, eg. "Geburtstage Familie"</param>
        /// <param name="pKind">Birthday oder Event</param>
        /// <param name="pIsPublic">public (from external file) or privat</param>
        public Group(String pName, Kinds pKind, Boolean pIsPublic, Boolean pIsShared, String pAuthor, int pAlarmLevel)
        {
            // The kind comes from the name prefix, not from pKind. "B: Familie" gives name
            // "Familie", sign "B", and kind Birthday. A name without a short prefix gives kind
            // Termin.
            _name = GetPureName(pName);
            _groupSign = GetGroupSign(pName);
            IsPublic = pIsPublic;
            IsShared = pIsShared;
            // Ownership means the author equals the current Windows user name, compared
            // case-sensitively.
            IsOwn = pAuthor == Environment.UserName;
            _kind = _groupSign != null ? Kinds.Birthday : Kinds.Termin;
            _entries = new List<Entry>();
            _commentLines = new List<String>();
            GroupFgColorIdx = 0;
            GroupBgColorIdx = 0;
            IsBold = false;
            IsSelected = false;
            ShowCollision = false;
            PublGrFiInfo = null;
            Author = pAuthor;
            AlarmLevel = pAlarmLevel;
            IsOutlookGroup = false;
            EntriesLoaded = true;
            _textmarkerValue = Consts.TM.NotSet; 
        }

        public Group(String pName, Kinds pKind, Boolean pIsPublic, Boolean pIsCommon, String pAuthor)
            : this(pName, pKind, pIsPublic, pIsCommon, pAuthor, Reminding.LevelNever) { }
        public Group(String pName, Kinds pKind, Boolean pIsPublic, Boolean pIsCommon)
            : this(pName, pKind, pIsPublic, pIsCommon, String.Empty) { }
        public Group(String pName, Kinds pKind, bool pIsPublic)
            : this(pName, pKind, pIsPublic, NOT_PUBLIC) { }
        public Group(String pName, Kinds pKind)
            : this(pName, pKind, NOT_PUBLIC) { }
        public Group(String pName)
            : this(pName, Kinds.UnKnown, NOT_PUBLIC) { }

        #endregion ctors

        #region methods

        /// <summary> wird nur zum Testen gebraucht...
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            String _gs = Kind == Kinds.Birthday ? GroupSign + ": " : "";
            return _gs + Name;
        }

        /// <summary> add an entry
        /// </summary>
        /// <param name="pE"></param>
        public void AddEntry(Entry pE)
        {
            // The group is set before splitting, so both halves of a period receive this group
            // through FromEntry and ToEntry.
            pE.Group = this;
            // DateTime.MinValue in ToDate means a single date. Anything else is a period and is
            // stored as two linked entries.
            if (pE.ToDate == DateTime.MinValue)
                _entries.Add(pE);
            else
            {   // split and add period entry!
                Entry _fromEntry = pE.FromEntry();
                Entry _toEntry = pE.ToEntry();
                _fromEntry.LinkToPartner( _toEntry );

                _entries.Add(_fromEntry);
                _entries.Add(_toEntry);
            }
        }

        /// <summary> Remove a single entry (withious parter entry!)
        /// </summary>
        /// <param name="pEntry"></param>
        /// <returns></returns>
        public Boolean RemoveEntry(Entry pEntry)
        {
            // This removes reminders and the entry only. A period partner stays in the list; use
            // RemoveEntryPlus to remove both halves.
            Global.AlarmJobs.DeleteEntryReminders(pEntry.ID);
            return _entries.Remove(pEntry);
        }

        /// <summary> Remove an entry, including any partner entry
        /// </summary>
        /// <param name="pEntry"></param>
        /// <returns></returns>
		public Boolean RemoveEntryPlus(Entry pEntry)
        {
			// For a period, the partner and its reminders are removed first. A null partner is
			// skipped.
			if (pEntry.IsBeginOfPeriod || pEntry.IsEndOfPeriod)
			{
				Entry _en = pEntry.PartnerEntry;
				if (_en != null)
				{
					_entries.Remove(_en);
					Global.AlarmJobs.DeleteEntryReminders(_en.ID);
				}
			}
            Global.AlarmJobs.DeleteEntryReminders(pEntry.ID);
            return _entries.Remove(pEntry);
        }

        public Boolean ReplaceEntry(Entry pOldEntry, Entry pNewEntry) 
        {
            Boolean _success = false;
            // If the old entry is not found, nothing changes and the method returns false.
            int _oldIdx = _entries.IndexOf(pOldEntry);
            if (_oldIdx >= 0) {
                pNewEntry.Group = this;
                if (pNewEntry.ToDate == DateTime.MinValue)   // kein Zeitraum-Termin! 
                {
                    // For a single date, the new entry takes the old slot and inherits the old
                    // partner link, updated in both directions.
                    _entries[_oldIdx] = pNewEntry;
                    pNewEntry.PartnerEntry = pOldEntry.PartnerEntry;
                    if( pOldEntry.PartnerEntry != null )
                        pOldEntry.PartnerEntry.PartnerEntry = pNewEntry;
                }
                else  // Anfangsdatum ungleich Enddatum, Zeitraumtermin, muss in zwei aufgetrennt werden. 
                {
                    Entry _fromEntry = pNewEntry.FromEntry();
                    Entry _toEntry = pNewEntry.ToEntry();

                    _fromEntry.LinkToPartner( _toEntry );
                    
                    // The two halves are appended at the end, so _oldIdx still points to the old
                    // entry when it is removed. Removing first would not shift it either, but the
                    // halves lose the old position.
                    _entries.Add(_fromEntry);
                    _entries.Add(_toEntry);

                    _entries.RemoveAt(_oldIdx);
                }
                _success = true;
            }
            return _success;
        }

        /// <summary> removes all entries, used in EntryFile read.
        /// </summary>
        public void RemoveAllEntries()
        {
            // This iterates a copy, because removing from the list during foreach would throw.
            foreach (Entry _e in _entries.ToArray())
            {
                _entries.Remove(_e);
            }
        }

        public void ClearEntries()
        {
            _entries.Clear();
        }


        /// <summary> sort the termine
        /// </summary>
        public void SortTermine()
        {
            // SortFor is static on Entry, so this setting affects every later Entry comparison.
            // Only Termin groups are sorted.
            Entry.SortFor = SortFor.EntryFile;
            if (Kind == Kinds.Termin)
                _entries.Sort();
        }

        /// <summary> creates the content of the DateGrid used for entry display into the printform
        /// </summary>
        /// <returns>array of DisplayEntry</returns>
        public DisplayEntry[] CreateDisplayEntries(int pDisplayYear, SortBy pSortBy, SortDir pSortDir)
        {
            List<DisplayEntry> _l = new List<DisplayEntry>();
            DisplayEntry _de;
            if (_entries.Count > 0)
            {
                // The widest name over all entries, including deactivated ones, sets the column
                // width passed to each DisplayEntry.
                int _maxNameLength = _entries.Max((e) => e.NameWithBeginEndPrefix.Length);
                foreach (Entry _e in _entries)
                {
                    if (!_e.Deaktivated)
                    {
                        _de = new DisplayEntry(_e, pDisplayYear, pSortBy, pSortDir, _kind, _maxNameLength);
                        if (!String.IsNullOrEmpty(_de.DisplayText))
                            _l.Add(_de);
                    }
                }
                _l.Sort();
                Boolean _marked = false;
                DateTime _now = DateTime.Now;
                // The next upcoming entry is marked only for the first sort mode in the first
                // direction, and only in the current year.
                if (pSortBy == SortBy.Datum && pSortDir == SortDir.Up && pDisplayYear == _now.Year)
                {
                    foreach (DisplayEntry _de1 in _l)
                    {
                        if (!_marked)
                        {
                            // Only the first entry strictly after today is marked. For example, on
                            // 10 March an entry on 11 March is marked, while an entry on 10 March
                            // is not.
                            _de1.isNext = _de1.Entry.Date.Month == _now.Month
                                          ? _de1.Entry.Date.Day > _now.Day
                                          : _de1.Entry.Date.Month > _now.Month;
                            if (_de1.isNext)
                                _marked = true;
                        }
                    }
                }
            }
            return _l.ToArray();
        }

        public void PadNamesToMaxName()
        {
            int _maxLen = 0;
            foreach (Entry _e in _entries)
            {
                // Names are trimmed in place before measuring, so earlier padding does not grow
                // the width.
                _e.Name = _e.Name.Trim();
                if (_e.Name.Length > _maxLen)
                    _maxLen = _e.Name.Length;
            }

            foreach (Entry _e in _entries)
                _e.PadName(_maxLen);
        }

        public void AddCommentLine(String commentLine)
        {
            _commentLines.Add(commentLine);
        }

        public void Rename(String pUserGroupName)
        {
            // An empty name is ignored. Public groups cannot be renamed.
            if (String.IsNullOrEmpty(pUserGroupName))
                return;

            if (!IsPublic)
            {
                if (Kind == Kinds.Termin)
                    _name = pUserGroupName;
                else
                {
                    // A birthday group keeps a sign even if the new name has no prefix.
                    _name = GetPureName(pUserGroupName);
                    _groupSign = GetGroupSign(pUserGroupName);
                    if (_groupSign == null)
                        _groupSign = Consts.BirthDayGroupSign;
                }
            }
        }

        public Boolean WriteToFile()
        {
            // The write goes only to the group's own file. A non-public group returns false and is
            // not written here, and PublGrFiInfo must be set.
            if (!IsPublic || !IsWritable)
                return false;
            EntryFile _ef = new EntryFile(PublGrFiInfo.Path, IsPublic, IsShared);
            return _ef.Write(this);
        }

        public void SetOutlookFlag(String pOutlookGroupName)
        {
            IsOutlookGroup = Name == pOutlookGroupName;
        }

        public void ApplyCalUserSetup(Boolean pIsSelected)
        {
            int _idx = 0;
            Boolean _found = false;
            // The linear search by displayed Name includes any public suffix. If nothing matches,
            // the colours are left unchanged and only IsSelected is set.
            while (!_found && _idx != Global.CalUserStartSetup.AllGroupNames.Length)
            {
                _found = Global.CalUserStartSetup.AllGroupNames[_idx] == Name;
                if (!_found) _idx++;
            }
            if (_found)
            {
                GroupFgColorIdx = Global.CalUserStartSetup.FgColorIdxs[_idx];
                GroupBgColorIdx = Global.CalUserStartSetup.BgColorIdxs[_idx];
                IsBold = Global.CalUserStartSetup.IsBold[_idx];
                ShowCollision = Global.CalUserStartSetup.ShowCollision[_idx];
                TextmarkerValue = (Consts.TM)Global.CalUserStartSetup.TextmarkerColorIdxs[_idx];
            }
            IsSelected = pIsSelected;
        }

        public void Adapt(Group pOther)
        {
            // The name too: a downloaded net group has the name its file gives it.
            _name = pOther._name;
            Kind = pOther.Kind;
            // The entries are re-added through AddEntry, so each entry's Group is moved to this
            // group. Period entries that are already split are added one by one.
            ClearEntries();
            foreach (Entry _e in pOther.Entries)
            {
                AddEntry(_e);
            }
            EntriesLoaded = true;
            Author = pOther.Author;
            IsShared = pOther.IsShared;
            GroupFgColorIdx = pOther.GroupFgColorIdx;
            GroupBgColorIdx = pOther.GroupBgColorIdx;
            IsBold = pOther.IsBold;
            AlarmLevel = pOther.AlarmLevel;

            // User setup colours override the colours just copied from pOther when the name is
            // listed there.
            ApplyCalUserSetup(IsSelected);
        }
 
     #endregion methods

        /***************************************************************************************
         * static members
         *****************************************************************/
        #region static members

        public static String GetPureName(String pGroupHeader) 
        {
            if (pGroupHeader == null)
                return null;
            String _res = pGroupHeader;
            int _i = pGroupHeader.IndexOf(":");
            // The colon must be at index 1 or 2 and must not be the last character. "B:Anna" gives
            // "Anna", while "Urlaub: X" is returned unchanged.
            if (_i > 0 && _i < pGroupHeader.Length - 1 && _i < 3)
                _res = pGroupHeader.Substring(_i + 1).Trim();
            return _res;
        }
        /// <summary> returns group-sign ('B:' or 'E:')
        /// </summary>
        /// <param name="pGroupHeader"></param>
        /// <returns></returns>
        public static String GetGroupSign(String pGroupHeader)
        {
            if (pGroupHeader == null)
                return null;
            String _res = null;
            int _i = pGroupHeader.IndexOf(":");
            if (_i > 0 && _i < pGroupHeader.Length - 1 && _i < 3)
                _res = pGroupHeader.Substring(0, _i).Trim();
            return _res;
        }
        /// <summary> inserts an extra space after colon (':').
        /// </summary>
        /// <param name="pGroupName"></param>
        /// <returns></returns>
        public static String GetNameWithPrefix(String pGroupName)
        {
            if (pGroupName == null)
                return String.Empty;
            // Collapsing ": " to ":" three times and then expanding gives exactly one space after
            // each colon, for up to three extra spaces. For example, "B:   X" becomes "B: X".
            return pGroupName.Replace(": ", ":").Replace(": ", ":").Replace(": ", ":").Replace(":", ": ");
        }

        #endregion static members
    }
}
