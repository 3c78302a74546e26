/*
 * Implements a sticky-note window owned by a host window. It restores its saved notes, size and
 * offset relative to the host, stays topmost, and is kept inside the host's bounds when moved or
 * resized. Closing only hides it, so the same instance can be shown again and the owner can read
 * Notes and HasChanged. Every text edit, move, resize and visibility change sets HasChanged. The
 * owner is notified through SetStickerIcon only when the text switches between empty and
 * non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Calendar1.Data;
using Calendar1.Windows;

namespace Calendar1.Dialogs
{
  // https://stackoverflow.com/questions/11014354/wpf-get-control-to-automatically-set-its-width-proportional-to-the-height-of-it/28063441#28063441
  // https://www.codeproject.com/Articles/19053/Aspect-Ratio-Preserving-Resizing
  // https://stackoverflow.com/questions/21088647/how-to-compute-resulting-avalonedit-height-depending-on-the-textes-height
  // https://stackoverflow.com/questions/18559549/wpf-dragmove-resize-window
  public partial class StickerWdw : Window
  {
    private const double MinWidthCM = 4.0;
    private const double MinHeightCM = 4.0;
    private StickerSetup _stickerSetup;
    /// <summary>
    /// Records whether the text was empty at the last owner notification, so tbxNotes_TextChanged
    /// can detect a transition.
    /// </summary>
    private bool _isEmpty;

    public string Notes { get { return tbxNotes.Text; } set { tbxNotes.Text = value; } }
    public bool HasChanged { get; set; }
    //
    //
    //-----------------------------------------------------------------------------------------
    public StickerWdw(StickerSetup pStickersetup, Window pHostWindow, bool pOpenForEdit)
    {
      Owner = pHostWindow;
      _stickerSetup = pStickersetup;
      InitializeComponent();

      // Caps the sticker at the owner's actual size minus 40 in each direction; this reads
      // ActualWidth and ActualHeight, so the owner must already be laid out.
      MaxWidth  = Owner.ActualWidth - 40;
      MaxHeight = Owner.ActualHeight - 40;

      // A non-positive saved height in the global sticker setup means no saved geometry. The
      // sticker then starts empty, centred on screen, sized to its content, with a 160 by 160
      // minimum.
      if (Global.StickerSetup.WdwHeigth <= 0)
      {
        Notes = string.Empty;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        SizeToContent = SizeToContent.WidthAndHeight;
        MinWidth = 160.0;
        MinHeight = 160.0;
      }
      else
      {
        Notes = _stickerSetup.Notes;
        WindowStartupLocation = WindowStartupLocation.Manual;
        SizeToContent = SizeToContent.Manual;
        // The saved WdwLeft and WdwTop are offsets from the host's top-left corner; e.g. a host at
        // Left 100 with WdwLeft 50 puts the sticker at 150.
        Left = pHostWindow.Left + _stickerSetup.WdwLeft;
        Top = pHostWindow.Top + _stickerSetup.WdwTop;
        Width = _stickerSetup.WdwWidth;
        Height = _stickerSetup.WdwHeigth;
      }

      DataContext = this;
      Topmost = true;
      // Reset after Notes was assigned above, because setting the text fires tbxNotes_TextChanged,
      // which marks the sticker as changed.
      HasChanged = false;
      if (pOpenForEdit)
      {
        tbxNotes.SelectAll();
        tbxNotes.Focus();
      }
      // Taken from the loaded text, so later edits notify the owner only when they actually cross
      // between empty and non-empty.
      _isEmpty = string.IsNullOrEmpty(tbxNotes.Text);
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    public void UpdatePosition(double pDeltaX, double pDeltaY)
    {
      // Shifts the sticker by the given deltas; Window_LocationChanged then re-clamps it to the
      // owner's rectangle.
      Left += pDeltaX;
      Top += pDeltaY;
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Cancelling the close and hiding keeps the instance and its text alive so the sticker can
      // be shown again.
      e.Cancel = true;
      this.Hide();
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void tbxNotes_TextChanged(object sender, TextChangedEventArgs e)
    {
      // The owner is cast to CalendarWdw, so the sticker must be owned by one.
      if (string.IsNullOrEmpty(tbxNotes.Text) != _isEmpty)
      {
        ((CalendarWdw)Owner).SetStickerIcon(tbxNotes.Text);
        _isEmpty = string.IsNullOrEmpty(tbxNotes.Text);
      }
      HasChanged = true;
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void tbxNotes_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      HasChanged = true;
      // Keeps the right and bottom edges within the owner's; e.g. an owner spanning Left 0 to 800
      // with the sticker at Left 700 allows a width of at most 100.
      double aMaxPosWidth = (Owner.Left + Owner.ActualWidth) - Left;
      if (Width > aMaxPosWidth)
      {
        Width = aMaxPosWidth;
      }
      double aDalMaxPosHeigth = (Owner.Top + Owner.ActualHeight) - Top;
      if (Height > aDalMaxPosHeigth)
      {
        Height = aDalMaxPosHeigth;
       }
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void Window_LocationChanged(object sender, EventArgs e)
    {
      HasChanged = true;
      // Clamps the position into the owner's rectangle; when the sticker is wider or taller than
      // the owner, the left or top check wins.
      double aMaxLeft = Owner.Left + Owner.ActualWidth - ActualWidth;
      if (Left < Owner.Left)
      {
        Left = Owner.Left;
      }
      else
      if (Left > aMaxLeft)
      {
        Left = aMaxLeft;
      }
      double aMaxTop = Owner.Top + Owner.ActualHeight - ActualHeight;
      if (Top < Owner.Top)
      {
        Top = Owner.Top;
      }
      else
      if (Top > aMaxTop)
      {
        Top = aMaxTop;
      }
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void Window_StateChanged(object sender, EventArgs e)
    {
      // Minimising is undone, and the sticker is reset to 160 by 160.
      if (WindowState == WindowState.Minimized)
      {
        WindowState = WindowState.Normal;
        Width = 160.0;
        Height = 160.0;
      }
    }
    //
    // 
    //-----------------------------------------------------------------------------------------
    private void tbxNotes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Pressing the left button on the text box drags the whole window.
      DragMove();
    }

    private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      HasChanged = true;
    }
  }
}
