/*
 * A dialog that edits the Outlook import settings of a BasicSetup without touching the caller's
 * instance. The constructor clones the given setup, and SetMaskData fills the controls from that
 * copy. GetMaskData writes the controls back into the copy and validates them. Both the load and
 * the save button go through GetMaskData: loading always closes with DoLoadFromOutlookCalendar
 * set, while saving closes only if the copy differs from the original. After the window closes,
 * the caller reads DoLoadFromOutlookCalendar, DataChanged, groupExisting and Setup; Setup stays
 * null when the dialog is cancelled.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using Calendar1.Utilities;
using Calendar1.Constants;
using Calendar1.Data;
using Calendar1.Entities;
using PrivoVan;

namespace Calendar1.Windows
{
    /// <summary>
    /// Interaction logic for LoadFromOutlookCalendarDlg.xaml
    /// </summary>
    public partial class LoadFromOutlookCalendarDlg : Window
    {
        /// <summary>
        /// The working copy bound to the controls. _setupOrig is the caller's instance; it is only
        /// read, as the baseline for Equals and for the original group name.
        /// </summary>
        BasicSetup _setupWork;
        BasicSetup _setupOrig;
        /// <summary>
        /// The group the dialog was opened from; when it is null, the target name comes from the
        /// stored OL_GroupName.
        /// </summary>
        Group _groupCalledFrom;
        /// <summary>
        /// Remains null unless the load or save button closes the dialog; it then refers to the
        /// edited working copy.
        /// </summary>
        public BasicSetup Setup;


        public bool DoLoadFromOutlookCalendar { get; private set; }
        public bool DataChanged { get; private set; }
        /// <summary>
        /// Set by GetMaskData to true when a group with the entered target name already exists.
        /// </summary>
        public bool groupExisting { get; private set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="pBasicSetup">maßgebliche Basis-Einstellungen</param>
        public LoadFromOutlookCalendarDlg(BasicSetup pBasicSetup, Group pGroup)
        {
            InitializeComponent();
            _setupOrig = pBasicSetup;
            _groupCalledFrom = pGroup;
            // The clone must exist before SetMaskData, which reads from _setupWork.
            _setupWork = _setupOrig.Clone();
            SetMaskData();
            DoLoadFromOutlookCalendar = false;
            DataChanged = false;
        }

        /// <summary>
        /// Aus Outlook jetzt laden
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (GetMaskData())
            {
                DoLoadFromOutlookCalendar = true;
                // Compares the whole setup, but only the Outlook fields can differ, because the
                // dialog edits nothing else.
                DataChanged = !(_setupWork.Equals(_setupOrig));
                Setup = _setupWork;
                Close();
            }
        }

        /// <summary>
        /// Ladevorgaben speichern
        /// </summary>
        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            if (GetMaskData())
            {
                // Saving without any change keeps the dialog open and shows an info message;
                // DoLoadFromOutlookCalendar stays false on this path.
                DataChanged = !(_setupWork.Equals(_setupOrig));
                if (DataChanged)
                {
                    Setup = _setupWork;
                    Close();
                }
                else
                    MsgBoxes.Info(TG.get("Msg_NoDataChanged"));
            }
        }
        /// <summary>
        /// Dialog ohne Übernahme der Eingaben verlassen
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves Setup null and DoLoadFromOutlookCalendar false. A failed GetMaskData may
            // already have changed _setupWork, but that copy is discarded.
            Close();
        }

        /// <summary>
        /// Geburtstage / Jubiläen als alleiniges Ziel gewählt
        /// </summary>
        private void cbxBirthdaysOnly_Click(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked from code does not raise Click, so clearing the other boxes here
            // does not run their handlers.
            if (cbxBirthdaysOnly.IsChecked.Value)
            {
                // ... dann insbesondere Schalter für Hintergrundladevorgang
                // nicht zugelassen !!!
                cbxLoadAtProgramStart.IsChecked = false;
                cbxNoBirthdays.IsChecked = false;
            }
        }

        /// <summary>
        /// Geburtstage / Jubiläen ausschließen
        /// </summary>
        private void cbxNoBirthdays_Click(object sender, RoutedEventArgs e)
        {
            // Keeps "no birthdays" and "birthdays only" mutually exclusive; unchecking does
            // nothing to the other box.
            if (cbxNoBirthdays.IsChecked.Value)
                cbxBirthdaysOnly.IsChecked = false;
        }

        /// <summary>
        /// privat gekennzeichnete Einträge exklusiv laden
        /// </summary>
        private void cbxPrivatesOnly_Click(object sender, RoutedEventArgs e)
        {
            // Same mutual exclusion for private entries: choosing "private only" clears "no
            // privates".
            if (cbxPrivatesOnly.IsChecked.Value)
                if (cbxNoPrivates.IsChecked.Value)
                    cbxNoPrivates.IsChecked = false;
        }

        /// <summary>
        /// privat gekennzeichnete Einträge ausschließen
        /// </summary>
        private void cbxNoPrivates_Click(object sender, RoutedEventArgs e)
        {
            // The mirror case: choosing "no privates" clears "private only".
            if (cbxNoPrivates.IsChecked.Value)
            {
                if (cbxPrivatesOnly.IsChecked.Value)
                    cbxPrivatesOnly.IsChecked = false;
            }
        }

        /// <summary>
        /// Maximale Dialoggröße nach dem Laden festlegen
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // die max-Einstellungen werden wieder aus muy gründen überschrieben
            MaxHeight = ActualHeight;
            // After the first layout, the height cannot grow beyond its initial size, and the
            // width can grow by half; a window 400 wide may reach 600.
            MaxWidth = ActualWidth * 1.5;
            // Stops the time-range group box from widening when the window grows.
            gbxZeitraum.MaxWidth = gbxZeitraum.ActualWidth;
        }

        /// <summary>
        /// Outlook-Kalender oder abh. Kalender Lade-Schalter klicked
        /// </summary>
        private void cbxLoadCal_Click(object sender, RoutedEventArgs e)
        {
            // The filter text box applies only to sub-calendars, so it is usable only while that
            // box is checked.
            if (cbxLoadSubCals.IsChecked.Value)
                tbxLoadSubCalsFilter.IsEnabled = true;
            else
                tbxLoadSubCalsFilter.IsEnabled = false;
            // With neither calendar selected, both buttons are disabled. This runs only on click,
            // so the initial button state does not depend on the stored flags.
            if (!cbxLoadMainCal.IsChecked.Value && !cbxLoadSubCals.IsChecked.Value)
            {
                btnLoad.IsEnabled = btnSaveSettings.IsEnabled = false;
            }
            else
                btnLoad.IsEnabled = btnSaveSettings.IsEnabled = true;
        }

        /// <summary>
        /// Init Maskendaten
        /// </summary>
        void SetMaskData()
        {
            cbxLoadMainCal.IsChecked = _setupWork.OL_LoadMainCal;
            cbxLoadSubCals.IsChecked = _setupWork.OL_LoadSubCals;
            tbxLoadSubCalsFilter.Text = _setupWork.OL_SubCalsFilter;
            tbxLoadSubCalsFilter.IsEnabled = cbxLoadSubCals.IsChecked.Value;
            cbxLoadAtProgramStart.IsChecked = _setupWork.OL_LoadAtProgramStart;
            tbxDaysBack.Text = _setupWork.OL_DaysBack.ToString(); ;
            tbxDaysForw.Text = _setupWork.OL_DaysForw.ToString();
            // A calling group overrides the stored target name.
            tbxAimGroupName.Text = _groupCalledFrom == null ? _setupWork.OL_GroupName : _groupCalledFrom.Name;
            cbxBirthdaysOnly.IsChecked = _setupWork.OL_BirthdaysOnly;
            cbxNoBirthdays.IsChecked = _setupWork.OL_NoBirthdays;
            cbxPrivatesOnly.IsChecked = _setupWork.OL_PrivateOnly;
            cbxNoPrivates.IsChecked = _setupWork.OL_NoPivates;
            tbxCategories.Text = _setupWork.OL_Categories;
        }


        /// <summary>
        /// Maskeneinträge holen & validieren
        /// </summary>
        /// <returns>true = Daten ok</returns>
        bool GetMaskData()
        {
            _setupWork.OL_LoadMainCal = cbxLoadMainCal.IsChecked.Value;
            _setupWork.OL_LoadSubCals = cbxLoadSubCals.IsChecked.Value;
            _setupWork.OL_SubCalsFilter = tbxLoadSubCalsFilter.Text;

            // Zeitraum =====================    
            _setupWork.OL_DaysBack = PrivoVan.Util.TextBoxToInt(tbxDaysBack, 0, BasicSetup.OutlookDaysBack_MAX);
            // Int32.MinValue is the value treated as rejected input. The earlier fields are
            // already written to the working copy when this returns false.
            if (_setupWork.OL_DaysBack == Int32.MinValue)
                return false;
            _setupWork.OL_DaysForw = PrivoVan.Util.TextBoxToInt(tbxDaysForw, 0, BasicSetup.OutlookDaysForw_MAX);
            if (_setupWork.OL_DaysForw == Int32.MinValue)
                return false;

            // sonstiger Kram ================
            _setupWork.OL_LoadAtProgramStart = cbxLoadAtProgramStart.IsChecked.Value;

            // Zieltermingruppen Name ermitteln
            // (kann durch Erstsetzung von Parent-Dlg vorgegeben sein)
            _setupWork.OL_GroupName = tbxAimGroupName.Text.Replace(Consts.BirthDayGroupSign + ":", "").Trim ();
            // The name has already lost every "BirthDayGroupSign:" prefix and surrounding
            // whitespace, so input made only of spaces ends up empty here.
            if (String.IsNullOrEmpty(_setupWork.OL_GroupName))
            {
                MsgBoxes.Warning(TG.get("OLDlg_msg_EnterNameForAimGroup"));
                // Ten spaces are inserted and selected so the user can type over them; left
                // unchanged, they trim back to empty on the next attempt.
                tbxAimGroupName.Text = "          ";
                tbxAimGroupName.SelectAll();
                tbxAimGroupName.Focus();
                return false;
            }

            // B'Tage-Auswertung abhandeln usw.
            _setupWork.OL_BirthdaysOnly = cbxBirthdaysOnly.IsChecked.Value;
            _setupWork.OL_NoBirthdays = cbxNoBirthdays.IsChecked.Value;
            _setupWork.OL_PrivateOnly = cbxPrivatesOnly.IsChecked.Value;
            _setupWork.OL_NoPivates = cbxNoPrivates.IsChecked.Value;
            _setupWork.OL_Categories = tbxCategories.Text;


            // Matches by exact, case-sensitive name; when several groups match, only the first is
            // checked below.
            var groups = CalendarStarter.CalEntryData.Groups.Where<Group>(p => p.Name == _setupWork.OL_GroupName).ToList<Group>();

            groupExisting = groups.Count() > 0;

            // An existing target must have the matching kind: Birthday when birthdays only are
            // imported, Termin otherwise.
            if (groupExisting) // Zielgruppe existiert bereits
            {
                // prüfen, Art zur Vorgabe Zielgruppenart passt
                if (_setupWork.OL_BirthdaysOnly && groups.First<Group>().Kind !=  Group.Kinds.Birthday)
                {
                    MsgBoxes.Warning(TG.get("OLDlg_msg_AimMustBeBirthdayGroupET"));
                    tbxAimGroupName.SelectAll();
                    tbxAimGroupName.Focus();
                    return false;
                }

                if (!_setupWork.OL_BirthdaysOnly && groups.First<Group>().Kind != Group.Kinds.Termin)
                {
                    MsgBoxes.Warning(TG.get("OLDlg_msg_AimMustBeEventGroupET"));
                    tbxAimGroupName.SelectAll();
                    tbxAimGroupName.Focus();
                    return false;
                }

            }

            // prüfen, ob Zielgruppe geändert wurde und bestehende Zielgruppe nicht leer ist
            if (groupExisting && (_setupWork.OL_GroupName != _setupOrig.OL_GroupName) && (groups.First<Group>().Entries.Length > 0))
            {
                // Asked only when the target group exists, differs from the originally stored name
                // and already has entries; answering No keeps the dialog open.
                if (MsgBoxes.Question(TG.get("OLDlg_msg_AimGroupWillbeDeleeted")) == MessageBoxResult.No)
                    return false;
            }

            // All checks passed; _setupWork now holds every control value and groupExisting is
            // current.
            return true;
        }
    }
}
