using System;
using System.Windows.Media;

using PrivoVan;
using Calendar1.Constants;
using Calendar1.Data;

namespace Calendar1.Data
{
    /// <summary>
    /// Holds the colour settings that are saved to and loaded from the colour setup XML file. The
    /// index properties select one slot in the parallel colour arrays below.
    /// </summary>
    public class ColorSetup
    {
        #region const

        /// <summary>
        /// These must be declared before HalfHolidayFgColors. Static fields are initialised in text
        /// order, so a later declaration would still be default (transparent black) when that array
        /// is built.
        /// </summary>
        private static Color HalfHolColorRed = Color.FromRgb(255, 96, 96);
        private static Color HalfHolColorGray = Color.FromRgb(96, 96, 96);

        const bool OK = true;
        const bool ERROR = false;
        /// <summary>
        /// VAL_SW, OFFS_SUN, CNT_DESIGNS, OK and ERROR are not referenced anywhere in
        /// this class.
        /// </summary>
        const int VAL_SW = 80;
        const Byte ALPHA_HOL = 100;
        const int OFFS_SUN = VAL_SW + 10;
        const int CNT_DESIGNS = 4;
        const Byte ALPHA_SAT = 80;
        const Byte ALPHA_MH = 100;
        #endregion const

        #region enums
        /// <summary>
        /// Names the first four slots of the colour arrays. Slots 4 and 5 have no enum name and are
        /// used as plain numbers in the design tables.
        /// </summary>
        public enum Design {Yellow,
                            Red,
                            Green,
                            Blue
                           }

        #endregion

        // indexes in the color arrays:
        public static int[] Design1 = {4, 5, (int)Design.Yellow };
        /// <summary>
        /// A literal 4 selects the grey slot of TodayColors.
        /// </summary>
        public static int[] Design2 = {(int)Design.Yellow, (int)Design.Red, 4 }; 
        public static int[] Design3 = {(int)Design.Red, (int)Design.Green, (int)Design.Blue}; 
        public static int[] Design4 = {(int)Design.Green, (int)Design.Blue, (int)Design.Yellow };
        public static int[] Design5 = {(int)Design.Red, (int)Design.Yellow, (int)Design.Green };
        /// <summary>
        /// The literal 4 selects the orange slot of SundayColors and the arrays indexed by
        /// SundayColorIdx.
        /// </summary>
        public static int[] Design6 = {(int)Design.Blue, 4, (int)Design.Green };


        #region properties

        private static string _errorText;

        /// <summary> gibt den Index in und der Farbe für die Farben der an Sonntagen verwendeten Farben zurück.
        /// </summary>
        public int SundayColorIdx { get; set; }
        /// <summary> gibt den Farbton für die an Sonntagen verwendete Farbe zurück.
        /// </summary>
        public Color SundayColor { get { return SundayColors[SundayColorIdx]; } }
        /// <summary>
        /// The Sunday, Saturday, holiday and half-holiday colours all share SundayColorIdx. Every
        /// array read here must therefore have at least as many entries as SundayColors, which is
        /// six.
        /// </summary>
        public Color SundayFgColor { get { return SundayFgColors[SundayColorIdx]; } }
        public Color SaturdayColor { get { return SaturdayColors[SundayColorIdx]; } }
        public Color HolidayColor { get { return HolidayColors[SundayColorIdx]; }}
        public Color HalfHolidayFgColor { get { return HalfHolidayFgColors[SundayColorIdx]; } }
        /// <summary> gibt den Index und die Farbe für die an Monatskaäfen verwendeten Farben.
        /// </summary>
        public int MonthHeaderColorIdx { get; set; }
        /// <summary>
        /// MonthHeaderColorIdx indexes arrays with five entries, so 0..4 is the valid range. A
        /// larger stored value throws IndexOutOfRangeException here.
        /// </summary>
        public Color MonthHeaderColor { get { return MonthHeaderColors[MonthHeaderColorIdx];}}
        public Color MonthHeaderFgColor { get { return MonthHeaderFgColors[MonthHeaderColorIdx]; } }
        public Color MonthHeadNCYColor { get { return MonthHeadNCYColors[MonthHeaderColorIdx]; } }

