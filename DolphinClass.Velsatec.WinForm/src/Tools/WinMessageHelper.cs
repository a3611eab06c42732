using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace DolphinClass.Velsatec.WinForm.Tools;

/// <summary>
/// Talks to the helper programs beside this one (such as Barrage) through their processes and
/// windows.
/// </summary>
public static class WinMessageHelper
{
    private const int WM_COPYDATA = 0x004A;

    [StructLayout(LayoutKind.Sequential)]
    private struct COPYDATASTRUCT
    {
        public IntPtr dwData;

        public int cbData;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpData;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

    /// <summary>
    /// Ends every process of that name.
    /// </summary>
    public static void closeProc(string procName)
    {
        foreach (Process process in Process.GetProcessesByName(procName))
        {
            process.Kill();
        }
    }

    /// <summary>
    /// Sends the text to the main window of the named process as WM_COPYDATA. False when no such
    /// window is open.
    /// </summary>
    public static bool SendText(string procName, string text)
    {
        IntPtr hWnd = Process.GetProcessesByName(procName).Select(p => p.MainWindowHandle).FirstOrDefault(h => h != IntPtr.Zero);
        if (hWnd == IntPtr.Zero)
        {
            return false;
        }
        COPYDATASTRUCT data = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = (text.Length + 1) * 2, lpData = text };
        SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, ref data);
        return true;
    }
}
