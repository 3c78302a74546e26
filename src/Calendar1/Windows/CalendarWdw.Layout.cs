/*
 * Builds the main calendar window in code and wires up its periodic and system-level behaviour.
 * InitializeComponent creates the menus, toolbars, the scrollable grid of month columns and the
 * bottom control area. It also puts the two day-row context menus into the window resources so
 * they can be shared. A DispatcherTimer drives the clock text, the switch to a new day and a
 * periodic refresh of disk groups. A Win32 hook reports when the user finishes moving or resizing
 * the window. Splitter handlers and ShiftColumnWidths keep the month column widths in step with
 * the equal-width mode.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Windows.ViewModel;
using Calendar1.Utilities;
using System.Windows.Threading;

namespace Calendar1.Windows {
    /// <summary>
    /// The main window of the application
    /// </summary>
    public partial class CalendarWdw : Window, INotifyPropertyChanged {

        /// <summary>
        /// Win32 message sent once when the window's move or resize loop ends; WndProc reacts to
        /// it.
        /// </summary>
        private const int WM_EXITSIZEMOVE = 0x0232;

        /// <summary>
        /// Shift (rotate) the width's of the month columns (UserControl MonthCal)
        /// by a given amount. This will NOT change the visible width of the scrolling columns.
        /// Only the internal order of the month of the MonthCal instances is changed.
        /// </summary>
        private void ShiftColumnWidths(int pCntShift) {
            // Expects grdMonthCals to have exactly _calTimParams.CntMonth column definitions, one
            // per month; the rendered widths are captured first.
            double[] columns = new double[_calTimParams.CntMonth];
            int i = 0;
            foreach (ColumnDefinition g in grdMonthCals.ColumnDefinitions)
            {
                columns[i++] = g.ActualWidth;
            }
            // A positive shift moves widths toward the start and fills the freed tail with the
            // equal width: [100,120,140,160] shifted by 1 becomes [120,140,160,eq]. A shift at
            // least as large as the column count sets every column to the equal width.
            if (pCntShift > 0) 
            {
                for (i = 0; i < columns.Length - pCntShift; i++) {
                    columns[i] = columns[i + pCntShift];
                }
                for (; i < columns.Length; i++) {
                    columns[i] = _equalMonthUCWidth;
                }
            } 
            else if (pCntShift < 0) 
            {
                // A negative shift moves widths toward the end: [100,120,140,160] shifted by -2
                // becomes [eq,eq,100,120].
                int n = pCntShift * -1;
                for (i = columns.Length - 1; i >= n; i--) {
                    columns[i] = columns[i - n];
                }
                for (; i >= 0; i--) {
                    columns[i] = _equalMonthUCWidth;
                }
            }
            // EventHandlers for updating the MonthCal's are activated
            // for the widths of the columns, which makes that the 
            // contents of theMonthCal instances will be changed.
            i = 0;
            // Every column receives a fixed pixel width, even for a shift of 0, so any star or
            // auto sizing is replaced by the captured widths.
            foreach (ColumnDefinition g in grdMonthCals.ColumnDefinitions) {
                g.Width = new GridLength(columns[i++]);
            }
        }

        /// <summary>
        /// Remembers the width of the splitter's column (its Tag holds the column index) when a
        /// drag begins.
        /// </summary>
        private void gspl_DragStarted(object sender, DragStartedEventArgs e) {
            GridSplitter gspl = (GridSplitter)sender;
            // The Tag must hold a boxed int column index, or the cast throws. Width.Value is the
            // stored value, not ActualWidth, so for a star-sized column it is the star factor.
            _colWidthAtLastDragStart = grdMonthCals.ColumnDefinitions[(int)gspl.Tag].Width.Value;
        }

        /// <summary>
        /// The splitter moves the border between its column and the next one; the MinWidth
        /// (_monthUCMinWidth) of both columns limits it. A column that leaves its width at the drag
        /// start ends the mode of equal widths, so its width is kept in the user setup.
        /// </summary>
        private void gspl_DragDelta(object sender, DragDeltaEventArgs e) {
            GridSplitter gspl = (GridSplitter)sender;
            // Any difference switches the different-width mode on; nothing here switches it back
            // off.
            if (grdMonthCals.ColumnDefinitions[(int)gspl.Tag].Width.Value != _colWidthAtLastDragStart) {
                _differentColWidthMode = true;
            }
        }


        /// <summary>
        /// The timer is used to update the CurrentDateTimeText every second and
        /// to accomplish handling period state changes and data refreshing jobs.
        /// </summary>
        private void InitNStartTimer(int pCycleSeconds) {
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(pCycleSeconds); // Action will be called every x seconds
            _timer.Tick += new EventHandler(timer_Tick);
            // The countdown starts full, so the first disk refresh comes AUTOUPDATE_CYCLES ticks
            // after start.
            _autoupdateCycles = AUTOUPDATE_CYCLES;
            _timer.Start();
        }

        void timer_Tick(object sender, EventArgs e) {
            // While minimized nothing is updated and the countdown restarts, so a refresh follows
            // AUTOUPDATE_CYCLES ticks after restoring rather than at once.
            if (WindowState == WindowState.Minimized) {
                _autoupdateCycles = AUTOUPDATE_CYCLES;
                return;
            }
            // Update current date and time
            PropChanged("CurDateTimeText");

            // Handle the change to a new day
            DateTime td = DateTime.Now.Date;
            // Only a forward date change rebuilds the calendar; a clock set back leaves
            // Global.Today as it is.
            if (td > Global.Today) {
                Global.Today = td;
                DoUpdateCalendar();
            }

            // The countdown pauses while the entry dialog is visible; the clock and day-change
            // handling above still run.
            if (_dlgNewOrEditEntry != null && _dlgNewOrEditEntry.IsVisible)
                return;

            // Auto-refresh data from disk groups to show changes done by other instances of the application
            _autoupdateCycles--;
            // The counter is reset whether or not a refresh follows, so with no disk group
            // selected the cycle simply restarts.
            if (_autoupdateCycles <= 0) {
                _autoupdateCycles = AUTOUPDATE_CYCLES;
                int cntDisk = _selGroups.Where(g => g.IsDiskGroup).ToList().Count;
                if (cntDisk > 0) {
                    // Only if there is at least one disk group selected, there is a need to refresh
                    DoRefreshCalendar();
                }
            }
        }

        
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void PropChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Some other helper functions and EventHandlers
        /// <summary>
        /// Deep clone of object
        /// </summary>
        public static T DeepClone<T>(T from) {
            // This function is used to create a new group instance which is not 
            // bound to the original instance in the GroupForm used by the user.
            using (MemoryStream memoryStream = new MemoryStream()) {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // Serializing and deserializing the whole object graph gives a copy that shares no
                // references with from; every type in the graph must be serializable, or Serialize
                // throws.
                binaryFormatter.Serialize(memoryStream, from);
                memoryStream.Position = 0;
                return (T)binaryFormatter.Deserialize(memoryStream);
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e) {
            ToolBar toolBar = sender as ToolBar;
            // Both toolbar styles attach this handler; collapsing the template's overflow part
            // hides the overflow button, and a template without that part is left as it is.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null) {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Hook up a Win32 message handler to intercept the end of window sizing and moving
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            // The HwndSource exists only once the native window has been created, so the hook
            // cannot be added earlier, for example in the constructor.
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Receive the message sent when the user finished sizing or moving the window
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled) {
            if (msg == WM_EXITSIZEMOVE)  {
                WindowSizeOrPosChangedByUser();
            }
            // handled stays false and zero is returned, so every message, WM_EXITSIZEMOVE
            // included, still gets default processing.
            return IntPtr.Zero;
        }
        #endregion

        #region Layout
        /// <summary>
        /// Set by the first InitializeComponent call; later calls return at once, so controls and
        /// handlers are not created twice.
        /// </summary>
        private bool _contentLoaded;

        private DockPanel pnlMain;
        private Menu menuBar;
        private MenuItem mni0Country;
        private MenuItem mni0DetailLevel;
        private MenuItem mni1DetailLevelLow;
        private MenuItem mni1DetailLevelMedium;
        private MenuItem mni1DetailLevelHigh;
        private MenuItem mni1ShowMoonPhases;
        private MenuItem mni1SetLanguage;
        private MenuItem mni0CalendarSettings;
        private ToolBar tlbCommon;
        private ToolBar tlbReminding;
        private Button btnSticker;
        private ScrollViewer scvMonths;
        /// <summary>
        /// The grid of the month columns and the panel of the group selectors are printed, so
        /// Printing and PrintViewUC read them.
        /// </summary>
        internal Grid grdMonthCals;
        private ScrollViewer scvBottomArea;
        private DockPanel BottomArea;
        private DockPanel pnlControl;
        private Button btnClose;
        private Button btnOneMonthBackw;
        private Button btnHalfPageBackw;
        private Button btnPageBackw;
        private Button btnOpenTextfile;
        private Button btnSaveAsStandard;
        private Button btnPageForw;
        private Button btnHalfPageForw;
        private Button btnOneMonthForw;
        private TextBox tbxCntMonth;
        private Button btnCntMonthMinus;
        private Button btnCntMonthPlus;
        private Button btnCntMonthSet;
        private RadioButton rbnAllOff;
        private RadioButton rbnAllOn;
        private RadioButton rbnAllTermins;
        private RadioButton rbnAllBirthdays;
        private RadioButton rbnStartSetup;
        private RadioButton rbnRadioMode;
        private DockPanel dcpGroupSelectors;
        private ScrollViewer scvGroupSelectors;
        private Border brdGroupSelectors;
        internal WrapPanel stpGroupSelectors;

        /// <summary>
        /// Adds one menu item per command to pMenu; the item takes its header from the command's
        /// text. A null command adds a separator.
        /// </summary>
        private static void AddMenuItems(ItemsControl pMenu, params ICommand[] pCommands) {
            foreach (ICommand cmd in pCommands) {
                if (cmd == null) {
                    pMenu.Items.Add(new Separator());
                }
                else {
                    pMenu.Items.Add(new MenuItem() { Command = cmd });
                }
            }
        }

        /// <summary>
        /// The context menu of the day rows: for one or no selected entry (ctmCalendar) or for
        /// several (ctmMultiSelection). Both end with the three reminder items, the short-term
        /// entry reminder third from the end, whose header HandleNewShortTermEntryReminderCanExecute
        /// sets.
        /// </summary>
        private ContextMenu CreateDayRowsContextMenu(bool pMultiSelection) {
            ContextMenu ctm = new ContextMenu();
            // A context menu is not part of the window's visual tree, so its DataContext is set to
            // the window for the CurTextmarkerColor and TextmarkerColorNVisib bindings to resolve.
            ctm.DataContext = this;
            if (pMultiSelection) {
                AddMenuItems(ctm, DeleteEntries, null, CopyCmd, CutCmd, PasteCmd, SelectAll, null);
            }
            else {
                AddMenuItems(ctm, NewEntry, EditEntry, DeleteEntry, DayView, null, CopyCmd, CutCmd, PasteCmd, ReDoCmd, SelectAll, null);
            }
            // The text marker item shows a 12 by 12 square filled with the current marker colour
            // through the binding.
            MenuItem mniTextmarker = new MenuItem() { Command = UseTextmarker };
            Rectangle rctTextmarker = new Rectangle() { Width = 12, Height = 12 };
            rctTextmarker.SetBinding(Shape.FillProperty, new Binding("CurTextmarkerColor"));
            mniTextmarker.Icon = rctTextmarker;
            ctm.Items.Add(mniTextmarker);
            RoutedUICommand[] colorCmds = { SetTextmarkerColor1, SetTextmarkerColor2, SetTextmarkerColor3, SetTextmarkerColor4 };
            for (int i = 0; i < colorCmds.Length; i++) {
                MenuItem mniColor = new MenuItem() { Command = colorCmds[i] };
                // The binding path is built from the index: i = 0 gives TextmarkerColor1Visib,
                // matching SetTextmarkerColor1, so each colour item can be hidden on its own.
                mniColor.SetBinding(UIElement.VisibilityProperty, new Binding("TextmarkerColor" + (i + 1) + "Visib"));
                ctm.Items.Add(mniColor);
            }
            // DeleteTextmarks follows the colour items, and a separator divides it from the
            // reminder commands in both menu variants.
            AddMenuItems(ctm, DeleteTextmarks, null, NewShortTermEntryReminder, NewShortTermReminder, ManageRemindersCmd);
            return ctm;
        }

        /// <summary>
        /// Builds the window layout and connects the event handlers
        /// </summary>
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;

            PreviewKeyDown += new KeyEventHandler(Window_PreviewKeyDown);
            PreviewMouseUp += new MouseButtonEventHandler(Window_PreviewMouseUp);
            Closing += new CancelEventHandler(Window_Closing);
            Closed += new EventHandler(Window_Closed);
            Activated += new EventHandler(Window_Activated);
            Title = Constants.Consts.ApplName;
            StateChanged += new EventHandler(Window_StateChanged);
            LocationChanged += new EventHandler(Window_LocationChanged);

            Resources.Add("ctmCalendar", CreateDayRowsContextMenu(false));
            Resources.Add("ctmMultiSelection", CreateDayRowsContextMenu(true));

            ContextMenu = new ContextMenu();
            MenuItem mniContextInfo = new MenuItem();
            mniContextInfo.PreviewMouseUp += new MouseButtonEventHandler(MenuItem_PreviewMouseUp);
            mniContextInfo.Header = TG.get("Gen_Info");
            mniContextInfo.Click += new RoutedEventHandler(MenuItem_Click);
            ContextMenu.Items.Add(mniContextInfo);

            pnlMain = new DockPanel();
            Content = pnlMain;

            // Menu
            menuBar = new Menu();
            DockPanel.SetDock(menuBar, Dock.Top);
            pnlMain.Children.Add(menuBar);

            mni0Country = new MenuItem();
            mni0Country.Click += new RoutedEventHandler(mni0Country_Click);
            mni0Country.SubmenuOpened += new RoutedEventHandler(mni0Country_SubmenuOpened);
            menuBar.Items.Add(mni0Country);

            mni0DetailLevel = new MenuItem();
            menuBar.Items.Add(mni0DetailLevel);
            mni1DetailLevelLow = new MenuItem();
            mni1DetailLevelLow.Header = TG.get("DetailLevel_Low");
            mni1DetailLevelLow.Click += new RoutedEventHandler(mni1DetailLevelLow_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelLow);
            mni1DetailLevelMedium = new MenuItem();
            mni1DetailLevelMedium.Header = TG.get("DetailLevel_Medium");
            mni1DetailLevelMedium.Click += new RoutedEventHandler(mni1DetailLevelMedium_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelMedium);
            mni1DetailLevelHigh = new MenuItem();
            mni1DetailLevelHigh.Header = TG.get("DetailLevel_High");
            mni1DetailLevelHigh.Click += new RoutedEventHandler(mni1DetailLevelHigh_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelHigh);

            MenuItem mniView = new MenuItem();
            mniView.Header = TG.get("CalWdw_mni_View");
            menuBar.Items.Add(mniView);
            mni1ShowMoonPhases = new MenuItem();
            mni1ShowMoonPhases.Header = TG.get("CalWdw_mni_ShowMoonPhases");
            mni1ShowMoonPhases.IsChecked = Global.BasicSetup.ShowMoonPhases;
            mni1ShowMoonPhases.Click += new RoutedEventHandler(mni1ShowMoonPhases_Click);
            mniView.Items.Add(mni1ShowMoonPhases);
            mni1SetLanguage = new MenuItem();
            mni1SetLanguage.Header = TG.get("Cmd_SetLanguage");
            mniView.Items.Add(mni1SetLanguage);
            AddMenuItems(mniView, null, ShowSticker, NormalizeColumnWidthCmd, RefreshCalendar);

            // The calendar menu is a control panel click (_menuControlPanelClick): the Outlook
            // commands then take the last selected group, not a group selector.
            MenuItem mniInfo = new MenuItem();
            mniInfo.PreviewMouseUp += new MouseButtonEventHandler(MenuItem_PreviewMouseUp);
            mniInfo.Header = TG.get("CalWdw_mni_Calendar");
            AddMenuItems(mniInfo, OpenCalFile, ChangeCalFile, null, NewEntry, SearchCmd, PrintCmd, null,
                         OpenGroupWdw, NewGroup, NewTerminGroup, NewBDGroup, null,
                         LoadPublicGroupFileFromDisk, LoadPublicGroupFileFromNet, LoadFromK1All, LoadFromK1Ferien, LoadFromK1Sport, ManagePublicGroups, null,
                         LoadFromOutlookCalendar, WriteToOutlookCalendar, null,
                         NewShortTermReminder, ManageRemindersCmd, CheckAlarms);
            menuBar.Items.Add(mniInfo);

            mni0CalendarSettings = new MenuItem();
            mni0CalendarSettings.Header = TG.get("CalWdw_mni_Settings");
            AddMenuItems(mni0CalendarSettings, CalendarOptionsCmd, ColorSetupCmd, null, CheckVersionCmd, HelpCmd, UpgradeCmd, AboutCmd, null, BuyRequestCmd, ImportKeyFileCmd);
            // Upgrade, buy request and key file import are offered by licence status only.
            ((MenuItem)mni0CalendarSettings.Items[5]).Visibility = HelpUpgradeVisibility;
            ((MenuItem)mni0CalendarSettings.Items[8]).Visibility = BuyRequestMIVisibility;
            ((MenuItem)mni0CalendarSettings.Items[9]).Visibility = BuyRequestMIVisibility;
            menuBar.Items.Add(mni0CalendarSettings);

            // Toolbars
            Style commonToolBarStyle = new Style(typeof(ToolBar));
            commonToolBarStyle.Setters.Add(new EventSetter(FrameworkElement.LoadedEvent, new RoutedEventHandler(ToolBar_Loaded)));
            Style remindingToolBarStyle = new Style(typeof(ToolBar));
            remindingToolBarStyle.Setters.Add(new EventSetter(FrameworkElement.LoadedEvent, new RoutedEventHandler(ToolBar_Loaded)));

            ToolBarTray tbtToolBars = new ToolBarTray();
            DockPanel.SetDock(tbtToolBars, Dock.Top);
            pnlMain.Children.Add(tbtToolBars);

            tlbCommon = new ToolBar();
            tlbCommon.Style = commonToolBarStyle;
            Button btnInfo = new Button();
            btnInfo.PreviewMouseUp += new MouseButtonEventHandler(MenuItem_PreviewMouseUp);
            btnInfo.Content = TG.get("Gen_Info");
            btnInfo.Click += new RoutedEventHandler(MenuItem_Click);
            tlbCommon.Items.Add(btnInfo);
            btnSticker = new Button();
            btnSticker.Command = ShowSticker;
            btnSticker.ToolTip = ShowSticker.Text;
            tlbCommon.Items.Add(btnSticker);
            tbtToolBars.ToolBars.Add(tlbCommon);

            tlbReminding = new ToolBar();
            tlbReminding.Style = remindingToolBarStyle;
            foreach (RoutedUICommand cmd in new RoutedUICommand[] { NewShortTermReminder, ManageRemindersCmd }) {
                tlbReminding.Items.Add(new Button() { Command = cmd, Content = cmd.Text });
            }
            tbtToolBars.ToolBars.Add(tlbReminding);

            // Month calendars
            scvMonths = new ScrollViewer();
            scvMonths.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            grdMonthCals = new Grid();
            grdMonthCals.PreviewKeyDown += new KeyEventHandler(grdMonthCals_PreviewKeyDown);
            grdMonthCals.ContextMenu = (ContextMenu)Resources["ctmCalendar"];
            scvMonths.Content = grdMonthCals;

            // Bottom area
            scvBottomArea = new ScrollViewer();
            DockPanel.SetDock(scvBottomArea, Dock.Bottom);
            pnlMain.Children.Add(scvBottomArea);
            pnlMain.Children.Add(scvMonths);

            BottomArea = new DockPanel();
            scvBottomArea.Content = BottomArea;

            btnClose = new Button();
            btnClose.Command = ApplicationCommands.Close;
            btnClose.Content = TG.get("Gen_Close");
            DockPanel.SetDock(btnClose, Dock.Right);
            BottomArea.Children.Add(btnClose);

            pnlControl = new DockPanel();
            DockPanel.SetDock(pnlControl, Dock.Top);
            BottomArea.Children.Add(pnlControl);

            StackPanel stpNavigation = new StackPanel();
            stpNavigation.Orientation = Orientation.Horizontal;
            pnlControl.Children.Add(stpNavigation);

            btnOneMonthBackw = new Button();
            btnHalfPageBackw = new Button();
            btnPageBackw = new Button();
            btnOpenTextfile = new Button();
            btnSaveAsStandard = new Button();
            btnSaveAsStandard.Click += new RoutedEventHandler(btnSaveAsStandard_Click);
            btnPageForw = new Button();
            btnHalfPageForw = new Button();
            btnOneMonthForw = new Button();
            // The page tooltips depend on the month count; CreateCalendarWdw sets them.
            btnOneMonthBackw.Command = GoBwd1Cmd;
            btnOneMonthBackw.Content = "\u25C4";
            btnOneMonthBackw.ToolTip = TG.get("TT_MonthsBack1", "1");
            btnHalfPageBackw.Command = GoBwd2Cmd;
            btnHalfPageBackw.Content = "\u25C4\u25C4";
            btnPageBackw.Command = GoBwd3Cmd;
            btnPageBackw.Content = "\u25C4\u25C4\u25C4";
            btnOpenTextfile.Command = OpenCalFile;
            btnOpenTextfile.Content = OpenCalFile.Text;
            btnSaveAsStandard.Content = TG.get("CalWdw_btn_SaveAsStandard");
            btnPageForw.Command = GoFwd3Cmd;
            btnPageForw.Content = "\u25BA\u25BA\u25BA";
            btnHalfPageForw.Command = GoFwd2Cmd;
            btnHalfPageForw.Content = "\u25BA\u25BA";
            btnOneMonthForw.Command = GoFwd1Cmd;
            btnOneMonthForw.Content = "\u25BA";
            btnOneMonthForw.ToolTip = TG.get("TT_MonthsForward1", "1");
            foreach (Button btn in new Button[] { btnOneMonthBackw, btnHalfPageBackw, btnPageBackw, btnOpenTextfile,
                                                  btnSaveAsStandard, btnPageForw, btnHalfPageForw, btnOneMonthForw }) {
                stpNavigation.Children.Add(btn);
            }

            tbxCntMonth = new TextBox();
            tbxCntMonth.Width = 30;
            tbxCntMonth.ToolTip = TG.get("Msg_WrongMonthCount", CalUserSetup.MIN_CNT_MONTH.ToString(), CalUserSetup.MAX_CNT_MONTH.ToString());
            tbxCntMonth.KeyUp += new KeyEventHandler(tbxCntMonth_KeyUp);
            tbxCntMonth.MouseWheel += new MouseWheelEventHandler(tbxCntMonth_MouseWheel);
            tbxCntMonth.PreviewMouseDown += new MouseButtonEventHandler(tbxCntMonth_PreviewMouseDown);
            stpNavigation.Children.Add(tbxCntMonth);
            btnCntMonthMinus = new Button();
            btnCntMonthMinus.Content = "-";
            btnCntMonthMinus.Click += new RoutedEventHandler(btnCntMonthMinus_Click);
            stpNavigation.Children.Add(btnCntMonthMinus);
            btnCntMonthPlus = new Button();
            btnCntMonthPlus.Content = "+";
            btnCntMonthPlus.Click += new RoutedEventHandler(btnCntMonthPlus_Click);
            stpNavigation.Children.Add(btnCntMonthPlus);
            btnCntMonthSet = new Button();
            btnCntMonthSet.Content = "OK";
            btnCntMonthSet.ToolTip = tbxCntMonth.ToolTip;
            btnCntMonthSet.Click += new RoutedEventHandler(btnCntMonthSet_Click);
            stpNavigation.Children.Add(btnCntMonthSet);

            // Date and time, renewed by the clock timer
            TextBlock tblCurDateTime = new TextBlock();
            tblCurDateTime.HorizontalAlignment = HorizontalAlignment.Right;
            tblCurDateTime.VerticalAlignment = VerticalAlignment.Center;
            tblCurDateTime.SetBinding(TextBlock.TextProperty, new Binding("CurDateTimeText"));
            pnlControl.Children.Add(tblCurDateTime);

            StackPanel stpGroupModes = new StackPanel();
            stpGroupModes.Orientation = Orientation.Horizontal;
            DockPanel.SetDock(stpGroupModes, Dock.Top);
            BottomArea.Children.Add(stpGroupModes);

            rbnAllOff = new RadioButton();
            rbnAllOff.Content = TG.get("CalWdw_rbn_AllOff");
            rbnAllOff.Click += new RoutedEventHandler(rbnAllOff_Click);
            stpGroupModes.Children.Add(rbnAllOff);
            rbnAllOn = new RadioButton();
            rbnAllOn.Content = TG.get("CalWdw_rbn_AllOn");
            rbnAllOn.Click += new RoutedEventHandler(rbnAll_Click);
            stpGroupModes.Children.Add(rbnAllOn);
            rbnAllTermins = new RadioButton();
            rbnAllTermins.Content = TG.get("CalWdw_rbn_AllEvents");
            rbnAllTermins.Click += new RoutedEventHandler(rbnAllTermins_Click);
            stpGroupModes.Children.Add(rbnAllTermins);
            rbnAllBirthdays = new RadioButton();
            rbnAllBirthdays.Content = TG.get("CalWdw_rbn_AllBirthdays");
            rbnAllBirthdays.Click += new RoutedEventHandler(rbnAllBirthdays_Click);
            stpGroupModes.Children.Add(rbnAllBirthdays);
            rbnStartSetup = new RadioButton();
            rbnStartSetup.Content = TG.get("CalWdw_rbn_StartSetup");
            rbnStartSetup.Click += new RoutedEventHandler(rbnStartSetup_Click);
            stpGroupModes.Children.Add(rbnStartSetup);
            rbnRadioMode = new RadioButton();
            rbnRadioMode.Content = TG.get("CalWdw_rbn_RadioMode");
            rbnRadioMode.Click += new RoutedEventHandler(rbnRadioMode_Click);
            stpGroupModes.Children.Add(rbnRadioMode);

            dcpGroupSelectors = new DockPanel();
            BottomArea.Children.Add(dcpGroupSelectors);
            scvGroupSelectors = new ScrollViewer();
            dcpGroupSelectors.Children.Add(scvGroupSelectors);
            brdGroupSelectors = new Border();
            scvGroupSelectors.Content = brdGroupSelectors;
            stpGroupSelectors = new WrapPanel();
            brdGroupSelectors.Child = stpGroupSelectors;
        }
        #endregion

    }
}
