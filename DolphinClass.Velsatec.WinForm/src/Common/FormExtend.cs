using System.Drawing;
using System.Windows.Forms;

namespace DolphinClass.Velsatec.WinForm.Common;

public static class FormExtend
{
    /// <summary>
    /// Centres the form in the working area of the screen it is on.
    /// </summary>
    public static void FormCenter(this Form form)
    {
        Rectangle area = Screen.FromControl(form).WorkingArea;
        form.Location = new Point(area.X + (area.Width - form.Width) / 2, area.Y + (area.Height - form.Height) / 2);
    }
}
