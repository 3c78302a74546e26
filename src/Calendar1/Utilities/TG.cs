/*
 * Looks up localized strings in the application resources. A missing key gives the key in angle
 * brackets, so absent texts are visible in the UI and never throw. The overloads fill the
 * placeholders #1 to #3 in order.
 */
using System;
using System.Windows;

namespace Calendar1.Utilities
{
    public static class TG
    {
        public static string get(string pKey)
        {
            string text = null;
            try
            {
                // FindResource throws when the key is missing. The exception is swallowed, and a
                // non-string resource also leaves text null.
                text = Application.Current.FindResource(pKey) as string;
            }
            catch (Exception)
            {
            }
            if (text == null)
            {
                return "<" + pKey + ">";
            }
            return text;
        }


        public static string get(string pKey, string pInsertStr1)
        {
            string text = null;
            try
            {
                text = Application.Current.FindResource(pKey) as string;
            }
            catch (Exception)
            {
            }
            if (text == null)
            {
                return "<" + pKey + ">";
            }
            // A text such as "late by #1" with "5 min" becomes "late by 5 min". A null insert
            // removes the placeholder.
            return text.Replace("#1", pInsertStr1);
        }


        public static string get(string pKey, string pInsertStr1, string pInsertStr2)
        {
            string text = null;
            try
            {
                text = Application.Current.FindResource(pKey) as string;
            }
            catch (Exception)
            {
            }
            if (text == null)
            {
                return "<" + pKey + ">";
            }
            // The replacements run in sequence, so a "#2" inside pInsertStr1 is also replaced by
            // pInsertStr2.
            return text.Replace("#1", pInsertStr1).Replace("#2", pInsertStr2);
        }


        public static string get(string pKey, string pInsertStr1, string pInsertStr2, string pInsertStr3)
        {
            string text = null;
            try
            {
                text = Application.Current.FindResource(pKey) as string;
            }
            catch (Exception)
            {
            }
            if (text == null)
            {
                return "<" + pKey + ">";
            }
            return text.Replace("#1", pInsertStr1).Replace("#2", pInsertStr2).Replace("#3", pInsertStr3);
        }
    }
}
