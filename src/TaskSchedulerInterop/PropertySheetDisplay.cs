/*
 * Declares the comctl32 PropertySheet call, which shows a sheet described by a PropSheetHeader
 * passed by reference.
 */
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
    internal class PropertySheetDisplay
    {
        [DllImport("comctl32.dll", EntryPoint = "PropertySheet")]
        public static extern int PropertySheet([In, MarshalAs(UnmanagedType.Struct)] ref PropSheetHeader psh);
    }
}
