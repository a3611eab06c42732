/*
 * A small always-on-top floating button that acts as the teacher's in-class hub for events on the
 * shared GlobalConfig.hubConnection. When the form loads it subscribes to those events and turns
 * each into a window or a helper call. Handlers that open windows move onto the UI thread, close
 * any open form with the same name, then create a new WebForm and keep it in webForm, which
 * roll-call events later reuse. A single click toggles the ToolBarMain panel next to the button. A
 * double click closes the toolbar and reopens the class in MainForm.
 */
using CCWin;
using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using DolphinClass.Velsatec.WinForm.Properties;
using DolphinClass.Velsatec.WinForm.Tools;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

public class ToolBar : SkinMain
{
    /// <summary>
    /// Holds the WebForm created most recently by a question, rush, whiteboard, timer or draw
    /// event; OpenMonitor sends roll calls to it.
    /// </summary>
    private WebForm webForm;

    /// <summary>
    /// 双击开关
    /// </summary>
    private bool _IsDoubleClick = false;

    private IContainer components;

    public ToolBar()
    {
        InitializeComponent();
        TopMost = true;
        // StartPosition is set to Manual in InitializeComponent, so this absolute screen position
        // is what is used.
        Location = new Point(1820, 950);
        Move += (a, b) =>
        {
            // The panel's position is worked out from the toolbar's location when it is clicked,
            // so moving the toolbar hides the panel instead of leaving it misplaced.
            ToolBarMain.singleton.Visible = false;
        };
        FormClosing += (a, b) =>
        {
            //清理连接
            GlobalConfig.hubConnection.RemoveAll();
        };
    }

    private async void ToolBar_Click(object sender, EventArgs e)
    {
        // Click fires before DoubleClick. The 200 ms wait gives a double click time to set
        // _IsDoubleClick, so the first click of a double click does not toggle the panel.
        await Task.Delay(200);
        if (_IsDoubleClick)
        {
            return;
        }
        // Puts the panel's bottom edge 90 pixels below the toolbar's top, level with the bottom of
        // the 90x90 button; for example, with the toolbar at (1820, 950) and a 400-pixel-high
        // panel, the panel goes to (1820, 640) and ends at 1040.
        ToolBarMain.singleton.Location = new Point(Location.X, Location.Y - ToolBarMain.singleton.Height + 90);
        ToolBarMain.singleton.Visible = !ToolBarMain.singleton.Visible;
    }

    private async void ToolBar_DoubleClick(object sender, EventArgs e)
    {
        Close();
        _IsDoubleClick = true;
        ToolBarMain.singleton.Visible = false;
        WinMessageHelper.closeProc("Barrage");     
        MainForm mainForm = new MainForm() { isFromToolBar = true };
        mainForm.Show();
        // Restarts the class using the course stored in GlobalConfig.courseInfo.
        await mainForm.BeginClassAsync(GlobalConfig.courseInfo.CourseTableId, GlobalConfig.courseInfo.CourseId, GlobalConfig.courseInfo.CourseName);
    }
    private void ToolBar_Load(object sender, EventArgs e)
    {
        // Hub callbacks do not arrive on the UI thread, so each handler below either calls Invoke
        // or checks InvokeRequired before touching forms.
        GlobalConfig.hubConnection.On("RepeatLogin", async () =>
        {
            // The connection is stopped before any UI work. Open ModalForms are first gathered
            // into a list and then closed, because closing a form while looping over
            // Application.OpenForms would change that collection during the loop.
            await GlobalConfig.hubConnection.StopAsync();
            Invoke(new Action(() =>
            {
                LoginForm.Instance.ErrorLogin();
                ToolBarMain.singleton.Visible = false;
                this.Close();
                List<Form> list = new List<Form>();
                foreach (Form openForm in Application.OpenForms)
                {
                    if (openForm is ModalForm)
                    {
                        list.Add(openForm);
                    }
                }

                list.ForEach(delegate (Form item)
                {
                    item.Close();
                });
            }));
        });

        GlobalConfig.hubConnection.On<long, int, bool>("PulishQuestion", PulishQuestionAsync);
        GlobalConfig.hubConnection.On<long>("PulishRushQuestion", PulishRushQuestionAsync);
        GlobalConfig.hubConnection.On<List<StudentViewDto>, string>("AnswerWhite", OpenWhiteboard);
        GlobalConfig.hubConnection.On<StudentViewDto>("SubmitAnswerWhite", SubmitAnswerWhite);
        GlobalConfig.hubConnection.On<TimingDto>("Timing", Timing);
        //打铃: the bell's window is made and shown on the toolbar's thread.
        GlobalConfig.hubConnection.On("Ting", () => Invoke(new Func<Task>(Ting)));
        //抽奖
        GlobalConfig.hubConnection.On<List<StudentViewDto>>("LuckyDraw", LuckyDraw);
        //弹幕
        GlobalConfig.hubConnection.On<StudentViewDto, String>("SendBarrage", SendBarrage);
        GlobalConfig.hubConnection.On("EnableBarrage", () => EnableBarrage());
        GlobalConfig.hubConnection.On("DisableBarrage", () => DisableBarrage());
        //举手
        GlobalConfig.hubConnection.On<StudentViewDto>("RaiseHand", RaiseHand);
        GlobalConfig.hubConnection.On("AskQuestion", () => AskQuestion());
        //连麦
        GlobalConfig.hubConnection.On<List<StudentViewDto>, string>("Chat", ChatAsync);
        GlobalConfig.hubConnection.On("EndChat", () =>
        {
            EndChat();
        });
        //点名
        GlobalConfig.hubConnection.On<List<StudentViewDto>>("OpenMonitor", OpenMonitor);
    }