        /// <summary>gibt den Index und die Farbe für die an Heute  verwendeten Farben.
        /// </summary>
        public int TodayColorIdx { get; set; }
        /// <summary>
        /// TodayColors has five entries, so TodayColorIdx must be 0..4.
        /// </summary>
        public Color TodayColor { get { return TodayColors[TodayColorIdx];}}

        /// <summary>gibt den Index und die Farbe für die an Sonntagen verwendete Farbe in Form eines SolidColorBrush zurück.
        /// </summary>
        public SolidColorBrush SundayScb { get { return new SolidColorBrush(SundayColor); } }

        /// <summary> gibt die Farbe für die an Monatskaäfen verwendeten Farbe in Form eines SolidColorBrush zurück.
        /// </summary>
        public SolidColorBrush MonthHeaderScb { get { return new SolidColorBrush(MonthHeaderColors[MonthHeaderColorIdx]); } }
        /// <summary> gibt die Farbe für die an Heute verwendeten Farbe in Form eines SolidColorBrush zurück.
        /// </summary>
        public SolidColorBrush TodayColorScb { get { return new SolidColorBrush(TodayColors[TodayColorIdx]); } }

        /// <summary>gibt die Farbe für die an Samstagen verwendete Farbe in Form eines SolidColorBrush zurück.
        /// </summary>
        public SolidColorBrush SaturdayScb { get { return new SolidColorBrush(SaturdayColors[SundayColorIdx]); } }

        /// <summary> aktuelle Textmarker-Farbe
        /// </summary>
        public Consts.TM CurTextmarkerColorIdx { get; set; }
        /// <summary> Samstage markieren? Flag (true/false)
        /// </summary>
        public bool MarkSaturdays { get; set; }
        /// <summary> Monatsnamen nach unten um ein Pixel verschieben um Tiefen-Effekt zu erreichen.
        /// </summary>
        public bool MonthHeader3D { get; set; }

        /// <summary>
        /// The slot comments name the design enum slots, not the colour actually stored; for
        /// example, slot 0 of this array holds Firebrick.
        /// </summary>
        static public Color[] MonthHeaderColors =
        {
            Colors.Firebrick,        // Yellow
            Colors.DarkSlateGray,     // Red
            Colors.DarkSlateBlue,    // Green
            Colors.Salmon,           // Blue
			Color.FromRgb(80,80,80)    // Grey
        };

        /// <summary>
        /// SundayColors must stay declared before HolidayColors and SaturdayColors, because both
        /// copy its RGB values during static initialisation.
        /// </summary>
        static public Color[] SundayColors =
        {
            Colors.Khaki,            // Yellow
            Color.FromRgb(216,134,136), // Red
            Color.FromRgb(155,181,152),  // Green
			Color.FromRgb(147,176,190),  // Blue
            Colors.LightSalmon,      // Orange
            Color.FromRgb(170,170,170)  // Grey
        };
        static public Color[] SundayFgColors =
        {
            Colors.Red,      // Yellow
			Colors.White,    // Red
			Colors.Red,      // Green
			Colors.White,		// Blue
			Colors.White,    // Orange
			Colors.White	// Gray
        };
        /// <summary>
        /// This array has the same RGB as SundayColors, with alpha 100 of 255, so holidays show as
        /// a lighter tint of the Sunday colour.
        /// </summary>
        static public Color[] HolidayColors =
        {
            Color.FromArgb( ALPHA_HOL, SundayColors[0].R, SundayColors[0].G, SundayColors[0].B ), // Yellow
            Color.FromArgb( ALPHA_HOL, SundayColors[1].R, SundayColors[1].G, SundayColors[1].B ), // Red 
            Color.FromArgb( ALPHA_HOL, SundayColors[2].R, SundayColors[2].G, SundayColors[2].B ), // Green  
            Color.FromArgb( ALPHA_HOL, SundayColors[3].R, SundayColors[3].G, SundayColors[3].B ), // Blue 
            Color.FromArgb( ALPHA_HOL, SundayColors[4].R, SundayColors[4].G, SundayColors[4].B ), // Orange 
            Color.FromArgb( ALPHA_HOL, SundayColors[5].R, SundayColors[5].G, SundayColors[5].B ), // Grey 
        };
        static public Color[] HalfHolidayFgColors =
        {
            HalfHolColorRed,      // Yellow
			HalfHolColorGray,    // Red
			HalfHolColorRed,      // Green
			HalfHolColorGray,		// Blue
			HalfHolColorGray,    // Orange
			HalfHolColorGray	// Gray
        };

