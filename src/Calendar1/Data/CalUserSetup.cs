#region using directives

using System;
using System.Windows;

using Calendar1.Constants;

#endregion // using directives

namespace Calendar1.Data
{
    /// <summary>
    /// Zusammenstellung aller einstellbaren Parameter für die Kalenderansicht
    /// </summary>
    // #############################################
    public class CalUserSetup
    {
        // ------- property region ---------------

        public int StartYear {get; set;}
        public int StartMonth {get; set;}
        public int CntMonths {get; set;}
        /// <summary>
        /// In flexible mode the shown range starts this many months before the current month.
        /// </summary>
        public int CntMonthsInPast { get; set; } // Number of months before today
        /// <summary>
        /// SelGroupNames holds the visible groups. The per-group arrays below follow the order of
        /// AllGroupNames.
        /// </summary>
        public string[] SelGroupNames { get; set; }
        public string[] AllGroupNames {get; set;}
        /// <summary>
        /// indexes of fg colors
        /// </summary>
        public int[] FgColorIdxs { get;  set; }
        /// <summary>
        /// indexes of group bg colors where the time span is marked
        /// </summary>
        public int[] BgColorIdxs { get; set;}
        public int[] TextmarkerColorIdxs { get; set; }

        public bool[] IsBold { get; set; }
        public bool[] ShowCollision { get; set; }
        public double[] ColumnWidths { get; set; }
        public double WindowTop { get; set;}
        public double WindowLeft { get; set;}
        public double WindowWidth {get; set;}
        public double WindowHeight { get; set; }
        public double HorScrollOffset { get; set; }
        public double VertScrollOffset { get; set; }
        public WindowState WindowState { get; set; }
        /// <summary>
        /// ErrorText is a public property, so the XML serializer writes it to the file as well.
        /// </summary>
        public string ErrorText { get; set; }


        // ------- construction region -----------

