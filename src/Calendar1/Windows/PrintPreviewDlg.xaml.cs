/*
 * Shows a print view inside a bordered frame padded by the page margins, scaled uniformly so the
 * whole page fits in 70% of the primary screen. The print button is dimmed and opens a web address
 * taken from the translation table instead of printing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calendar1.Utilities;
using Calendar1.UserControls;

namespace Calendar1.Windows
{
	public partial class PrintPreviewDlg : Window
	{
		//---------------------------------------------------
		#region Constructor
		//---------------------------------------------------

		///--------------------------------------------------------------------------------
		/// <summary>
		/// Konstruktor
		/// </summary>
		///--------------------------------------------------------------------------------
		public PrintPreviewDlg(PrintViewUC pPrintView, Thickness pMargin)
		{
			InitializeComponent();

			brdPrintView.Child = pPrintView;
			brdPrintView.Padding = pMargin;

			// Uses the smaller of the two scales so both dimensions fit, e.g. on 1920x1080 with a
			// 794x1123 view and 48 margins: horizontal 1344/890 ≈ 1.51, vertical 756/1219 ≈ 0.62,
			// so 0.62 is used.
			double horScale = SystemParameters.PrimaryScreenWidth * 0.7 / (pPrintView.Width + pMargin.Left + pMargin.Right);
			double verScale = SystemParameters.PrimaryScreenHeight * 0.7 / (pPrintView.Height + pMargin.Top + pMargin.Bottom);
			double scale = horScale < verScale ? horScale : verScale;
			brdPrintView.LayoutTransform = new ScaleTransform(scale, scale);
			DoPrint = false;

			// free
			btnPrint.Foreground = (Brush)FindResource("DimmedBlack");
			btnPrint.ToolTip = TG.get("Msg_NotAvailableInCalendar1_Free");
		}

		#endregion

		#region Commands

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			// Detaches the view from the border, since a WPF element can have only one visual
			// parent and the caller may reuse it.
			brdPrintView.Child = null;
			Close();
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start(TG.get("Gen_ApplUrlFullVersion"));
		}

		#endregion

		#region Properties

		///--------------------------------------------------------------------------------
		/// <summary>
		/// True = calling window must do printing
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool DoPrint { get; set; }

		#endregion
	}
}
