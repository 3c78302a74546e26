/*
 * Holds application-wide names, URLs, brushes, colour tables and day and month name tables as
 * static members, most of which are ready at type load. Setup fills in the rest: URLs from
 * Utilities.TG, localized names from CountryFileData with built-in defaults as fallback, and
 * header, weekend, holiday and today brushes from Global.ColorSetup. Setup therefore has to run
 * after those sources are loaded, and members it assigns stay null or 0 until it has run. Calling
 * it again rebuilds the brushes as new objects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calendar1.Data;

namespace Calendar1.Constants {
	public class Consts {

		public const string FreeApplName = "Calendar1-Free";
		public const string EntryFileFn = "C1-Entries.txt";
		public const string KeyFileFn = "Calendar1_Key.txt";
		public const string UserCalendarSetupFn = "C1_StartupSettings.xml";
		public const string CalendarOptionsFn = "C1_Options.xml";
		public const string CountrySetupFn = "C1_Ländereinstellungen.xml";
		public const string BasicSetupFn = "C1_BasicSetup.xml";
		public const string ColorSetupFn = "C1_CalendarColors.xml";
		public const string PublicGroupFileInfosFn = "C1_PublicGroupList.xml";
		public const string ErrorFn = "C1_Error.txt";
		public const string CountryFileNamePattern = "C1_Country_*.txt";
		public const string CountryFlagFileNamePattern = "Flag_*.gif";
		public const string CountryDefaultShortcut = "CAN";
		public const string ExtensionFreeAppl = "-Free";
		public static string ApplName = "Calendar1-Free";
		public static string ApplUrl;
		public static string ApplPublicEventsRootUrl;
		public static string ContentUrl;
		public static string VersionsUrl;
		public static string HolidaysAbsoluteFilePattern = "HOLIDAYS_jjjj_ccc.TXT";
		public static bool IsFreeware = true;
		public static int MaxDisplayedGroups = 5;
		public const string MailHost = "mx.freenet.de";
		public const string Sender = "sender@mail.example";
		public const string Receiver = "receiver@mail.example";

		public static SolidColorBrush CurrentYearColor = Brushes.Blue;
		public static SolidColorBrush PastYearColor = Brushes.Gray;
		public static SolidColorBrush FutureYearColor = Brushes.Gray;
		private static Color CurYearHeaderBgColor = Colors.DarkSlateGray;
		private static Color NotCurYearHeaderBgColor = Color.FromArgb(160, CurYearHeaderBgColor.R, CurYearHeaderBgColor.G, CurYearHeaderBgColor.B);
		public static LinearGradientBrush TodayLgb;
		public static SolidColorBrush EvenYearDayBgScb = Brushes.MintCream;
		public static SolidColorBrush UnevenYearDayBgScb = Brushes.AliceBlue;
		public static SolidColorBrush SundayScb;
		public static SolidColorBrush SaturdayScb;
		public static SolidColorBrush HolidayScb;
		public static SolidColorBrush CollisionScb = Brushes.LightPink;
		public static SolidColorBrush PeriodOverlapScb = Brushes.DarkGray;
		public static SolidColorBrush NotImportantScb = Brushes.DimGray;
		public static SolidColorBrush NormalForegroundColor = Brushes.Black;
		public static SolidColorBrush SundayFgColor = Brushes.Red;
		public static SolidColorBrush HalfHolidayFgColor = Brushes.Pink;
		public static LinearGradientBrush CurYearHeaderBgLgb;
		public static LinearGradientBrush CurYearAndMonthHeaderBgLgb;
		public static LinearGradientBrush NotCurYearHeaderBgLgb;
		public static bool MarkSaturdays;
		public static SolidColorBrush HeaderFgColor;
		public static SolidColorBrush CurYearAndMonthHeaderFgColor = Brushes.Yellow;
		public static SolidColorBrush IsPossibleDropAimColor = Brushes.PaleGreen;

		/// <summary>
		/// Twelve foreground brushes, mixing named brushes with custom RGB shades.
		/// </summary>
		public static SolidColorBrush[] GroupFgColors = new SolidColorBrush[] 
			{ Brushes.Black , new SolidColorBrush(Color.FromRgb(120, 120, 120))
			, Brushes.Red , new SolidColorBrush(Color.FromRgb(192, 0,0))
			, Brushes.MediumVioletRed, Brushes.Blue
			, new SolidColorBrush(Color.FromRgb(0, 0, 96))
			, Brushes.DarkGreen, Brushes.MediumSeaGreen
			, new SolidColorBrush(Color.FromRgb(175, 175, 0))
			, Brushes.SaddleBrown, Brushes.DarkOrange
			};

		/// <summary>
		/// Six background colours. GroupBgScbs and GroupBgOverlapScbs are built from these by
		/// index.
		/// </summary>
		public static Color[] GroupBgColors = new Color[] 
			{ Colors.Gainsboro, Color.FromRgb(220, 255, 220)
			, Color.FromRgb(207, 238, 238), Color.FromRgb(255, 255, 213)
			, Color.FromRgb(255, 222, 222), Color.FromRgb(255, 255, 255)
			};

		/// <summary>
		/// Wraps each GroupBgColors entry in a brush at the same index. It must be declared after
		/// GroupBgColors, because static fields initialize in text order and an earlier position
		/// would index a null array.
		/// </summary>
		public static SolidColorBrush[] GroupBgScbs = new SolidColorBrush[] 
			{ new SolidColorBrush(GroupBgColors[0]) , new SolidColorBrush(GroupBgColors[1]) 
			, new SolidColorBrush(GroupBgColors[2]) , new SolidColorBrush(GroupBgColors[3])
			, new SolidColorBrush(GroupBgColors[4]) , new SolidColorBrush(GroupBgColors[5]) 
			};

		/// <summary>
		/// Darker variants of GroupBgColors, each offset by -40 through PrivoVan.Util.ScbhOffs. Index
		/// i here matches index i in GroupBgColors and GroupBgScbs, so all three arrays must keep
		/// the same length and order.
		/// </summary>
		public static SolidColorBrush[] GroupBgOverlapScbs = new SolidColorBrush[] 
			{ PrivoVan.Util.ScbhOffs(GroupBgColors[0], -40) , PrivoVan.Util.ScbhOffs(GroupBgColors[1], -40) 
			, PrivoVan.Util.ScbhOffs(GroupBgColors[2], -40) , PrivoVan.Util.ScbhOffs(GroupBgColors[3], -40)
			, PrivoVan.Util.ScbhOffs(GroupBgColors[4], -40) , PrivoVan.Util.ScbhOffs(GroupBgColors[5], -40) 
			};

		/// <summary>
		/// Values 0 to 5 match TextmarkerColors by position when cast to int. For example,
		/// (int)TM.Green is 2, which selects GreenYellow.
		/// </summary>
		public enum TM { ExplDeleted = 0, Yellow, Green, Orange, Blue, NotSet };

		/// <summary>
		/// Both ExplDeleted (0) and NotSet (5) map to Transparent, so either one shows no marker
		/// colour.
		/// </summary>
		public static SolidColorBrush[] TextmarkerColors = new SolidColorBrush[] 
			{ new SolidColorBrush(Colors.Transparent),  new SolidColorBrush(Colors.Yellow), new SolidColorBrush(Colors.GreenYellow)
			, new SolidColorBrush(Colors.Orange), new SolidColorBrush(Colors.LightBlue), new SolidColorBrush(Colors.Transparent)
			};
		/// <summary>
		/// These five properties expose indexes 0 to 4 as properties; index 5 has none.
		/// </summary>
		public static System.Windows.Media.SolidColorBrush TextmarkerColor0 {
			get { return TextmarkerColors[0]; }
		}
		public static System.Windows.Media.SolidColorBrush TextmarkerColor1 {
			get { return TextmarkerColors[1]; }
		}
		public static System.Windows.Media.SolidColorBrush TextmarkerColor2 {
			get { return TextmarkerColors[2]; }
		}
		public static System.Windows.Media.SolidColorBrush TextmarkerColor3 {
			get { return TextmarkerColors[3]; }
		}
		public static System.Windows.Media.SolidColorBrush TextmarkerColor4 {
			get { return TextmarkerColors[4]; }
		}
		public static SolidColorBrush IsSelectedColorLbiBackground = new SolidColorBrush(Color.FromRgb(80, 80, 80));
		/// <summary>
		/// Stays 0 until Setup sets it to 12 or 10.
		/// </summary>
		public static double NormalFontSize;
		public static double BigFontSize = 16;
		public static string[] DayNames;
		public static string[] DayShortNames;
		/// <summary>
		/// Index 0 is Sunday, the same order as System.DayOfWeek, so (int)date.DayOfWeek indexes
		/// these arrays directly.
		/// </summary>
		public static string[] DayNamesDefault = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
		/// <summary>
		/// Starts with English names, and Setup overwrites each slot in place with texts from
		/// Utilities.TG. It is a separate array from DayNamesDefault, so that fallback is not
		/// altered.
		/// </summary>
		public static string[] DayNamesDlg = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
		/// <summary>
		/// Seven null slots until Setup fills them.
		/// </summary>
		public static string[] DayNamesShortDlg = new string[7];
		public static string[] DayShortNamesDefault = new string[] { "Sun", "Mon", "Tue", "Wed", "Thur", "Fri", "Sat" };
		public static string[] MonthNames;
		public static string[] MonthShortNames;
		/// <summary>
		/// Index 0 is January; Setup checks country arrays against COUNT_MONTHS_MAX (12) before
		/// using them instead of these.
		/// </summary>
		public static readonly String[] MonthNamesDefault = new string[] { "January ", "February ", "March ", "April"
							, "May", "June", "July", "August", "September ", "October", "November ", "December" };
		public static readonly String[] MonthShortNamesDefault = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "June"
							, "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
		public static string BirthDayGroupSign;
		public static string EventGroupSign;
		public static DateTime FirstFullMoonDT = new DateTime(2013, 1, 27, 5, 40, 28);
		/// <summary>
		/// Converts SynodischerMonatTage (29.530589 days) into a TimeSpan.
		/// </summary>
		public static TimeSpan SynodischerMonatTS {
			get { return TimeSpan.FromDays(SynodischerMonatTage); }
		}
		/// <summary>
		/// 14.7652945 is 29.530589 / 2 written as a literal, so changing SynodischerMonatTage also
		/// requires changing this value.
		/// </summary>
		public static TimeSpan SynodischerHalfMonatTS {
			get { return TimeSpan.FromDays(14.7652945d); }
		}

		public const int MAX_HEIGHT_PROZ = 90;
		public const int MIN_HEIGHT_CLOSE_BTN = 1000;
		public const int COUNT_MONTHS_MAX = 12;
		private const byte OFFS_NOTIMP = 30;
		public const double SynodischerMonatTage = 29.530589;

		/// <summary>
		/// Order inside matters only for the brushes. CurYearAndMonthHeaderBgLgb is assigned from
		/// CurYearHeaderBgLgb after that brush has been built.
		/// </summary>
		public static void Setup() {
			// The other URLs are built from this one. If TG returns null, C# concatenation treats
			// it as empty, and ContentUrl becomes "/PublicEvents/Content.txt".
			ApplUrl = Utilities.TG.get("Gen_ApplUrl");
			ContentUrl = ApplUrl + "/PublicEvents/Content.txt";
			ApplPublicEventsRootUrl = ApplUrl + "/PublicEvents";
			VersionsUrl = ApplUrl + "/Menue/Versionen.html";

			// Country names are used only when there are exactly 12; for example, 11 names falls
			// back to the defaults. The array reference is shared, not copied.
			if (CountryFileData.MonthNames != null && CountryFileData.MonthNames.Length == COUNT_MONTHS_MAX) {
				MonthNames = CountryFileData.MonthNames;
			} else {
				MonthNames = MonthNamesDefault;
			}

			if (CountryFileData.MonthShortNames != null && CountryFileData.MonthShortNames.Length == COUNT_MONTHS_MAX) {
				MonthShortNames = CountryFileData.MonthShortNames;
			} else {
				MonthShortNames = MonthShortNamesDefault;
			}

			// Short and full day names need exactly 7 entries, otherwise the Sunday-first defaults
			// are used.
			if (CountryFileData.DayShortNames != null && CountryFileData.DayShortNames.Length == 7) {
				DayShortNames = CountryFileData.DayShortNames;
			} else {
				DayShortNames = DayShortNamesDefault;
			}

			if (CountryFileData.DayNames != null && CountryFileData.DayNames.Length == 7) {
				DayNames = CountryFileData.DayNames;
			} else {
				DayNames = DayNamesDefault;
			}
			DayNamesDlg[0] = Utilities.TG.get("Gen_Sunday");
			DayNamesDlg[1] = Utilities.TG.get("Gen_Monday");
			DayNamesDlg[2] = Utilities.TG.get("Gen_Tuesday");
			DayNamesDlg[3] = Utilities.TG.get("Gen_Wednesday");
			DayNamesDlg[4] = Utilities.TG.get("Gen_Thursday");
			DayNamesDlg[5] = Utilities.TG.get("Gen_Friday");
			DayNamesDlg[6] = Utilities.TG.get("Gen_Saturday");
			DayNamesShortDlg[0] = Utilities.TG.get("Gen_Sun");
			DayNamesShortDlg[1] = Utilities.TG.get("Gen_Mon");
			DayNamesShortDlg[2] = Utilities.TG.get("Gen_Tue");
			DayNamesShortDlg[3] = Utilities.TG.get("Gen_Wed");
			DayNamesShortDlg[4] = Utilities.TG.get("Gen_Thur");
			DayNamesShortDlg[5] = Utilities.TG.get("Gen_Fri");
			DayNamesShortDlg[6] = Utilities.TG.get("Gen_Sat");
			BirthDayGroupSign = Utilities.TG.get("Gen_GroupSignBirthday");
			EventGroupSign = Utilities.TG.get("Gen_GroupSignEvent");

			// A primary screen height of 1080 gives 12; a height of 768, or exactly 800, gives 10.
			NormalFontSize = System.Windows.SystemParameters.PrimaryScreenHeight > 800 ? 12d : 10d;

			// Global.ColorSetup must already be loaded, since a null here throws at the next line.
			ColorSetup c = Global.ColorSetup;
			MarkSaturdays = c.MarkSaturdays;
			HeaderFgColor = new SolidColorBrush(c.MonthHeaderFgColor);
			SundayFgColor = new SolidColorBrush(c.SundayFgColor);
			HalfHolidayFgColor = new SolidColorBrush(c.HalfHolidayFgColor);

			// StartPoint (0,0) to EndPoint (0,1) runs the gradient top to bottom over the brush
			// area.
			CurYearHeaderBgLgb = new LinearGradientBrush();
			CurYearHeaderBgLgb.StartPoint = new Point(0, 0);
			CurYearHeaderBgLgb.EndPoint = new Point(0, 1);
			// The 3D style puts a white edge at the top and a black edge at the bottom, with the
			// header colour held flat from 15% to 85%. The flat style uses two stops of the same
			// colour, which paints a solid fill.
			if (c.MonthHeader3D) {
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(Colors.White, 0));
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeaderColor, 0.15));
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeaderColor, 0.85));
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(Colors.Black, 1));
			} else {
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeaderColor, 0));
				CurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeaderColor, 1));
			}
			// Both fields refer to the same brush object, so any later change to its stops shows
			// in both.
			CurYearAndMonthHeaderBgLgb = CurYearHeaderBgLgb;

			// Built the same way as the current-year brush but from MonthHeadNCYColor.
			NotCurYearHeaderBgLgb = new LinearGradientBrush();
			NotCurYearHeaderBgLgb.StartPoint = new Point(0, 0);
			NotCurYearHeaderBgLgb.EndPoint = new Point(0, 1);
			if (c.MonthHeader3D) {
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(Colors.White, 0));
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeadNCYColor, 0.15));
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeadNCYColor, 0.85));
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(Colors.Black, 1));
			} else {
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeadNCYColor, 0));
				NotCurYearHeaderBgLgb.GradientStops.Add(new GradientStop(c.MonthHeadNCYColor, 1));
			}

			SundayScb = new SolidColorBrush(c.SundayColor);
			SaturdayScb = new SolidColorBrush(c.SaturdayColor);
			HolidayScb = new SolidColorBrush(c.HolidayColor);

			// Moves a value from 0.15 to 0.85 in 3 s and back in another 3 s, a 6 s cycle that
			// repeats without end.
			System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation();
			animation.From = 0.15;
			animation.To = 0.85;
			animation.Duration = new Duration(TimeSpan.FromSeconds(3));
			animation.AutoReverse = true;
			animation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;

			// A horizontal gradient with the today colour at both ends and a white band between
			// them.
			TodayLgb = new LinearGradientBrush();
			TodayLgb.StartPoint = new Point(0, 0);
			TodayLgb.EndPoint = new Point(1, 0);
			TodayLgb.GradientStops.Add(new GradientStop(c.TodayColor, 0));
			GradientStop gsWhite = new GradientStop(Colors.White, 0.5);
			TodayLgb.GradientStops.Add(gsWhite);
			TodayLgb.GradientStops.Add(new GradientStop(c.TodayColor, 1));
			// Animates the white stop's offset, so the band slides between 15% and 85% of the
			// width. Only this stop moves; the outer stops stay at 0 and 1.
			gsWhite.BeginAnimation(GradientStop.OffsetProperty, animation);
		}
	}
}
