using AgileConfig.Client;
using DolphinClass.Velsatec.WinForm.Entity;
using Microsoft.AspNetCore.SignalR.Client;

namespace DolphinClass.Velsatec.WinForm.Common;

/// <summary>
/// State shared by every window for the life of the process.
/// </summary>
public static class GlobalConfig
{
    /// <summary>
    /// Remote configuration, connected once at start (Program).
    /// </summary>
    public static ConfigClient webConfig;

    /// <summary>
    /// Read from the "HostUrlPrefix" key at start. A page's URL is this prefix followed by the page's name.
    /// </summary>
    public static string HostUrlPrefix;

    /// <summary>
    /// The class hub at the "HubUrl" key, built and started when a class begins (MainForm.BeginClassAsync).
    /// </summary>
    public static HubConnection hubConnection;

    /// <summary>
    /// The class in progress, set when it begins.
    /// </summary>
    public static CourseInfoDto courseInfo;
}
