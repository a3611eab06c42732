using System.Diagnostics;

namespace DolphinClass.Velsatec.WinForm.Tools;

/// <summary>
/// 弹幕: the students' messages crossing the screen, drawn by the Barrage program in the Barrage
/// folder beside this one.
/// </summary>
public static class DanmuHelper
{
    private const string ProcName = "Barrage";

    public static void Open()
    {
        if (Process.GetProcessesByName(ProcName).Length == 0)
        {
            Process.Start(@"Barrage\Barrage.exe");
        }
    }

    public static void Close()
    {
        WinMessageHelper.closeProc(ProcName);
    }

    /// <summary>
    /// A message sent while the barrage is closed is dropped.
    /// </summary>
    public static void Send(string msg)
    {
        WinMessageHelper.SendText(ProcName, msg);
    }
}
