/*
 * A popup palette for one calendar group in which each click applies a choice straight away. The
 * constructor fills three list boxes (time-span background colors, entry colors and text markers)
 * and highlights the group's current choice in each. Each selection or checkbox handler writes the
 * new value into the GroupSelectorUC it was given, calls that control's matching Inform method
 * with the group's index, and then activates the main window. That activation deactivates this
 * dialog, and Window_Deactivated then closes it. So one choice ends the dialog, as does any click
 * outside it. GroupColorBox and GroupColorBoxKernel build the framed color samples shown as the
 * list items.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Calendar1.Constants;
using Calendar1.UserControls;
using Calendar1.Utilities;

#endregion

namespace Calendar1.Windows
{
    // ####################################################

    public partial class GroupColorSelectDlg : Window
    {
            #region properties region

        public SolidColorBrush SelectedFgColor { get { return Consts.GroupFgColors[lbxFgColors.SelectedIndex]; } }
        /// <summary>
        /// This is the list position, not the marker value. The list leaves out marker color 0, so
        /// position k shows TextmarkerColors[k + 1].
        /// </summary>
        public int SelectedTextmarkerIdx { get { return lbxTextmarkers.SelectedIndex; } }
        public int SelectedFgColorIdx { get { return lbxFgColors.SelectedIndex; } }
        public SolidColorBrush SelectedBgColor { get { return Consts.GroupBgScbs[lbxBgColors.SelectedIndex]; } }
        public int SelectedBgColorIdx { get { return lbxBgColors.SelectedIndex; } }
        public bool IsBold { get { return cbxIsBold.IsChecked.Value; } set { cbxIsBold.IsChecked = value; } }
        public bool ShowCollisions { get { return cbxShowCollisions.IsChecked.Value; } set { cbxShowCollisions.IsChecked = value; } }

            #endregion properties region

            /// <summary>
            /// This is the anchor point given by the caller. Window_SizeChanged places the dialog's
            /// bottom-left corner near it.
            /// </summary>
            private Point _topLeft;
            /// <summary>
            /// This is the group control that receives every change made here.
            /// </summary>
            private GroupSelectorUC _groupSelUC;
            /// <summary>
            /// This is set in Window_Closing. It stops a deactivation that comes during closing
            /// from calling Close a second time.
            /// </summary>
            private bool _deactivatedWhileClosing;


        /// <summary>
        /// Constructor
        /// </summary>
        public GroupColorSelectDlg(Point pTopLeft, bool pIsBold, bool pShowColl, GroupSelectorUC pGroupSelUC)
        {
            this.InitializeComponent();
            // The items are added between BeginInit and EndInit, so the window treats the whole
            // fill as one initialization step.
            this.BeginInit();
            for (int i = 0; i < Consts.GroupBgColors.Length; i++)
            {
                SolidColorBrush SCB = Consts.GroupBgScbs[i];
                ListBoxItem LBI = new ListBoxItem();
                // The group's current index gets both a highlighted item background and an active
                // frame.
                LBI.Background = i == pGroupSelUC.Group.GroupBgColorIdx  ? Consts.IsSelectedColorLbiBackground : Brushes.Transparent;
                LBI.Content = new GroupColorBox(SCB, i == pGroupSelUC.Group.GroupBgColorIdx, ColorBoxKind.Background);
                this.lbxBgColors.Items.Add(LBI);
            }
            for (int i = 0; i < Consts.GroupFgColors.Length; i++)
            {
                SolidColorBrush SCB = Consts.GroupFgColors[i];
                ListBoxItem LBI = new ListBoxItem();
                LBI.Background = i == pGroupSelUC.Group.GroupFgColorIdx ? Consts.IsSelectedColorLbiBackground : Brushes.Transparent;
                LBI.Content = new GroupColorBox(SCB, i == pGroupSelUC.Group.GroupFgColorIdx, ColorBoxKind.ForeGround);
                this.lbxFgColors.Items.Add(LBI);
            }
            // The loop starts at 1, so marker color 0 gets no item. This offset is why
            // lbxTextmarkers_SelectionChanged adds 1 to the selected index.
            for (int i = 1; i < Consts.TextmarkerColors.Length; i++)
            {
                ListBoxItem LBI = new ListBoxItem();
                LBI.Background = i == (int)pGroupSelUC.GroupTextmarkerValue ? Consts.IsSelectedColorLbiBackground : Brushes.Transparent;
                LBI.Content = new GroupColorBox(Consts.TextmarkerColors[i], i == (int)pGroupSelUC.GroupTextmarkerValue, ColorBoxKind.Textmarker);
                this.lbxTextmarkers.Items.Add(LBI);
            }
            this._topLeft = pTopLeft;
            this.IsBold = pIsBold;
            this.ShowCollisions = pShowColl;
            this._groupSelUC = pGroupSelUC;
            this._deactivatedWhileClosing = false;
            this.EndInit();
        }

        /// <summary>
        /// The position is recomputed on each size change because ActualHeight is only known after
        /// layout. The result puts the bottom edge at the anchor. For example, with an anchor of
        /// (200, 500) and a height of 120, Left becomes 190 and Top becomes 380.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Left = this._topLeft.X - 10;
            Top = this._topLeft.Y - this.ActualHeight;
        }

        private void lbxTextmarkers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This converts the list position back to a marker value. For example, the first item
            // (index 0) gives "1", which is parsed as a Consts.TM value.
            int tmIdx = this.SelectedTextmarkerIdx + 1;
            Consts.TM tmValue;
            if (Enum.TryParse<Consts.TM>(tmIdx.ToString(), out tmValue))
            {
                this._groupSelUC.GroupTextmarkerValue = tmValue;
                // Every entry of this group is marked with the new value, not only the group's
                // stored setting.
                CalendarWdw.Current.MarkAllEntriesOfGroupSelUC(this._groupSelUC, tmValue);
            }
            this._groupSelUC.ActivateGroup(); // needed because in the GIF-test-scenario (on 20130508) deactivating the window from the command leaves the window for DragCalUC unvisible


            // Drag and drop on the month calendars is switched off before focus returns to the
            // main window.
            MonthCalendarUC.DragNDropAllowed = false;
            // Activating the main window deactivates this dialog, which closes it through
            // Window_Deactivated.
            Application.Current.MainWindow.Activate();
        }

        private void lbxFgColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The brush goes to the control for display. The index goes to the Inform call, keyed
            // by the group's position.
            this._groupSelUC.GroupFgColor = this.SelectedFgColor;
            this._groupSelUC.GroupFgColorSelectInform(this._groupSelUC.GroupSelIdx, this.SelectedFgColorIdx);
            this._groupSelUC.ActivateGroup();

            MonthCalendarUC.DragNDropAllowed = false;
            Application.Current.MainWindow.Activate();
        }

        private void lbxBgColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this._groupSelUC.GroupBgColor = this.SelectedBgColor;
            this._groupSelUC.GroupBgColorSelectInform(this._groupSelUC.GroupSelIdx, this.SelectedBgColorIdx);
            this._groupSelUC.ActivateGroup(); // needed because in the GIF-test-scenario (on 20130506) deactivating the window from the command leaves the window for DragCalUC unvisible

            MonthCalendarUC.DragNDropAllowed = false;
            Application.Current.MainWindow.Activate();
        }

        private void cbxIsBold_Click(object sender, RoutedEventArgs e)
        {
            // A click that arrives before the window has loaded is ignored.
            if (!this.IsLoaded) return;

            this._groupSelUC.IsBold = this.IsBold;
            // The bold flag is passed on as 1 or 0.
            this._groupSelUC.GroupIsBoldChangedInform(this._groupSelUC.GroupSelIdx, this.IsBold ? 1 : 0);
            this._groupSelUC.ActivateGroup();

            MonthCalendarUC.DragNDropAllowed = false;
            Application.Current.MainWindow.Activate();
        }

        private void cbxShowCollisions_Click(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;

            this._groupSelUC.ShowCollision = this.ShowCollisions;
            // The collision flag is passed on as 1 or 0, in the same way as the bold flag.
            this._groupSelUC.GroupShowCollisionChangedInform(this._groupSelUC.GroupSelIdx, this.ShowCollisions ? 1 : 0);
            this._groupSelUC.ActivateGroup();
            
            MonthCalendarUC.DragNDropAllowed = false;
            Application.Current.MainWindow.Activate();            
        }

        /// <summary>
        /// Any loss of focus closes the dialog, including focus moved to the main window by the
        /// handlers above. The only exception is once closing has already begun.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (!this._deactivatedWhileClosing)
            {
                this.Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this._deactivatedWhileClosing = true;
        }


    }

    // ####################################################

    /// <summary>
    /// Frame around a color sample, highlighted when active or hovered
    /// </summary>
    public class GroupColorBox : Border
    {
        private const double ColorBoxWidth = 30;
        private const double ColorBoxHeight = 15;
        private const double OffsBorder = 0;

        private bool _isActive;

        /// <summary>
        /// An active box keeps its light-gray fill and dark 2-pixel frame. An inactive box is
        /// transparent with no frame until the mouse hovers over it.
        /// </summary>
        public GroupColorBox(SolidColorBrush pBackground, bool pIsActive, ColorBoxKind pColorBoxKind)
        {
            this.Height = ColorBoxHeight;
            this.Width = ColorBoxWidth;
            if (pIsActive)
            {
                this.Background = Brushes.LightGray;
                this.BorderThickness = new Thickness(2);
                this.BorderBrush = new SolidColorBrush(Color.FromRgb(40, 40, 40));
            }
            else
            {
                this.Background = Brushes.Transparent;
                this.BorderThickness = new Thickness(0);
            }
            this.CornerRadius = new CornerRadius(2);

            string toolTip;
            // Background and ForeGround each get their own tooltip. Any other kind, such as
            // Textmarker, gets the text-marker tooltip.
            switch (pColorBoxKind)
            {
                case ColorBoxKind.Background:
                    toolTip = TG.get("GroupColors_tt_TimeSpanColor");
                    break;
                case ColorBoxKind.ForeGround:
                    toolTip = TG.get("GroupColors_tt_EntryColor");
                    break;
                default:
                    toolTip = TG.get("Cmd_Textmarker");
                    break;
            }
            this.ToolTip = toolTip;

            this._isActive = pIsActive;
            this.MouseEnter += GroupColorBox_MouseEnter;
            this.MouseLeave += GroupColorBox_MouseLeave;

            Border kernel = new GroupColorBoxKernel(pBackground);
            this.Child = kernel;
        }

        private void GroupColorBox_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover only changes inactive boxes, so the active choice keeps its darker frame.
            if (!this._isActive)
            {
                this.Background = Brushes.LightGray;
                this.BorderThickness = new Thickness(2);
                // The hover frame is lighter (gray 100) than the frame of the active box (gray
                // 40), so the two states can be told apart.
                this.BorderBrush = new SolidColorBrush(Color.FromRgb(100, 100, 100));
            }
        }

        private void GroupColorBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this._isActive)
            {
                this.Background = Brushes.Transparent;
                this.BorderThickness = new Thickness(0);
            }
        }
    }

    // ####################################################

    /// <summary>
    /// Inner color sample of a GroupColorBox
    /// </summary>
    public class GroupColorBoxKernel : Border
    {
        private const double ColorBoxWidth = 30;
        private const double ColorBoxHeight = 15;

        /// <summary>
        /// The inner sample is centered inside the outer frame and carries the actual color, with a
        /// thin black edge.
        /// </summary>
        public GroupColorBoxKernel(SolidColorBrush pBackground)
        {
            this.Height = ColorBoxHeight;
            this.Width = ColorBoxWidth;
            this.Background = pBackground;
            this.BorderThickness = new Thickness(1);
            this.BorderBrush = Brushes.Black;
            this.CornerRadius = new CornerRadius(4);
            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;
        }
    }

    // ####################################################
}
