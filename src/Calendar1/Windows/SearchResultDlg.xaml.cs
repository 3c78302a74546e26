/*
 * A list of entries found by a search, sorted by date. Double-click, the Open command or
 * Return/Escape act on it. Opening an entry hands it to the owning CalendarWdw for editing and
 * then updates the list from the result. The constructor adds Escape and Return as gestures to the
 * shared ApplicationCommands.Close command, and Window_Closed removes them again. A parallel list,
 * _selEntries, tracks the current multi-selection for RealSelectedEntryCount.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;


using Calendar1.Utilities;
using Calendar1.Constants;
using Calendar1.Entities;
using Calendar1.Data;


#endregion "Using Directives"

namespace Calendar1.Windows
{
    // ##########################################################

    public partial class SearchResultDlg : Window
    {


        #region attribute region

            /// <summary>
            /// These are percentages of the primary screen size used as the window's maximum size.
            /// For example, a 1920x1080 screen gives at most 1440x810.
            /// </summary>
            private const double MaxWidthProz = 75;
            private const double MaxHeightProz = 75;

            private CalendarWdw _motherWdw;
            private List<Entities.Entry> _entriesFound;
            private CalEntryData _calEntryData;
            private CollectionView _cvw;
            private List<Entry> _selEntries;


        #endregion "attribute region"

        #region construction and destruction region

            /// <summary>
            /// Initializes a new instance of the <see cref="SearchResultDlg"/> class.
            /// </summary>
            /// <param name="pEntriesFound">The entries found.</param>
            /// <param name="pMotherWdw"></param>
            public SearchResultDlg(List<Entry> pEntriesFound,CalendarWdw pMotherWdw)
            {
                this._motherWdw = pMotherWdw;

                // define new commands
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, DisplayCmdEH));
                CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseCmdEH));

                // define new shortcut
                ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Escape));
                // The gestures are added to a static command that all windows share. Without the
                // removal in Window_Closed, each opening of the dialog would add another pair.
                ApplicationCommands.Close.InputGestures.Add(new KeyGesture(Key.Return));


                // This list must exist before SelectedIndex is set below, because that raises
                // SelectionChanged, which adds to it.
                this._selEntries = new List<Entry>();
                InitializeComponent();

                MaxWidth = SystemParameters.PrimaryScreenWidth * MaxWidthProz / 100;
                MaxHeight = SystemParameters.PrimaryScreenHeight * MaxHeightProz / 100;

                _calEntryData = CalendarStarter.CalEntryData;

                _entriesFound = pEntriesFound;
                lvwEntriesFound.ItemsSource = _entriesFound;
                if (_entriesFound.Count > 0)
                {
                    lvwEntriesFound.SelectedIndex = 0;
                }
                this._cvw = (CollectionView)CollectionViewSource.GetDefaultView(_entriesFound);
                // The view is the default view of the same list that is bound to the ListView, so
                // this sort sets the displayed order.
                this._cvw.SortDescriptions.Add(new SortDescription("Date", ListSortDirection.Ascending));

            }




        #endregion "construction and destruction region"

        #region event handlers

            private void DisplayCmdEH(object sender, ExecutedRoutedEventArgs e)
            {
                if (lvwEntriesFound.SelectedIndex <0)
                {
                    ApplUtil.WarningMsgBox("Bitte Eintrag auswählen", "Hinweis");
                    return;
                }
                
                Entry Entry = this._cvw.CurrentItem as Entry;
                if (Entry != null && Entry.Group != null)
                {
                    // A null result is taken as a cancelled edit and leaves the list unchanged. If
                    // a different instance comes back, it takes the place of the old entry. The same
                    // instance comes back for a deleted entry and for one left as it was; only the
                    // one still in its group stays.
                    Entry NewEntry = this._motherWdw.HandleEditEntry(Entry);
                    if (NewEntry != null)
                    {
                        this._entriesFound.Remove(Entry);
                        if (NewEntry != Entry || Array.IndexOf(Entry.Group.Entries, Entry) >= 0) this._entriesFound.Add(NewEntry);
                        // A plain List does not notify the view of changes. Refresh shows the
                        // removal and addition, and re-sorts so a replaced entry moves to its new
                        // date.
                        this._cvw.Refresh();
                    }
                }
                else
                {
                    PrivoVan.Util.WarningMsgBox("Entry not found.");
                }
            }

            private void CloseCmdEH(object sender, ExecutedRoutedEventArgs e)
            {
                this.Close();
            }


            private void lvwEntriesFound_MouseDoubleClick(object sender, MouseButtonEventArgs e)
            {
                Entry Entry = lvwEntriesFound.SelectedItem as Entry;
                if (Entry != null)
                {
                    // DisplayCmdEH does not read its sender or its arguments, so null is passed
                    // for both.
                    this.DisplayCmdEH(null, null);
                }
            }

            private void lvwEntriesFound_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // The selection is mirrored without duplicates. Items added are kept once, and
                // items removed are dropped.
                foreach (Entry Entry in e.AddedItems)
                {
                    if (!this._selEntries.Contains(Entry))
                        this._selEntries.Add(Entry);
                }
                foreach (Entry Entry in e.RemovedItems)
                {
                    this._selEntries.Remove(Entry);
                }
            }

            private void Window_Closed(object sender, EventArgs e)
            {
                // Removes the two gestures added in the constructor, the Return gesture and then
                // the Escape gesture.
                int lastIndex = ApplicationCommands.Close.InputGestures.Count;
                // Gestures are removed by position from the end, so this relies on the two added
                // in the constructor still being last.
                if (lastIndex > 0)
                    ApplicationCommands.Close.InputGestures.RemoveAt(lastIndex - 1);
                lastIndex = ApplicationCommands.Close.InputGestures.Count;
                if (lastIndex > 0)
                    ApplicationCommands.Close.InputGestures.RemoveAt(lastIndex - 1);
            }



        #endregion "event handlers"
        #region private method

            /// <summary>
            /// This counts the selected entries that belong to a writable group. A period whose
            /// start and end are both selected counts once. The end entry is skipped when its
            /// partner is also selected, so selecting both ends of one period gives 1.
            /// </summary>
            private int RealSelectedEntryCount()
            {
                int result = 0;
                foreach (Entry Entry in this._selEntries)
                {
                    if (Entry.Group != null && Entry.Group.IsWritable)
                    {
                        if (!Entry.IsEndOfPeriod || !this._selEntries.Contains(Entry.PartnerEntry))
                            result++;
                    }
                }
                return result;
            }


        #endregion "private method"



        #region constants region

            private static SolidColorBrush FreeHolidayClr = Brushes.Salmon;
            private static SolidColorBrush NotFreeHolidayClr = Brushes.White;

        #endregion "constants region"



    }
    // ##########################################################
}
