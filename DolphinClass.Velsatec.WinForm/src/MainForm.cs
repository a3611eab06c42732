using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using Microsoft.AspNetCore.SignalR.Client;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// The class window: the class page, {HostUrlPrefix}index. During the class the floating toolbar
/// replaces it (WinFormCmd.OpenToolBar), and a double click on the toolbar brings a new one back.
/// </summary>
public class MainForm : WebForm
{
    /// <summary>
    /// True when the window comes back from the toolbar: the class is already going on.
    /// </summary>
    public bool isFromToolBar;

    public MainForm() : base("海豚课堂", "index")
    {
        // Closed by its close button or its page, not for the toolbar: the login window, hidden
        // since the class began, comes back so the program can be left or another class begun.
        FormClosed += (a, b) =>
        {
            if (!Application.OpenForms.OfType<ToolBar>().Any())
            {
                LoginForm.Instance.Show();
            }
        };
    }

    /// <summary>
    /// Makes the course the one in progress, connects the class hub at the "HubUrl" key unless it
    /// is connected, and opens the course on the class page.
    /// </summary>
    public async Task BeginClassAsync(long courseTableId, string courseId, string courseName)
    {
        GlobalConfig.courseInfo = new CourseInfoDto { CourseTableId = courseTableId, CourseId = courseId, CourseName = courseName };
        FormTitle = courseName;
        if (GlobalConfig.hubConnection == null)
        {
            GlobalConfig.hubConnection = new HubConnectionBuilder().WithUrl(GlobalConfig.webConfig["HubUrl"]).Build();
        }
        if (GlobalConfig.hubConnection.State == HubConnectionState.Disconnected)
        {
            await GlobalConfig.hubConnection.StartAsync();
        }
        await AddHostObjectAsync("winform", new WinFormCmd(this));
        await CallAsync("init", courseTableId, courseId, isFromToolBar);
    }
}
