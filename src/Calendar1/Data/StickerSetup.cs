/*
 * Keeps the sticker note window's visibility, position, size and note text in an XML file in the
 * application directory, and reads it back. SaveToXML first copies the live window's state through
 * GetWindowData, then serialises the whole object with Util.WriteToXML. LoadFromXML returns a
 * fresh default instance when reading yields null, so callers always receive an object. The
 * position is stored relative to the host window rather than the screen.
 */
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using PrivoVan;
using Calendar1.Dialogs;

namespace Calendar1.Data
{
    public class StickerSetup 
    {
        public const string StickerXML_Fn = "C1_StickerWindow.xml";
        public bool WdwIsVisible { get; set; }
        public double WdwLeft { get; set; }
        public double WdwTop { get; set; }
        public double WdwHeigth { get; set; }
        public double WdwWidth { get; set; }
        public string Notes { get; set; }

        public string ErrorText { get; set; }

        public StickerSetup() 
        {
            WdwIsVisible = false;
            // -1 is the value every field of the window geometry holds until window state has been
            // captured, including in the fallback instance from LoadFromXML.
            WdwLeft = WdwTop = WdwHeigth = WdwWidth = -1;
            Notes = null;
            ErrorText = string.Empty;
        }

        public bool SaveToXML(StickerWdw pWindow, Window pHostWindow)
        {
            if (pWindow != null)
            {
                // With a null window, the values captured earlier are written unchanged.
                GetWindowData(pWindow, pHostWindow);
            }

            string fn = Path.Combine(Global.ApplDir, StickerXML_Fn);
            // On failure the message combines the target path with Util.ErrorText, and the method
            // returns false instead of throwing.
            bool ok = Util.WriteToXML(this, fn);
            if (ok)
                ErrorText = string.Empty;
            else
                ErrorText = "Kann Notizen nicht auf <" + fn + "> speichern !" +
                  "\n-------------------\n" + Util.ErrorText;

            return ok;
        }

        public static StickerSetup LoadFromXML()
        {
            string fn = Path.Combine(Global.ApplDir, StickerXML_Fn);
            StickerSetup ss = Util.ReadFromXML<StickerSetup>(fn);
            if (ss == null)
                ss = new StickerSetup(); 
            return ss;
        }

        public void GetWindowData(StickerWdw pStickerWdw, Window pHostWindow)
        {
            if (pStickerWdw != null)
            {
                WdwIsVisible = pStickerWdw.IsVisible;
                // The offset is taken from the host's corner, e.g. a sticker Left of 900 and a
                // host Left of 700 store 200.
                WdwLeft = pStickerWdw.Left - pHostWindow.Left;
                WdwTop = pStickerWdw.Top - pHostWindow.Top;
                WdwHeigth = pStickerWdw.ActualHeight;
                WdwWidth = pStickerWdw.ActualWidth;
                Notes = pStickerWdw.Notes;
            }
        }
    }

}
