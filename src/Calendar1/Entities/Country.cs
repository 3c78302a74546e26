/*
 * Holds a country's display name, data file name and state names, derives a short country code
 * from the data file name, and orders countries by name.
 */
using System;
using System.Collections.Generic;

namespace Calendar1.Entities {
	public class Country : IComparable {

		public string Name { get; set; }
		/// <summary>
		/// Computed on every read from DataFileName, so DataFileName must be non-null by then; for
		/// "Feiertage_DE.xml" the code is "DE".
		/// </summary>
		public string Shortcut {
			get {
				return GetCountryShortcutFromFileName();
			}
		}
		public string DataFileName { get; set; }
		public List<string> StateNames { get; set; }

		public Country(string pName, string pDataFileName) {
			Name = pName;
			DataFileName = pDataFileName;
			StateNames = new List<string>();
		}

		/// <summary>
		/// Feiertage_Länderkürzel.xml oder DetailYearParts_Länderkürzel.xml -> <Länderkürzel>
		/// </summary>
		private string GetCountryShortcutFromFileName() {
			int idxUnderscore = DataFileName.LastIndexOf('_');
			int idxPointExt = DataFileName.LastIndexOf('.');
			// Requires an underscore after the first character and a later dot, otherwise "???" is
			// returned; for "Feiertage_DE.xml" the underscore is at 9 and the dot at 12, giving
			// Substring(10, 2).
			if(idxUnderscore > 0 && idxPointExt > idxUnderscore) {
				return DataFileName.Substring(idxUnderscore + 1, idxPointExt - idxUnderscore - 1);
			}
			return "???";
		}

		#region IComparable Members

		/// <summary>
		/// Sortierung nach Name
		/// </summary>
		public int CompareTo(object pObj) {
			int ret = int.MinValue;
			Country o = pObj as Country;
			if(o != null) {
				ret = this.Name.CompareTo(o.Name);
			}
			return ret;
		}

		#endregion

	}

}
