using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using PrivoVan;
using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.Utilities;

namespace Calendar1.Data
{
    /// <summary>
    /// The groups and entries in memory: the private groups of the entry file first, in file
    /// order, then the public groups in the order of Global.PublicGroupFileInfos. Every change sets
    /// DataChanged; WriteToEntryFile saves the private groups.
    /// </summary>
    public class CalEntryData
    {
        #region fields
        private List<Group> _groups;
        /// <summary> the one instance of the private entry file; it keeps the file header and the editor state.
        /// </summary>
        private EntryFile _entryFile;
        #endregion fields

        #region properties
        public List<Group> Groups { get { return _groups; } }
        /// <summary> the group at index i, null when out of range.
        /// </summary>
        public Group this[int i] { get { return (i >= 0 && i < _groups.Count) ? _groups[i] : null; } }
        public bool DataChanged { get; set; }
        public string ErrorText { get; private set; }
        public string EntryFilePath { get; private set; }
        public int CountPrivateGroups { get { return _groups.Count(g => !g.IsPublic); } }
        #endregion properties

        #region ctors
        public CalEntryData()
        {
            _groups = new List<Group>();
            ErrorText = string.Empty;
            DataChanged = false;
        }
        #endregion ctors

        #region entry file
        /// <summary>
        /// Fixes the private entry file (a file chosen by "change calendar file" wins over pPath)
        /// and creates it empty when it does not exist yet.
        /// </summary>
        public bool GetPrivateEntryFile(string pPath)
        {
            ErrorText = string.Empty;
            EntryFilePath = (Global.BasicSetup != null && !string.IsNullOrEmpty(Global.BasicSetup.SpecialEntryFilePath))
                            ? Global.BasicSetup.SpecialEntryFilePath : pPath;
            try
            {
                if (!File.Exists(EntryFilePath))
                    File.WriteAllText(EntryFilePath, string.Empty, Encoding.Unicode);
            }
            catch (System.Exception e)
            {
                ErrorText = "Fehler beim Anlegen der Kalenderdatei <" + EntryFilePath + ">\n" + e.Message;
                return false;
            }
            _entryFile = new EntryFile(EntryFilePath, !EntryFile.IS_PUBLIC);
            return true;
        }

        /// <summary>
        /// (Re)loads the private groups and the groups of all active public group files. The group
        /// objects are replaced; the old ones are emptied. Returns false when the private file
        /// could not be read or has errors.
        /// </summary>
        public bool LoadEntries()
        {
            ErrorText = string.Empty;
            bool ok = true;
            List<Group> groups = _entryFile.Parse(null);
            if (groups == null || _entryFile.HasParseErrors)
            {
                ErrorText = _entryFile.ErrorText;
                ok = false;
            }
            if (groups == null)
                groups = new List<Group>();

            if (Global.PublicGroupFileInfos != null)
            {
                foreach (PublicGroupFileInfo pgfi in Global.PublicGroupFileInfos.FileInfos)
                {
                    if (pgfi.Status == PublicGroupFileInfo.StatusE.Deaktiviert)
                        continue;
                    if (pgfi.IsInternetFile)
                    {
                        // a net group is downloaded by LateEntriesLoad; if that fails it stays
                        // unloaded and is tried again later
                        string name = !string.IsNullOrEmpty(pgfi.PureName) ? pgfi.PureName : Path.GetFileNameWithoutExtension(pgfi.DsplPathUrl);
                        Group netGroup = new Group(name, Group.Kinds.Termin, EntryFile.IS_PUBLIC);
                        netGroup.PublGrFiInfo = pgfi;
                        netGroup.EntriesLoaded = false;
                        groups.Add(netGroup);
                        LateEntriesLoad(netGroup);
                    }
                    else
                    {
                        EntryFile ef = new EntryFile(pgfi.Path, EntryFile.IS_PUBLIC);
                        List<Group> publicGroups = ef.Parse(pgfi);
                        pgfi.HasfileError = publicGroups == null;
                        if (publicGroups != null)
                            groups.AddRange(publicGroups);
                    }
                }
            }

            foreach (Group g in _groups)
                g.RemoveAllEntries();
            _groups = groups;
            DataChanged = false;
            return ok;
        }

        /// <summary>
        /// Downloads the file of a net group and takes over its entries.
        /// </summary>
        public bool LateEntriesLoad(Group pGroup)
        {
            PublicGroupFileInfo pgfi = pGroup.PublGrFiInfo;
            if (pgfi == null || !pgfi.IsInternetFile)
                return true;
            string tmpPath = Path.GetTempFileName();
            try
            {
                if (Util.DownLoadFilePlus(pgfi.Url, tmpPath) != Util.InternetResult.Ok)
                {
                    ErrorText = "Fehler beim Download von --- " + pgfi.Url + " --- !\n\n " + Util.ErrorText;
                    return false;
                }
                EntryFile ef = new EntryFile(tmpPath, EntryFile.IS_PUBLIC);
                List<Group> netGroups = ef.Parse(pgfi);
                if (netGroups == null || netGroups.Count == 0)
                {
                    ErrorText = ef.ErrorText;
                    return false;
                }
                pGroup.Adapt(netGroups[0]);
                return true;
            }
            finally
            {
                if (File.Exists(tmpPath))
                    File.Delete(tmpPath);
            }
        }

