/*
 * Keeps the list of public group files, given as local paths or web URLs, and stores it as XML at
 * Global.PublicGroupFileInfosFilePath. LoadFromXMLFile is the entry point: it reads the stored
 * list, or creates and saves an empty one, then runs CheckData on each entry. The methods that add
 * entries save at once. The delete and reorder methods only change the list in memory, and the
 * deletes only set HasChanged, so a caller must call SaveToXMLFile afterwards. The list lives in a
 * static field, so all instances work on the same list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using PrivoVan;
using Calendar1.Entities;

namespace Calendar1.Data
{
    public class PublicGroupFileInfos
    {
        const bool OK = true;
        const bool ERROR = false;

        /// <summary>
        /// Static behind instance properties: every instance shares this list, and each constructor
        /// call replaces it with a new empty one.
        /// </summary>
        static List<PublicGroupFileInfo> _fileInfos;        // in .../Calendar1_XML/PublicGroupFileInfos.xml
        public List<PublicGroupFileInfo> FileInfos { get { return _fileInfos; } set { _fileInfos = value; } }
        public PublicGroupFileInfo this[Int32 i] { get { return _fileInfos[i]; } }
        public Int32 Count { get { return _fileInfos.Count; } }
        public bool HasChanged { get; set; }

        public string ErrorText { get; set; }
        /// <summary>
        /// An empty string means the last method that set ErrorText had no error.
        /// </summary>
        public bool HasError { get { return ErrorText.Length > 0; } }
        public String DefaultPublicFileDirectory { get; set; }
        public string LastUrl { get; set; }
        public List<String> Paths { get { return _fileInfos.Select(p => p.DsplPathUrl).ToList(); } }

        #region Constructor
        public PublicGroupFileInfos()
        {
            _fileInfos = new List<PublicGroupFileInfo>();
            HasChanged = false;
            ErrorText = String.Empty;
            DefaultPublicFileDirectory = Global.ApplDir;
            LastUrl = String.Empty;
        }
        #endregion
        public static PublicGroupFileInfos LoadFromXMLFile()
        {
            PublicGroupFileInfos xPublicGroupFileInfos = null;
            xPublicGroupFileInfos = Util.ReadFromXML<PublicGroupFileInfos>(Global.PublicGroupFileInfosFilePath);
            // When reading yields null, the new empty list is written so the file exists next
            // time; a failed write there shows only in that instance's ErrorText.
            if (xPublicGroupFileInfos == null)
            {
                xPublicGroupFileInfos = new PublicGroupFileInfos();
                xPublicGroupFileInfos.SaveToXMLFile();
            }

            foreach(var pgfi in xPublicGroupFileInfos.FileInfos)
            {
                pgfi.CheckData();
            }

            return xPublicGroupFileInfos;
        }
        public Boolean SaveToXMLFile()
        {
            Boolean xOk = Util.WriteToXML<PublicGroupFileInfos>(this, Global.PublicGroupFileInfosFilePath);
            if (!xOk)
                ErrorText = "Fehler beim Schreiben auf <" + Global.PublicGroupFileInfosFilePath +
                    ">" + Util.ErrorText;
            return xOk;
        }
        public bool LoadNewDiskFileInfo()
        {
            bool xNewLoaded = false;
            OpenFileDialog xOfd = new OpenFileDialog();
            xOfd.InitialDirectory = DefaultPublicFileDirectory;
            xOfd.Multiselect = true;
            xOfd.Filter = "Kalender1-Gruppendateien|*.txt";
            bool xIsFirst = true;
            Boolean xIsDirty = false;
            StringBuilder xSb = new StringBuilder();

            // With Multiselect each chosen .txt file becomes its own entry; a cancelled dialog
            // adds nothing and returns false.
            if (xOfd.ShowDialog() == true)
            {
                foreach (String xPath in xOfd.FileNames)
                {
                    _fileInfos.Add(new PublicGroupFileInfo(xPath));
                    xIsDirty = true;
                    // Only the first selected file's folder becomes the next starting folder of
                    // the dialog.
                    if (xIsFirst)
                    {
                        xNewLoaded = true;
                        DefaultPublicFileDirectory = Path.GetDirectoryName(xPath);
                        xIsFirst = false;       // das erste Verzeichnis als Default nehmen
                    }
                    HasChanged = true;
                }
                // One save covers all files added in this call, rather than one save per file.
                if (xIsDirty && !SaveToXMLFile())               // wenn etwas hinzugekommen ist
                    xSb.Append(ErrorText);
            }

            // xSb holds only a failed save's error text, so this clears ErrorText otherwise.
            ErrorText = xSb.ToString();
            return xNewLoaded;
        }
        
        /// <summary>
        /// speichert die Url der zuletzt genutzte Quelle in "LastUrl"
        /// macht einen XML-Save im wenn Internetdatei ok
        /// </summary>
        public Boolean LoadNewNetFileInfo(String pUrl, String pFilter)
        {
            // The URL must download successfully before it is added or reactivated; on a failed
            // download nothing in the list changes.
            Util.InternetResult xDlResult = Util.DownLoadFilePlus(pUrl, String.Empty);
            if (xDlResult != Util.InternetResult.Ok)
            {
                    ErrorText = "Fehler beim Downlaod von --- " + pUrl + " --- !\n\n " +
                        Util.ErrorText;
                return false;
            }
            // An earlier deactivated entry with the same URL is reactivated instead of being added
            // a second time. That path does not set LastUrl. Either way the list is saved, and a
            // failed save returns false with its ErrorText.
            var xDeactivatedInternetFiles = _fileInfos.Where(
                fi => fi.Url == pUrl && fi.Status == PublicGroupFileInfo.StatusE.Deaktiviert);
            if (xDeactivatedInternetFiles.Count() == 0)
            {
                LastUrl = pUrl;
                FileInfos.Add(new PublicGroupFileInfo(pUrl, pFilter, true));     // eigetragen und "geprueft"
            }
            else            // war schon vorhanden und deaktiviert
            {
                // The Where query is deferred and runs again for this loop; setting Status changes
                // entries, not the list, so the loop is unaffected.
                foreach (var xFi in xDeactivatedInternetFiles)
                    xFi.Status = PublicGroupFileInfo.StatusE.Aktiv;         // reaktivieren
            }
            ErrorText = String.Empty;
            return SaveToXMLFile();
        }

        public void DeleteFileInfo(Int32 pIdx)
        {
            // An index outside the list is ignored and leaves HasChanged as it was; nothing is
            // saved here.
            if (pIdx >= 0 && pIdx < _fileInfos.Count)
            {
                _fileInfos.RemoveAt(pIdx);
                HasChanged = true;
            }
        }
        public void DeleteFileInfo(PublicGroupFileInfo pPgfi)
        {
            // HasChanged is set for any non-null argument, whether or not Remove found it in the
            // list.
            if (pPgfi != null) 
            {
                _fileInfos.Remove(pPgfi);
                HasChanged = true;
            }
        }
        public void Reverse(Int32 pIdx, Int32 pOffs)
        {
            // List.Reverse(index, count): pOffs is the count, so Reverse(3, 2) swaps entries 3 and
            // 4, and a range past the end throws. HasChanged is not set and nothing is saved.
            _fileInfos.Reverse(pIdx, pOffs);
        }

        public void Add(PublicGroupFileInfo pPgfi)
        {
            if (pPgfi == null)
                return;
            _fileInfos.Add(pPgfi);
            // Only disk files move the default folder; a path that GetDirectoryName rejects is
            // ignored and the entry stays added.
            if (!pPgfi.IsInternetFile)
            {
                try
                {
                    DefaultPublicFileDirectory = Path.GetDirectoryName(pPgfi.Path);
                }
                catch (Exception) { }
            }

            // The save result is not returned; a failure shows only in ErrorText.
            SaveToXMLFile();
        }
    }
}
