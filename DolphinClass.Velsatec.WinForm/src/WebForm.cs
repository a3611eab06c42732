using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// Pop-up showing one page, {HostUrlPrefix}{page}. Each hub event it stands for shows the window,
/// gives the page the WinFormCmd host object and calls a function of the page with the event's data
/// as JSON.
/// </summary>
public class WebForm : ModalForm
{
    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

    public WebForm(string title, string page)
    {
        FormTitle = title;
        // Also built on the hub's thread: the page's browser starts on the UI thread, the thread of
        // the login window, which runs the program's message loop.
        LoginForm.Instance.Invoke(new Action(() => webview.Source = new Uri($"{GlobalConfig.HostUrlPrefix}{page}")));
    }

    public Task PulishQuestionAsync(long pushId, int count, bool isQuestion)
    {
        return OpenAsync("init", pushId, count, isQuestion);
    }

    public Task PulishRushQuestion(long pushId)
    {
        return OpenAsync("init", pushId);
    }

    public Task OpenWhiteboard(List<StudentViewDto> list, string optId)
    {
        this.optId = optId;
        return OpenAsync("init", list, optId);
    }

    /// <summary>
    /// A student's answer, added to the open whiteboard.
    /// </summary>
    public Task SubmitAnswerWhite(StudentViewDto dto)
    {
        return CallAsync("submitAnswer", dto);
    }

    public Task Timing(TimingDto dto)
    {
        return OpenAsync("init", dto);
    }

    public Task CountDown(TimingDto dto)
    {
        return OpenAsync("init", dto);
    }

    public Task LuckyDraw(List<StudentViewDto> list)
    {
        return OpenAsync("init", list);
    }

    /// <summary>
    /// 点名: shows the students on the page already open.
    /// </summary>
    public Task OpenMonitor(List<StudentViewDto> list, bool IsShowMenu, bool IsCameraOn)
    {
        return CallAsync("openMonitor", list, IsShowMenu, IsCameraOn);
    }

    internal async Task OpenAsync(string function, params object[] args)
    {
        LoginForm.Instance.Invoke(new Action(() =>
        {
            this.FormCenter();
            Show();
        }));
        await AddHostObjectAsync("winform", new WinFormCmd(this));
        await CallAsync(function, args);
    }

    protected Task CallAsync(string function, params object[] args)
    {
        return ExecuteJSAsync($"{function}({string.Join(",", args.Select(arg => JsonSerializer.Serialize(arg, jsonOptions)))})");
    }
}
