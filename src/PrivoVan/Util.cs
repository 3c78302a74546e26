using Calendar1;
using Calendar1.Data;
using Calendar1.Utilities;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;

using Microsoft.Office.Interop.Outlook;

using Exception = System.Exception;

namespace PrivoVan
{
    public static class Util
    {
        // These constants make the  return values of functions, which deal with 
        // internet connection and page loading, more readable
        //
        private const Boolean OK = true;
        private const Boolean ERROR = false;

        /// <summary>
        /// The proxy settings and dialog flags are static and shared by all callers for the whole
        /// process.
        /// </summary>
        private static String _proxyServer = string.Empty;
        private static int _proxyPortNr = -1;
        private static Boolean _proxyOneTimeOpened = false;
        private static Boolean _errorDlgOneTimeOpened = false;

        #region Properties

        public static String ProxyServer
        {
            get { return _proxyServer; }
            set { _proxyServer = value; }
        }

        public static int ProxyPortNr
        {
            get { return _proxyPortNr; }
            set { _proxyPortNr = value; }
        }

        public static Boolean ProxyChanged { get; private set; }

        public static String ErrorText { get; private set; }

        #endregion Properties

        // Maximum von zwei Werten
        //
        public static int Max(int pVal1, int pVal2)
        {
            return pVal1 > pVal2 ? pVal1 : pVal2;
        }

        // Minimum von zwei Werten
        //
        public static int Min(int pVal1, int pVal2)
        {
            return pVal1 < pVal2 ? pVal1 : pVal2;
        }

        private enum DayOfWeekGerman { So, Mo, Di, Mi, Do, Fr, Sa }

        // Gibt den Namen des Wochentags mit kurzen Namenszeichen aus
        // d.DayOfWeek ist vom Typ System.DayOfWeek
        //
        public static string DayOfWeekStrGerman(DateTime d)
        {
            // The cast works because the enum starts with Sunday at 0, the same as
            // System.DayOfWeek.
            DayOfWeekGerman w = (DayOfWeekGerman)d.DayOfWeek;

            return w.ToString();
        }

        // Info-Message-Box einrichten
        //
        public static void InfoMsgBox(string pMsg, String pTitle)
        {
            MessageBox.Show(pMsg, pTitle, System.Windows.MessageBoxButton.OK,
                                          System.Windows.MessageBoxImage.Information);
        }

        public static void InfoMsgBox(string pMsg)
        {
            InfoMsgBox(pMsg, TG.get("Gen_Info"));
        }

        // Report message box for Errors
        //
        public static void ErrorMsgBox(string pMsg, String pTitle)
        {
            MessageBox.Show(pMsg, pTitle, System.Windows.MessageBoxButton.OK,
                                          System.Windows.MessageBoxImage.Error);
        }

        public static void ErrorMsgBox(string pMsg)
        {
            ErrorMsgBox(pMsg, TG.get("Gen_Error"));
        }

        // Report Message Box for warnings
        //
        public static void WarningMsgBox(string pMsg, String pTitle)
        {
            MessageBox.Show(pMsg, pTitle, System.Windows.MessageBoxButton.OK,
                                          System.Windows.MessageBoxImage.Warning);
        }

        public static void WarningMsgBox(string pMsg)
        {
            WarningMsgBox(pMsg, TG.get("Gen_Warning"));
        }

        // Set time to 0 seconds respectively 0 minutes
        //
        public static DateTime DTSec(DateTime pDT)
        {
            // Drops the milliseconds and the Kind; the local or UTC marking of the input is lost.
            return new DateTime(pDT.Year, pDT.Month, pDT.Day, pDT.Hour, pDT.Minute, pDT.Second, DateTimeKind.Unspecified);
        }

        public static DateTime DTMinute(this DateTime pDT)
        {
            return new DateTime(pDT.Year, pDT.Month, pDT.Day, pDT.Hour, pDT.Minute, 0, DateTimeKind.Unspecified);
        }

        // Ermittelt die aktuelle Zeit auf Sekunden genau
        //
        public static DateTime NowSec()
        {
            return DTSec(DateTime.Now);
        }

        public static DateTime NowMinute()
        {
            return DTMinute(DateTime.Now);
        }