    private async Task Ting()
    {
        //打铃
        string courseId = GlobalConfig.courseInfo.CourseId;
        // Only one bell window at a time: while a form named "ting" is open the event is ignored,
        // whereas the other window events replace the existing window.
        if (Application.OpenForms["ting"] == null)
        {
            ModalForm modalForm = new ModalForm { Name = "ting", webview = { Source = new Uri($"{GlobalConfig.HostUrlPrefix}ting") } };
            modalForm.Show();
            await modalForm.ExecuteJSAsync($"init({courseId})");
        }
    }

    private void AskQuestion()
    {
        ToolBarMain.singleton.AskQuestion();
    }

    private void EndChat()
    {
        LianmaiHelper.Close();
    }

    private async Task ChatAsync(List<StudentViewDto> obj, string optId)
    {
        await LianmaiHelper.OpenAsync(obj, optId);
    }

    private void DisableBarrage()
    {
        DanmuHelper.Close();
    }

    private void EnableBarrage()
    {
        DanmuHelper.Open();
    }

    private void SendBarrage(StudentViewDto student, String msg)
    {
        // Shown as school name, a hyphen, user name, a full-width colon, then the message.
        DanmuHelper.Send(student.SchoolName + "-" + student.UserName + "：" + msg);
    }

    public async Task PulishQuestionAsync(long pushId, int count, bool isQuestion)
    {
        // When called on a hub thread, Invoke runs this same method again on the UI thread and
        // returns its Task; awaiting that Task means the caller finishes only when the window work
        // has finished.
        if (InvokeRequired)
        {
            await (Task)Invoke(new Func<Task>(() => PulishQuestionAsync(pushId, count, isQuestion)));
            return;
        }
        // An answer window that is already open is hidden and then closed, so a new push replaces
        // it instead of stacking a second one.
        Form form = Application.OpenForms["answer"];
        if (form != null)
        {
            form.Visible = false;
            form.Close();
        }
        // The Name matches the lookup key above, so the next push finds this window and replaces
        // it.
        webForm = new WebForm("题目", "answerIng")
        {
            Name = "answer"
        };
        await webForm.PulishQuestionAsync(pushId, count, isQuestion);
    }

    public async Task PulishRushQuestionAsync(long pushId)
    {
        if (InvokeRequired)
        {
            await (Task)Invoke(new Func<Task>(() => PulishRushQuestionAsync(pushId)));
            return;
        }
        Form form = Application.OpenForms["rushAnswer"];
        if (form != null)
        {
            form.Visible = false;
            form.Close();
        }
        webForm = new WebForm("抢答", "rushAnswer")
        {
            Name = "rushAnswer"
        };
        await webForm.PulishRushQuestion(pushId);
    }

