using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// The first window and the program's main form (closing it ends the program): the login page,
/// {HostUrlPrefix}login. It hides while a class runs (WinFormCmd.BeginClass) and comes back when
/// the account signs in elsewhere or the class window is closed.
/// </summary>
public class LoginForm : Form
{
    private static LoginForm instance;

    private readonly WebView2 webview = new WebView2();

    public static LoginForm Instance
    {
        get
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new LoginForm();
            }
            return instance;
        }
    }

    private LoginForm()
    {
        Text = "海豚课堂教师端";
        ClientSize = new Size(1000, 650);
        StartPosition = FormStartPosition.CenterScreen;
        webview.Dock = DockStyle.Fill;
        Controls.Add(webview);
        webview.NavigationCompleted += async (a, b) =>
        {
            // As ModalForm.AddHostObjectAsync: the object first, then the page's regWinform(),
            // which uses it.
            webview.CoreWebView2.AddHostObjectToScript("winform", new WinFormCmd(this));
            await webview.ExecuteScriptAsync("regWinform()");
        };
        webview.Source = new Uri($"{GlobalConfig.HostUrlPrefix}login");
    }

    /// <summary>
    /// The hub's "RepeatLogin": the account has signed in elsewhere. Brings the login window back
    /// and says so once the calling handler has closed the class windows.
    /// </summary>
    public void ErrorLogin()
    {
        Show();
        Activate();
        BeginInvoke(new Action(() => MessageBox.Show(this, "账号已在其他地方登录，请重新登录。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
    }
}
