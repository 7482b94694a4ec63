using System;
using System.Runtime.InteropServices;

namespace Intermec.UK.SampleCode
{
    /// <summary>
    /// The coredll event functions that PowerButton uses to signal the power button driver.
    /// </summary>
    internal class Win32Api
    {
        [DllImport("coredll")]
        public static extern IntPtr OpenEvent(
                        uint dwDesiredAccess,
                        int bInheritHandle,
                        string lpName);

        [DllImport("coredll")]
        public static extern int EventModify(
                        IntPtr hEvent,
                        uint func);

        [DllImport("coredll")]
        public static extern int CloseHandle(
                        IntPtr hObject);
    }
}