        /// <summary>
        /// Initializes a new instance of the <see cref="CalUserSetup"/> class.
        /// </summary>
        /// <param name="pStartYear">internal: year of the complete time range</param>
        /// <param name="pStartMonth">internal: month of the complete time range</param>
        /// <param name="pCntMonths">internal: number of months of the complete time range</param>
        /// <param name="pCntMonthsInPast">internal: number of months in the past before today</param>
        /// <param name="pSelGroupNames">names of all groups which should be visible</param>
        /// <param name="pAllGroupNames">names of all groups</param>
        /// <param name="pColorIdx">color Idxs of fore color of all groups</param>
        /// <param name="pPeriodColorIdx">color Idxs period colors corresponding to the given </param>
        /// <param name="pIsBold">parallel array of 'IsBold' corresponding to the given pAllGroupNames</param>
        /// <param name="pShowCollision">parallel array of 'ShowCollision' corresponding to the given pAllGroupNames</param>
        /// <param name="pColumnWidths">array with width of 12 columns of the UserControl with the calendar</param>
        public CalUserSetup(int pStartYear, int pStartMonth, int pCntMonths, int pCntMonthsInPast, 
                            string[] pSelGroupNames, string[] pAllGroupNames, int[] pColorIdx, 
                            int[] pPeriodColorIdx, int[] pTextmarkerColorIdx, bool[] pIsBold, bool[] pShowCollision, 
                            double[] pColumnWidths, double pWindowTop, double pWindowLeft, 
                            double pWindowWidth, double pWindowHeight, WindowState pWindowState)
        {
            this.StartYear = pStartYear;
            this.StartMonth = pStartMonth;
            this.CntMonths = pCntMonths;
            this.CntMonthsInPast = pCntMonthsInPast;
            this.SelGroupNames = pSelGroupNames;
            this.AllGroupNames = pAllGroupNames;
            this.FgColorIdxs = pColorIdx;
            this.BgColorIdxs = pPeriodColorIdx;
            this.TextmarkerColorIdxs = pTextmarkerColorIdx;
            this.IsBold = pIsBold;
            this.ShowCollision = pShowCollision;  
            this.ColumnWidths = pColumnWidths;
            this.WindowTop = pWindowTop;
            this.WindowLeft = pWindowLeft;
            this.WindowWidth = pWindowWidth;
            this.WindowHeight = pWindowHeight;
            this.WindowState = pWindowState;
            this.ErrorText = string.Empty;

            // This static field is reset by every instance created through this constructor.
            _userSetupFilePath = null;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CalUserSetup"/> class.
        /// Constructor for old version without window height, window width, window top, window left
        /// </summary>
        /// <param name="pStartYear">internal: year of the complete time range</param>
        /// <param name="pStartMonth">internal: month of the complete time range</param>
        /// <param name="pCntMonths">internal: number of months of the complete time range</param>
        /// <param name="pSelGroupNames">names of all groups which should be visible</param>
        /// <param name="pAllGroupNames">names of all groups</param>
        /// <param name="pColorIdx">color Idxs of fore color of all groups</param>
        /// <param name="pPeriodColorIdx">color Idxs period colors corresponding to the given </param>
        /// <param name="pTextmarkerColorIdx">Color Idxs of text markers</param>
        /// <param name="pIsBold">parallel array of 'IsBold' corresponding to the given pAllGroupNames</param>
        /// <param name="pShowCollision">parallel array of 'ShowCollision' corresponding to the given pAllGroupNames</param>
        /// <param name="pColumnWidths">array with width of 12 columns of the UserControl with the calendar</param>
        public CalUserSetup(int pStartYear, int pStartMonth, int pCntMonths, int pCntMonthsInPast, 
                            string[] pSelGroupNames, string[] pAllGroupNames, int[] pColorIdx, 
                            int[] pPeriodColorIdx, int[] pTextmarkerColorIdx, bool[] pIsBold, bool[] pShowCollision, 
                            double[] pColumnWidths)
            : this(pStartYear, pStartMonth, pCntMonths, pCntMonthsInPast, 
                        pSelGroupNames, pAllGroupNames, pColorIdx, pPeriodColorIdx, pTextmarkerColorIdx,
                        pIsBold, pShowCollision, pColumnWidths, -1, -1, -1, -1, WindowState.Normal)
        {

        }
 
        /// <summary>
        /// Initializes a new instance of the <see cref="CalUserSetup"/> class.
        /// </summary>
        public CalUserSetup()
        {
            // The parameterless constructor is also used by the XML deserializer, and the file
            // values then overwrite these defaults. The range starts one month back and covers 5
            // months.
            DateTime LastMonth = DateTime.Now.Date.AddMonths(-1);
            this.StartYear = LastMonth.Year;
            this.StartMonth = LastMonth.Month;
            this.CntMonths = 5;
            this.CntMonthsInPast = 1; // There is normally one month in the past
            // A value of -1 marks a window position or size that has not been stored yet.
            this.WindowTop = this.WindowLeft = this.WindowWidth = this.WindowHeight = -1.0;
            this.WindowState = WindowState.Normal;
            this.HorScrollOffset = this.VertScrollOffset = 0.0;
        }



        // ------- public method region ----------
        /// <summary>
        /// refresh calUserSetup with the information stored in the XML file
        /// </summary>
        /// <returns></returns>
        public static CalUserSetup LoadFromXML()
        {
            // Null when nothing was read (e.g. no file yet): the caller then uses GetInitialized().
            // A file without group names gets empty name lists, as GetInitialized() has.
            CalUserSetup CUS = PrivoVan.Util.ReadFromXML<CalUserSetup>(Global.UserSetupFilePath);
            if (CUS == null)
                return null;
            CUS.AllGroupNames = CUS.AllGroupNames ?? new string[0];
            CUS.SelGroupNames = CUS.SelGroupNames ?? new string[0];
            // Missing or fewer than 12 stored widths are all replaced by -1, meaning no width has
            // been set.
            if (CUS.ColumnWidths == null || CUS.ColumnWidths.Length < 12)
            {
                CUS.ColumnWidths = new double[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
            }
            // Files without textmarker indexes get value 5 for every group, one per name in
            // AllGroupNames.
            if (CUS.TextmarkerColorIdxs == null)
            {
                CUS.TextmarkerColorIdxs = new int[CUS.AllGroupNames.Length];
                for (int i = 0; i < CUS.TextmarkerColorIdxs.Length; i++)
                    CUS.TextmarkerColorIdxs[i]=5;
            }
            return CUS;
        }

        /// <summary>
        /// Saves user setup to XML file.<br/>
        /// XML file will be deleted before writing out.<br/>
        /// </summary>
        /// <returns></returns>
        public bool SaveToXML()
        {
            bool Ok = PrivoVan.Util.WriteToXML(this, Global.UserSetupFilePath);
            if (Ok) this.ErrorText = string.Empty;
            else this.ErrorText = "Fehler beim Schreiben auf <" + Global.UserSetupFilePath + ">" + "\n--------------------\n" + PrivoVan.Util.ErrorText;
            return Ok;

        }

        /// <summary>
        /// Creates the CalendarTimeParams object that should be used after the loading of this CalUserSetup
        /// </summary>
        /// <returns></returns>
        public CalendarTimeParams CreateCalTimeParams()
        {
            // In flexible mode the range always starts CntMonthsInPast months before the current
            // month. In fixed mode it starts at the stored StartYear/StartMonth.
            DateTime Start;

            if (!Global.CalendarOptions.TimeRange_SemiFix && !Global.CalendarOptions.TimeRange_Fix)
            {
                Start = new DateTime(Global.Today.Year, Global.Today.Month, 1).AddMonths(this.CntMonthsInPast * -1);
            }
            else 
            {
                Start = new DateTime(StartYear, StartMonth, 1).Date;
                if (Global.CalendarOptions.TimeRange_SemiFix)
                {
                    // Semi-fix moves the stored range in whole CntMonths steps until it contains
                    // today. Example: start Jan with 3 months and today in Aug gives End Apr, then
                    // Jul, then Oct, so Start becomes Jul.
                    DateTime End = Start.AddMonths(CntMonths);
                    if (End <= Global.Today)
                    {
                        // all months behind => go to next complete range
                        for (; End <= Global.Today; End = End.AddMonths(CntMonths)){}
                        Start = End.AddMonths(CntMonths * -1);
                    }
                    else if (Start > Global.Today)
                    {
                        // all months ahead of time
                        for (; Start > Global.Today; Start = Start.AddMonths(CntMonths * -1)){}
                    }

                }
            }

            // The computed start is written back, so the next save keeps the shifted range.
            this.StartYear = Start.Year;
            this.StartMonth = Start.Month;

            return new CalendarTimeParams(StartYear, StartMonth, CntMonths);
        }

        /// <summary>
        /// Creates a dummy user setup instance.
        /// </summary>
        /// <returns></returns>
        public static CalUserSetup GetInitialized()
        {
            // Steps back at least one month to the nearest quarter start (Jan, Apr, Jul, Oct).
            // Example: from January it goes to October of the previous year.
            DateTime Start = DateTime.Now.Date;
            do
            {
                Start = Start.AddMonths(-1);
            }
            while ((Start.Month - 1) % 3 != 0);


            int cntMonths = 6;
            return new CalUserSetup(
                                        Start.Year, Start.Month, cntMonths, 1,
                                        new string[0],
                                        new string[0],
                                        new int[0],
                                        new int[0],
                                        new int[0],
                                        new bool[0],
                                        new bool[0],
                                        new double[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
                                        -1.0, -1.0, -1.0, -1.0, WindowState.Normal
                                    ) { HorScrollOffset = 0, VertScrollOffset = 0 };
        }

        public void StoreWindowPosAndSize(Window pWindow)
        {
            // ActualWidth and ActualHeight are used because Width and Height can be NaN when the
            // size was set automatically.
            this.WindowTop = pWindow.Top;
            this.WindowLeft = pWindow.Left;
            this.WindowWidth = pWindow.ActualWidth;
            this.WindowHeight = pWindow.ActualHeight;

        }

        public void ApplyWindowPosAndSize(Window pWindow)
        {
            // Stored -1 values are applied as they are, so callers need to check for them before
            // calling this.
            pWindow.Top = this.WindowTop;
            pWindow.Left = this.WindowLeft;
            pWindow.Width = this.WindowWidth;
            pWindow.Height = this.WindowHeight;
            pWindow.WindowState = this.WindowState;

        }

        public void ResetColumnWidths()
        {
            for (int i = 0; i < this.ColumnWidths.Length; i++)
                this.ColumnWidths[i] = -1;
        }

        public void ExpandColWidths(double pNewWindowWidth, double pStandardWidth)
        {
            // The columns are scaled from whichever is larger, the stored window width or the
            // standard width. The 20 and 16 constants are subtracted from the new width and the
            // origin width before dividing.
            double originWidth = (this.WindowWidth > pStandardWidth) ? this.WindowWidth : pStandardWidth;
            // Example: with origin 1016 and new 1220, factor = 1200/1000 = 1.2.
            double factor = (pNewWindowWidth - 20) / (originWidth - 16);
            for (int i = 0; i < this.ColumnWidths.Length; i++)
                this.ColumnWidths[i] = this.ColumnWidths[i] * factor;
        }

        public void SetCntMonthsInPast(CalendarTimeParams pCurTimeParams)
        {
            // Counts whole months from the shown start to today. Example: start Nov 2023 and today
            // Jan 2024 gives 2.
            int cntMonths = (Global.Today.Year - 1) * 12 + Global.Today.Month - ((pCurTimeParams.StartYear - 1) * 12 + pCurTimeParams.StartMonth);
            this.CntMonthsInPast = cntMonths;
        }

        public static CalUserSetup CreateExampleSetup()
        {
            // This uses the older constructor, so the window position and size are -1 (not yet
            // stored).
            DateTime Start = Global.Today.AddMonths(-1);
            int cntMonths = 5;
            string[] selGroupNames = new string[] { "Private", "Firm", "Family", "Colleagues" };
            string[] allGroupNames = new string[] { "Private", "Firm", "Family" };
            int[] colorIdx = new int[] { 5, 2, 7, 11 }; //green, gray, red, yellow
            int[] bgColorIdxs = new int[] { 1, 4, 0, 0 };
            int[] textmarkerIdxs = new int[] { 5, 5, 5, 5, 5 };
            bool[] bold = new bool[] { false, false, true, false };
            bool[] showCollision = new bool[] { false, false, false, false };
            double[] colWidths = new double[] { -1, -1, -1, -1 };
            // allGroupNames is passed as the selected groups and selGroupNames as all groups. The
            // example arrays have different lengths.
            return new CalUserSetup(
                                        Start.Year, Start.Month, cntMonths, 1,
                                        allGroupNames,
                                        selGroupNames,
                                        colorIdx,
                                        bgColorIdxs,
                                        textmarkerIdxs,
                                        bold,
                                        showCollision,
                                        colWidths
                                    );
        }
        // ------- private method region ---------


        // ------- attribute region --------------
        private const bool OK = true;
        private const bool ERROR = false;

        public const int MIN_CNT_MONTH = 3;
        public const int MAX_CNT_MONTH = 12;


        private static string _userSetupFilePath;


    }
    // #############################################
}
