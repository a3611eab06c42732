using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm.Entity;

/// <summary>
/// The host object a page reaches as chrome.webview.hostObjects.winform (ModalForm.AddHostObjectAsync
/// injects it before calling the page's regWinform()). WebView2 only exposes COM-visible objects,
/// and calls from the page arrive on the window's UI thread.
/// </summary>
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDual)]
public class WinFormCmd
{
    private readonly Form form;

    public WinFormCmd(Form form)
    {
        this.form = form;
    }

    /// <summary>
    /// Closes the page's window.
    /// </summary>
    public void Close()
    {
        form.Close();
    }

    /// <summary>
    /// The login page, once the teacher has signed in and chosen a class: the class window
    /// replaces the login window.
    /// </summary>
    public async void BeginClass(long courseTableId, string courseId, string courseName)
    {
        LoginForm.Instance.Hide();
        MainForm mainForm = new MainForm();
        mainForm.Show();
        await mainForm.BeginClassAsync(courseTableId, courseId, courseName);
    }

    /// <summary>
    /// The class page: the floating toolbar replaces the class window until it is double-clicked.
    /// </summary>
    public void OpenToolBar()
    {
        new ToolBar().Show();
        form.Close();
    }
}
