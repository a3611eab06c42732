using System;
using System.Runtime.InteropServices;

namespace DorriVo.Common
{
    /// <summary>
    /// DPI awareness of the process, so window capture sees real pixel sizes.
    /// </summary>
    public static class NativeMethods
    {
        public enum ProcessDpiAwareness
        {
            Process_DPI_Unaware = 0,
            Process_System_DPI_Aware = 1,
            Process_Per_Monitor_DPI_Aware = 2
        }

        public enum DpiAwarenessContext
        {
            Context_Unaware = -1,
            Context_System_Aware = -2,
            Context_Per_Monitor_Aware = -3,
            Context_Per_Monitor_Aware_V2 = -4
        }

        [DllImport("shcore.dll")]
        public static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);

        [DllImport("user32.dll")]
        private static extern bool SetProcessDpiAwarenessContext(IntPtr value);

        public static bool SetProcessDpiAwarenessContext(DpiAwarenessContext value) => SetProcessDpiAwarenessContext(new IntPtr((int)value));
    }
}
