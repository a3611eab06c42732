using System;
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
        private const string Student = "{\"userName\":\"张三\",\"schoolName\":\"一中\"}";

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
                TestProgram.Until(() => (form = Application.OpenForms[window] as WebForm) != null && form.Visible);
                Assert.Equal(TestProgram.Hub.Url + page, form.webview.Source.ToString());
                // The page gets the host object before its function is called.
                TestProgram.Until(() => Log(form).Contains(nameof(WinFormCmd)));
            });
        }

        [Theory]
        [InlineData("RaiseHand", "[S]", "raiseHand()")]
        [InlineData("AskQuestion", "[]", "askQuestion()")]
        public void EventMarksTheMenu(string target, string arguments, string call)
        {
            TestProgram.WhileRunning(() =>
            {
                BeginClassOnToolBar();
                TestProgram.Hub.Send(target, arguments.Replace("S", Student));

                TestProgram.Until(() => Log(ToolBarMain.singleton).Contains(call));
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
                TestProgram.Until(() => (notice = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "提示")) != null);
                Assert.Equal(HubConnectionState.Disconnected, GlobalConfig.hubConnection.State);
                Assert.True(toolBar.IsDisposed);
                Assert.True(LoginForm.Instance.Visible);
                notice.Invoke(new Action(() => notice.DialogResult = DialogResult.OK));
                // Under Mono, a login window closed inside the box's loop would leave Main's loop running.
                TestProgram.Until(() => !notice.Modal);
            });
        }

        private static ToolBar BeginClassOnToolBar()
        {
            GlobalConfig.hubConnection = null;
            LoginForm.Instance.Invoke(new Action(() => new WinFormCmd(LoginForm.Instance).BeginClass(7, "c7", "语文")));
            TestProgram.Until(() => GlobalConfig.hubConnection?.State == HubConnectionState.Connected);
            Assert.Equal("c7", GlobalConfig.courseInfo.CourseId);

            var mainForm = Application.OpenForms.OfType<MainForm>().Single();
            mainForm.Invoke(new Action(() => new WinFormCmd(mainForm).OpenToolBar()));
            return Application.OpenForms.OfType<ToolBar>().Single();
        }

        private static string Log(ModalForm form)
        {
            return TestProgram.Field<StringBuilder>(form, typeof(ModalForm), "actionLog").ToString();
        }
    }
}