    private async Task OpenWhiteboard(List<StudentViewDto> list, string optId)
    {
        if (InvokeRequired)
        {
            await (Task)Invoke(new Func<Task>(() => OpenWhiteboard(list, optId)));
            return;
        }
        Form form = Application.OpenForms["whiteBoard"];
        if (form != null)
        {
            form.Visible = false;
            form.Close();
        }
        webForm = new WebForm("互动答题白板", "whiteBoard")
        {
            Name = "whiteBoard",
        };
        await webForm.OpenWhiteboard(list, optId);
    }

    private async Task SubmitAnswerWhite(StudentViewDto dto)
    {
        // An answer that arrives while no whiteboard window is open is dropped.
        WebForm form = Application.OpenForms["whiteBoard"] as WebForm;
        if (form != null)
        {
            await form.SubmitAnswerWhite(dto);
        }
    }

    private async Task Timing(TimingDto dto)
    {
        if (InvokeRequired)
        {
            await (Task)Invoke(new Func<Task>(() => Timing(dto)));
            return;
        }
        //正计时
        if (dto.Type == 1)
        {

            // Type 1 selects count-up and every other value goes to countdown; the two kinds use
            // different window names, so one of each can be open at the same time.
            Form form = Application.OpenForms["timing"];
            if (form != null)
            {
                form.Visible = false;
                form.Close();
            }
            webForm = new WebForm("正计时", "timing")
            {
                Name = "timing"
            };
            await webForm.Timing(dto);
        }
        else//倒计时
        {
            Form form = Application.OpenForms["countDown"];
            if (form != null)
            {
                form.Visible = false;
                form.Close();
            }
            webForm = new WebForm("倒计时", "countDown")
            {
                Name = "countDown"
            };
            await webForm.CountDown(dto);
        }

    }

    /// <summary>
    /// 抽奖
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private async Task LuckyDraw(List<StudentViewDto> list)
    {
        if (InvokeRequired)
        {
            await (Task)Invoke(new Func<Task>(() => LuckyDraw(list)));
            return;
        }
        Form form = Application.OpenForms["luckyDraw"];
        if (form != null)
        {
            form.Visible = false;
            form.Close();
        }
        webForm = new WebForm("抽奖", "luckyDraw")
        {
            Name = "luckyDraw"
        };
        await webForm.LuckyDraw(list);
    }

    /// <summary>
    /// 举手事件
    /// </summary>
    /// <param name="dto"></param>
    private void RaiseHand(StudentViewDto dto)
    {
        // The student data is not passed on; the panel is only notified.
        ToolBarMain.singleton.RaiseHand();
    }

    private async Task OpenMonitor(List<StudentViewDto> list)
    {
        // Uses the window created by the most recent question, rush, whiteboard, timer or draw
        // event. A roll call that arrives when that window is not open is dropped.
        if (webForm == null || webForm.IsDisposed)
        {
            return;
        }
        // Always asks for the menu and camera to be shown.
        await webForm.OpenMonitor(list, IsShowMenu: true, IsCameraOn: true);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the 90x90 skinned button, hides it from the taskbar, uses Manual start position so the
    /// constructor's Location applies, and wires the Load, Click and DoubleClick handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // ToolBar
        // 
        this.AutoScaleDimensions = new SizeF(6F, 12F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(90, 90);
        this.Cursor = Cursors.Hand;
        this.MinimumSize = new Size(1, 1);
        this.Name = "ToolBar";
        this.SkinBack = Resources.Frame_4450;
        this.SkinShowInTaskbar = false;
        this.StartPosition = FormStartPosition.Manual;
        this.Text = "ToolBar";
        this.Load += new EventHandler(this.ToolBar_Load);
        this.Click += new EventHandler(this.ToolBar_Click);
        this.DoubleClick += new EventHandler(this.ToolBar_DoubleClick);
        this.ResumeLayout(false);
    }
}