        static public Color[] TodayColors =
        {
            Colors.Orange,          // Yellow
            Colors.Firebrick,       // Red
            Colors.MediumSeaGreen,  // Green
			Colors.LightSkyBlue,    // Blue
			Color.FromRgb(80,80,80)   // Grey
        };

        /// <summary>
        /// This array also has the Sunday RGB, with alpha 80. That makes Saturdays more transparent
        /// than holidays, which use 100.
        /// </summary>
        static public Color[] SaturdayColors =
        {
            Color.FromArgb( ALPHA_SAT, SundayColors[0].R, SundayColors[0].G, SundayColors[0].B ), // Yellow
            Color.FromArgb( ALPHA_SAT, SundayColors[1].R, SundayColors[1].G, SundayColors[1].B ), // Red 
            Color.FromArgb( ALPHA_SAT, SundayColors[2].R, SundayColors[2].G, SundayColors[2].B ), // Green  
            Color.FromArgb( ALPHA_SAT, SundayColors[3].R, SundayColors[3].G, SundayColors[3].B ), // Blue 
            Color.FromArgb( ALPHA_SAT, SundayColors[4].R, SundayColors[4].G, SundayColors[4].B ), // Orange 
            Color.FromArgb( ALPHA_SAT, SundayColors[5].R, SundayColors[5].G, SundayColors[5].B ), // Grey 
        };
        static public Color[] MonthHeaderFgColors =
        {
            Colors.White,       // Yellow
			Colors.White,    // Red
			Colors.White,       // Green
			Colors.White,		// Blue
			Colors.White        // Grey
        };

        /// <summary>
        /// These are the month header colours at alpha 100. The array must keep the same length as
        /// MonthHeaderColors, which is five.
        /// </summary>
        static public Color[] MonthHeadNCYColors =
        {
			Color.FromArgb (ALPHA_MH, MonthHeaderColors[0].R, MonthHeaderColors[0].G, MonthHeaderColors[0].B),
			Color.FromArgb (ALPHA_MH, MonthHeaderColors[1].R, MonthHeaderColors[1].G, MonthHeaderColors[1].B),
			Color.FromArgb (ALPHA_MH, MonthHeaderColors[2].R, MonthHeaderColors[2].G, MonthHeaderColors[2].B),
			Color.FromArgb (ALPHA_MH, MonthHeaderColors[3].R, MonthHeaderColors[3].G, MonthHeaderColors[3].B),
			Color.FromArgb (ALPHA_MH, MonthHeaderColors[4].R, MonthHeaderColors[4].G, MonthHeaderColors[4].B)
        };


        public string ErrorText
        {
            get { return _errorText; }
        }

        #endregion properties

        #region default ctor
        /// <summary> standard ctor: sets the default colors of Design5.
        /// </summary>
        public ColorSetup()
        {
            // The defaults come from Design5, so a fresh setup reports IsDesign5() as true,
            // because MarkSaturdays is set to true below.
            MonthHeaderColorIdx = Design5[0];
            SundayColorIdx = Design5[1];
            TodayColorIdx = Design5[2];
            CurTextmarkerColorIdx = Consts.TM.Yellow;
            MarkSaturdays = true;
            MonthHeader3D = false;

            _errorText = string.Empty;
        }

