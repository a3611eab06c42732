/*
 * Holds counts together with name and handle arrays for application windows and system desktops in
 * one value type.
 */
using System;
namespace DorriVo.Entities
{
    public struct WindowAndDesktopData
    {
        /// <summary>
        /// Each count is stored apart from its arrays, and nothing here keeps them equal to the
        /// array lengths; the arrays start null.
        /// </summary>
        public UInt32 NumApplicationWindows { get; set; }
        public string[] AppWindowName { get; set; }
        public string[] AppWindowAppName { get; set; }
        public IntPtr[] AppWindowId { get; set; }

        public UInt32 NumSystemDesktops { get; set; }
        public string[] SysDesktopName { get; set; }
        public IntPtr[] SysDesktopId { get; set; }
    }
}
