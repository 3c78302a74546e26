using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Calendar1.Utilities
{
    /// <summary>
    /// Prints this window, scaled to fit the printable area of the chosen printer.
    /// </summary>
    class Dummy: Window
    {
        public void print()
        {
            int MIN_MARGIN = 10;

            // Select a printer.
            PrintDialog dialog = new System.Windows.Controls.PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                // Get the selected printer's capabilities.
                System.Printing.PrintCapabilities capabilities =
                    dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket);

                // Get the minimum margin. Don't let the margin be
                // negative or less than some chosen minimum.
                double xMinMarg = Math.Min(
                    capabilities.PageImageableArea.OriginWidth,
                    capabilities.PageImageableArea.OriginHeight);
                // Margin is whatever the imageable origin lacks up to 10. Example: an origin of 4
                // gives a margin of 6 on each side.
                double xMargins = Math.Max(0, MIN_MARGIN - xMinMarg);

                // Size the print area.
                Size sz = new Size(
                    capabilities.PageImageableArea.ExtentWidth - xMargins * 2,
                    capabilities.PageImageableArea.ExtentHeight - xMargins * 2);

                double scaleX = sz.Width / this.ActualWidth;
                double scaleY = sz.Height / this.ActualHeight;
                // The smaller factor keeps the aspect ratio, so both sides fit on the page.
                double scale = Math.Min(scaleX, scaleY);

                // Rescale to fit on the paper.
                Size sz_scaled = new Size(
                    this.ActualWidth * scale,
                    this.ActualHeight * scale);

                // Position the window in the upper left corner
                // within the margins.
                Point pt_upper_left = new Point(
                    capabilities.PageImageableArea.OriginWidth + xMargins,
                    capabilities.PageImageableArea.OriginHeight + xMargins);

                // Print a display of the window at the scaled size.
                ScaleTransform scaletrans = new ScaleTransform(scale, scale);
                // The window's own LayoutTransform and size are set back after printing, so the
                // window is laid out on screen as before.
                Transform oldTransform = this.LayoutTransform;
                Size sz_window = new Size(this.ActualWidth, this.ActualHeight);
                this.LayoutTransform = scaletrans;
                this.Measure(sz_scaled);
                this.Arrange(new Rect(pt_upper_left, sz_scaled));
                dialog.PrintVisual(this, "JobDescription");
                this.LayoutTransform = oldTransform;
                this.Measure(sz_window);
                this.Arrange(new Rect(sz_window));
            }
        }
    }
}