        // Tage parsen (the Parse-Methode war nicht mehr "zeitgemäss" !?
        // 
        public static DateTime DateTime2902(int pYear, int pMonth, int pDay)
        {
            try
            {
                return new DateTime(pYear, pMonth, pDay);
            }
            catch (System.Exception)
            {                              // Im Fall "Schalttag" <29.02>
                if (pDay == 29 && pMonth == 2) // und aktuellem Year ohne
                {                          // diesen Tag
                    // Only 29 February falls back to 1 March; every other invalid day or month
                    // gives DateTime.MinValue, which callers must check for.
                    return new DateTime(pYear, 3, 1); // 29.02 ==> 01.03.
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        // Berechnet das für den Rest des Jahres gültige Datum eines Birthdays ...
        //
        public static DateTime BirthdayNearToday(DateTime bd, DateTime today)
        {
            // A 29 February birthday in a non-leap year becomes 1 March, so the half-year
            // comparison still has a valid date.
            DateTime bdNew = DateTime2902(today.Year, bd.Month, bd.Day);

            DateTime bdCurrent;

            TimeSpan dayDiff = today - bdNew;

            // 365 / 2 is integer division and gives 182, so a birthday more than 182 days in the
            // past moves to next year. Example: today 1 Dec 2023, birthday 5 Jan gives 5 Jan 2023,
            // 330 days back, so the result is 5 Jan 2024.
            if (dayDiff.TotalDays > (365 / 2)) // noch nicht dagewesen ... kommt noch !!
            {
                bdCurrent = bdNew.AddYears(1);
            }
            else if (((bdNew - today).TotalDays > ((365 / 2) + 1)))
            {
                bdCurrent = bdNew.AddYears(-1);
            }
            else
            {
                bdCurrent = bdNew;
            }
            return bdCurrent;
        }

        // get a string of form "hh:mm" days excluded
        //
        public static String HourMinuteStr(TimeSpan pTs)
        {
            // Days are dropped: 1 day 2 h 30 min gives "02:30". Negative spans show negative
            // parts.
            return String.Format("{0:00}:{1:00}", pTs.Hours, pTs.Minutes);
        }

        // get a shortTime string with leading zero
        //
        public static String ShortTimeStringLZ(DateTime pDT)
        {
            string rslt = pDT.ToString("t");
            // A single-digit hour such as "9:05" is padded with a leading blank, not a zero, so
            // times line up in columns.
            if (rslt.Length > 2 && rslt[1] == ':')
            {
                rslt = " " + rslt;
            }
            return rslt;
        }

        // get a string of form "hh:mm:ss"
        //
        public static String HourMinSecStr(TimeSpan pTs)
        {
            return String.Format("{0:00}:{1:00}:{2:00}", pTs.Hours, pTs.Minutes, pTs.Seconds);
        }

        // get a string of form "d dd hh:mm h" 
        //
        public static string TimeSpanString(TimeSpan pTs)
        {
            int days = pTs.Days;
            if (days > 0)
            {
                // Subtracting the whole days leaves the hour part; 1.05:30 gives "1 <Gen_Day>
                // 05:30 h".
                return days.ToString() + (days == 1 ? " " + TG.get("Gen_Day") + " " : " " + TG.get("Gen_Days") + " ")
                                 + (pTs - new TimeSpan(days, 0, 0, 0)).ToString(@"hh\:mm") + " h";
            }
            else
            {
                return pTs.ToString(@"hh\:mm") + " h";
            }
        }

        // Get widthin 1/96 inch of the given text for the controlling input Control pControl
        // see: http://stackoverflow.com/questions/1914556/measuring-width-of-formatted-text
        //
        public static double GetTextWidth(String pText, Control pControl)
        {
            var ft = new FormattedText(pText,
                                       System.Globalization.CultureInfo.CurrentCulture,
                                       System.Windows.FlowDirection.LeftToRight,
                                       new System.Windows.Media.Typeface(pControl.FontFamily, pControl.FontStyle, pControl.FontWeight, pControl.FontStretch),
                                       pControl.FontSize,
                                       pControl.Foreground);
            return ft.Width;
        }

        // Questionbox
        //
        public static MessageBoxResult QuestionBox(String pQuestionStr, String pTitle)
        {
            return MessageBox.Show(pQuestionStr, pTitle, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
        }

        // Parst einen Text auf eine ganze Zahl.
        // Im Fehlerfall wird int.MinValue geliefert
        //
        public static int TextBoxToInt(TextBox tbx)
        {
            int val;

            if (!int.TryParse(tbx.Text, out val))
            {
                ErrorMsgBox(TG.get("Msg_NotANumber", tbx.Text), TG.get("Gen_Info"));
                tbx.Focus();
                tbx.SelectAll();
                // int.MinValue marks failure, so a typed value of int.MinValue cannot be told
                // apart from an error.
                val = int.MinValue;
            }
            return val;
        }

        // Parst einen Text auf eine ganze Zahl im Intervall [pMin..pMax]
        // Im Fehlerfall wird int.MinValue geliefert
        //
        public static int TextBoxToInt(TextBox tbx, int pMin, int pMax)
        {
            int val;
            string msg = string.Empty;

            // Parsing uses the current culture; after InitializeCultures that is en-IN, so '.' is
            // the decimal separator for the double variant.
            if (!int.TryParse(tbx.Text, out val))
            {
                msg = TG.get("Msg_NotANumber", tbx.Text);
            }
            else if (val < pMin)
            {
                msg = TG.get("Gen_MinValue") + ": " + pMin.ToString();
            }
            else if (val > pMax)
            {
                msg = TG.get("Gen_MaxValue") + ": " + pMax.ToString();
            }

            // After an error the box is focused and all its text selected, so the user can retype
            // at once.
            if (msg != string.Empty)
            {
                ErrorMsgBox(msg, TG.get("Gen_Hint") + " ...");
                tbx.Focus();
                tbx.SelectAll();
                val = int.MinValue;
            }
            return val;
        }

        // Parst einen Text auf eine double-Zahl im Intervall [pMin..pMax]
        // Im Fehlerfall wird double.MinValue geliefert
        //
        public static double TextBoxToDouble(TextBox tbx, double pMin, double pMax)
        {
            double val;
            string msg = string.Empty;

            if (!double.TryParse(tbx.Text, out val))
            {
                msg = TG.get("Msg_NotANumber", tbx.Text);
            }
            else if (val < pMin)
            {
                msg = TG.get("Gen_MinValue") + ": " + pMin.ToString();
            }
            else if (val > pMax)
            {
                msg = TG.get("Gen_MaxValue") + ": " + pMax.ToString();
            }

            if (msg != string.Empty)
            {
                ErrorMsgBox(msg, TG.get("Gen_Hint") + " ...");
                tbx.Focus();
                tbx.SelectAll();
                val = double.MinValue;
            }
            return val;
        }

        // Get File Encoding
        //
        public static Encoding GetEncoding(string pFilePath)
        {
            // variable for forming with
            Encoding rslt = null;

            try
            {
                using (var fs = new FileStream(pFilePath, FileMode.Open, FileAccess.Read))
                {
                    var bom = new byte[4];
                    // A file shorter than four bytes leaves the rest of the buffer as zeros. An
                    // empty or one-byte file then ends in the Default branch.
                    int count = fs.Read(bom, 0, 4);

                    // Analyze the BOM
                    if (bom[0] == 0xff && bom[1] == 0xfe && !(bom[2] == 0 && bom[3] == 0))
                    {
                        rslt = Encoding.Unicode;
                    }
                    else if (bom[0] == 0xfe && bom[1] == 0xff)
                    {
                        rslt = Encoding.BigEndianUnicode;
                    }
                    else if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf)
                    {
                        rslt = Encoding.UTF8;
                    }
                    else if (bom[0] == 0xff && bom[1] == 0xfe && bom[2] == 0 && bom[3] == 0)
                    {
                        rslt = Encoding.UTF32;
                    }
                    else if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff)
                    {
                        rslt = new UTF32Encoding(true, true);
                    }
                    else if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76 &&
                            (bom[3] == 0x38 || bom[3] == 0x39 || bom[3] == 0x2b || bom[3] == 0x2f))
                    {
                        rslt = Encoding.UTF7;
                    }
                    else if (count > 1 && bom[0] > 0 && bom[1] == 0) // little endian code
                    {
                        rslt = Encoding.Unicode;
                    }
                    else if (bom[0] == 0 && bom[1] > 0) // big endian code
                    {
                        rslt = Encoding.BigEndianUnicode;
                    }
                    else
                    {
                        // Encoding.Default is the system ANSI code page, so a UTF-8 file without
                        // BOM is read in that code page.
                        rslt = Encoding.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an I/O error null is returned; GetTextFileLines passes that null straight to
                // File.ReadAllLines, which then takes its own error path.
                ErrorText = ex.Message;
                return null;
            }
            // return
            return rslt;
        }

        // Convert long to array of Bytes
        // taken from: http://dotnet-snippets.de/dns/convert-long-int64-to-byte-array-SID1164.aspx
        //
        public static Byte[] LongToBytes(long pL)
        {
            // The layout is little-endian: byte 0 holds the lowest 8 bits. 0x0102 gives {02, 01,
            // 0, 0, 0, 0, 0, 0}.
            Byte[] Result = new Byte[8];
            for (int i = 0; i < 8; i++)
            {
                Result[i] = (Byte)(pL & 0xFF);
                pL >>= 8;
            }
            return Result;
        }

        // Convert ulong to array of Bytes
        // taken from: http://dotnet-snippets.de/dns/convert-long-int64-to-byte-array-SID1164.aspx
        //
        public static Byte[] ULongToBytes(ulong pL)
        {
            Byte[] Result = new Byte[8];
            for (int i = 0; i < 8; i++)
            {
                Result[i] = (Byte)(pL & 0xFF);
                pL >>= 8;
            }
            return Result;
        }

        // Convert byte array to long
        // taken from: http://dotnet-snippets.de/dns/convert-long-int64-to-byte-array-SID1164.aspx
        //
        public static long BytesToLong(Byte[] bs)
        {
            long l = 0;
            // This reads bytes 7 down to 0, the reverse of LongToBytes; the array must have at
            // least 8 elements or IndexOutOfRangeException is thrown.
            for (int i = 7; i >= 0; i--)
            {
                l <<= 8;
                l |= bs[i];
            }
            return l;
        }

        // Convert byte array to ulong
        // taken from: http://dotnet-snippets.de/dns/convert-long-int64-to-byte-array-SID1164.aspx
        //
        public static ulong BytesToULong(Byte[] bs)
        {
            ulong l = 0;
            for (int i = 7; i >= 0; i--)
            {
                l <<= 8;
                l |= bs[i];
            }
            return l;
        }

        // Get the MacAddress
        // taken from: http://stackoverflow.com/questions/850963/c-sharp-close-application-on-network-connection-failure
        //
        public static string GetMacAddress()
        {
            string macAddress = string.Empty;

            try
            {
                ManagementClass manCl = new ManagementClass("Win32_NetworkAdapter");
                ManagementObjectCollection nics = manCl.GetInstances();

                foreach (ManagementObject nic in nics)
                {
                    // WMI property names are case-insensitive, so "MacAddress" and "MACAddress"
                    // refer to the same property.
                    if (nic != null && nic["MacAddress"] != null)
                    {
                        macAddress = nic["MACAddress"].ToString();
                        // The first adapter with a non-empty address wins; the order is whatever
                        // WMI returns. All errors are swallowed and give an empty string.
                        if (macAddress != string.Empty)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return macAddress;
        }

        // Get the MacAddress of all Network-Adapters (with empty MacAddress, too)
        // taken from: http://stackoverflow.com/questions/850963/c-sharp-close-application-on-network-connection-failure
        //
        public static List<String> GetMacAddresses()
        {
            List<String> rslt = new List<string>();

            try
            {
                ManagementClass manCl = new ManagementClass("Win32_NetworkAdapter");
                ManagementObjectCollection nics = manCl.GetInstances();

                foreach (ManagementObject nic in nics)
                {
                    if (nic != null && nic["MacAddress"] != null)
                    {
                        rslt.Add(nic["MACAddress"].ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            return rslt;
        }

        // Check for .NET-Framework 4.0 or later
        //
        public static Boolean CheckFramework4()
        {
            String verStr = Environment.Version.ToString();
            String[] valOnDot = verStr.Split('.');
            int majorVer = -1;
            if (valOnDot.Length > 0)
            {
                // Environment.Version is the CLR version; the 4.5 family also reports major
                // version 4, so this only separates CLR 2 from CLR 4.
                int.TryParse(valOnDot[0], out majorVer);
            }

            return majorVer >= 4;
        }

        // Deep Copy a generic object
        // taken from "Programming C# 3.0", 5th Edition of Jesses Liberty, O'Reilly, page 365ff
        //
        public static T Clone<T>(T source)
        {
            // The type test uses the static type T, so it runs before the null check; a null of a
            // non-serializable T still throws.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            System.IO.Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }

        //
        // Internet functions
        // ------------------

        // Set the  proxy server data statically, if need be
        //
        public static void SetProxy(String pProxyServerName, int pPortNr)
        {
            _proxyServer = pProxyServerName;
            _proxyPortNr = pPortNr;
        }

        // Download file <pUrl> from Internet to a specified file path pDestinationPath; (pDestinationPath must not include the filename).
        // Improved function in comparison to "DownLoadFile(string pUrl, String pDestinationPath)"
        // Taken in a prepared form from Stackoverflow: http://stackoverflow.com/questions/8778000/proxy-aware-downloadfile-in-c-sharp.
        //
        public static InternetResult DownLoadFilePlus(String pUrl, String pDestinationPath)
        {
            // pre-set the return value with "Ok"
            InternetResult rslt = InternetResult.Ok;

            ErrorText = string.Empty;
            bool tempFileInUse = false;
            ProxyChanged = false; // assume proxy has not been changed

            WebClient webClient = null;

            // ensure correct destination path
            String destinationFilePath = pDestinationPath;
            if (String.IsNullOrEmpty(destinationFilePath))
            {
                tempFileInUse = true;
                // With no destination, the download goes to a temp file that is deleted right
                // after, so only the success of the download is checked.
                destinationFilePath = Path.GetTempFileName();
            }

            try
            {
                webClient = new WebClient();

                if (!string.IsNullOrEmpty(_proxyServer)) // allow to use statically specified proxy data ...
                {
                    WebProxy wp = new WebProxy(_proxyServer, _proxyPortNr);
                    wp.Credentials = CredentialCache.DefaultCredentials;
                    webClient.Proxy = wp;
                }

                // delete the file path if existing
                if (File.Exists(destinationFilePath))
                {
                    File.Delete(destinationFilePath);
                }

                // (perform download) ...
                webClient.DownloadFile(pUrl, destinationFilePath);
                rslt = InternetResult.Ok;

                if (tempFileInUse) // remove temporar file
                {
                    File.Delete(destinationFilePath);
                }
            }
            catch (Exception ex)
            {
                String msg = ex.Message.ToLower();

                // Errors are classified by substrings of the lower-cased exception message, so the
                // order of checks matters: a message that mentions "proxy" is never treated as a
                // 404.
                if (ProxyProb(msg)) // 1.Proxy problem ... open dialog window and allow user to specify server name / port respectively 
                {
                    // The proxy dialog is shown at most once per process, which stops the
                    // recursive retry below from prompting endlessly. After that, or when the user
                    // cancels the dialog, proxy errors return ProxyAuthentificatonRsequired.
                    rslt = InternetResult.ProxyAuthentificatonRsequired;
                    if (!_proxyOneTimeOpened) // only avoid recursion
                    {
                        ProxyDlg pd = new ProxyDlg(_proxyServer, _proxyPortNr);
                        pd.ShowDialog();
                        _proxyOneTimeOpened = true;
                        if (pd.InputDone)
                        {
                            _proxyServer = pd.ServerName;
                            _proxyPortNr = pd.PortNr;
                            // The retry calls this method with the original pDestinationPath, so a
                            // temp file is chosen afresh and deleted again.
                            rslt = DownLoadFilePlus(pUrl, pDestinationPath);
                            if (rslt == InternetResult.Ok)
                            {
                                ProxyChanged = true; // successully changed values of proxy Server respectively proxy portNr ...
                            }
                        }
                    }
                }
                else if (HostNameResolveProb(msg)) // 2.
                {
                    rslt = InternetResult.HostNameResolveProblem;
                }
                else if (NoInternetConnection(msg)) // 3.
                {
                    rslt = InternetResult.NoInternetConnection;
                    // The no-connection message box is shown once per process. Later failures only
                    // return the result code.
                    if (!_errorDlgOneTimeOpened) // user shall react only once, although he may perform different (failing) actions.
                    {                           // But he had to react several times, if there are no separate flags ...
                        MsgBoxes.Error(TG.get(@"Msg_NoInternetConnection") + "\n\n" + ex.Message);
                        _errorDlgOneTimeOpened = true;
                    }
                }
                else if (UrlNotFound(msg)) // 4.
                {
                    rslt = InternetResult.UrlNotFound;
                }
                else // 5.
                {
                    rslt = InternetResult.Unknown;
                }

                // Only a successful proxy retry leaves rslt Ok here; every other failure sets
                // ErrorText.
                if (rslt != InternetResult.Ok)
                {
                    ErrorText = ex.Message; // back door exit ...
                }
            }
            return rslt;
        }

        // Is proxy problem?
        //
        private static Boolean ProxyProb(String pMsg)
        {
            return pMsg.Contains("proxy") || pMsg.Contains("407");
        }

        // Is host name resolve Problem
        //
        private static Boolean HostNameResolveProb(String pMsg)
        {
            return pMsg.Contains(TG.get("MsgPart_NotSolved"));
        }

        // Is wrong Url
        //
        private static Boolean UrlNotFound(String pMsg)
        {
            return pMsg.Contains(TG.get("MsgPart_NotFound")) || pMsg.Contains("404");
        }

        // No internet connection
        //
        private static Boolean NoInternetConnection(String pMsg)
        {
            return pMsg.Contains("remotename") && pMsg.Contains(TG.get("Gen_ApplUrlShort"));
        }

        // Download String
        //
        public static String DownLoadStringPlus(String pUrl)
        {
            String rslt = null;

            ErrorText = string.Empty;
            ProxyChanged = false; // assume proxy has not been changed

            WebClient w = null;

            try
            {
                w = new WebClient();
                w.Headers.Clear();
                w.Encoding = System.Text.Encoding.UTF8;

                if (!string.IsNullOrEmpty(_proxyServer)) // use statically given proxy data ...
                {
                    WebProxy wp = new WebProxy(_proxyServer, _proxyPortNr);
                    wp.Credentials = CredentialCache.DefaultCredentials;
                    w.Proxy = wp;
                }
                rslt = w.DownloadString(pUrl);
            }
            catch (Exception ex) // Proxy Problem
            {
                rslt = null;
                ErrorText = TG.get("Msg_ErrorLoadingContentFile", pUrl) + "\n\n " + ex.Message;
                String msg = ex.Message.ToLower();

                // This method shows the proxy dialog each time, even though the flag is set, so
                // every proxy failure prompts again and recursion can repeat as long as the user
                // confirms.
                if (ProxyProb(msg))
                {
                    ProxyDlg pd = new ProxyDlg(_proxyServer, _proxyPortNr);
                    pd.ShowDialog();
                    _proxyOneTimeOpened = true;

                    if (pd.InputDone)
                    {
                        _proxyServer = pd.ServerName;
                        _proxyPortNr = pd.PortNr;
                        rslt = DownLoadStringPlus(pUrl);
                        // An empty download is treated like failure here, and in the final check
                        // the generic error text is set.
                        if (!String.IsNullOrEmpty(rslt))
                        {
                            ProxyChanged = true; // successully changed values of proxy Server respectively proxy portNr ...
                        }

                    }
                }
            }
            if (String.IsNullOrEmpty(rslt) && String.IsNullOrEmpty(ErrorText))
            {
                ErrorText = string.Format("Unbekannter Fehler beim Download von <{0}>", pUrl);
            }
            return rslt;
        }

        // Download String (2. Version)
        // (Einfachste Version, stammt direkt aus Net, scheitert aber an mühsam eruierten Proxy-Anforderungen bei Firma !!
        //
        public static String DownLoadString(string pUrl)
        {
            String rslt = null;

            try
            {
                WebClient wc = new WebClient();
                rslt = wc.DownloadString(pUrl);
            }
            catch (Exception ex)
            {
                ErrorText = ex.Message;
            }
            return rslt;
        }

        // DownLoadString via WebRequest (Using proxy)
        //
        public static String DownLoadStringViaWebRequest(String pUrl, String pProxyNode, int pPortNr)
        {
            // web-Source string ...
            string websrc = "";
            HttpWebResponse r = null;

            try
            {
                // WebProxy erstellen ...
                WebProxy wp = new WebProxy(pProxyNode, pPortNr);
                wp.Credentials = CredentialCache.DefaultCredentials;

                // WebRequest erstellen ...
                WebRequest wr = System.Net.WebRequest.Create(pUrl);

                // WebProxy in die Request eindrueckeln ...
                wr.Proxy = wp;
                r = (HttpWebResponse)wr.GetResponse();

                // mit Netstream/Streamreader einlesen ...
                System.IO.Stream ResponseStream = r.GetResponseStream();
                Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader Reader = new StreamReader(ResponseStream, enc);
                Char[] ReadBuff = new Char[256];
                int count = Reader.Read(ReadBuff, 0, 256);
                while (count > 0)
                {
                    String Str = new String(ReadBuff, 0, count);
                    websrc += Str;
                    count = Reader.Read(ReadBuff, 0, 256);
                }

                // sonstiges Hausputzen ...
                r.Close();
                ResponseStream.Close();
                Reader.Close();
            }

            #region Handle Exception

            catch (Exception ex)
            {
                ErrorText = TG.get("Msg_ErrorReadingFromUrlViaProxy", pUrl, pProxyNode) + "\n\n" + ex.Message;
            }
            finally
            {
                // Closing the response also closes its stream and so the connection after an error.
                if (r != null)
                {
                    r.Close();
                }
            }
            #endregion
            return websrc;
        }

        // --------------
        // File functions
        // --------------
        //
        // Write text to a text-file.
        //
        // Returns Result.Ok if writing has been successful, and Result.Error otherwise.
        // Introduce writing-mode (append or overwrite) by the calling enum-param.
        //
        public static Result WriteToTextFile(String pFileName, FileWriteMode pFileWriteMode, Encoding pEncoding, String pText)
        {
            Result rslt;
            StreamWriter sw = null;

            try
            {
                bool append = pFileWriteMode == FileWriteMode.Append;
                // StreamWriter creates the file when missing. If pEncoding writes a preamble,
                // appending to an existing file does not add a second BOM.
                sw = new StreamWriter(pFileName, append, pEncoding);
                sw.Write(pText);
                sw.Close();
                rslt = Result.Ok;
            }

            #region Handle Exception
            catch (Exception ex)
            {
                if (sw != null)
                {
                    sw.Close();
                }
                ErrorText = "Fehler beim Schreiben auf Textdatei [" + pFileName + "] !\n" + ex.Message;
                rslt = Result.Error;
            }
            #endregion
            return rslt;
        }

        // Write any object of generic type to XML-file <pDstFilePath> ...
        //
        public static Boolean WriteToXML<T>(T pObject, String pDstFilePath)
        {
            Boolean rslt = false;

            String path= Path.GetDirectoryName(pDstFilePath);
            // Only a missing directory is reported through ErrorText. Serializer or I/O exceptions
            // are not caught here and reach the caller.
            if (!Directory.Exists(path))
            {
                ErrorText = "Ziel-Verzeichnis [" + path + "] existiert nicht";
                return false;
            }

            StreamWriter stWr = null;

            try
            {
                var ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

                stWr = new StreamWriter(pDstFilePath);
                ser.Serialize(stWr, pObject);
                rslt = true;
            }
            finally
            {
                if (stWr != null)
                {
                    stWr.Close();
                    stWr.Dispose();
                }
            }
            return rslt;
        }

        // Read a text-file in the order to deserialize the content to an XML-object
        //
        public static T ReadFromXML<T>(String pSrcFilePath)
        {
            T val = default(T);

            StreamReader rdr = null;

            try
            {
                var ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

                rdr = new StreamReader(pSrcFilePath);
                val = (T)ser.Deserialize(rdr);
            }
            catch (Exception ex) // Files supporting an xml Editor may often contain xml errors ...
            {
                ErrorText = "Fehler in ReadFromXML\n-----------------\n " + ex.Message;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
            }
            return val;
        }

        // Gets a collection of string elements representing the lines of the textfile <pFilePath>.
        // In case of error the <ErrorText> is setted, and null reference is returned.
        // in params:
        // 
        //   <pFilePath> has to include the filename
        //
        public static List<String> GetTextFileLines(String pFilePath, TextFileReadMode pMode)
        {
            List<String> rslt;

            try
            {
                String[] lines = File.ReadAllLines(pFilePath, GetEncoding(pFilePath));

                if (pMode== TextFileReadMode.AllLines)
                {
                    rslt = lines.ToList();
                }
                else
                {
                    rslt = new List<string>();
                    String s;
                    foreach (String l in lines)
                    {
                        // In ValidLinesOnly mode lines are trimmed first, so an indented '#' line
                        // still counts as a comment.
                        s = l.Trim();
                        if (IsValidLine(s))
                        {
                            rslt.Add(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorText = ex.Message;
                rslt = null;
            }
            return rslt;
        }

        // Get stream of a text resource as an string-array where each element
        // represents a line of the contained text.
        // If the resource does not exist or cannot be read, the error text is set
        // and null is returned.
        //
        // Parameter pFilePath is expected in the form of relative address.
        //
        public static String[] GetTextResource(String pFilePath)
        {
            List<String> rslt = null;

            try
            {
                StreamResourceInfo sri;

                // The leading '/' makes the path relative to the application package root.
                sri = System.Windows.Application.GetResourceStream(new Uri("/" + pFilePath, UriKind.Relative));

                if (sri != null)
                {
                    rslt = new List<string>();

                    using (StreamReader sr = new StreamReader(sri.Stream))
                    {
                        String l;

                        while ((l = sr.ReadLine()) != null)
                        {
                            rslt.Add(l);
                        }
                    }
                }
                else
                {
                    ErrorText = TG.get("Msg_ResourceNotFound", pFilePath);
                }
            }
            catch (Exception ex)
            {
                ErrorText = TG.get("Msg_ErrorReadingResource", pFilePath) + "\n------------------------------\n" + ex.Message;
            }

            if (rslt == null)
            {
                return null;
            }
            else
            {
                return rslt.ToArray();
            }
        }

        // Converts a name to an array of ip-addresses of the entered name.
        // (for details see: http://msdn.microsoft.com/en-us/library/system.net.dns.gethostbyname(VS.80).aspx
        // ... says the host addresses, in an IPAddress array wich contains IP Addresses that resolve
        // to the host name. If a host name is a CName, the array will contain both IP addresses and 
        // name that the CName resolves to. ...
        //
        // In case of error 'null' is returned and the error text is set
        //
        public static System.Net.IPAddress[] NameToAddress(string pHostName)
        {
            System.Net.IPAddress[] rslt = null;
            try
            {
                System.Net.IPHostEntry ipHostInfo = System.Net.Dns.GetHostEntry(pHostName);
                rslt = ipHostInfo.AddressList;
            }
            catch (Exception ex)
            {
                ErrorText = "  " + ex.Message;
            }
            return rslt;
        }

        // Checks if host exists ...
        //
        public static Boolean HostExists(String pHostName)
        {
            System.Net.IPAddress[] ipAdrs = NameToAddress(pHostName);
            // An empty address list counts as not existing, just like a resolve failure.
            return ipAdrs != null && ipAdrs.Length > 0; // If can be resolved, it exists ...
        }

        // Getts a string without extension beginning from entered path.
        // pPath can be a filename or a complete filepath (filepath = directory path + filename).
        //
        // Example: "d:\Test\Darth_Vader.txt" (or "Darth_Vader.txt") ===> "d:\Test\Darth_Vader" respectively "Darth_Vader"
        //
        public static String RemoveExt(String pPath)
        {
            String ext = Path.GetExtension(pPath);
            // Path.GetExtension returns an empty string when there is no extension, so the name
            // then comes back unchanged.
            int portion = ext != null ? ext.Length : 0;
            return pPath.Substring(0, pPath.Length - portion);
        }

        // Liefert true, falls pSearchStr als ganzes Wort in pText vorkommt, falls nicht: liefert false
        //
        public static bool ContainsWord(String pText, String pSearchStr)
        {
            bool found = false;

            if (!string.IsNullOrEmpty(pSearchStr))
            {
                // Each occurrence is examined until one stands as a whole word, so "xabc abc"
                // matches by its second one.
                int start = pText.IndexOf(pSearchStr);
                int end = start + pSearchStr.Length;
                while (start >= 0 && !found)
                {
                    if (start == 0 || IsLimiter(pText, start - 1))
                    {
                        if (end >= pText.Length || IsLimiter(pText, end))
                        {
                            found = true;
                        }
                    }
                    start = pText.IndexOf(pSearchStr, start + 1);
                    end = start + pSearchStr.Length;
                }
            }
            return found;
        }

        // Grenzzeichen erkennen
        //
        private static bool IsLimiter(String pText, int pIdx)
        {
            return !char.IsLetter(pText, pIdx) && !char.IsDigit(pText, pIdx);
        }

        // Outlook-Functions


        // Get a collection of calendar entries of Outlook's calendar data, filtered by the entered filter parameters
        //
        public static List<AppointmentItem> GetOutlookCalendarEntries(DateTime pFrom, DateTime pTo, BasicSetup pSetup)
        {
            // Wraps the detailed overload with the values stored in the setup; on failure it also
            // returns null and sets ErrorText.
            return GetOutlookCalendarEntries(pFrom, pTo, pSetup.OL_LoadMainCal, pSetup.OL_LoadSubCals, pSetup.OL_SubCalsFilter, pSetup.OL_BirthdaysOnly,
                                                         pSetup.OL_NoBirthdays, pSetup.OL_PrivateOnly, pSetup.OL_NoPivates, pSetup.OL_Categories);
        }

        private static void WriteOe(AppointmentItem oe)
        {
            Console.WriteLine("  IN : Subject: " + oe.Subject.PadRight(30) + "  from " + oe.Start.ToString("G") + "  to " + oe.End.ToString("G") + "  isRec.: " + oe.IsRecurring);
        }

        // 
        // pCategories contains what categories should be appear as list entry and with what should not appear as list entry at all
        // (e.g "Vhs, !private" means "Ever as list entry" in the first case, and "Never as list entry" in the second caste.

        // Get a collection of calendar entries of Outlook's calendar data, filtered by the entered filter parameters
        //
        public static List<AppointmentItem> GetOutlookCalendarEntries(DateTime pFrom, DateTime pTo, Boolean pLoadMainCalEntries, Boolean pLoadSubCalsEntries,
                                                                  String pSubCalsFilter, Boolean pBirthdaysOnly, Boolean pNoBirthdays, Boolean pPrivatesOnly,
                                                                  Boolean pNoPrivates, String pCategories)
        {
            List<AppointmentItem> rslt;

            try
            {
                rslt = new List<AppointmentItem>();

                // Get MAPI Namespaces 
                //
                Microsoft.Office.Interop.Outlook.Application application = new Microsoft.Office.Interop.Outlook.Application();
                NameSpace ns = application.GetNamespace("MAPI");

                // Main MAPI folder of Calendar (normally "Personal Folders"
                //
                MAPIFolder mapiFolder = ns.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderCalendar);

                // Collect all Outlook-appointments in list oes
                //
                List<AppointmentItem> oes = new List<AppointmentItem>();

                // Loading all Calendar-cards of Main Calendar into list oes, depending on bool-Parameter "LoadMainCalEntries"
                //
                if (pLoadMainCalEntries) // bool LoadMainCalEntries in GetOutlookCalendarentries(...)
                {
                    Items cItems = mapiFolder.Items;
                    cItems.IncludeRecurrences = false;  // don't include: doesn't add the recurred entries ...
                    // The loop walks mapiFolder.Items again rather than cItems, so the
                    // IncludeRecurrences setting made on cItems is not the collection being
                    // enumerated.
                    foreach (var item in mapiFolder.Items)
                    {
                        // Items that are not appointments (e.g. meeting requests) become null
                        // through the 'as' cast and are skipped later by the null check.
                        oes.Add(item as AppointmentItem);
                    }
                }

                // Loading all Calendar-cards of all Subcalendars into list oes,
                // depending on bool-Parameter "LoadSubCalsEntries" plus string "pSubCalsFilter"
                //
                if (pLoadSubCalsEntries) // bool LoadSubCalsEntries in GetOutlookCalendarentries(...)
                {
                    // Parse or initialize Filter parameters
                    //
                    String[] subCals;
                    Boolean andFilter = false;

                    if (!String.IsNullOrEmpty(pSubCalsFilter))
                    {
                        int idx;

                        // A leading '!' inverts the folder filter: names in the list are then
                        // excluded instead of included. "!holiday, work" drops every subfolder
                        // whose name contains "holiday" or "work".
                        if (!pSubCalsFilter.StartsWith("!"))
                        {
                            idx = 0;
                            andFilter = false;

                        }
                        else
                        {
                            idx = 1;
                            andFilter = true;
                        }
                        // Matching is by case-insensitive substring of the folder name, and only
                        // direct subfolders of the default calendar are visited.
                        subCals = pSubCalsFilter.Substring(idx).Trim().ToLower().Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray();
                    }
                    else
                    {
                        subCals = null;
                        andFilter = false;
                    }

                    foreach (MAPIFolder f in mapiFolder.Folders)
                    {
                        Boolean keepInList = true;

                        // Check, if sub folder has to be considered (according to filter-setting)
                        //
                        if (subCals != null)
                        {
                            String fname = f.Name.ToLower();
                            keepInList = false;

                            foreach (string name in subCals)
                            {
                                if (fname.Contains(name))
                                {
                                    keepInList = true;
                                    break;
                                }
                            }
                            if (andFilter)
                            {
                                keepInList = !keepInList;
                            }
                        }

                        // Collect wanted sub folder
                        //
                        if (keepInList)
                        {
                            Items fItems = f.Items;
                            fItems.IncludeRecurrences = false;
                            foreach (var item in fItems)
                            {
                                oes.Add(item as AppointmentItem);
                            }
                        }
                    }
                }

                // Parse Category-Filter
                //
                String[] categories;
                // Category entries are trimmed but not lowered here; OeIsValid lowers them.
                categories = !String.IsNullOrEmpty(pCategories) ? pCategories.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray() : null;

                // Evaluate total collection of collected oes by the entered filters
                //
                long cnt = 0;
                foreach (AppointmentItem oe in oes)
                {
                    if (oe != null)
                    {
                        cnt++;

                        // Recurring items are kept even when the first occurrence lies before
                        // pFrom, because their series may still reach into the range; pTo is
                        // checked for all items.
                        if (!oe.IsRecurring && (oe.Start < pFrom)) // pFrom = Start filter
                        {
                            continue;
                        }

                        if (oe.Start > pTo) // pTo = End filter
                        {
                            continue;
                        }

                        // Birthday, Private, Category-Filter

                        // BirthdaysOnly
                        //
                        if (pBirthdaysOnly)
                        {
                            if (!oe.IsRecurring)
                            {
                                continue;
                            }
                            else
                            {
                                RecurrencePattern rp = oe.GetRecurrencePattern();
                                // Only a yearly recurrence counts as a birthday here, so any
                                // yearly series passes this filter and any non-recurring item is
                                // dropped.
                                if (rp.RecurrenceType != OlRecurrenceType.olRecursYearly)
                                {
                                    continue;
                                }
                            }
                        }

                        // NoBirthdays Option ...
                        //
                        else if (pNoBirthdays && oe.IsRecurring)
                        {
                            RecurrencePattern rp = oe.GetRecurrencePattern();
                            if (rp.RecurrenceType == OlRecurrenceType.olRecursYearly)
                            {
                                continue;
                            }
                        }

                        // Rest of filtering by calling OeIsValid(...)
                        //
                        if (OeIsValid(oe, pPrivatesOnly, pNoPrivates, categories))
                        {
                            rslt.Add(oe);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorText = ex.Message;
                rslt = null;
            }
            return rslt;
        }

        // get modified color of inputified color
        //
        public static Color ColorOffs(Color pC, sbyte pOffs)
        {
            // The byte casts wrap around instead of clamping: R=250 with offset +10 gives 4, and
            // R=5 with offset -10 gives 251.
            return Color.FromRgb((byte)(pC.R + pOffs), (byte)(pC.G + pOffs), (byte)(pC.B + pOffs));
        }

        // get scb-handler of inputified color
        //
        public static SolidColorBrush ScbhOffs(Color pC, sbyte pOffs)
        {
            return new SolidColorBrush(ColorOffs(pC, pOffs));
        }

        // Date of Easter Sunday of the given year
        //
        public static DateTime GetEasterSunday(int pYear)
        {
            int a = pYear % 19;
            int b;

            int c = pYear / 100;
            // b is the epact-like offset from the golden number a and the century corrections (c/4
            // for skipped leap years, (8c+13)/25 for the lunar drift).
            b = (c - (c / 4) - ((8 * c + 13) / 25) + 19 * a + 15) % 30;

            int d;
            int e;

            // Meeus/Jones-style Gregorian computus; all divisions are integer. For 2024: a=10,
            // c=20, b=20, d=20, e=1, f=19, m=3, n=31, so 31 March 2024.
            d = b - ((b / 28)) * (1 - (29 / (b + 1)) * ((21 - a) / 11));
            e = (pYear + (pYear / 4) + d + 2 - c + (c / 4)) % 7;

            int f;
            f = d - e;

            // m is 3 for f below 4 and 4 from there on, so Easter falls between 22 March and 25
            // April; n is the day within that month.
            int m = 3 + ((f + 40) / 44);
            int n = (f + 28) - (31 * (m / 4));

            return new DateTime(pYear, m, n);
        }

        public static String ReplaceUmlaute(this String pText)
        {
            if (pText == null)
            {
                return null;
            }

            return pText.Replace("Ä", "Ae")
                        .Replace("ä", "ae")
                        .Replace("Ö", "Oe")
                        .Replace("ö", "oe")
                        .Replace("Ü", "Ue")
                        .Replace("ü", "ue");
        }

        //
        // Method to initialize Cultures (main GUI, current Culture set to "en-IN" )
        //
        public static void InitializeCultures()
        {
            // "en-IN" bewirkt in Kalendar ein Datumsformat "mm/dd/yyyy", so erwartet man es auch bei einem amerikanischen system ... 
            // (ohne deutsches Datumsformat zu stoeren !!)
            //
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-IN");
            // en-IN gives day-first dates but English texts.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-IN");

            // Sprache der WPF-Elemente an die aktuelle Culture anpassen
            //
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                                                               new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        // Returns true, if string is null or starts with '#' or '!' ...
        //
        public static Boolean IsCommentLine(String pLine)
        {
            // A null line counts as a comment, so IsValidLine rejects it either way.
            return pLine == null || pLine.StartsWith("#") || pLine.StartsWith("!");
        }

        // Returns true, if line is neither empty nor a comment line
        //
        public static Boolean IsValidLine(String pLine)
        {
            return !string.IsNullOrEmpty(pLine) && !IsCommentLine(pLine);
        }

        // Convert Roman number to arabic digits
        //
        public static String RoemischToArabischeZiffern(String pRoemStr)
        {
            if (pRoemStr == "I")
            {
                return "1";
            }
            else if (pRoemStr == "II")
            {
                return "2";
            }
            else if (pRoemStr == "III")
            {
                return "3";
            }
            else if (pRoemStr == "IV")
            {
                return "4";
            }
            else if (pRoemStr == "V")
            {
                return "5";
            }
            else if (pRoemStr == "VI")
            {
                return "6";
            }
            else if (pRoemStr == "VII")
            {
                return "7";
            }
            else if (pRoemStr == "VIII")
            {
                return "8";
            }
            else if (pRoemStr == "IX")
            {
                return "9";
            }
            else if (pRoemStr == "X")
            {
                return "10";
            }

            // else ...
            return null;
        }

        // Teil-String rechts vom ersten Vorkommen des Zeichens pTrz ...
        //
        public static String RightSide(String pParseStr, char pTrz)
        {
            int idx = pParseStr.IndexOf(pTrz);
            // A separator at the first position also yields an empty string, as does a missing or
            // trailing one. "a=b " gives "b".
            if (idx <= 0 || idx >= pParseStr.Length - 1)
            {
                return String.Empty;
            }

            return pParseStr.Substring(idx + 1).Trim();
        }

        public static String RightSide(String pParseStr)
        {
            return RightSide(pParseStr, '=');
        }

        // Ganze Zahl am Ende des Strings pInpStr extrahieren
        //
        public static void ExtractNumber(String pInpStr, out String pLeftStr, out int pNbr, out String pRightStr)
        {
            pLeftStr = pInpStr;
            pRightStr = String.Empty;
            pNbr = -1;

            if (String.IsNullOrEmpty(pInpStr))
            {
                return;
            }

            int endIdx = -1;
            int startIdx = -1;

            int i = pInpStr.Length - 1;

            // skip all non digits ....
            //
            while (i >= 0 && !Char.IsDigit(pInpStr[i]))
            {
                i--;
            }

            // do we have a digit (at least one digit) ?
            //
            if (i >= 0)
            {
                // store right end of digits and continue loop
                //
                endIdx = i;
                i--;

                // find left bound of number (number may have several digits)
                //
                while (i >= 0 && Char.IsDigit(pInpStr[i]))
                {
                    i--;
                }

                // store left bound of digit-string
                //
                startIdx = i + 1;

                // assemble return values ...
                //
                pLeftStr = pInpStr.Substring(0, startIdx);
                // TryParse sets pNbr to 0 on overflow, for example a run of more than ten digits,
                // overwriting the preset -1.
                Int32.TryParse(pInpStr.Substring(startIdx, endIdx - startIdx + 1), out pNbr);
                pRightStr = pInpStr.Substring(endIdx + 1);
            }
        }

        // ParseDate
        //
        public static DateTime ParseDateEuropean(String pStr)
        {
            // Drei Werte im Datum als Zahlenfolge hintereinnander
            // + Trennzeichen ("."):  dd.mm.yyyy
            //
            DateTime rslt;

            int dd, mm, yy;
            string[] values;
            try
            {
                // Day comes first, then month, then year; any trailing time parts are ignored.
                // Two-digit years below 100 map to 2000-2099, so "1.2.99" gives 2099.
                values = pStr.Split(new char[] { '.', ':', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                dd = int.Parse(values[0]);
                mm = int.Parse(values[1]);
                yy = int.Parse(values[2]);

                // 4-stellige Zahl?
                if (yy < 100)
                {
                    yy += 2000;
                }

                rslt = new DateTime(yy, mm, dd);
            }
            catch (Exception ex)
            {
                // The failure value is DateTime.MinValue, with the message in ErrorText.
                rslt = DateTime.MinValue.Date;
                ErrorText = ex.Message;
            }

            return rslt;
        }

        // Je nach gesetztem Filter die entsprechenden Outlook-Eintragungen herausfiltern ...
        //
        private static Boolean OeIsValid(AppointmentItem pOe, Boolean pPrivOnly, Boolean pNoPriv, String[] pK1Cats)
        {
            // Selection of "private only" or Selection of "No private"
            //
            if ((pPrivOnly && pOe.Sensitivity == OlSensitivity.olNormal) || (pNoPriv && pOe.Sensitivity != OlSensitivity.olNormal))
            {
                return false;
            }

            // Filter by Categories
            // (filter is in form "Cat1, !Cat2" respectively "!Cat1, !Cat2, ..."
            //
            bool rslt = true;
            if (pK1Cats != null && pK1Cats.Length > 0)
            {
                if (!String.IsNullOrEmpty(pOe.Categories))
                {
                    // Outlook categories are split on ';' and blanks and lowered, so a multi-word
                    // category name can never match a filter entry.
                    String[] strArr = pOe.Categories.ToLower().Split(new char[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    List<String> oeCats = new List<string>(strArr);
                    List<String> cats = new List<string>(pK1Cats);

                    Boolean casePositiveFound = false;
                    // The logic is that any matching "!cat" rejects the item. If the filter holds
                    // at least one positive "cat", one of those must also match, and if it holds
                    // only negatives, a miss on all of them accepts it.
                    Boolean caseNegativeFound = true;
                    Boolean notIncludedCategoryFound = true;

                    foreach (String s in cats)
                    {
                        if (!s.StartsWith("!")) // filter-case cat = catName
                        {
                            notIncludedCategoryFound = false;
                            if (oeCats.Contains(s.ToLower())) // true if one category of the filter is situated in category list of fitted OL ... (may happen 0 to n times ...
                            {
                                casePositiveFound = true;
                            }
                        }
                        else // filter case cat <> catName
                        {
                            if (oeCats.Contains(s.Substring(1).ToLower()))
                            {
                                caseNegativeFound = false;
                                break;
                            }
                        }
                    }

                    // notIncludedCategoryFound stays true only when the filter has no positive
                    // entries, so an item then passes unless a negative entry matched.
                    if (notIncludedCategoryFound || casePositiveFound)
                    {
                        rslt = caseNegativeFound;
                    }
                    else
                    {
                        rslt = false;
                    }
                }
                else // no category of OL: valid only if all filter-categories start with '!'
                {
                    List<String> cats = new List<string>(pK1Cats);

                    int i = cats.Where(c => c.StartsWith("!")).ToList().Count;

                    if (i == cats.Count)
                    {
                        rslt = true;
                    }
                    else
                    {
                        rslt = false;
                    }
                }
            }
            return rslt;
        }

        public enum FileWriteMode
        {
            Append,
            Overwrite
        }

        public enum InternetResult
        {
            Ok,
            HostNameResolveProblem,
            ProxyAuthentificatonRsequired,
            UrlNotFound,
            NoInternetConnection,
            DoItLater,
            Unknown
        }

        public enum Result
        {
            Ok,
            Error,
            Warning
        }

        public enum TextFileReadMode
        {
            AllLines,
            ValidLinesOnly
        }
    }
}
