/*
 * Lets the user maintain the shared list of public group files: reorder, activate or deactivate,
 * filter, remove entries, or delete own local files from disk. The ListView is bound directly to
 * Global.PublicGroupFileInfos.FileInfos, so every edit changes the shared list at once, and
 * _cvw.Refresh() makes the view show it. Selection changes keep _pgfi pointing at the selected
 * entry, and the toggle and filter handlers act on it. Each edit sets _dataChanged and raises
 * PropertyChanged so bound button states and texts update. Confirmed only reports whether Save or
 * Close ended the dialog; it does not undo edits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Calendar1.Data;
using Calendar1.Entities;
using Calendar1.Utilities;
using Calendar1.Windows;

namespace Calendar1.Windows
{
	///--------------------------------------------------------------------------------
	/// <summary>
	/// Dialog to maintain the list of public groups and files
	/// </summary>
	///--------------------------------------------------------------------------------
	public partial class ManagePublicGroupsDlg : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Entry that the toggle and filter commands act on; kept in step with the selection by
		/// lvwPublicGroupFileInfos_SelectionChanged and null when nothing is selected.
		/// </summary>
		private PublicGroupFileInfo _pgfi;
		private CollectionView _cvw;
		private bool _dataChanged;

		//---------------------------------------------------
		#region Constructor
		//---------------------------------------------------

		///--------------------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		///--------------------------------------------------------------------------------
		public ManagePublicGroupsDlg(PublicGroupFileInfo pPgfi)
		{
			// commands
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, ActivateDeactivateCmdH, ActivateDeactivateCanExec));
			// ApplicationCommands.Delete is a static shared command, so this gesture applies to
			// every window that uses it; it is added only while the command lacks it.
			if (!ApplicationCommands.Delete.InputGestures.OfType<KeyGesture>().Any(g => g.Key == Key.Delete && g.Modifiers == ModifierKeys.None))
				ApplicationCommands.Delete.InputGestures.Add(new KeyGesture(Key.Delete));
			// Standard commands are reused with dialog-specific meanings: Open toggles activation,
			// Delete removes the entry from the list, Cut deletes the file from disk, Find edits
			// the filter.
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteFromListCmdH, DeleteFromListCanExec));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, DeletePhysCmdH, DeletePhysCanExec));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, FilterCmdH, FilterCanExec));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveCmdH));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseCmdH));

			InitializeComponent();

			// bridle window height at screen
			MaxHeight = SystemParameters.PrimaryScreenHeight * 90.0 / 100.0;

			// list view itself and list view directly bound to global values 
			lvwPublicGroupFileInfos.ItemsSource = Global.PublicGroupFileInfos.FileInfos;
			// Kept so handlers can call Refresh after changing the list directly, making the
			// ListView show reorders and removals.
			_cvw = (CollectionView)CollectionViewSource.GetDefaultView(Global.PublicGroupFileInfos.FileInfos);

			lvwPublicGroupFileInfos.SelectionMode = SelectionMode.Single;

			if (lvwPublicGroupFileInfos.Items.Count > 0)
			{
				if (pPgfi != null)
				{
					lvwPublicGroupFileInfos.SelectedItem = pPgfi;
				}
				else
				{
					lvwPublicGroupFileInfos.SelectedIndex = 0;// select first one
				}
			}

			_dataChanged = false;
			Confirmed = false;
			DataContext = this;
			// 60 * 1000 * 60 ms is one hour, so the filter tooltip stays open long enough to read.
			ToolTipService.SetShowDuration(btnFilter, 60 * 1000 * 60);
		}

		#endregion

		#region Commands

		private void ActivateDeactivateCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			if (_pgfi == null)
			{
				return;
			}

			// Any status other than Aktiv becomes Aktiv, so the toggle always ends in one of two
			// states.
			if (_pgfi.Status == PublicGroupFileInfo.StatusE.Aktiv)
			{
				_pgfi.Status = PublicGroupFileInfo.StatusE.Deaktiviert;
			}
			else
			{
				_pgfi.Status = PublicGroupFileInfo.StatusE.Aktiv;
			}

			_dataChanged = true;
			PropChanged("BtnAcceptEnabled");
			PropChanged("BtnAcDeacText");
			PropChanged("BtnAcDeacTooltip");
		}

		private void ActivateDeactivateCanExec(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = lvwPublicGroupFileInfos != null && (lvwPublicGroupFileInfos.SelectedIndex >= 0);
		}

		private void DeleteFromListCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			// this does not actually delete a group or file, it removes only the entry from the visible list

			int ix = lvwPublicGroupFileInfos.SelectedIndex;
			if (ix < 0)
			{
				return;
			}


			if (ApplUtil.QuestionBox(TG.get("OEGR_QstReallyRemoveFromList", Global.PublicGroupFileInfos[ix].GroupNameDisplayed), TG.get("Gen_BetterAsked")) == MessageBoxResult.No)
			{
				return;
			}

			// Removal is by index, so ix must match the position in the underlying list. If this
			// leaves no selection, SelectionChanged clears _pgfi.
			Global.PublicGroupFileInfos.DeleteFileInfo(ix);
			_dataChanged = true;
			_cvw.Refresh();
			PropChanged("BtnAcceptEnabled");
			PropChanged("BtnAcDeacText");
			PropChanged("BtnAcDeacTooltip");
		}

		private void DeleteFromListCanExec(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = lvwPublicGroupFileInfos != null && (lvwPublicGroupFileInfos.SelectedIndex >= 0);
		}

		private void DeletePhysCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			if (lvwPublicGroupFileInfos == null)
			{
				return;
			}

			var pgfi = lvwPublicGroupFileInfos.SelectedItem as PublicGroupFileInfo;
			if (pgfi == null)
			{
				return;
			}

			// Only own local files may be deleted from disk; internet files and others' files are
			// skipped silently.
			if (pgfi.IsOwn && !pgfi.IsInternetFile)
			{
				var result = ApplUtil.QuestionBox(TG.get("OEGR_QstReallyDeletePhys", pgfi.Path), TG.get("Gen_BetterAsked"));
				if (result == MessageBoxResult.Yes)
				{
					try
					{
						// The file is deleted first; if this throws, the entry stays in the list
						// and only the error box is shown.
						System.IO.File.Delete(pgfi.Path);
						_dataChanged = true;
						_cvw.Refresh();
						PropChanged("BtnAcceptEnabled");

						int ix = lvwPublicGroupFileInfos.SelectedIndex;
						if (ix < 0)
						{
							return;
						}
						Global.PublicGroupFileInfos.DeleteFileInfo(ix);
						_dataChanged = true;
						_cvw.Refresh();
						PropChanged("BtnAcceptEnabled");
						PropChanged("BtnAcDeacText");
						PropChanged("BtnAcDeacTooltip");
						// A successful disk delete ends the dialog as confirmed, as if Save had
						// been chosen.
						Confirmed = true;
						Close();
					}
					catch (System.Exception ex)
					{
						ApplUtil.ErrorMsgBox(ex.Message, "Fehler beim Löschen");
					}
				}
			}
		}

		private void DeletePhysCanExec(object sender, CanExecuteRoutedEventArgs e)
		{
			if (lvwPublicGroupFileInfos == null)
			{
				return;
			}

			var pgfi = lvwPublicGroupFileInfos.SelectedItem as PublicGroupFileInfo;
			if (pgfi == null)
			{
				// With no selection, CanExecute stays at its default of false.
				return;
			}

			// CanExec also sets the disk-delete button's visibility, so the button is hidden for
			// internet or foreign files even though CanExecute only checks IsOwn.
			if (!pgfi.IsInternetFile && pgfi.IsOwn)
			{
				btnDeleteFromDisk.Visibility = Visibility.Visible;
			}
			else
			{
				btnDeleteFromDisk.Visibility = Visibility.Collapsed;
			}
			e.CanExecute = pgfi.IsOwn;
		}

		private void FilterCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			if (_pgfi == null)
			{
				return;
			}

			var dlg = new StringInputDlg(TG.get("OEGR_ChangeFilter"), TG.get("OEGR_FilterGroupFor", _pgfi.GroupNameDisplayed), _pgfi.Filter, null, TG.get("OEGR_TT_Filter"));
			dlg.ShowDialog();
			if (dlg.DialogResult == true)
			{
				_pgfi.SetFilter(dlg.InputText);
				_dataChanged = true;
				PropChanged("BtnAcceptEnabled");
			}
		}

		private void FilterCanExec(object sender, CanExecuteRoutedEventArgs e)
		{
			// Always enabled; FilterCmdH returns at once when no entry is selected.
			e.CanExecute = true;
		}


		#endregion

		#region Button events

		private void btnUp_Click(object sender, RoutedEventArgs e)
		{
			int ix = lvwPublicGroupFileInfos.SelectedIndex;
			if (ix > 0)
			{
				// Reversing two items swaps them, e.g. ix = 3 swaps positions 2 and 3, and the
				// selection follows to 2.
				Global.PublicGroupFileInfos.FileInfos.Reverse(ix - 1, 2);
				lvwPublicGroupFileInfos.SelectedIndex = ix - 1;
				// Called directly so _pgfi and the up/down button states are updated; the handler
				// does not use its arguments.
				lvwPublicGroupFileInfos_SelectionChanged(null, null);
				_dataChanged = true;
				PropChanged("BtnAcceptEnabled");
				_cvw.Refresh();
			}
		}


		private void btnDown_Click(object sender, RoutedEventArgs e)
		{
			int ix = lvwPublicGroupFileInfos.SelectedIndex;
			// The upper bound ensures ix + 1 exists, e.g. with 5 entries the last movable index is
			// 3.
			if (ix >= 0 && ix < Global.PublicGroupFileInfos.FileInfos.Count - 1)
			{
				Global.PublicGroupFileInfos.FileInfos.Reverse(ix, 2);
				lvwPublicGroupFileInfos.SelectedIndex = ix + 1;
				lvwPublicGroupFileInfos_SelectionChanged(null, null);
				_dataChanged = true;
				PropChanged("BtnAcceptEnabled");
				_cvw.Refresh();
			}
		}

		private void SaveCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			Confirmed = true;
			Close();
		}

		private void CloseCmdH(object sender, ExecutedRoutedEventArgs e)
		{
			Confirmed = false;
			Close();
		}

		private void lvwPublicGroupFileInfos_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ActivateDeactivateCmdH(null, null);
		}

		private void lvwPublicGroupFileInfos_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int ix = lvwPublicGroupFileInfos.SelectedIndex;

			if (ix >= 0)
			{
				// Up is disabled on the first entry and Down on the last, so the swaps in
				// btnUp_Click and btnDown_Click stay in range.
				_pgfi = Global.PublicGroupFileInfos[lvwPublicGroupFileInfos.SelectedIndex];
				btnUp.IsEnabled = btnDown.IsEnabled = true;
				if (ix == 0)
				{
					btnUp.IsEnabled = false;
				}
				if (ix == lvwPublicGroupFileInfos.Items.Count - 1)
				{
					btnDown.IsEnabled = false;
				}

				PropChanged("BtnAcDeacText");
				PropChanged("BtnAcDeacTooltip");
			}
			else
			{
				// Nothing selected (e.g. the entry was removed): no command may act on the old one.
				_pgfi = null;
			}
		}

		#endregion

		#region Properties

		public bool BtnAcceptEnabled
		{
			get
			{
				// Bound to the accept button, so it enables only after an edit; each edit raises
				// PropertyChanged for it.
				return _dataChanged;
			}
		}

		public string BtnAcDeacText
		{
			get
			{
				// With no entry selected, the button offers activation.
				if (_pgfi == null || _pgfi.Status != PublicGroupFileInfo.StatusE.Aktiv)
				{
					return TG.get("OEGR_ActivateGroup");
				}
				return TG.get("OEGR_DeactivateGroup");
			}
		}

		public string BtnAcDeacTooltip
		{
			get
			{
				if (_pgfi == null || _pgfi.Status != PublicGroupFileInfo.StatusE.Aktiv)
				{
					return TG.get("OEGR_TT_ActivateGroup");
				}
				return TG.get("OEGR_TT_DeactivateGroup");
			}
		}

		/// <summary>
		/// True only after Save or a successful disk delete; the shared list already holds any
		/// edits either way.
		/// </summary>
		public bool Confirmed { get; private set; }

		public bool DataChanged
		{
			get
			{
				return _dataChanged;
			}
		}

		#endregion

		#region PropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		private void PropChanged(string propertyName)
		{
			// Skipped when nothing is bound yet, e.g. before DataContext is set.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
