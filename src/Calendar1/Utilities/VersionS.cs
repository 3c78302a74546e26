/*
 * Holds two version helpers. VersionS keeps four integer parts that can be parsed from dotted
 * text, printed back the same way and compared part by part. VersionX reads an HTML file and
 * returns as a System.Version the text of the first table cell found after the first line.
 */
using System;
using System.Text;
using System.IO;

namespace Calendar1.Utilities
{
   public class VersionS
   {
      public int[] Nbrs;

      /// <summary>
      /// Fills all four parts with the same number; for example, VersionS(-1) prints "-1.-1.-1.-1"
      /// and IsValid returns false.
      /// </summary>
      public VersionS(int nbr)
      {
         Nbrs = new int[4];
         for (int i = 0; i < Nbrs.Length; i++)
         {
            Nbrs[i] = nbr;
         }
      }
      public override string ToString()
      {
         return Nbrs[0].ToString() + "." + Nbrs[1].ToString() + "." + Nbrs[2].ToString() + "." + Nbrs[3].ToString();
      }
      /// <summary>
      /// Needs exactly four dot-separated parts, otherwise it returns false and leaves Nbrs
      /// untouched. Parts are parsed straight into Nbrs, so a bad part stops the loop after the
      /// earlier parts were overwritten and sets that part to 0. For example, "1.x.3.4" leaves 1, 0
      /// and the old last two values, and returns false.
      /// </summary>
      public bool SetFromString(string pVersStr)
      {
         string[] nbrs = pVersStr.Split('.');
         if (nbrs.Length != Nbrs.Length)
            return false;

         bool ok = false;
         int i = 0;
         foreach (string s in nbrs)
         {
            ok = int.TryParse(s, out Nbrs[i++]);
            if (!ok)
               break;
         }
         return ok;
      }
      /// <summary>
      /// Compares the four parts in order and stops at the first difference; object.Equals is not
      /// overridden.
      /// </summary>
      public bool Equals(VersionS pOther)
      {
         bool equal = true;
         for (int i = 0; i < Nbrs.Length; i++)
         {
            if (pOther.Nbrs[i] != Nbrs[i])
            {
               equal = false;
               break;
            }
         }
         return equal;
      }
      /// <summary>
      /// Only the sign of the first part decides validity.
      /// </summary>
      public bool IsValid()
      {
         return Nbrs[0] >= 0;
      }
   }

   public class VersionX
   {
      StringBuilder _errorSB;
      string[] _lines;

      public string ErrorStr { get { return _errorSB.ToString(); } }

      public VersionX()
      { }
      public Version GetFromHtmlFile(string pPath)
      {
         _errorSB = new StringBuilder();
         _lines = null;
         Encoding encoding;
         try
         {
            encoding = PrivoVan.Util.GetEncoding(pPath);
            if (encoding == null)
            {
               _errorSB.AppendLine("Unbekannte Kodierung der Datei [" + pPath + "]");
               return null;
            }

            _lines = File.ReadAllLines(pPath, encoding);
         }
         catch (Exception ex)
         {
            _errorSB.AppendLine(ex.Message);
            return null;
         }

         bool versstrFound = false;
         bool eofFound = _lines == null  ||  _lines.Length == 0;
         bool firstLineSkipped = false;
         int lineIdx = 0;
         string versStr = null;
         while (!versstrFound && !eofFound)
         {
            string line = _lines[lineIdx].Trim();

            if (!firstLineSkipped)
               firstLineSkipped = true;
            else if (line.StartsWith("<td"))
            {
               int ixStart = line.IndexOf('>') + 1;
               int lastIx = line.LastIndexOf('<');
               // A cell without a closing tag has no '<' after the '>' and gives an empty text.
               int len = Math.Max(lastIx - ixStart, 0);
               versStr = line.Substring(ixStart, len);
            }

            if (versStr != null)
               versstrFound = true;
            else
            {
               lineIdx++;
               eofFound = lineIdx >= _lines.Length;
            }
         }

         Version version = null;
         if (versstrFound)
         {
            Version.TryParse(versStr, out version);
            Console.WriteLine("### version gefuden <" + versStr + ">");
         }
         return version;
      }

   }
}
