/*
 * Shows a web page in a borderless window with its own title bar, which drags the window and
 * carries buttons to pin it on top, minimise, close and switch between the current size and a
 * preset larger size. Script calls and host-object injection both go through WebViewHandle, which
 * runs the action on the UI thread once the WebView2 core exists. The size button starts disabled
 * and becomes usable in the Load handler, which also starts blocking the page's context menu.
 */
using CCWin;
using CCWin.SkinClass;
using CCWin.SkinControl;
using DolphinClass.Velsatec.WinForm.Common;
using DolphinClass.Velsatec.WinForm.Entity;
using DolphinClass.Velsatec.WinForm.Properties;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm;

/// <summary>
/// Borderless pop-up that hosts a WebView2 page. Calls into the page wait until its core exists,
/// and each call is recorded in an action log.
/// </summary>
public class ModalForm : Form
{
    /// <summary>
    /// Set by the enlarging click and read back by the restoring click, so it only means something
    /// while isChangeSize is true.
    /// </summary>
    private Size startSize;

    /// <summary>
    /// The target of the size toggle. FormMaxSize can replace it, and the code does not clamp it to
    /// the screen.
    /// </summary>
    private Size _maxSize = new Size(1920, 1080);

    /// <summary>
    /// Shown by pressing F12. It is never cleared, so it grows for the life of the window.
    /// </summary>
    private StringBuilder actionLog = new StringBuilder();

    public WebView2 webview;

    private bool isDragging;

    /// <summary>
    /// True while the window is enlarged to _maxSize. This is separate from the IsChangeSize
    /// property, which only enables the size button.
    /// </summary>
    private bool isChangeSize;

    private Point lastLocation;

    private IContainer components;

    private Panel panel1;

    private Label lblTitle;

    private SkinButton btnClose;

    private SkinButton btnSize;

    private SkinButton btnMin;

    private Panel panel2;

    private PictureBox btnTop;

    public string FormTitle
    {
        get
        {
            return this.lblTitle.Text;
        }
        set
        {
            // Keeps the form's own Text in step with the visible label.
            this.lblTitle.Text = value;
            Text = value;
        }
    }

    public Size FormMaxSize
    {
        get
        {
            return this._maxSize;
        }
        set
        {
            this._maxSize = value;
        }
    }

    public bool IsChangeSize
    {
        get
        {
            return this.btnSize.Enabled;
        }
        set
        {
            // The image changes with the enabled state, so a disabled button also looks disabled.
            this.btnSize.Enabled = value;
            if (value)
            {
                this.btnSize.NormlBack = Resources.size;
            }
            else
            {
                this.btnSize.NormlBack = Resources.size_no;
            }
        }
    }

    public string optId = string.Empty;

    public ModalForm()
    {
        InitializeComponent();
        // Lets the form's KeyDown see F12 before the focused child control handles it.
        KeyPreview = true;
        KeyDown += delegate (object a, KeyEventArgs key)
        {
            if (key.KeyCode == Keys.F12)
            {
                MessageBox.Show(actionLog.ToString(), "执行日志");
            }
        };
        // The title label sits across the middle of the bar, so it needs the same drag handlers or
        // presses on it would not move the window.
        panel1.MouseDown += Panel1_MouseDown;
        panel1.MouseMove += Panel1_MouseMove;
        panel1.MouseUp += Panel1_MouseUp;
        lblTitle.MouseDown += Panel1_MouseDown;
        lblTitle.MouseMove += Panel1_MouseMove;
        lblTitle.MouseUp += Panel1_MouseUp;
        // Created after InitializeComponent and added to panel2, so it fills the area below the
        // 50-pixel title bar.
        this.webview = new WebView2();
        this.webview.DefaultBackgroundColor = ColorTranslator.FromHtml("#363636");
        this.webview.Dock = DockStyle.Fill;
        this.panel2.Controls.Add(this.webview);
        // Not awaited. The context menu is blocked once the core is ready, and the size button
        // becomes usable only after load.
        base.Load += delegate
        {
            DisableWebViewMenuAsync();
            IsChangeSize = true;
        };
    }

    private void Panel1_MouseDown(object sender, MouseEventArgs e)
    {
        this.isDragging = true;
        // Offset of the press within the pressed control; MouseMove reports in that same control's
        // coordinates. Example: form at (100,100), pressed at (20,10), pointer now at (25,12)
        // gives (105,102).
        this.lastLocation = e.Location;
    }

