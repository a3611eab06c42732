/*
 * Tests for the pop-up page window's title-bar buttons, title dragging, F12 log and page close.
 * Most tests run through OnShownForm, which creates and shows a ModalForm on the login window's UI
 * thread and runs the body there. The title-bar controls are fetched by their private field names
 * on ModalForm. Protected handlers such as OnClick, OnMouseDown and OnKeyDown are called through
 * reflection to stand in for real input.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CCWin.SkinControl;
using DolphinClass.Velsatec.WinForm.Entity;
using Xunit;

namespace DolphinClass.Velsatec.WinForm.Tests
{
    /// <summary>
    /// The title bar of every pop-up page window, and the page's own close.
    /// </summary>
    public class ModalFormTests
    {
        [Fact]
        public void SizeButtonEnlargesTheWindowAndTheNextClickRestoresIt()
        {
            OnShownForm(form =>
            {
                var button = TestProgram.Field<SkinButton>(form, typeof(ModalForm), "btnSize");
                Assert.True(button.Enabled);
                var size = form.Size;
                button.PerformClick();
                // The first click sets a fixed 1920 by 1080 size; the second restores the size
                // saved before it.
                Assert.Equal(new Size(1920, 1080), form.Size);
                button.PerformClick();
                Assert.Equal(size, form.Size);
            });
        }

        [Fact]
        public void TopButtonKeepsTheWindowOnTopUntilClickedAgain()
        {
            OnShownForm(form =>
            {
                var button = TestProgram.Field<PictureBox>(form, typeof(ModalForm), "btnTop");
                // PictureBox has no PerformClick, so its protected OnClick is raised instead.
                ToolBarTests.Raise(button, "OnClick");
                Assert.True(form.TopMost);
                ToolBarTests.Raise(button, "OnClick");
                Assert.False(form.TopMost);
            });
        }

        [Fact]
        public void CloseButtonClosesTheWindow()
        {
            OnShownForm(form =>
            {
                TestProgram.Field<SkinButton>(form, typeof(ModalForm), "btnClose").PerformClick();
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void DraggingTheTitleMovesTheWindow()
        {
            OnShownForm(form =>
            {
                var title = TestProgram.Field<Label>(form, typeof(ModalForm), "lblTitle");
                form.Location = new Point(100, 100);
                Mouse(title, "OnMouseDown", 20, 10);
                Mouse(title, "OnMouseMove", 25, 12);
                Mouse(title, "OnMouseUp", 25, 12);
                // The mouse goes down at (20, 10) and moves to (25, 12), an offset of (5, 2), so
                // the window moves from (100, 100) to (105, 102).
                Assert.Equal(new Point(105, 102), form.Location);
            });
        }

        [Fact]
        public void F12ShowsTheActionLog()
        {
            TestProgram.WhileRunning(() =>
            {
                ModalForm form = null;
                LoginForm.Instance.Invoke(new Action(() =>
                {
                    form = new ModalForm();
                    form.Show();
                    form.ExecuteJSAsync("init()");
                    // Queued with BeginInvoke so the key is handled after this Invoke returns; if
                    // F12 opens the log as a modal box, raising it inside the Invoke would keep
                    // the test thread waiting and it could never look for the box.
                    LoginForm.Instance.BeginInvoke(new Action(() => typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(Keys.F12) })));
                }));
                Form box = null;
                TestProgram.Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "执行日志")) != null);
                // Setting DialogResult closes the modal box; the next line waits until it is no
                // longer modal.
                box.Invoke(new Action(() => box.DialogResult = DialogResult.OK));
                TestProgram.Until(() => !box.Modal);
            });
        }

        [Fact]
        public void PageCloseHidesTheToolBarMenuButClosesAnyOtherWindow()
        {
            OnShownForm(form =>
            {
                ToolBarMain.singleton.Show();
                // Closing the toolbar's page only hides it and keeps the singleton alive, while
                // closing any other window disposes it.
                new WinFormCmd(ToolBarMain.singleton).Close();
                Assert.False(ToolBarMain.singleton.Visible);
                Assert.False(ToolBarMain.singleton.IsDisposed);
                new WinFormCmd(form).Close();
                Assert.True(form.IsDisposed);
            });
        }

        private static void OnShownForm(Action<ModalForm> body)
        {
            // Invoke runs the body synchronously on the UI thread that owns the login window and
            // rethrows its exceptions here, so failed assertions fail the test.
            TestProgram.WhileRunning(() => LoginForm.Instance.Invoke(new Action(() =>
            {
                var form = new ModalForm();
                form.Show();
                body(form);
            })));
        }

        private static void Mouse(Control control, string method, int x, int y)
        {
            // Left button, one click, at (x, y) in the control's coordinates, with no wheel delta.
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }
    }
}