        /// <summary>
        /// Loads all net groups not loaded yet (e.g. before a search).
        /// </summary>
        public void LateLoadAllGroups()
        {
            foreach (Group g in _groups.Where(g => !g.EntriesLoaded).ToList())
                LateEntriesLoad(g);
        }

        /// <summary>
        /// Loads the net groups not loaded yet whose entries may remind.
        /// </summary>
        public void LateLoadForAlarming()
        {
            foreach (Group g in _groups.Where(g => !g.EntriesLoaded && g.PublGrFiInfo != null && g.PublGrFiInfo.AlarmLevel != Reminding.LevelNever).ToList())
                LateEntriesLoad(g);
        }

        /// <summary>
        /// Writes the private groups to the entry file.
        /// </summary>
        public bool WriteToEntryFile()
        {
            bool ok = _entryFile.WritePrivateGroups(_groups);
            if (ok)
                DataChanged = false;
            else
                ErrorText = _entryFile.ErrorText;
            return ok;
        }

        public void OpenEditor(bool pWaitForExit)
        {
            _entryFile.OpenEditor(pWaitForExit);
        }

        /// <summary>
        /// The entry file was saved in the editor opened last by OpenEditor.
        /// </summary>
        public bool EntryFileContentChanged()
        {
            return _entryFile.ChangedByEditor();
        }
        #endregion entry file

        #region entries
        public void AddEntry(Entry pEntry)
        {
            pEntry.Group.AddEntry(pEntry);
            Changed(pEntry.Group);
        }

        /// <summary>
        /// Removes the entry and its period partner.
        /// </summary>
        public void RemoveEntry(Entry pEntry)
        {
            pEntry.Group.RemoveEntryPlus(pEntry);
            Changed(pEntry.Group);
        }

        /// <summary>
        /// Replaces pOld by pNew; when the group of pNew is another one, the entry moves there.
        /// </summary>
        public void ReplaceEntry(Entry pOld, Entry pNew)
        {
            Group oldGroup = pOld.Group;
            if (pNew.Group == null || pNew.Group == oldGroup)
                oldGroup.ReplaceEntry(pOld, pNew);
            else
            {
                oldGroup.RemoveEntry(pOld);
                pNew.Group.AddEntry(pNew);
                Changed(pNew.Group);
            }
            Changed(oldGroup);
        }

        /// <summary>
        /// Deactivates the entry (both halves of a period): it is kept in the file as a comment line.
        /// </summary>
        public void DeActivateEntry(int pGroupIdx, Entry pEntry)
        {
            pEntry.Deaktivated = true;
            if (pEntry.PartnerEntry != null)
                pEntry.PartnerEntry.Deaktivated = true;
            Changed(this[pGroupIdx] ?? pEntry.Group);
        }

        /// <summary>
        /// The entry with the same ID in the group of the same name, or null.
        /// </summary>
        public Entry SearchEqualEntry(Entry pEntry)
        {
            Group g = _groups.FirstOrDefault(gr => gr.Name == pEntry.Group.Name);
            if (g == null)
                return null;
            Entry.IDStruct id = pEntry.ID;
            return g.Entries.FirstOrDefault(e => e.ID.Name == id.Name && e.ID.DateNTime == id.DateNTime);
        }
        #endregion entries

        #region groups
        /// <summary>
        /// Calendar1-Free has at most Consts.MaxDisplayedGroups private groups: past that the user
        /// gets the main window's message, the full-version page is opened and false returned.
        /// </summary>
        public bool MayAddPrivateGroup()
        {
            if (CountPrivateGroups < Consts.MaxDisplayedGroups)
                return true;
            MsgBoxes.Error(TG.get("Msg_MaxGroupCountReached", Consts.MaxDisplayedGroups.ToString()));
            System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
            return false;
        }

        public void InsertGroup(int pPos, Group pGroup)
        {
            _groups.Insert(Math.Max(0, Math.Min(pPos, _groups.Count)), pGroup);
            DataChanged = true;
        }

        public void DeleteGroup(int pIdx)
        {
            if (this[pIdx] == null)
                return;
            _groups.RemoveAt(pIdx);
            DataChanged = true;
        }

        public void RenameGroup(int pIdx, string pNewName)
        {
            Group g = this[pIdx];
            if (g == null)
                return;
            g.Rename(pNewName);
            DataChanged = true;
        }

