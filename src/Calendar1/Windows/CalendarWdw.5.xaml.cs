using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Utilities;
using System.Windows.Threading;

namespace Calendar1.Windows {
    /// <summary>
    /// The main window of the application
    /// </summary>
    public partial class CalendarWdw : Window, INotifyPropertyChanged {

        /// <summary>
        /// Sent once when the user releases a window-size or window-move drag, not on every
        /// intermediate step.
        /// </summary>
        private const int WM_EXITSIZEMOVE = 0x0232;

        /// <summary>
        /// Shift (rotate) the width's of the month columns (UserControl MonthCal)
        /// by a given amount. This will NOT change the visible width of the scrolling columns.
        /// Only the internal order of the month of the MonthCal instances is changed.
        /// </summary>
        private void ShiftColumnWidths(int pCntShift) {
            // Assumes grdMonthCals has exactly CntMonth column definitions; any more would overrun
            // this array in the loop below.
            double[] columns = new double[_calTimParams.CntMonth];
            int i = 0;
            foreach (ColumnDefinition g in grdMonthCals.ColumnDefinitions)
            {
                columns[i++] = g.ActualWidth;
            }
            if (pCntShift > 0) 
            {
                // Widths move toward lower indices and the freed tail gets the equal width, e.g.
                // [a,b,c,d] shifted by 1 gives [b,c,d,E]. A shift of the full length or more fills
                // every column with the equal width.
                for (i = 0; i < columns.Length - pCntShift; i++) {
                    columns[i] = columns[i + pCntShift];
                }
                for (; i < columns.Length; i++) {
                    columns[i] = _equalMonthUCWith;
                }
            } 
            else if (pCntShift < 0) 
            {
                // Mirror case: [a,b,c,d] shifted by -1 gives [E,a,b,c], so the freed head gets the
                // equal width.
                int n = pCntShift * -1;
                for (i = columns.Length - 1; i >= n; i--) {
                    columns[i] = columns[i - n];
                }
                for (; i >= 0; i--) {
                    columns[i] = _equalMonthUCWith;
                }
            }
            // EventHandlers for updating the MonthCal's are activated
            // for the widths of the columns, which makes that the 
            // contents of theMonthCal instances will be changed.
            i = 0;
            foreach (ColumnDefinition g in grdMonthCals.ColumnDefinitions) {
                g.Width = new GridLength(columns[i++]);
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
            _autoupdateCycles = AUTOUPDATE_CYCLES;
            _timer.Start();
        }

        void timer_Tick(object sender, EventArgs e) {
            // While minimized nothing is redrawn and the countdown restarts, so a reload happens
            // only a full period after restore.
            if (WindowState == WindowState.Minimized) {
                _autoupdateCycles = AUTOUPDATE_CYCLES;
                return;
            }
            // Update current date and time
            PropChanged("CurDateTimeText");

            // Handle the change to a new day
            DateTime td = DateTime.Now.Date;
            // Only a forward day change triggers a redraw; a clock set back leaves Global.Today
            // unchanged.
            if (td > Global.Today) {
                Global.Today = td;
                DoUpdateCalendar();
            }

            // While the entry dialog is open the countdown is paused, not reset, so disk data is
            // not reloaded while an entry is being edited; the date text above still updates.
            if (_dlgNewOrEditEntry != null && _dlgNewOrEditEntry.IsVisible)
                return;

            // Auto-refresh data from disk groups to show changes done by other instances of the application
            _autoupdateCycles--;
            // A reload happens once every AUTOUPDATE_CYCLES ticks, i.e. that many times the timer
            // interval in seconds.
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
                // Every type in the cloned object graph must be marked Serializable, otherwise
                // Serialize throws.
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, from);
                // Rewind so Deserialize reads from the start of what was written.
                memoryStream.Position = 0;
                return (T)binaryFormatter.Deserialize(memoryStream);
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e) {
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            // Templates without an OverflowGrid part are left as they are.
            if (overflowGrid != null) {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Hook up a Win32 message handler to intercept the end of window sizing and moving
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            // The HwndSource first exists at this point; before it, FromVisual returns null.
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
            // handled stays false, so WPF still processes every message, including this one.
            return IntPtr.Zero;
        }
        #endregion

        #region Layout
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
            StateChanged += new EventHandler(Window_StateChanged);
            LocationChanged += new EventHandler(Window_LocationChanged);

            ContextMenu = new ContextMenu();
            MenuItem mniContextInfo = new MenuItem();
            mniContextInfo.PreviewMouseUp += new MouseButtonEventHandler(MenuItem_PreviewMouseUp);
            ContextMenu.Items.Add(mniContextInfo);

            pnlMain = new DockPanel();
            Content = pnlMain;

            // Menu
            menuBar = new Menu();
            DockPanel.SetDock(menuBar, Dock.Top);
            pnlMain.Children.Add(menuBar);

            mni0Country = new MenuItem();
            mni0Country.Click += new RoutedEventHandler(mni0Country_Click);
            menuBar.Items.Add(mni0Country);

            mni0DetailLevel = new MenuItem();
            menuBar.Items.Add(mni0DetailLevel);
            mni1DetailLevelLow = new MenuItem();
            mni1DetailLevelLow.Click += new RoutedEventHandler(mni1DetailLevelLow_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelLow);
            mni1DetailLevelMedium = new MenuItem();
            mni1DetailLevelMedium.Click += new RoutedEventHandler(mni1DetailLevelMedium_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelMedium);
            mni1DetailLevelHigh = new MenuItem();
            mni1DetailLevelHigh.Click += new RoutedEventHandler(mni1DetailLevelHigh_Click);
            mni0DetailLevel.Items.Add(mni1DetailLevelHigh);

            MenuItem mniView = new MenuItem();
            menuBar.Items.Add(mniView);
            mni1ShowMoonPhases = new MenuItem();
            mni1ShowMoonPhases.Click += new RoutedEventHandler(mni1ShowMoonPhases_Click);
            mniView.Items.Add(mni1ShowMoonPhases);
            mni1SetLanguage = new MenuItem();
            mniView.Items.Add(mni1SetLanguage);
            MenuItem mniLanguage = new MenuItem();
            mniLanguage.Click += new RoutedEventHandler(MenuItem_Click);
            mni1SetLanguage.Items.Add(mniLanguage);

            MenuItem mniInfo = new MenuItem();
            mniInfo.PreviewMouseUp += new MouseButtonEventHandler(MenuItem_PreviewMouseUp);
            menuBar.Items.Add(mniInfo);

            mni0CalendarSettigns = new MenuItem();
            menuBar.Items.Add(mni0CalendarSettigns);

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
            tlbCommon.Items.Add(btnInfo);
            btnSticker = new Button();
            tlbCommon.Items.Add(btnSticker);
            tbtToolBars.ToolBars.Add(tlbCommon);

            tlbReminding = new ToolBar();
            tlbReminding.Style = remindingToolBarStyle;
            tbtToolBars.ToolBars.Add(tlbReminding);

            // Month calendars
            scvMonths = new ScrollViewer();
            scvMonths.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            grdMonthCals = new Grid();
            grdMonthCals.PreviewKeyDown += new KeyEventHandler(grdMonthCals_PreviewKeyDown);
            scvMonths.Content = grdMonthCals;

            // Bottom area
            scvBottomArea = new ScrollViewer();
            DockPanel.SetDock(scvBottomArea, Dock.Bottom);
            pnlMain.Children.Add(scvBottomArea);
            pnlMain.Children.Add(scvMonths);

            BottomArea = new DockPanel();
            scvBottomArea.Content = BottomArea;

            btnClose = new Button();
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
            foreach (Button btn in new Button[] { btnOneMonthBackw, btnHalfPageBackw, btnPageBackw, btnOpenTextfile,
                                                  btnSaveAsStandard, btnPageForw, btnHalfPageForw, btnOneMonthForw }) {
                stpNavigation.Children.Add(btn);
            }

            tbxCntMonth = new TextBox();
            tbxCntMonth.KeyUp += new KeyEventHandler(tbxCntMonth_KeyUp);
            tbxCntMonth.MouseWheel += new MouseWheelEventHandler(tbxCntMonth_MouseWheel);
            tbxCntMonth.PreviewMouseDown += new MouseButtonEventHandler(tbxCntMonth_PreviewMouseDown);
            stpNavigation.Children.Add(tbxCntMonth);
            btnCntMonthMinus = new Button();
            btnCntMonthMinus.Click += new RoutedEventHandler(btnCntMonthMinus_Click);
            stpNavigation.Children.Add(btnCntMonthMinus);
            btnCntMonthPLus = new Button();
            btnCntMonthPLus.Click += new RoutedEventHandler(btnCntMonthPLus_Click);
            stpNavigation.Children.Add(btnCntMonthPLus);
            btnCntMonthSet = new Button();
            btnCntMonthSet.Click += new RoutedEventHandler(btnCntMonthSet_Click);
            stpNavigation.Children.Add(btnCntMonthSet);

            StackPanel stpGroupModes = new StackPanel();
            stpGroupModes.Orientation = Orientation.Horizontal;
            DockPanel.SetDock(stpGroupModes, Dock.Top);
            BottomArea.Children.Add(stpGroupModes);

            rbnAllOff = new RadioButton();
            rbnAllOff.Click += new RoutedEventHandler(rbnAllOff_Click);
            stpGroupModes.Children.Add(rbnAllOff);
            rbnAllOn = new RadioButton();
            rbnAllOn.Click += new RoutedEventHandler(rbnAll_Click);
            stpGroupModes.Children.Add(rbnAllOn);
            rbnAllTerins = new RadioButton();
            rbnAllTerins.Click += new RoutedEventHandler(rbnAllTerins_Click);
            stpGroupModes.Children.Add(rbnAllTerins);
            rbnAllBirthdays = new RadioButton();
            rbnAllBirthdays.Click += new RoutedEventHandler(rbnAllBirthdays_Click);
            stpGroupModes.Children.Add(rbnAllBirthdays);
            rbnStartSetup = new RadioButton();
            rbnStartSetup.Click += new RoutedEventHandler(rbnStartSetup_Click);
            stpGroupModes.Children.Add(rbnStartSetup);
            rbnRadioMode = new RadioButton();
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
