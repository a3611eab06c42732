/*
 * Checks four start-up paths of the program: a normal first start, handing over to a newer
 * published version's updater, a second instance stopping the first, and reporting a UI-thread
 * exception to the chat bot. Tests that need files make a fresh temporary directory the current
 * directory and restore the old one in finally. Local HttpListeners stand in for the version
 * server and the bot's webhook and check what the program asks of them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using DolphinClass.Velsatec.WinForm.Common;
using Landadex.Tools.Helper;
using Xunit;

namespace DolphinClass.Velsatec.WinForm.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstInstanceReadsItsConfigurationThroughConfigClientAndOpensTheLoginWindow()
        {
            var dir = TempDir();
            // Created before the start; the assertions below expect the run to have deleted it.
            Directory.CreateDirectory(Path.Combine(dir, "海豚课堂教师端.exe.WebView2"));
            var cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                TestProgram.WhileRunning(() =>
                {
                    Assert.True(LoginForm.Instance.Visible);
                    Assert.Equal(TestProgram.Hub.Url, GlobalConfig.HostUrlPrefix);
                    Assert.False(Directory.Exists(Path.Combine(dir, "海豚课堂教师端.exe.WebView2")));
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void NewerPublishedVersionHandsOverToTheUpdaterWithoutAWindow()
        {
            var dir = TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "update"));
            var updater = Path.Combine(dir, "update", "update.exe");
            // The updater is a shell script that creates a file named updated in the working
            // directory, so the file appearing shows the program launched it; chmod makes the
            // script executable.
            File.WriteAllText(updater, "#!/bin/sh\ntouch updated\n");
            Process.Start("chmod", $"+x \"{updater}\"").WaitForExit();
            var cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                using (var listener = new HttpListener())
                {
                    // The program's version check is expected at this fixed address, and the first
                    // request must be for /version.txt.
                    listener.Prefixes.Add("http://127.0.0.1:47613/");
                    listener.Start();
                    var main = TestProgram.RunMain();
                    var context = listener.GetContext();
                    Assert.Equal("/version.txt", context.Request.Url.AbsolutePath);
                    // A published version far above the program's own, so the program has to hand
                    // over to the updater.
                    var version = Encoding.UTF8.GetBytes("99.0.0.0\n");
                    context.Response.OutputStream.Write(version, 0, version.Length);
                    context.Response.Close();

                    // Main must return within 10 seconds, and no visible window may be left
                    // behind.
                    Assert.True(main.Wait(10000));
                    TestProgram.Until(() => File.Exists(Path.Combine(dir, "updated")));
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Visible);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void SecondInstanceAsksAndStopsTheRunningOne()
        {
            // Stands for the running program: a process under the program's name. The first
            // instance's mutex is held by the test's UI thread.
            var running = Path.Combine(TempDir(), "海豚课堂教师端");
            // A copy of sleep under the program's name lives for 60 seconds unless stopped, so its
            // exit within 10 seconds shows the second instance ended it.
            File.Copy("/bin/sleep", running);
            Process.Start("chmod", $"+x \"{running}\"").WaitForExit();
            using (var other = Process.Start(running, "60"))
            {
                // The second instance runs the program's entry point on its own STA thread, which
                // Windows Forms needs, while this thread finds and answers its question box.
                var second = new Thread(() => TestProgram.Program.EntryPoint.Invoke(null, null));
                second.SetApartmentState(ApartmentState.STA);
                second.Start();
                Form question = null;
                // The box is found by its title; answering Yes agrees to stop the running
                // instance.
                TestProgram.Until(() => (question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "提示")) != null);
                question.Invoke(new Action(() => question.DialogResult = DialogResult.Yes));

                Assert.True(second.Join(10000));
                Assert.True(other.WaitForExit(10000));
                // After stopping the other process, the second instance exits without opening a
                // login window.
                Assert.Empty(Application.OpenForms.OfType<LoginForm>());
            }
        }

        [Fact]
        public void ReportsAnExceptionOnTheUiThreadToTheChatBot()
        {
            var port = TestProgram.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                TestProgram.WhileRunning(() =>
                {
                    // The bot's host is outside: its client is pointed at the listener here.
                    typeof(WeChatBotNoticeHelper).GetField("httpClient", BindingFlags.NonPublic | BindingFlags.Static)
                        .SetValue(null, new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/send?key=k") });
                    var thrown = false;
                    LoginForm.Instance.Invoke(new Action(() =>
                    {
                        // The handler throws only on the first paint, so later repaints run
                        // normally; Invalidate forces a paint, so the exception arises on the UI
                        // thread.
                        LoginForm.Instance.Paint += (a, b) =>
                        {
                            if (!thrown)
                            {
                                thrown = true;
                                throw new InvalidOperationException("课堂出错");
                            }
                        };
                        LoginForm.Instance.Invalidate();
                    }));

                    string content;
                    do
                    {
                        // Earlier reports (such as the missing WebView2 runtime's) may come first.
                        var context = listener.GetContext();
                        // The report body is JSON; the message text is read from text.content.
                        using (var reader = new StreamReader(context.Request.InputStream))
                            content = JsonDocument.Parse(reader.ReadToEnd()).RootElement.GetProperty("text").GetProperty("content").GetString();
                        // The key query parameter from the client's BaseAddress has to reach the
                        // bot unchanged.
                        Assert.Equal("k", context.Request.QueryString["key"]);
                        context.Response.Close();
                    }
                    while (!content.Contains("课堂出错"));
                    // The report is a fixed title line, CRLF, then the UI exception prefix
                    // followed by the exception's message.
                    Assert.Equal("【互动课堂教师希沃端程序】\r\nUI异常捕获：课堂出错", content);
                });
            }
        }

        private static string TempDir()
        {
            // A GUID in N format, 32 hex digits with no hyphens, gives each test a directory of
            // its own.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
