/*
 * Runs the classroom client's windows under TestProgram.WhileRunning and checks what toolbar
 * actions and hub events do to them. Most tests call BeginClassOnToolBar, which begins a class
 * through WinFormCmd on the login window and opens the toolbar from the class window. They then
 * push one event through TestProgram.Hub, call a non-public ToolBar handler with Handle, or raise
 * a click. Because events are handled off the test thread, results are polled with
 * TestProgram.Until. Those results are forms found by name in Application.OpenForms, or script
 * calls recorded in a ModalForm's private actionLog, which Log reads by reflection.
 * GlobalConfig.hubConnection, LoginForm.Instance and ToolBarMain.singleton are static and carry
 * over between steps, so every class begins with the connection cleared.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DolphinClass.Velsatec.WinForm.Tests
{
    /// <summary>
    /// The class begins and the toolbar opens as the login and class pages make them through their
    /// host object; then the hub sends one event. Without the WebView2 runtime a page never loads,
    /// so a window's calls into it wait, and each event gets a connection of its own.
    /// </summary>
    public class ToolBarTests
    {
        /// <summary>
        /// One student as JSON. Arguments in the rows below write S where it belongs, so "[S]"
        /// becomes a one-element array holding this object and "[[S],\"opt\"]" becomes a list of it
        /// followed by a string.
        /// </summary>
        private const string Student = "{\"userName\":\"张三\",\"schoolName\":\"一中\"}";

        /// <summary>
        /// Each row gives a hub event, its JSON argument array, the form name it should open and
        /// the page path appended to the hub URL. The two Timing rows differ only in type: 1 opens
        /// "timing" and 2 opens "countDown".
        /// </summary>
        [Theory]
        [InlineData("PulishQuestion", "[5,3,true]", "answer", "answerIng")]
        [InlineData("PulishRushQuestion", "[6]", "rushAnswer", "rushAnswer")]
        [InlineData("AnswerWhite", "[[S],\"opt\"]", "whiteBoard", "whiteBoard")]
        [InlineData("Timing", "[{\"type\":1}]", "timing", "timing")]
        [InlineData("Timing", "[{\"type\":2}]", "countDown", "countDown")]
        [InlineData("LuckyDraw", "[[S]]", "luckyDraw", "luckyDraw")]
        [InlineData("Chat", "[[S],\"opt\"]", "lianmai", "lianmai")]
        public void EventOpensTheWindowOfItsPage(string target, string arguments, string window, string page)
        {
            TestProgram.WhileRunning(() =>
            {
                BeginClassOnToolBar();
                TestProgram.Hub.Send(target, arguments.Replace("S", Student));

                WebForm form = null;
                // The assignment inside the lambda keeps the form found on the passing poll, so
                // the asserts below inspect that same instance.
                TestProgram.Until(() => (form = Application.OpenForms[window] as WebForm) != null && form.Visible);
                // The expected address is the hub URL plus the row's page, so PulishQuestion must
                // land on ".../answerIng" while its form is named "answer".
                Assert.Equal(TestProgram.Hub.Url + page, form.webview.Source.ToString());
                // The page gets the host object before its function is called.
                TestProgram.Until(() => Log(form).Contains(nameof(WinFormCmd)));
            });
        }

        [Fact]
        public void EventReplacesTheWindowOpenForTheSameName()
        {
            TestProgram.WhileRunning(() =>
            {
                var toolBar = BeginClassOnToolBar();
                // Opens an answer window directly on the UI thread with a different first
                // argument, so the event below must deal with a window already open under the name
                // "answer".
                toolBar.Invoke(new Action(() => toolBar.PulishQuestionAsync(4, 3, true)));
                // Held so the check below can tell the first window was disposed, not reused.
                var first = Application.OpenForms["answer"];
                TestProgram.Hub.Send("PulishQuestion", "[5,3,true]");

                // Both conditions are needed: a new visible "answer" form alone would also pass if
                // the first window were left open behind it.
                TestProgram.Until(() => first.IsDisposed && Application.OpenForms["answer"]?.Visible == true);
            });
        }

        /// <summary>
        /// These events open no window; they show up only as the named script call in the menu's
        /// action log.
        /// </summary>
        [Theory]
        [InlineData("RaiseHand", "[S]", "raiseHand()")]
        [InlineData("AskQuestion", "[]", "askQuestion()")]
        public void EventMarksTheMenu(string target, string arguments, string call)
        {
            TestProgram.WhileRunning(() =>
            {
                BeginClassOnToolBar();
                TestProgram.Hub.Send(target, arguments.Replace("S", Student));

                // The page never loads here, so the logged call text is the only sign the menu was
                // asked to run the function.
                TestProgram.Until(() => Log(ToolBarMain.singleton).Contains(call));
            });
        }

        [Fact]
        public void TingShowsTheBellForTheCourse()
        {
            TestProgram.WhileRunning(() =>
            {
                BeginClassOnToolBar();
                TestProgram.Hub.Send("Ting", "[]");

                ModalForm form = null;
                TestProgram.Until(() => (form = Application.OpenForms["ting"] as ModalForm) != null && form.Visible);
                Assert.Equal(TestProgram.Hub.Url + "ting", form.webview.Source.ToString());
                // "init(c7)" carries the course id passed to BeginClass in BeginClassOnToolBar.
                TestProgram.Until(() => Log(form).Contains("init(c7)"));
            });
        }

        [Fact]
        public void RepeatLoginStopsTheHubAndBringsBackTheLoginWindow()
        {
            TestProgram.WhileRunning(() =>
            {
                var toolBar = BeginClassOnToolBar();
                TestProgram.Hub.Send("RepeatLogin", "[]");

                Form notice = null;
                // The notice box is found by its caption, since the asserts need it shown before
                // they check the hub, the toolbar and the login window.
                TestProgram.Until(() => (notice = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "提示")) != null);
                Assert.Equal(HubConnectionState.Disconnected, GlobalConfig.hubConnection.State);
                Assert.True(toolBar.IsDisposed);
                Assert.True(LoginForm.Instance.Visible);
                // Setting DialogResult on the UI thread closes the modal box as an OK click would.
                notice.Invoke(new Action(() => notice.DialogResult = DialogResult.OK));
                // Under Mono, a login window closed inside the box's loop would leave Main's loop running.
                TestProgram.Until(() => !notice.Modal);
            });
        }

        [Fact]
        public void SubmitAnswerWhiteAddsTheAnswerToTheOpenWhiteboard()
        {
            TestProgram.WhileRunning(() =>
            {
                // Opened as the hub's "AnswerWhite" opens it: the hub's next event waits for that
                // handler, whose page never loads here.
                Handle(BeginClassOnToolBar(), "OpenWhiteboard", Students(), "opt");
                TestProgram.Until(() => Application.OpenForms["whiteBoard"] != null);
                TestProgram.Hub.Send("SubmitAnswerWhite", "[S]".Replace("S", Student));

                TestProgram.Until(() => Log((ModalForm)Application.OpenForms["whiteBoard"]).Contains("submitAnswer({\"userName\":"));
            });
        }

        [Fact]
        public void OpenMonitorShowsTheStudentsOnTheLatestWindow()
        {
            TestProgram.WhileRunning(() =>
            {
                // Opened through the handler for the same reason as the whiteboard above: the
                // hub's next event would wait behind it.
                Handle(BeginClassOnToolBar(), "LuckyDraw", Students());
                TestProgram.Until(() => Application.OpenForms["luckyDraw"] != null);
                TestProgram.Hub.Send("OpenMonitor", "[[S]]".Replace("S", Student));

                // Matches the tail of a call whose first argument is the student list, followed by
                // two true flags.
                TestProgram.Until(() => Log((ModalForm)Application.OpenForms["luckyDraw"]).Contains("}],true,true)"));
            });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpenMonitorWithNoWindowOpenIsDropped(bool drawClosed)
        {
            TestProgram.WhileRunning(() =>
            {
                var toolBar = BeginClassOnToolBar();
                if (drawClosed)
                {
                    Handle(toolBar, "LuckyDraw", Students());
                    TestProgram.Until(() => Application.OpenForms["luckyDraw"] != null);
                    // Closed on the UI thread, so the case with true tests a handler that finds
                    // the draw window gone rather than never opened.
                    toolBar.Invoke(new Action(() => Application.OpenForms["luckyDraw"].Close()));
                }

                // Wait returns true only if the handler's Task finishes within 5 s. A handler that
                // faults makes Wait throw and fails the test.
                Assert.True(Handle(toolBar, "OpenMonitor", Students()).Wait(5000));
            });
        }

        [Fact]
        public void EndChatClosesTheChatWindow()
        {
            TestProgram.WhileRunning(() =>
            {
                Handle(BeginClassOnToolBar(), "ChatAsync", Students(), "opt");
                Form chat = null;
                TestProgram.Until(() => (chat = Application.OpenForms["lianmai"]) != null && chat.Visible);
                TestProgram.Hub.Send("EndChat", "[]");

                TestProgram.Until(() => chat.IsDisposed);
            });
        }

        [Fact]
        public void ClickShowsTheMenuAboveTheToolBar()
        {
            TestProgram.WhileRunning(() =>
            {
                var toolBar = BeginClassOnToolBar();
                // Raise calls Control's protected OnClick on the UI thread, as a user click would.
                toolBar.Invoke(new Action(() => Raise(toolBar, "OnClick")));

                TestProgram.Until(() => ToolBarMain.singleton.Visible);
                TestProgram.Until(() => Log(ToolBarMain.singleton).Contains(nameof(WinFormCmd)));
                // Its bottom meets the toolbar's at the toolbar's designed height of 90.
                Assert.Equal(new Point(toolBar.Left, toolBar.Top + 90 - ToolBarMain.singleton.Height), ToolBarMain.singleton.Location);
                // Moving the toolbar leaves no menu behind.
                toolBar.Invoke(new Action(() => toolBar.Left -= 10));
                // Checked right after Invoke returns, so moving the toolbar must hide the menu
                // inside its own handler.
                Assert.False(ToolBarMain.singleton.Visible);
            });
        }

        [Fact]
        public void DoubleClickBringsBackTheClassWindowWithoutTheToolBarsHandlers()
        {
            TestProgram.WhileRunning(() =>
            {
                var toolBar = BeginClassOnToolBar();
                toolBar.Invoke(new Action(() => Raise(toolBar, "OnDoubleClick")));

                // The double-click handler disposes the toolbar before Invoke returns.
                Assert.True(toolBar.IsDisposed);
                // Reads HubConnection's private handler table: no toolbar handler may stay
                // registered on the connection once the toolbar is gone.
                Assert.Empty(TestProgram.Field<IDictionary>(GlobalConfig.hubConnection, typeof(HubConnection), "_handlers"));
                var mainForm = Application.OpenForms.OfType<MainForm>().Single();
                Assert.Equal("语文", mainForm.FormTitle);
                Assert.True(mainForm.isFromToolBar);
                TestProgram.Until(() => Log(mainForm).Contains(nameof(WinFormCmd)));
            });
        }

        [Fact]
        public void ClosingTheClassWindowBringsBackTheLoginWindow()
        {
            TestProgram.WhileRunning(() =>
            {
                // Cleared so the wait below can only pass for the connection this BeginClass
                // builds.
                GlobalConfig.hubConnection = null;
                LoginForm.Instance.Invoke(new Action(() => new WinFormCmd(LoginForm.Instance).BeginClass(7, "c7", "语文")));
                TestProgram.Until(() => GlobalConfig.hubConnection?.State == HubConnectionState.Connected);
                var mainForm = Application.OpenForms.OfType<MainForm>().Single();
                Assert.False(LoginForm.Instance.Visible);

                // btnClose is a private field of ModalForm; PerformClick runs its click handler on
                // the UI thread.
                mainForm.Invoke(new Action(() => TestProgram.Field<CCWin.SkinControl.SkinButton>(mainForm, typeof(ModalForm), "btnClose").PerformClick()));

                // Checked right after Invoke, so both the disposal and the login window's return
                // happen inside the click handler.
                Assert.True(mainForm.IsDisposed);
                Assert.True(LoginForm.Instance.Visible);
            });
        }

        [Fact]
        public void EnableBarrageStartsTheBarrageProgramAndDisableBarrageEndsIt()
        {
            // A fresh temporary folder holding Barrage/Barrage.exe; it becomes the current
            // directory below.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Barrage"));
            var barrage = Path.Combine(dir, "Barrage", "Barrage.exe");
            // A shell script that creates "started" in its working directory; chmod then makes it
            // executable.
            File.WriteAllText(barrage, "#!/bin/sh\ntouch started\n");
            Process.Start("chmod", $"+x \"{barrage}\"").WaitForExit();
            // Stands for the running barrage: a process under its name.
            var running = Path.Combine(dir, "Barrage", "Barrage");
            // A copy of sleep named Barrage, started below with 60 seconds, gives a running
            // process under that name.
            File.Copy("/bin/sleep", running);
            Process.Start("chmod", $"+x \"{running}\"").WaitForExit();
            var cwd = Environment.CurrentDirectory;
            // The current directory is process-wide, so the finally block restores it and deletes
            // the folder even when a step fails.
            Environment.CurrentDirectory = dir;
            try
            {
                TestProgram.WhileRunning(() =>
                {
                    BeginClassOnToolBar();
                    TestProgram.Hub.Send("EnableBarrage", "[]");
                    // "started" appears in dir because the script inherits the test process's
                    // working directory.
                    TestProgram.Until(() => File.Exists(Path.Combine(dir, "started")));

                    using (var other = Process.Start(running, "60"))
                    {
                        TestProgram.Hub.Send("DisableBarrage", "[]");
                        // True only if DisableBarrage ends the process well before its 60-second
                        // sleep; the using block disposes the Process object.
                        Assert.True(other.WaitForExit(10000));
                    }
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Looks up a non-public ToolBar instance method by name and returns its Task. It runs on
        /// the calling thread, not the UI thread. A name with no match makes GetMethod return null
        /// and the call throw.
        /// </summary>
        private static System.Threading.Tasks.Task Handle(ToolBar toolBar, string handler, params object[] args)
        {
            return (System.Threading.Tasks.Task)typeof(ToolBar).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolBar, args);
        }

        /// <summary>
        /// The same student as the Student JSON, typed for handlers called directly.
        /// </summary>
        private static System.Collections.Generic.List<StudentViewDto> Students()
        {
            return new System.Collections.Generic.List<StudentViewDto> { new StudentViewDto { UserName = "张三", SchoolName = "一中" } };
        }

        /// <summary>
        /// Calls a protected On* method of Control with EventArgs.Empty. Callers wrap it in Invoke
        /// so it runs on the control's thread.
        /// </summary>
        internal static void Raise(Control control, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Begins course 7 ("c7") on the login window, waits for the new hub connection, then opens
        /// the toolbar from the class window and returns the only ToolBar.
        /// </summary>
        internal static ToolBar BeginClassOnToolBar()
        {
            GlobalConfig.hubConnection = null;
            LoginForm.Instance.Invoke(new Action(() => new WinFormCmd(LoginForm.Instance).BeginClass(7, "c7", "语文")));
            TestProgram.Until(() => GlobalConfig.hubConnection?.State == HubConnectionState.Connected);
            Assert.Equal("c7", GlobalConfig.courseInfo.CourseId);

            // Single fails if a class window from an earlier step is still open.
            var mainForm = Application.OpenForms.OfType<MainForm>().Single();
            mainForm.Invoke(new Action(() => new WinFormCmd(mainForm).OpenToolBar()));
            // The toolbar takes the class window's place; the login window stays hidden.
            Assert.False(LoginForm.Instance.Visible);
            return Application.OpenForms.OfType<ToolBar>().Single();
        }

        /// <summary>
        /// Reads ModalForm's private actionLog by reflection. Each call takes a fresh snapshot, so
        /// Until sees calls logged since the last poll.
        /// </summary>
        private static string Log(ModalForm form)
        {
            return TestProgram.Field<StringBuilder>(form, typeof(ModalForm), "actionLog").ToString();
        }
    }
}
