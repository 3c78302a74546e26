/*
 * Filters calendar entries by a substring of their name and, optionally, their comment. The
 * constructor fixes the search text, the case option, the comment option and an optional entry
 * list. Search then scans that list, or every entry of every group in CalendarStarter.CalEntryData
 * when the list is null. It returns the matches in the order it visits them.
 */
using System;
using System.Collections.Generic;
using Calendar1.Entities;


namespace Calendar1.Handler
  {
  public class Searcher
    {
    public enum SearchRange { All, Group }

    #region instance vars
    private string _searchText;
    private bool _optionIsCaseSensitive;
    private bool _optionCommentsToo;
    /// <summary>
    /// Null selects the all-groups scan in Search; an empty list gives an empty result.
    /// </summary>
    private List<Entry> _entriesToCheck = null;
    #endregion instancevars


    #region Constructor
    public Searcher(string pSearchText, bool pOptionCaseSensitive, bool pOptionCommentsToo, List<Entry> pEntriesToCheck)
      {
      this._searchText = pSearchText;
      this._optionIsCaseSensitive = pOptionCaseSensitive;
      this._optionCommentsToo = pOptionCommentsToo;
      this._entriesToCheck = pEntriesToCheck;
      }
    #endregion Constructor


    #region Search
    public List<Entry> Search()
      {
      List<Entry> resultList = new List<Entry>();
      // In case-insensitive mode both sides are lowercased, so "Mai" becomes "mai" and matches a
      // name "MAI Fest". An empty search text is contained in every string, so it matches every
      // entry.
      string searchText = (this._optionIsCaseSensitive) ? this._searchText : this._searchText.ToLower();
      bool found;
      string entryText;

      if (this._entriesToCheck == null)
        {
        foreach (Group grp in CalendarStarter.CalEntryData.Groups)
          {
          foreach (Entry ent in grp.Entries)
            {
            entryText = (this._optionIsCaseSensitive) ? ent.Name : ent.Name.ToLower();
            found = entryText.Contains(searchText);
            // The comment is checked only when the name did not match, so each entry is added at
            // most once.
            if (!found && this._optionCommentsToo)
              {
              entryText = (this._optionIsCaseSensitive) ? ent.Comment : ent.Comment.ToLower();
              found = entryText.Contains(searchText);
              }
            if (found) resultList.Add(ent);
            }
          }
        }
      else
        {
        foreach (Entry ent in this._entriesToCheck)
          {
          entryText = (this._optionIsCaseSensitive) ? ent.Name : ent.Name.ToLower();
          found = entryText.Contains(searchText);
          if (!found && this._optionCommentsToo)
            {
            entryText = (this._optionIsCaseSensitive) ? ent.Comment : ent.Comment.ToLower();
            found = entryText.Contains(searchText);
            }
          if (found) resultList.Add(ent);
          }
        }
      return resultList;
      }
    #endregion Search
    }
  }