        #endregion default ctor

        #region interace /*******************/

        public bool SaveToXML()
        {
            bool _res = Util.WriteToXML(this, Global.ColorSetupFilePath);
            // The file path and Util.ErrorText are kept in ErrorText for display. A successful
            // save resets ErrorText to empty.
            _errorText = _res ? string.Empty
                              : "Fehler beim Schreiben der Farbeinstellung auf <" + Global.ColorSetupFilePath + ">\n--------------------\n" + Util.ErrorText;
            return _res;
        }

        public static ColorSetup LoadFromXML()
        {
            ColorSetup cs = Util.ReadFromXML<ColorSetup>(Global.ColorSetupFilePath);
            // If the file cannot be read, it is deleted and rewritten with the defaults, so the
            // next start finds a readable file. A failed delete is ignored, and the default save
            // is still attempted.
            if (cs == null)
            {
                try {
                    System.IO.File.Delete(Global.ColorSetupFilePath);
                }
                catch (Exception) { }           // the calendar color file is broken...
                cs = new ColorSetup();
                cs.SaveToXML();
            }
            return cs;
        }

        /// <summary>
        /// The copy carries only the persisted index and flag values. ErrorText is static and is
        /// not part of the copy.
        /// </summary>
        public ColorSetup Clone()
        {
            return new ColorSetup()
            {
                SundayColorIdx = SundayColorIdx,
                MonthHeaderColorIdx = MonthHeaderColorIdx,
                TodayColorIdx = TodayColorIdx,
                MarkSaturdays = MarkSaturdays,
                CurTextmarkerColorIdx = CurTextmarkerColorIdx,
                MonthHeader3D = MonthHeader3D
            };
        }

        public bool Equals(ColorSetup cs)
        {
            // CurTextmarkerColorIdx is not compared. Two setups that differ only in textmarker
            // colour therefore count as equal. A null argument throws.
            return (cs.SundayColorIdx == SundayColorIdx)
                && (cs.MonthHeaderColorIdx == MonthHeaderColorIdx)
                && (cs.TodayColorIdx == TodayColorIdx)
                && (cs.MarkSaturdays == MarkSaturdays)
                && (cs.MonthHeader3D == MonthHeader3D);
        }
        #endregion interace

        // check design:
        public bool IsDesign1()
        {
            // A design matches only when all three indexes are equal and Saturdays are marked.
            // MonthHeader3D does not affect the result.
            return ( MonthHeaderColorIdx == Design1[0] 
                     && SundayColorIdx == Design1[1]
                     && TodayColorIdx == Design1[2] 
                     && MarkSaturdays );
        }
        public bool IsDesign2()
        {
            return (MonthHeaderColorIdx == Design2[0]
                     && SundayColorIdx == Design2[1]
                     && TodayColorIdx == Design2[2] 
                     && MarkSaturdays);
        }
        public bool IsDesign3()
        {
            return ( MonthHeaderColorIdx == Design3[0] 
                     && SundayColorIdx == Design3[1] 
                     && TodayColorIdx == Design3[2] 
                     && MarkSaturdays );
        }
        public bool IsDesign4()
        {
            return (MonthHeaderColorIdx == Design4[0]
                     && SundayColorIdx == Design4[1]
                     && TodayColorIdx == Design4[2] 
                     && MarkSaturdays);
        }
        public bool IsDesign5()
        {
            return (MonthHeaderColorIdx == Design5[0]
                     && SundayColorIdx == Design5[1]
                     && TodayColorIdx == Design5[2] 
                     && MarkSaturdays);
        }

        public bool IsDesign6()
        {
            return ( MonthHeaderColorIdx == Design6[0]
                     && SundayColorIdx == Design6[1]
                     && TodayColorIdx == Design6[2]
                     && MarkSaturdays );
        }


    }
}
