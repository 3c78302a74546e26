/*
 * Holds a user's print choices (title, footer, font size, margins and four corner icons) and
 * stores them as XML in the application directory. LoadFromXML reads that file and falls back to a
 * default-constructed instance when the read yields null. SaveToXML writes the current instance
 * and keeps ErrorText in step with the outcome. IconInfo describes one corner icon by its label,
 * enabled flag, image path, size factor and margins.
 */
using System.Windows.Shapes;
using System.Windows;
using System.IO;

using PrivoVan;

namespace Calendar1.Entities {
	public class PrintUserSettings {
		/// <summary>
		/// Only a file name; both load and save combine it with Data.Global.ApplDir, so they always
		/// use the same file.
		/// </summary>
		private const string XMLFilename = "K1_PrintUserSettings.xml";

		public const double SizeFactorDefault = 2.0;
		public const int IconMarginHorDefault = 5;
		public const int IconMarginVerDefault = 2;

		public bool HasTitle { get; set; }
		public string UserTitle { get; set; }
		public bool HasFooter { get; set; }
		public string UserFooter { get; set; }
		public bool IsBigFont { get; set; }
		public bool ShowGroupSelectors { get; set; }
		public bool NextPeriodToo { get; set; }
		// Marginsätze:
		public string MarginStr { get; set; }
		public Thickness Margin { get; set; }
		public IconInfo IconTL { get; set; }
		public IconInfo IconTR { get; set; }
		public IconInfo IconBL { get; set; }
		public IconInfo IconBR { get; set; }
		// Error-Text
		public string ErrorText { get; set; }

		/// <summary>
		/// Defaults used on first run and whenever loading yields null: title, footer and big font
		/// are on, and only the top-left icon is enabled.
		/// </summary>
		public PrintUserSettings() {
			HasTitle = true;
			UserTitle = string.Empty;
			HasFooter = true;
			UserFooter = string.Empty;
			IsBigFont = true;
			ShowGroupSelectors = false;
			NextPeriodToo = false;

			MarginStr = IconMarginHorDefault.ToString();
			// A single value sets all four sides of the Thickness.
			Margin = new Thickness(18.9);

			// Each corner icon takes its label from Utilities.TG.get and starts with an empty file
			// path and the shared size and margin defaults.
			IconTL = new IconInfo(Utilities.TG.get("Print_lbl_CbxLogoTL"), true, string.Empty, SizeFactorDefault, IconMarginHorDefault, IconMarginVerDefault);
			IconTR = new IconInfo(Utilities.TG.get("Print_lbl_CbxLogoTR"), false, string.Empty, SizeFactorDefault, IconMarginHorDefault, IconMarginVerDefault);
			IconBL = new IconInfo(Utilities.TG.get("Print_lbl_CbxLogoBL"), false, string.Empty, SizeFactorDefault, IconMarginHorDefault, IconMarginVerDefault);
			IconBR = new IconInfo(Utilities.TG.get("Print_lbl_CbxLogoBR"), false, string.Empty, SizeFactorDefault, IconMarginHorDefault, IconMarginVerDefault);

			ErrorText = null;
		}

		public bool SaveToXML() {
			string sPrintSettingsFullpath = System.IO.Path.Combine(Data.Global.ApplDir, XMLFilename);

			// ErrorText is cleared on success so a message from an earlier failed save does not
			// linger.
			bool bOK = Util.WriteToXML<PrintUserSettings>(this, sPrintSettingsFullpath);
			if(bOK) {
				ErrorText = null;
			}
			else {
				// The message names the full target path and appends Util.ErrorText after a
				// separator line.
				ErrorText = "Error saving print settings on <" + sPrintSettingsFullpath + "> !" + "\n-------------------\n" + Util.ErrorText;
			}
			return bOK;
		}

		public static PrintUserSettings LoadFromXML() {
			string printSettingsFullpath = System.IO.Path.Combine(Data.Global.ApplDir, XMLFilename);

			PrintUserSettings o = Util.ReadFromXML<PrintUserSettings>(printSettingsFullpath);
			// A missing or unreadable file therefore still gives a usable settings object, never
			// null.
			if(o == null) {
				o = new PrintUserSettings();
			}
			return o;
		}

	}

	/// <summary>
	/// The min and max constants state the allowed ranges for size factor and margins; this class
	/// does not clamp values to them.
	/// </summary>
	public class IconInfo {
		// min, max Faktor Icons zu Zeilenhöhe
		public const double SizeFactorMin = 1.0;
		public const double SizeFactorMax = 3.0;
		// min, max Margin Icons
		public const int IconMarginMin = 0;
		public const int IconMarginMax = 30;

		public IconInfo() {
			Name = string.Empty;
			IsEnabled = false;
			FilePath = null;
			SizeFactor = 0;
			MarginHor = MarginHor = 0;
		}
		public IconInfo(string pName, bool pIsEnabled, string pFilePath, double pSizeFactor, int pMarginHor, int pMarginVer) {
			Name = pName;
			IsEnabled = pIsEnabled;
			FilePath = pFilePath;
			SizeFactor = pSizeFactor;
			MarginHor = pMarginHor;
			MarginVer = pMarginVer;
		}

		public string Name { get; set; }
		public bool IsEnabled { get; set; }
		public string FilePath { get; set; }
		public double SizeFactor { get; set; }
		public int MarginHor { get; set; }
		public int MarginVer { get; set; }

		/// <summary>
		/// The size factor is shown with one decimal place, so 2.0 prints as "2.0" and 1.5 as
		/// "1.5".
		/// </summary>
		public override string ToString() {
			return $"<{Name}> <{IsEnabled.ToString()}> <{FilePath}> <{SizeFactor.ToString("0.0")}>";
		}

	}

}
