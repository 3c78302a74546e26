/*
 * Copies a COM task-memory Unicode string into a managed string, then frees the native buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
    internal class CoTaskMem
    {
        public static string LPWStrToString(IntPtr lpwstr)
        {
            String s = Marshal.PtrToStringUni(lpwstr);
            Marshal.FreeCoTaskMem(lpwstr);
            return s;
        }
    }
}
