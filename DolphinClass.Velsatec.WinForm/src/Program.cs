/*
 * Starts the desktop client as a single instance: a named mutex decides whether this process runs
 * the app or offers to kill the copy already running. The first instance deletes a leftover
 * WebView2 data folder and hands off to the updater when a newer version exists. Otherwise it
 * loads remote configuration synchronously before any form opens and registers global exception
 * handlers that send the exception message to a chat-bot notifier. The login form then runs the
 * message loop.
 */
using AgileConfig.Client;
using DolphinClass.Velsatec.WinForm.Common;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Landadex.Tools.Helper;

namespace DolphinClass.Velsatec.WinForm;

internal static class Program
{
    /// <summary>
    /// Created with initiallyOwned true, so the process that creates the mutex already owns it and
    /// its own WaitOne succeeds; a later process finds it existing but owned elsewhere, and the
    /// zero-timeout wait fails at once.
    /// </summary>
    private static Mutex mutex = new Mutex(true, "velsatec.win");

    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        // 检查应用程序的另一实例是否已创建首个实例。
        if (mutex.WaitOne(TimeSpan.Zero, true))
        {
            // Any failure here, such as the folder not existing, is swallowed so that startup
            // continues.
            try
            {

                Directory.Delete("海豚课堂教师端.exe.WebView2", true);
            }
            catch
            {
            }
            //是否有新版本
            if (Update.IsNewVersion())
            {
                Process.Start(@"update\update.exe");
                // Returns before any form or configuration is set up, leaving the updater to run
                // on its own.
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var env = "TEST";
            WeChatBotNoticeHelper.Initialization("YOUR_WECHAT_BOT_KEY");
            GlobalConfig.webConfig = new ConfigClient("YOUR_APP_ID",string.Empty, "http://config.example:15000,http://config.example:15001", env);
            // Blocks until the client is connected, so the HostUrlPrefix read on the next line is
            // available; forms built later compose their page URLs from it.
            GlobalConfig.webConfig.ConnectAsync().Wait();
            GlobalConfig.HostUrlPrefix = GlobalConfig.webConfig["HostUrlPrefix"].ToString();
            //注册全局异常捕获UI模式异常及非UI模式进程异常
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // A sleep or resume ends the process at once.
            SystemEvents.PowerModeChanged += (a, b) =>
            {
                if (b.Mode == PowerModes.Suspend || b.Mode == PowerModes.Resume)
                {
                    Environment.Exit(0);
                }
            };
            Application.Run(LoginForm.Instance);
            
            // Reached only after the login form's message loop ends.
            mutex.ReleaseMutex();
        }
        else
        {
            if (MessageBox.Show("程序正在运行中，是否立即停止？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                int currentId = Process.GetCurrentProcess().Id;
                // Kills the first other process with that name and skips the current one; if none
                // is found, nothing happens.
                Process.GetProcessesByName("海豚课堂教师端").FirstOrDefault(p => p.Id != currentId)?.Kill();
            }
        }
    }

    private static async void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Exception exception = (Exception)e.ExceptionObject;
        // Only the exception's Message is sent, with no stack trace.
        await WeChatBotNoticeHelper.SendTextMessageAsync("【互动课堂教师希沃端程序】\r\n线程异常捕获：" + exception.Message);
    }

    private static async void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
        await WeChatBotNoticeHelper.SendTextMessageAsync("【互动课堂教师希沃端程序】\r\nUI异常捕获：" + e.Exception.Message);
    }
}
