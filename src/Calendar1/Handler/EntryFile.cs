/*
 * Loads a calendar entry file into Group objects and writes groups back to it. Parse reads the
 * file with its detected encoding and classifies each trimmed line, in order, as a comment, a
 * group header, a group property line starting with "#*", or an entry. Lines after a header belong
 * to the most recently added group. Comments before the first group are kept in _fileHeader so
 * Write can put them back at the top. Parse errors collect in _sbError and appear in one warning
 * dialog at the end, while write errors replace that text. OpenEditor and ChangedByEditor work as
 * a pair to tell whether the file was edited outside the program.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;


using Calendar1.Entities;
using PrivoVan;
using Calendar1.Constants;
using Calendar1.Data;

using Calendar1.Utilities;


namespace Calendar1.Handler
{
    public class EntryFile
    {
        public const bool OK = true;
        public const bool ERROR = false;
        public const bool IS_PUBLIC = true;

        /// <summary>
        /// Two-space margin written before group headers, property lines and active entry lines;
        /// deactivated entries are written without it.
        /// </summary>
        public const string MRG = "  ";

        /// <summary>
        /// Raw lines from the last successful read in Parse.
        /// </summary>
        string[] _lines;


        public string Path { get; private set; }
        public bool IsPublic { get; private set; }

        public bool IsCommon { get; private set; }

        /// <summary>
        /// Comment lines found before the first group header. Parse refills this list and
        /// Write(List) writes it back first.
        /// </summary>
        List<string> _fileHeader;


        /// <summary>
        /// Backs ErrorText, HasParseErrors and Prepared. Parse clears it, WriteParseError appends
        /// to it, and a failing Write replaces it with its own message.
        /// </summary>
        StringBuilder _sbError;
        public string ErrorText
        {
            get { return _sbError.ToString(); }
        }
        public bool HasParseErrors
        {
            get { return !string.IsNullOrEmpty(ErrorText); }
        }
        /// <summary>
        /// True while no error text is held, the inverse of HasParseErrors.
        /// </summary>
        public bool Prepared
        {
            get { return ErrorText.Length == 0; }
        }

        List<Group> _groups;


        /// <summary>
        /// Last write time of the file, taken when OpenEditor starts; MinValue until then.
        /// </summary>
        DateTime _lastWriteTime;

        /// <summary>
        /// The last added group, which receives property, entry and comment lines; null only before
        /// the first group exists.
        /// </summary>
        Group CurrentGroup
        {
            get
            {
                if (_groups.Count > 0)
                    return _groups.Last();
                else
                    return null;
            }
        }

        /// <summary>
        /// pIsPublic controls the one-group limit, the extra property lines on write and the
        /// wording of the error dialog. pIsCommon becomes the "Freigabe" value written for public
        /// files.
        /// </summary>
        public EntryFile(string pEntryFilePath, bool pIsPublic, bool pIsCommon)
        {
            this.Path = pEntryFilePath;
            this.IsPublic = pIsPublic;
            this.IsCommon = pIsCommon;
            _sbError = new StringBuilder();
            _fileHeader = new List<string>();
            _lastWriteTime = DateTime.MinValue;
        }


        public EntryFile(string pEntryFilePath, bool pIsPublic)
            : this(pEntryFilePath, pIsPublic, false)
        { }


        public bool Exists()
        {
            return File.Exists(Path);
        }

        /// <summary>
        /// Returns null when the file cannot be read; otherwise returns the groups found, even
        /// after reporting errors. With pPgfi null no filter applies, and entries before any header
        /// are errors.
        /// </summary>
        public List<Group> Parse(PublicGroupFileInfo pPgfi)
        {
            string filter = (pPgfi == null) ? string.Empty : pPgfi.Filter;

            _groups = new List<Group>();
            _fileHeader.Clear();

            _sbError.Clear();

            // The line parser is static, so it is initialised with this file's filter before any
            // line is parsed.
            EntryFileLineParser.Init(filter);

            _sbError = new StringBuilder();
            Encoding encoding = null;
            try
            {
                encoding = Util.GetEncoding(this.Path);
                // A null encoding is turned into an exception so it ends in the same catch: the
                // message goes to _sbError and null is returned.
                if (encoding == null)
                    throw (new Exception("Die Gruppendatei \n  --- " + Path + "--- \n ist nicht vorhanden !"));
                _lines = File.ReadAllLines(Path, encoding);
            }

            catch (Exception e)
            {
                _sbError.AppendLine(e.Message);
                return null;
            }

            int lineNbr = 0;

            bool withinCommentArea = false;
            bool ignoringGroup = false;
            int nbrGroups = 0;

            foreach (string line in _lines)
            {
                lineNbr++;

                // All checks use the trimmed text. Single comments are tested first, so
                // WithinCommentArea only sees other lines, and a line that closes a block still
                // counts as a comment.
                string txt = line.Trim();

                // Kommentarzeilen sind erlaubt 
                if (IsSingleCommentLine(txt) || WithinCommentArea(txt, ref withinCommentArea))
                {
                    if (CurrentGroup == null)
                        _fileHeader.Add(txt);
                    else
                        CurrentGroup.AddCommentLine(txt);
                }
                else
                    if (EntryFileLineParser.IsGroupLine(txt))
                    {
                        Group g = EntryFileLineParser.ParseGroupLine(txt, this.IsPublic);
                        if (g != null)
                        {
                            g.SetOutlookFlag(Calendar1.Data.Global.BasicSetup.OL_GroupName);

                            nbrGroups++;
                            // A public file may hold only one group: its second header is reported
                            // and reading stops for the rest of the file.
                            if (IsPublic && nbrGroups > 1)
                            {
                                _sbError.Append("Die Datei enthält mehr als eine Gruppe. Die übrigen Gruppen werden ignoriert\n");
                                break;
                            }


                            // Names are compared with ==, so the duplicate test is case sensitive.
                            // After a duplicate, ignoringGroup skips its property and entry lines
                            // until the next accepted header.
                            if (!GroupAlreadyExists(_groups, g))
                            {
                                if (pPgfi != null)
                                {
                                    g.PublGrFiInfo = pPgfi;
                                    pPgfi.GroupNameDisplayed = g.Name;
                                }

                                _groups.Add(g);
                                Debug.Print(string.Format("Zeile 292: Gruppe mit der Art {0}", g.Kind));
                                ignoringGroup = false;
                            }
                            else
                            {
                                ignoringGroup = true;
                                _sbError.Append("Gruppe \"" + g.Name + "\" kommt doppelt vor.\nDas zweite Auftreten wird ignoriert !\n" +
                                                            " Zeile: " + lineNbr.ToString() + " \n");
                            }
                        }
                        else
                            WriteParseError(lineNbr, txt, EntryFileLineParser.Error);

                    }
                    else
                        if (IsGroupPropertyLine(txt))
                        {

                            // With pPgfi given, a property or entry line before any header creates
                            // a group named after the file, so files without a header line still
                            // load.
                            if (CurrentGroup == null && pPgfi != null)
                            {
                                CreateGroupFromFileName(pPgfi);
                                nbrGroups++;
                            }

                            if (CurrentGroup != null && !ignoringGroup)
                            {
                                // Each property line also refreshes the display name and ownership
                                // flag kept in pPgfi.
                                EntryFileLineParser.ParseGroupPropertyLine(txt, CurrentGroup);

                                if (pPgfi != null)
                                {
                                    pPgfi.GroupNameDisplayed = CurrentGroup.Name;
                                    pPgfi.IsOwn = CurrentGroup.IsOwn;
                                }

                            }
                        }
                        else
                            if (!ignoringGroup)// Eintrag einer Gruppe
                            {
                                if (CurrentGroup == null && pPgfi != null)   // Für Museen gibt es keinen Gruppennamen z. B.
                                {
                                    CreateGroupFromFileName(pPgfi);
                                    nbrGroups++;
                                }

                                if (CurrentGroup != null)
                                {

                                    Entry t = EntryFileLineParser.ParseEntryLine(
                                            txt, CurrentGroup);

                                    if (t != null)
                                    {
                                        // For internet groups, a text marker that pPgfi holds for
                                        // this entry overrides the parsed one; NotSet keeps the
                                        // parsed value.
                                        if (CurrentGroup.IsNetGroup && pPgfi != null)
                                        {
                                            Consts.TM tm = pPgfi.GetTextmarkerValue(t);
                                            if (tm != Consts.TM.NotSet)
                                                t.TextmarkerValue = tm;

                                        }
                                        CurrentGroup.AddEntry(t);
                                    }
                                    else
                                    {
                                        // A null result for a line the filter removed is not an
                                        // error; any other null is reported with the parser's
                                        // message.
                                        if (!EntryFileLineParser.LineFilteredOut)
                                            WriteParseError(lineNbr, txt, EntryFileLineParser.Error);
                                    }
                                }
                                else
                                    WriteParseError(lineNbr, txt, "Eintrag ohne Gruppe (Fehlt die Zeile \"---- Gruppenname ------\"?)");

                            }


            }

            // The dialog text is a header part naming the file kind, followed by all collected
            // errors and a closing request to fix them. For public files pPgfi supplies the
            // displayed path.
            if (_sbError.Length > 0)
            {
                string title;
                var sbDlgPart = new StringBuilder();
                if (IsPublic)
                {
                    title = "Fehler Beim Laden von öffentlichen Dateien  ...";
                    sbDlgPart.AppendLine("----------------------------------------------------");
                    sbDlgPart.AppendLine("Fehler in der öffentlichen Datei: ");
                    sbDlgPart.AppendLine("--- " + pPgfi.DsplPathUrl + " ---");
                    sbDlgPart.AppendLine("----------------------------------------------------");
                    sbDlgPart.AppendLine();
                    _sbError.AppendLine();
                    _sbError.AppendLine("----------------------------------------------------");
                    _sbError.AppendLine("Bitte Fehler beheben (lassen)!");
                    _sbError.AppendLine("----------------------------------------------------\n");
                }
                else
                {
                    title = "Fehler beim Einlesen der Einträge der Kalenderdatei ...";
                    sbDlgPart.AppendLine("----------------------------------------------------");
                    sbDlgPart.AppendLine("Fehler in der privaten Kalenderdatei");
                    sbDlgPart.AppendLine("----------------------------------------------------");
                    sbDlgPart.AppendLine();
                    _sbError.AppendLine("----------------------------------------------------");
                    _sbError.AppendLine("Bitte Fehler in der Kalenderdatei beheben !");
                    _sbError.AppendLine("----------------------------------------------------\n");
                }

                MsgBoxes.Warning(sbDlgPart.ToString() + _sbError.ToString(), title);
            }
            else
                if (EntryFileLineParser.TTInfoOccurred && !IsPublic)
                {
                    // This runs only when parsing found no errors and the parser set
                    // TTInfoOccurred for a private file; the file is then rewritten from its
                    // private groups at once.
                    WritePrivateGroups(_groups);
                }

            return _groups;
        }

        /// <summary>
        /// Builds a header line from the file name without extension and parses it like a real
        /// header, so "Concerts.txt" gives "----- Concerts ----". The group is appended and becomes
        /// CurrentGroup.
        /// </summary>
        private void CreateGroupFromFileName(PublicGroupFileInfo pPgfi)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(pPgfi.DsplPathUrl);
            string line = "----- " + name + " ----";
            Group g = EntryFileLineParser.ParseGroupLine(line, this.IsPublic);
            if (g != null)
            {
                g.PublGrFiInfo = pPgfi;
                pPgfi.GroupNameDisplayed = g.Name;
                _groups.Add(g);
            }
        }

        /// <summary>
        /// Overwrites the whole file with pContent in Unicode. On failure, ErrorText holds the
        /// localized message plus the exception text, and false is returned.
        /// </summary>
        public bool Write(string pContent)
        {
            bool okay = false;
            try
            {
                using (StreamWriter sw = new StreamWriter(this.Path, false, Encoding.Unicode))
                {
                    sw.Write(pContent);
                    sw.Close();
                }
                okay = true;
            }
            catch (Exception e)
            {
                _sbError = new StringBuilder(TG.get("Err_WritingEntryFile", Path) + "\n------------------\n" + e.Message);

            }
            return okay;
        }


        public bool WritePrivateGroups(List<Group> pGroups)
        {
            // Public groups are dropped, so only the user's own groups are saved to the private
            // file.
            List<Group> privateGroupList = pGroups.Where(k => !k.IsPublic).ToList();
            return Write(privateGroupList);
        }
        /// <summary>
        /// Writing one group rewrites the whole file with just that group after the header
        /// comments.
        /// </summary>
        public bool Write(Group pGroup)
        {
            List<Group> groups = new List<Group>();
            groups.Add(pGroup);
            return this.Write(groups);
        }

        /// <summary>
        /// Rewrites the whole file: first the header comments, then for each group its header,
        /// property lines, entries and comment lines. Comments read inside a group therefore end up
        /// after its entries.
        /// </summary>
        public bool Write(List<Group> pGroups)
        {
            bool okay = false;
            try
            {
                using (StreamWriter sw = new StreamWriter(this.Path, false, Encoding.Unicode))
                {
                    foreach (string txt in _fileHeader)
                    {
                        sw.WriteLine(txt);
                    }

                    foreach (Group g in pGroups)
                    {

                        // Groups whose file info marks them as internet files are skipped.
                        if (g.PublGrFiInfo != null && g.PublGrFiInfo.IsInternetFile)    // von einem Internet-Webdav-Server
                            continue;

                        // Entries are sorted on the group itself before writing.
                        g.SortTermine();

                        // Only birthday groups carry their group sign in the header, e.g. "B:
                        // Name" instead of " Name".
                        string grpsign = (g.Kind == Group.Kinds.Birthday) ? g.GroupSign + ":" : "";
                        // A birthday group with sign "B" and name "Family" gives
                        // "--------------------- B: Family" plus trailing dashes. Other kinds get
                        // two spaces between the dashes and the name.
                        sw.WriteLine(MRG + "--------------------- " + grpsign + " " + g.NamePure + " --------------------------");

                        if (IsPublic)
                        {
                            // Public files carry the author (the current Windows user name), the
                            // release flag from IsCommon, the colour index and the bold flag;
                            // private files get none of these.
                            sw.WriteLine(GroupPropsLine("Autor", System.Environment.UserName));
                            sw.WriteLine(GroupPropsLine("Freigabe", (this.IsCommon) ? "1" : "0"));
                            sw.WriteLine(GroupPropsLine("Farbe", g.GroupFgColorIdx.ToString()));
                            sw.WriteLine(GroupPropsLine("Fett", (g.IsBold) ? "1" : "0"));
                        }

                        // Alarm is written only when it is not -1, and the TM line only when a
                        // marker is set.
                        if (g.AlarmLevel != -1)
                            sw.WriteLine(GroupPropsLine("Alarm", g.AlarmLevel.ToString()));

                        if (g.TextmarkerValue != Consts.TM.NotSet)
                            sw.WriteLine(GroupPropsLine("TM", ((int)g.TextmarkerValue).ToString()));

                        // The longest name over all entries sets the column width passed to
                        // ToCalFileLine. This includes expired entries that CompressEntries later
                        // drops, and it keeps the names aligned.
                        var maxNameLength = 0;

                        if (g.Entries.Length > 0)
                            maxNameLength = g.Entries.Max(p => p.Name.Length);


                        List<Entry> entriesToWrite = CompressEntries(g);


                        foreach (var entry in entriesToWrite)
                        {
                            var linePrefix = entry.Deaktivated ? "" : MRG;

                            sw.WriteLine(linePrefix + entry.ToCalFileLine(maxNameLength));
                        }

                        foreach (string txt in g.CommentLines)
                        {
                            sw.WriteLine(txt);
                        }

                    }

                    sw.Close();

                }
                okay = true;


            }
            catch (Exception e)
            {
                _sbError = new StringBuilder("Fehler beim Speichern von " + this.Path + " \n\n" + e.Message);
            }
            return okay;
        }



        public bool OpenEditor(bool pWaitForExit)
        {

            // The time is taken before the editor starts, so ChangedByEditor can tell whether the
            // file was saved during editing.
            _lastWriteTime = File.GetLastWriteTime(this.Path);


            // Process.Start opens the file path. It can return null when no new process starts,
            // and waiting is then skipped; the method always returns true.
            using (var proc = System.Diagnostics.Process.Start(Path))
            {
                if (pWaitForExit && proc != null)
                    proc.WaitForExit();
            }

            return true;
        }

        /// <summary>
        /// True when the file was written after OpenEditor recorded its time. Before any OpenEditor
        /// call, the stored MinValue makes any file count as changed.
        /// </summary>
        public bool ChangedByEditor()
        {
            return File.GetLastWriteTime(this.Path) > _lastWriteTime;
        }

        /// <summary>
        /// Comments are empty lines, a lone "#", and lines starting with "##", "# ", "#x" or "//".
        /// Other "#" lines, such as "#*" property lines, are not comments.
        /// </summary>
        bool IsSingleCommentLine(string line)
        {
            return (string.IsNullOrEmpty(line) ||
                            line.StartsWith("##") ||
                            line.StartsWith("# ") ||
                            line.StartsWith("#x") ||
                            line.StartsWith("//") ||
                            (line.StartsWith("#") && line.Length < 2));
        }

        bool IsGroupPropertyLine(string line)
        {
            return !string.IsNullOrEmpty(line) && (line.StartsWith("#*"));
        }

        /// <summary>
        /// Example: GroupPropsLine("Farbe", "3") gives "  #* Farbe=3", which IsGroupPropertyLine
        /// recognises after trimming when the file is read back.
        /// </summary>
        private string GroupPropsLine(string pPropName, string pValueStr)
        {
            return MRG + "#* " + pPropName + "=" + pValueStr;
        }



        private bool GroupAlreadyExists(List<Group> pGroupList, Group pGroup)
        {
            bool exists = false;

            foreach (Group g in pGroupList)
            {
                if (g.Name == pGroup.Name)
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        // Methode läuft in einer Schleife. Mehrere aufeinanderfolgende
        // Zeilen können durchstreift wertden
        bool WithinCommentArea(string pLine, ref bool pNextWithinCommArea)
        {

            bool withinCommentArea = pNextWithinCommArea;

            if (pLine.StartsWith("/*"))
            {
                withinCommentArea = true;
                pNextWithinCommArea = true;
            }

            if (pLine.EndsWith("*/"))
            {
                withinCommentArea = true;
                pNextWithinCommArea = false;
            }

            return withinCommentArea;

        }

        void WriteParseError(int pLineNbr, string pLine, string pErrorText)
        {
            // Each error is a separator line, then the line number padded to two characters, the
            // text in brackets, and the message on an indented line, e.g. "Zeile  7   [text] :".
            _sbError.AppendLine("-------------------------------------------------");
            _sbError.AppendLine("Zeile " + pLineNbr.ToString().PadLeft(2) +
                                "   [" + pLine + "] : \n" +
                                "       " + pErrorText);
        }


        // Nur Termine der Gruppe zurückgeben, deren letzter Termin noch nicht abgelaufen ist
        private List<Entry> CompressEntries(Group g)
        {
            // Entries flagged IsEndOfPeriod are dropped, and each remaining one is added as its
            // CloneForWrite result.
            var retList = new List<Entry>();
            foreach (var e in g.Entries)
            {
                if (!e.IsEndOfPeriod)
                    retList.Add(e.CloneForWrite());
            }

            return retList;


        }
    }
}
