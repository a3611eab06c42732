// Stand-in for CSkin (not served by any registry): the skinned borderless form. Its skin image is
// drawn as the form's background.
using System.Drawing;
using System.Windows.Forms;

namespace CCWin
{
    public class SkinMain : Form
    {
        public SkinMain()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackgroundImageLayout = ImageLayout.Stretch;
        }

        public Image SkinBack
        {
            get { return BackgroundImage; }
            set { BackgroundImage = value; }
        }

        public bool SkinShowInTaskbar
        {
            get { return ShowInTaskbar; }
            set { ShowInTaskbar = value; }
        }
    }
}
