using DolphinClass.Velsatec.WinForm.Common;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// The toolbar's menu page, {HostUrlPrefix}toolBarMain, shown above the toolbar by a click on it.
/// One window serves the whole run, so closing it only hides it.
/// </summary>
public class ToolBarMain : ModalForm
{
    public static readonly ToolBarMain singleton = new ToolBarMain();

    private ToolBarMain()
    {
        FormTitle = "工具栏";
        TopMost = true;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        ClientSize = new Size(300, 400);
        webview.Source = new Uri($"{GlobalConfig.HostUrlPrefix}toolBarMain");
        FormClosing += (a, b) =>
        {
            if (b.CloseReason == CloseReason.UserClosing)
            {
                b.Cancel = true;
                Hide();
            }
        };
    }

    /// <summary>
    /// The hub's "AskQuestion": the menu marks that a question is waiting.
    /// </summary>
    public void AskQuestion()
    {
        ExecuteJSAsync("askQuestion()");
    }

    /// <summary>
    /// The hub's "RaiseHand": the menu marks a raised hand.
    /// </summary>
    public void RaiseHand()
    {
        ExecuteJSAsync("raiseHand()");
    }
}
