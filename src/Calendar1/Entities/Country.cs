using System;
using System.Collections.Generic;

namespace Calendar1.Entities {
	public class Country : IComparable {

		public string Name { get; set; }
		public string Shortcut {
			get {
				return GetCountryShortcutFromFileName();
			}
		}
		public string DataFileName { get; set; }
		public List<string> StateNames { get; set; }

		public Country(string pName, string pShortName) {
			Name = pName;
			DataFileName = pShortName;
			StateNames = new List<string>();
		}

		/// <summary>
		/// Feiertage_Länderkürzel.xml oder DetailYearParts_Länderkürzel.xml -> <Länderkürzel>
		/// </summary>
		private string GetCountryShortcutFromFileName() {
			// For "Feiertage_AB.xml" this gives "AB"; with no '_' after index 0, or no '.' after
			// it, "???" is returned.
			int idxPoint = DataFileName.LastIndexOf('_');
			int idxPointExt = DataFileName.LastIndexOf('.');
			if(idxPoint > 0 && idxPointExt > idxPoint) {
				return DataFileName.Substring(idxPoint + 1, idxPointExt - idxPoint - 1);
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
