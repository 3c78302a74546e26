/*
 * Builds the print preview of the calendar window as a semi-transparent user control whose XAML
 * binds to its own properties. The constructor reads the calendar window's time range, its month
 * grid and its group selector panel, both taken as VisualBrush images of the live visuals,
 * together with the user's print settings. From these it builds the year label, title and footer,
 * plus the visibility, size, margins and image of four corner icons. The properties raise no
 * change notifications, so all of them are set before DataContext is assigned at the end.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calendar1.Utilities;
using Calendar1.Entities;
using Calendar1.Handler;
using Calendar1.Windows;
using PrivoVan;

namespace Calendar1.UserControls
{
    public partial class PrintViewUC : UserControl
    {
        #region Fields und Props für XAML
        public String TitleString { get; set; }
        public String FooterString { get; set; }
        public VisualBrush CalendarImage { get; set; }
        public VisualBrush GroupSelectorsImage { get; set; }
        public Visibility GroupSelVis { get; set; }
        public Visibility IconVisTL { get; set; }
        public Visibility IconVisTR { get; set; }
        public Visibility IconVisBL { get; set; }
        public Visibility IconVisBR { get; set; }
        public String YearStr { get; set; }
        public Double IconHeightTL { get; set; }
        public Double IconHeightTR { get; set; }
        public Double IconHeightBL { get; set; }
        public Double IconHeightBR { get; set; }
        public PrintUserSettings PrintUserSettings { get; set; }

        // vom Programm abgeleitet
        public ImageSource ImgSrcTL { get; private set; }
        public ImageSource ImgSrcTR { get; private set; }
        public ImageSource ImgSrcBL { get; private set; }
        public ImageSource ImgSrcBR { get; private set; }

        public Thickness IconMarginTL { get; private set; }            // Druckränder
        public Thickness IconMarginTR { get; private set; }
        public Thickness IconMarginBL { get; private set; }
        public Thickness IconMarginBR { get; private set; }
        #endregion

        public PrintViewUC(CalendarWdw pCalWdw, PrintUserSettings pPrintUserSettings, Size pSize)
        {
            InitializeComponent();
            #region XAML Parameters für PrintViewUC (Aufruf: von CalendarWdw, zeigt das Druckbild an)
            this.Opacity = 0.3;
            this.Width = pSize.Width;
            this.Height = pSize.Height;

            tblYear.FontSize = tblTitel.FontSize * 1.5;
            // The last shown month is the first day of the start month plus CntMonth - 1 months.
            // Start 2023-11 with 3 months ends in January 2024, giving YearStr "2023/24"; start
            // 2024-01 with 12 months ends in December 2024, giving "2024".
            DateTime xLastDateTime = new DateTime(pCalWdw.CalTimParams.StartYear, pCalWdw.CalTimParams.StartMonth, 1)
                .AddMonths(pCalWdw.CalTimParams.CntMonth - 1);
            YearStr = pCalWdw.CalTimParams.StartYear != xLastDateTime.Year ?
                (pCalWdw.CalTimParams.StartYear).ToString(@"0000") + @"/" + (xLastDateTime.Year % 100).ToString(@"00") :
                xLastDateTime.Year.ToString(@"0000");

            TitleString = pPrintUserSettings.HasTitle ? pPrintUserSettings.UserTitle : String.Empty;

            // The user's footer is used only when it is switched on and not empty; otherwise the
            // translated default footer is printed.
            FooterString = pPrintUserSettings.HasFooter && !String.IsNullOrEmpty(pPrintUserSettings.UserFooter) ? pPrintUserSettings.UserFooter : 
                TG.get("Print_FooterDefault");

            // Scale from the on-screen grid to the preview width, raised by 1.2; it divides by
            // ActualWidth, so the calendar window must already be laid out. Example: width 1200
            // and grid width 800 give 1.8, so a 100 x 40 selector panel becomes 180 x 72.
            Double xMag = this.Width / pCalWdw.grdMonthCals.ActualWidth * 1.2;
            // A VisualBrush paints the live grid, so the preview shows the calendar as it
            // currently appears on screen.
            CalendarImage = new VisualBrush(pCalWdw.grdMonthCals);
            if (pPrintUserSettings.ShowGroupSelectors)
            {
                GroupSelectorsImage = new VisualBrush(pCalWdw.stpGroupSelectors);
                raGroupSel.Height = pCalWdw.stpGroupSelectors.ActualHeight * xMag;
                raGroupSel.Width = pCalWdw.stpGroupSelectors.ActualWidth * xMag;
                GroupSelVis = Visibility.Visible;
            }
            else
                GroupSelVis = Visibility.Collapsed;

            // Stretches the footer text to twice its width and keeps its height.
            tblFooter.LayoutTransform = new ScaleTransform(2, 1);

            // Icon Visibility und Höhe
            ImgSrcTL = GetImageSource(pPrintUserSettings.IconTL);
            // All four corner blocks follow one rule. A null image collapses the icon with height
            // 0 and leaves its margin at the default zero Thickness. Otherwise the height is the
            // title font size times SizeFactor, and the margins are millimetres times
            // Printing.DOTS_PER_MM, equal on the left and right and on the top and bottom.
            if (ImgSrcTL != null)
            {
                IconVisTL = Visibility.Visible;
                IconHeightTL = tblTitel.FontSize * pPrintUserSettings.IconTL.SizeFactor;
                // 3.78 mm in Pixel
                Double xHor = (pPrintUserSettings.IconTL.MarginHor * Printing.DOTS_PER_MM);
                Double xVer = (pPrintUserSettings.IconTL.MarginVer * Printing.DOTS_PER_MM);
                IconMarginTL = new Thickness(xHor, xVer, xHor, xVer);
            }
            else
            {
                IconVisTL = Visibility.Collapsed;
                IconHeightTL = 0;
            }
            ImgSrcTR = GetImageSource(pPrintUserSettings.IconTR);
            if (ImgSrcTR != null)
            {
                IconVisTR = Visibility.Visible;
                IconHeightTR = tblTitel.FontSize * pPrintUserSettings.IconTR.SizeFactor;
                Double xHor = (pPrintUserSettings.IconTR.MarginHor * Printing.DOTS_PER_MM);
                Double xVer = (pPrintUserSettings.IconTR.MarginVer * Printing.DOTS_PER_MM);
                IconMarginTR = new Thickness(xHor, xVer, xHor, xVer);
            }
            else
            {
                IconVisTR = Visibility.Collapsed;
                IconHeightTR = 0;
            }
            ImgSrcBL = GetImageSource(pPrintUserSettings.IconBL);
            if (ImgSrcBL != null)
            {
                IconVisBL = Visibility.Visible;
                IconHeightBL = tblTitel.FontSize * pPrintUserSettings.IconBL.SizeFactor;
                Double xHor = (pPrintUserSettings.IconBL.MarginHor * Printing.DOTS_PER_MM);
                Double xVer = (pPrintUserSettings.IconBL.MarginVer * Printing.DOTS_PER_MM);
                IconMarginBL = new Thickness(xHor, xVer, xHor, xVer);
            }
            else
            {
                IconVisBL = Visibility.Collapsed;
                IconHeightBL = 0;
            }
            ImgSrcBR = GetImageSource(pPrintUserSettings.IconBR);
            if (ImgSrcBR != null)
            {
                IconVisBR = Visibility.Visible;
                IconHeightBR = tblTitel.FontSize * pPrintUserSettings.IconBR.SizeFactor;
                Double xHor = (pPrintUserSettings.IconBR.MarginHor * Printing.DOTS_PER_MM);
                Double xVer = (pPrintUserSettings.IconBR.MarginVer * Printing.DOTS_PER_MM);
                IconMarginBR = new Thickness(xHor, xVer, xHor, xVer);
            }
            else
            {
                IconVisBR = Visibility.Collapsed;
                IconHeightBR = 0;
            }
            #endregion
            this.DataContext = this;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Returns null when the icon is switched off or its file path names a missing file, and
        /// the constructor then collapses that corner; with no path, it uses a relative URI under
        /// ../Images/ named by the Gen_IconFile translation.
        /// </summary>
        ImageSource GetImageSource(IconInfo pIconInfo)
        {
            BitmapImage bmp = null;
            if (!pIconInfo.IsEnabled)
                return bmp;
            bmp = new BitmapImage();
            bmp.BeginInit();
            if (!String.IsNullOrEmpty(pIconInfo.FilePath))
            {
                if (!File.Exists(pIconInfo.FilePath))
                    return null;
                // The stored path must be absolute, or this Uri constructor throws.
                bmp.UriSource = new Uri(pIconInfo.FilePath, UriKind.Absolute);
            }
            else
            {    // Fallback in die Ressourcen
                bmp.UriSource = new Uri(@"../Images/" + TG.get("Gen_IconFile"), UriKind.Relative);
            }
            bmp.EndInit();
            return bmp;
        }
    }
}