        /// <summary>
        /// Takes the entries of a public group into a new private group of the same name, placed
        /// after the private groups, and saves it; the public group file is no longer loaded.
        /// </summary>
        public bool MakePublicGroupToPrivate(Group pGroup)
        {
            ErrorText = string.Empty;
            if (!pGroup.IsPublic)
                return false;
            if (!pGroup.EntriesLoaded && !LateEntriesLoad(pGroup))
                return false;
            string name = pGroup.Kind == Group.Kinds.Birthday ? pGroup.GroupSign + ": " + pGroup.NamePure : pGroup.NamePure;
            if (_groups.Any(g => !g.IsPublic && g.NamePure == pGroup.NamePure))
            {
                ErrorText = "Gruppe \"" + pGroup.NamePure + "\" gibt es schon.";
                return false;
            }
            Group privateGroup = new Group(name);
            privateGroup.Adapt(pGroup);
            _groups.Remove(pGroup);
            _groups.Insert(CountPrivateGroups, privateGroup);
            Global.PublicGroupFileInfos.DeleteFileInfo(pGroup.PublGrFiInfo);
            Global.PublicGroupFileInfos.SaveToXMLFile();
            // saved at once, like the list of public group files, so a reload finds the group
            DataChanged = true;
            return WriteToEntryFile();
        }
        #endregion groups

        #region Outlook
        /// <summary>
        /// Loads the Outlook appointments from BasicSetup.OL_DaysBack days ago to OL_DaysForw days
        /// ahead into the group named BasicSetup.OL_GroupName (made when missing, see
        /// SetOutlookGroup). Null on error, with ErrorText, and when a new group is past the
        /// free edition's limit (told to the user by MayAddPrivateGroup).
        /// </summary>
        public Group LoadOutlookEntries()
        {
            ErrorText = string.Empty;
            BasicSetup setup = Global.BasicSetup;
            List<AppointmentItem> items = Util.GetOutlookCalendarEntries(Global.Today.AddDays(-setup.OL_DaysBack), Global.Today.AddDays(setup.OL_DaysForw), setup);
            if (items == null)
            {
                ErrorText = Util.ErrorText;
                return null;
            }
            Group g = _groups.FirstOrDefault(gr => gr.Name == setup.OL_GroupName);
            if (g == null && !MayAddPrivateGroup())
                return null;
            if (g == null)  // birthdays only go into a birthday group
                g = new Group(setup.OL_BirthdaysOnly ? Consts.BirthDayGroupSign + ":" + setup.OL_GroupName : setup.OL_GroupName);
            g.ClearEntries();
            g.IsOutlookGroup = true;
            foreach (AppointmentItem ai in items)
            {
                // Outlook's end of a whole-day appointment is the following midnight; the body is
                // the comment, its line breaks tagged as the entry file writes them
                DateTime toDate = ai.AllDayEvent ? ai.End.AddDays(-1) : ai.End;
                g.AddEntry(new Entry(g, ai.Start, toDate.Date > ai.Start.Date ? toDate : DateTime.MinValue, ai.Subject,
                                     (ai.Body ?? string.Empty).Replace(Environment.NewLine, EntryFileLineParser.NewLineTag)));
            }
            g.PadNamesToMaxName();
            return g;
        }

        /// <summary>
        /// Places the Outlook group after the private groups, if it is not among them yet (the
        /// caller may have appended it to the same list already).
        /// </summary>
        public void SetOutlookGroup(Group pGroup)
        {
            pGroup.IsOutlookGroup = true;
            if (!_groups.Take(CountPrivateGroups).Contains(pGroup))
            {
                _groups.Remove(pGroup);
                _groups.Insert(CountPrivateGroups, pGroup);
            }
            DataChanged = true;
        }

        /// <summary>
        /// Writes the entries of the group as appointments into the Outlook calendar.
        /// </summary>
        public bool ExportGroupToOutLook(Group pGroup)
        {
            ErrorText = string.Empty;
            try
            {
                Application application = new Application();
                foreach (Entry e in ApplUtil.CompressEntriesForOutlook(pGroup))
                {
                    if (e.IsEndOfPeriod && e.PartnerEntry != null)
                        continue;
                    DateTime toDate = e.ToDate;
                    if (e.IsBeginOfPeriod && e.PartnerEntry != null)
                        toDate = e.HasTime ? e.PartnerEntry.Date : e.PartnerEntry.Date.Date.AddDays(1);
                    AppointmentItem ai = (AppointmentItem)application.CreateItem(OlItemType.olAppointmentItem);
                    ai.Subject = e.Name.Trim();
                    ai.Body = e.Comment.Replace(EntryFileLineParser.NewLineTag, Environment.NewLine);
                    ai.AllDayEvent = !e.HasTime;
                    ai.Start = e.Date;
                    ai.End = toDate != DateTime.MinValue ? toDate : (e.HasTime ? e.Date : e.Date.Date.AddDays(1));
                    if (pGroup.Kind == Group.Kinds.Birthday)   // as the import reads birthdays
                        ai.GetRecurrencePattern().RecurrenceType = OlRecurrenceType.olRecursYearly;
                    ai.Save();
                }
            }
            catch (System.Exception ex)
            {
                ErrorText = ex.Message;
                return false;
            }
            return true;
        }
        #endregion Outlook

        #region privates
        /// <summary>
        /// Marks the data changed; a writable public disk group is saved to its own file at once.
        /// </summary>
        private void Changed(Group pGroup)
        {
            DataChanged = true;
            if (pGroup != null && pGroup.IsDiskGroup)
                pGroup.WriteToFile();
        }
        #endregion privates
    }
}
