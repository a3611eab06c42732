using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using DolphinClass.Velsatec.WinForm.Entity;

namespace DolphinClass.Velsatec.WinForm.Tools;

/// <summary>
/// 连麦: the live audio and video window with the chosen students. One is open at a time.
/// </summary>
public static class LianmaiHelper
{
    private const string FormName = "lianmai";

    public static async Task OpenAsync(List<StudentViewDto> list, string optId)
    {
        Close();
        WebForm webForm = new WebForm("连麦", "lianmai")
        {
            Name = FormName,
            optId = optId
        };
        await webForm.OpenAsync("init", list, optId);
    }

    public static void Close()
    {
        Form form = Application.OpenForms[FormName];
        form?.Invoke(new Action(form.Close));
    }
}
