using DolphinClass.Velsatec.WinForm.Entity;
using System.Drawing;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// The toolbar's menu page, {HostUrlPrefix}toolBarMain, shown above the toolbar by a click on it.
/// One window serves the whole run, so closing it only hides it.
/// </summary>
public class ToolBarMain : WebForm
{
    public static readonly ToolBarMain singleton = new ToolBarMain();

    private ToolBarMain() : base("工具栏", "toolBarMain")
    {
        TopMost = true;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        ClientSize = new Size(300, 400);
        // As every other page, the menu page gets the host object (its close hides it, below).
        Load += async (a, b) => await AddHostObjectAsync("winform", new WinFormCmd(this));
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
        CallAsync("askQuestion");
    }

    /// <summary>
    /// The hub's "RaiseHand": the menu marks a raised hand.
    /// </summary>
    public void RaiseHand()
    {
        CallAsync("raiseHand");
    }
}
