/*
 * Mirrors a native property-sheet header field for field; sequential layout keeps the declared
 * order, so reordering fields would make the native call misread them.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
    /// <summary>
    /// The PROPSHEETHEADER structure that PropertySheetDisplay passes to comctl32's PropertySheet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PropSheetHeader
    {
        public int dwSize;
        public int dwFlags;
        public IntPtr hwndParent;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public string pszCaption;
        /// <summary>
        /// nPages gives how many page handles phpage points to.
        /// </summary>
        public int nPages;
        public int nStartPage;
        public IntPtr phpage;
        public IntPtr pfnCallback;
    }
}
