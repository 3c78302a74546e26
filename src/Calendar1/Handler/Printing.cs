/*
 * Prints the calendar window on one page. PrintCalendarViaFixedDoc stores the window and print
 * settings in static fields, shows the print dialog, reads the printable area and asks for
 * confirmation when it is portrait. It then calls CreateFixDoc, which hosts a PrintViewUC in a
 * FixedPage sized to that area minus the user margins. PrintCalendarViaPrintVisual instead scales
 * the window's month grid to the page and reads _calWdw, so it depends on that field having been
 * set by an earlier PrintCalendarViaFixedDoc call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using Calendar1.Entities;
using Calendar1.Windows;
using Calendar1.UserControls;

namespace Calendar1.Handler
{
	static class Printing
	{
		/// <summary>
		/// 96 device-independent units per inch divided by 25.4 mm gives about 3.78 units per
		/// millimetre.
		/// </summary>
		public const double DOTS_PER_MM = 3.78;
		public const int MRG_MM_DEFAULT = 5;
		public const int MRG_MM_MIN = 0;
		public const int MRG_MM_MAX = 40;
		public const double OFFS_X_MM = 4.5;
		public const double OFFS_Y_MM = 6;

		private static CalendarWdw _calWdw;
		private static PrintUserSettings _printCalInfo;


		/// <summary>
		/// Returns true once the document has been handed to the printer. It returns false when the
		/// dialog is cancelled or the portrait question is answered No.
		/// </summary>
		public static bool PrintCalendarViaFixedDoc(CalendarWdw pCalWdw, PrintUserSettings pPrintCalendarInfo)
		{
			_calWdw = pCalWdw;
			_printCalInfo = pPrintCalendarInfo;
			bool res = false;
			PrintDialog printDialog = new PrintDialog();
			if (printDialog.ShowDialog().GetValueOrDefault() == true)
			{
				PrintCapabilities capabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
				PageImageableArea piaT = capabilities.PageImageableArea;
				// A taller-than-wide printable area is portrait; a square area is printed without
				// asking.
				if (piaT.ExtentHeight > piaT.ExtentWidth)
				{
					MessageBoxResult mr = PrivoVan.MsgBoxes.Question("Wirklkich im Hochformat drucken ?");
					if (mr == MessageBoxResult.No) { return res; }
				}
				// The imageable origin is the unprintable offset at the page's top-left, so
				// content is placed relative to it.
				Point origin = new Point(piaT.OriginWidth, piaT.OriginHeight);
				Size printSize = new Size(piaT.ExtentWidth, piaT.ExtentHeight);
				FixedDocument fixedDoc = CreateFixDoc(origin, printSize);
				fixedDoc.DocumentPaginator.PageSize = printSize;
				printDialog.PrintDocument(fixedDoc.DocumentPaginator, "Kalender1-Druck");
				res = true;
			}
			return res;
		}

		/// <summary>
		/// Reads _printCalInfo and _calWdw, so it depends on PrintCalendarViaFixedDoc having set
		/// them first.
		/// </summary>
		private static FixedDocument CreateFixDoc(Point pOrigin, Size pPrintSize)
		{
			FixedDocument fixedDoc = new FixedDocument();
			PageContent pageContent = new PageContent();
			FixedPage fixedPage = new FixedPage();

			fixedPage.Width = pPrintSize.Width;
			fixedPage.Height = pPrintSize.Height;
			double lft = _printCalInfo.Margin.Left;
			double lri = _printCalInfo.Margin.Right;
			double top = _printCalInfo.Margin.Top;
			double bot = _printCalInfo.Margin.Bottom;
			// For example, an area 1000 wide with left margin 20 and right margin 30 gives a net
			// width of 950 for the view.
			double wPrnNet = pPrintSize.Width - lft - lri;
			double hPrnNet = pPrintSize.Height - top - bot;
			Size printSizeNet = new Size(wPrnNet, hPrnNet);
			PrintViewUC printViewUC = new PrintViewUC(_calWdw, _printCalInfo, printSizeNet);
			fixedPage.Children.Add(printViewUC);
			FixedPage.SetLeft(printViewUC, pOrigin.X + lft);
			FixedPage.SetTop(printViewUC, pOrigin.Y + top);
			// The page is not in a window, so layout has to be forced here or the view would print
			// unmeasured.
			fixedPage.Measure(pPrintSize);
			fixedPage.Arrange(new Rect(new Point(0, 0), pPrintSize));
			fixedPage.UpdateLayout();
			((System.Windows.Markup.IAddChild)(pageContent)).AddChild(fixedPage);
			fixedDoc.Pages.Add(pageContent);
			return fixedDoc;
		}


		/// <summary>
		/// Margins are fixed here. Extra room of 1.1 times the width and 1.03 times the height is
		/// added before scaling, and X and Y scale separately, so the aspect ratio can change.
		/// </summary>
		private static void PrintCalendarViaPrintVisual()
		{
			Thickness margin = new Thickness(40d, 10d, 0d, 0d);
			PrintDialog printDialog = new PrintDialog();
			if (printDialog.ShowDialog().GetValueOrDefault() == true)
			{
				PrintCapabilities capabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
				Point origin = new Point(capabilities.PageImageableArea.OriginWidth + margin.Left, capabilities.PageImageableArea.OriginHeight + margin.Top);
				double actualWidth = capabilities.PageImageableArea.ExtentWidth - margin.Left - margin.Right;
				double actualHeight = capabilities.PageImageableArea.ExtentHeight - margin.Top - margin.Bottom;
				double w = _calWdw.grdMonthCals.ActualWidth * 1.1;
				double h = _calWdw.grdMonthCals.ActualHeight * 1.03
					;

				double scaleX = actualWidth / w;
				double scaleY = actualHeight / h;

				_calWdw.grdMonthCals.LayoutTransform = new ScaleTransform(scaleX, scaleY);
				Size sz = new Size(actualWidth, actualHeight);
				_calWdw.grdMonthCals.Measure(sz);
				Size sz2 = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
				_calWdw.grdMonthCals.Arrange(new Rect(origin, sz2));

				printDialog.PrintVisual(_calWdw.grdMonthCals, "First Fit to Page WPF Print");
				// Removes the scale again so the grid on screen returns to its normal size.
				_calWdw.grdMonthCals.LayoutTransform = null;
			}
		}
	}
}
