/*
 * Keeps the last position and size of named windows in a list, read from an XML file in the
 * application folder when the table is built and written back by SaveTableToXML. StoreWindowData
 * records a window's current bounds, and SetWindowPosAndSize applies stored bounds to a window.
 * HasChanged tells the caller whether a save is due.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using PrivoVan;

namespace Calendar1.Data
{
   public class WindowDataTable
   {
       public struct WindowData
       {
           public string WindowName;
           public double Left;
           public double Top;
           public double Width;
           public double Height;

           public WindowData(string pWdwName, Window pWindow)
           {
               WindowName = pWdwName;
               Left = pWindow.Left;
               Top = pWindow.Top;
               Width = pWindow.Width;
               Height = pWindow.Height;
           }
           /// <summary>
           /// Compares the name and all four bounds as exact doubles, so a move or resize by even a
           /// fraction counts as new data.
           /// </summary>
           public bool Equals(string pWdwName, Window pWindow)
           {
               return WindowName == pWdwName   &&  Left == pWindow.Left
                   &&  Top == pWindow.Top   &&  Width == pWindow.Width   &&  Height == pWindow.Height;
           }
       }

       public bool HasChanged { get; private set; }

       public const string WindowDataTableFn = "K1_WindowDataTable.xml";
       /// <summary>
       /// Never null after construction, because LoadTableFromXML replaces a null read with an
       /// empty list.
       /// </summary>
       public List<WindowData> _wdwDataList;

       private StringBuilder _errorsSB;

      /// <summary>
      /// Loads the file at once, so Global.ApplDir must already be set; CalendarStarter creates the
      /// table after fixing the paths.
      /// </summary>
      public WindowDataTable()
      {
         _errorsSB = new StringBuilder();

         LoadTableFromXML();
      }
      public void StoreWindowData(string pWindowName, Window pWindow)
      {
         // An entry that differs is removed and a fresh one is appended at the end. For example,
         // "Main" saved at 100,50 and now at 120,50 is replaced, while unchanged bounds leave both
         // the list and HasChanged untouched.
         List<string> wdwNames = _wdwDataList.Select(wd => wd.WindowName).ToList();
         int curIdx = wdwNames.IndexOf(pWindowName);

         bool hasNewData = false;
         if (curIdx > -1)
         {
            if (!_wdwDataList[curIdx].Equals(pWindowName, pWindow))
            {
               hasNewData = true;
               _wdwDataList.RemoveAt(curIdx);
            }
         }
         else
         {
            hasNewData = true;
         }

         if (hasNewData)
         {
            _wdwDataList.Add(new WindowData(pWindowName, pWindow));
            HasChanged = true;
         }
      }
      public bool SetWindowPosAndSize(string pWindowName, Window pWindow)
      {
         bool ok;

         // Uses the first entry with the name. Setting WindowStartupLocation to Manual makes WPF
         // place the window at the stored Left and Top rather than at its own position. An unknown
         // name changes nothing and returns false.
         var wdwList = _wdwDataList.Where(wd => wd.WindowName == pWindowName);

         if (wdwList != null  &&  wdwList.Count() > 0)
         {
            var wd = wdwList.First();
            pWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            pWindow.Left = wd.Left;
            pWindow.Top = wd.Top;
            pWindow.Width = wd.Width;
            pWindow.Height = wd.Height;

            ok = true;
         }
         else
         {
            ok = false;
         }

         return ok;
      }
      public bool SaveTableToXML()
      {
         string wdwDataTablePath = Path.Combine(Global.ApplDir, WindowDataTableFn);
         bool ok = Util.WriteToXML(_wdwDataList, wdwDataTablePath);
         if (!ok)
            _errorsSB.AppendLine("Kann Windowdaten nicht auf <" + wdwDataTablePath + "> speichern !\n-------------------\n" + Util.ErrorText);

         // Cleared whether or not the write succeeded; a failure is recorded only in _errorsSB.
         HasChanged = false;

         return ok;
      }
      public void LoadTableFromXML()
      {
         _wdwDataList = Util.ReadFromXML<List<WindowData>>(Path.Combine(Global.ApplDir, WindowDataTableFn));
         if (_wdwDataList == null)
            _wdwDataList = new List<WindowData>();
      }
   }
}