    private void Panel1_MouseMove(object sender, MouseEventArgs e)
    {
        if (this.isDragging)
        {
            Location = new Point(base.Location.X - this.lastLocation.X + e.X, base.Location.Y - this.lastLocation.Y + e.Y);
            // Repaints at once while dragging instead of waiting for the next paint message.
            Update();
        }
    }

    private void Panel1_MouseUp(object sender, MouseEventArgs e)
    {
        this.isDragging = false;
    }

    private void btnMin_Click(object sender, EventArgs e)
    {
        WindowState = FormWindowState.Minimized;
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    private async Task WebViewHandle(Action action)
    {
        // Invoke blocks the calling thread until the action has run on the UI thread.
        if (webview.CoreWebView2 != null)
        {
            if (this.InvokeRequired)
            {
                Invoke(action);
                return;
            }
            action();
            return;
        }
        // Polls every 500 ms with no timeout, then waits one more second before retrying. The
        // returned task stays pending until the core is created.
        while (webview.CoreWebView2 == null)
        {
            await Task.Delay(500);
        }
        // The recursive call finds the core set and takes the first branch, which handles thread
        // switching. It therefore recurses only once.
        await Task.Delay(1000);
        await WebViewHandle(action);
    }

    public async Task ExecuteJSAsync(string js)
    {
        actionLog.AppendLineEndTime("=====开始执行js方法=====");
        actionLog.AppendLineEndTime(js);
        // The await covers only the wait for the core.
        await WebViewHandle(delegate
        {
            // Not awaited, so the closing log entry marks when the script was sent, not when it
            // finished.
            webview.ExecuteScriptAsync(js);
        });
        actionLog.AppendLineEndTime("=====完成执行js方法=====");
    }

    public async Task AddHostObjectAsync<T>(string name, T rwaObject) where T : WinFormCmd
    {
        actionLog.AppendLineEndTime("=====开始执行注入C#类到浏览器=====");
        // Only the type name is logged, not the name the page sees.
        actionLog.AppendLineEndTime(rwaObject.GetType().Name);
        await WebViewHandle(delegate
        {
            // Must come before regWinform(), which the page defines and which uses the injected
            // object.
            webview.CoreWebView2.AddHostObjectToScript(name, rwaObject);
        });
        actionLog.AppendLineEndTime("=====完成执行注入C#类到浏览器=====");
        await ExecuteJSAsync("regWinform()");
    }

    /// <summary>
    /// 关闭菜单，否则会响应随机按键，导致关闭应用
    /// </summary>
    /// <returns></returns>
    public async Task DisableWebViewMenuAsync()
    {
        await WebViewHandle(delegate
        {
            // Each call adds another handler, because nothing removes earlier ones.
            webview.CoreWebView2.ContextMenuRequested += delegate (object s, CoreWebView2ContextMenuRequestedEventArgs e2)
            {
                e2.Handled = true;
            };
        });
    }

    private void btnSize_Click(object sender, EventArgs e)
    {
        // Example: at 699×450 the first click stores 699×450 and sets 1920×1080. The next click
        // restores 699×450.
        if (!this.isChangeSize)
        {
            // Remember the current size so the next click can restore it. The window is re-centred
            // after either change.
            this.startSize = Size;
            Size = this._maxSize;
            this.btnSize.NormlBack = Resources.size_c;
        }
        else
        {
            Size = this.startSize;
            this.btnSize.NormlBack = Resources.size;
        }
        this.isChangeSize = !this.isChangeSize;
        FormExtend.FormCenter(this);
    }

    private void btnTop_Click(object sender, EventArgs e)
    {
        // The pin image is chosen from the new TopMost value, so the picture always matches the
        // state.
        TopMost = !TopMost;
        if (TopMost)
        {
            btnTop.Image = Resources.top_select;
        }
        else
        {
            btnTop.Image = Resources.top_default;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The WebView2 is not in components. It is a child of panel2 and is disposed with the
        // control tree in base.Dispose.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a 699×450 form with a 50-pixel title bar docked at the top. The pin sits on its left,
    /// and minimise, size and close are docked right. panel2 is anchored on all sides and holds the
    /// page.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ModalForm));
        this.panel1 = new Panel();
        this.btnTop = new PictureBox();
        this.btnMin = new SkinButton();
        this.btnSize = new SkinButton();
        this.btnClose = new SkinButton();
        this.lblTitle = new Label();
        this.panel2 = new Panel();
        this.panel1.SuspendLayout();
        ((ISupportInitialize)this.btnTop).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.BackColor = Color.FromArgb(48, 48, 48);
        this.panel1.Controls.Add(this.btnTop);
        this.panel1.Controls.Add(this.btnMin);
        this.panel1.Controls.Add(this.btnSize);
        this.panel1.Controls.Add(this.btnClose);
        this.panel1.Controls.Add(this.lblTitle);
        this.panel1.Dock = DockStyle.Top;
        this.panel1.Location = new Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new Size(699, 50);
        this.panel1.TabIndex = 0;
        // 
        // btnTop
        // 
        this.btnTop.Dock = DockStyle.Left;
        this.btnTop.Image = Resources.top_default;
        this.btnTop.Location = new Point(0, 0);
        this.btnTop.Name = "btnTop";
        this.btnTop.Size = new Size(50, 50);
        this.btnTop.TabIndex = 2;
        this.btnTop.TabStop = false;
        this.btnTop.Click += new EventHandler(this.btnTop_Click);
        // 
        // btnMin
        // 
        this.btnMin.BackColor = Color.Transparent;
        this.btnMin.ControlState = ControlState.Normal;
        this.btnMin.Cursor = Cursors.Hand;
        this.btnMin.Dock = DockStyle.Right;
        this.btnMin.DownBack = Resources.btnMin_c;
        this.btnMin.DrawType = DrawStyle.Img;
        this.btnMin.Location = new Point(549, 0);
        this.btnMin.MouseBack = Resources.btnMin_c;
        this.btnMin.Name = "btnMin";
        this.btnMin.NormlBack = Resources.btnMin;
        this.btnMin.Size = new Size(50, 50);
        this.btnMin.TabIndex = 1;
        this.btnMin.UseVisualStyleBackColor = false;
        this.btnMin.Click += new EventHandler(this.btnMin_Click);
        // 
        // btnSize
        // 
        this.btnSize.BackColor = Color.Transparent;
        this.btnSize.ControlState = ControlState.Normal;
        this.btnSize.Cursor = Cursors.Hand;
        this.btnSize.Dock = DockStyle.Right;
        this.btnSize.DownBack = Resources.size_c;
        this.btnSize.DrawType = DrawStyle.Img;
        this.btnSize.Enabled = false;
        this.btnSize.Location = new Point(599, 0);
        this.btnSize.MouseBack = Resources.size_c;
        this.btnSize.Name = "btnSize";
        this.btnSize.NormlBack = Resources.size_no;
        this.btnSize.Size = new Size(50, 50);
        this.btnSize.TabIndex = 1;
        this.btnSize.UseVisualStyleBackColor = false;
        this.btnSize.Click += new EventHandler(this.btnSize_Click);
        // 
        // btnClose
        // 
        this.btnClose.BackColor = Color.Transparent;
        this.btnClose.ControlState = ControlState.Normal;
        this.btnClose.Cursor = Cursors.Hand;
        this.btnClose.Dock = DockStyle.Right;
        this.btnClose.DownBack = Resources.btnClose_c;
        this.btnClose.DrawType = DrawStyle.Img;
        this.btnClose.Location = new Point(649, 0);
        this.btnClose.MouseBack = Resources.btnClose_c;
        this.btnClose.Name = "btnClose";
        this.btnClose.NormlBack = Resources.btnClose;
        this.btnClose.Size = new Size(50, 50);
        this.btnClose.TabIndex = 1;
        this.btnClose.UseVisualStyleBackColor = false;
        this.btnClose.Click += new EventHandler(this.btnClose_Click);
        // 
        // lblTitle
        // 
        this.lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.lblTitle.Font = new Font("微软雅黑", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
        this.lblTitle.ForeColor = Color.LightGray;
        this.lblTitle.Location = new Point(181, 14);
        this.lblTitle.Name = "lblTitle";
        this.lblTitle.Size = new Size(336, 23);
        this.lblTitle.TabIndex = 0;
        this.lblTitle.Text = "标题名称";
        this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
        // 
        // panel2
        // 
        this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.panel2.Location = new Point(0, 50);
        this.panel2.Name = "panel2";
        this.panel2.Size = new Size(699, 400);
        this.panel2.TabIndex = 1;
        // 
        // ModalForm
        // 
        this.AutoScaleDimensions = new SizeF(6F, 12F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(699, 450);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel1);
        this.FormBorderStyle = FormBorderStyle.None;
        this.Icon = (Icon)resources.GetObject("$this.Icon");
        this.Name = "ModalForm";
        this.Text = "ModalForm";
        this.panel1.ResumeLayout(false);
        ((ISupportInitialize)this.btnTop).EndInit();
        this.ResumeLayout(false);
    }
}
