// Stand-in for CSkin (not served by any registry): the image button. With DrawType Img it shows
// NormlBack, MouseBack while the pointer is over it and DownBack while pressed.
using System;
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinClass
{
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused
    }

    public enum DrawStyle
    {
        None,
        Img,
        Draw
    }
}

namespace CCWin.SkinControl
{
    public class SkinButton : Button
    {
        private ControlState controlState;

        private Image normlBack;

        public SkinButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            BackgroundImageLayout = ImageLayout.Stretch;
        }

        public DrawStyle DrawType { get; set; }

        public Image MouseBack { get; set; }

        public Image DownBack { get; set; }

        public Image NormlBack
        {
            get { return normlBack; }
            set
            {
                normlBack = value;
                ShowState();
            }
        }

        public ControlState ControlState
        {
            get { return controlState; }
            set
            {
                controlState = value;
                ShowState();
            }
        }

        private void ShowState()
        {
            if (DrawType != DrawStyle.Img)
            {
                return;
            }
            switch (controlState)
            {
                case ControlState.Hover:
                    BackgroundImage = MouseBack ?? normlBack;
                    break;
                case ControlState.Pressed:
                    BackgroundImage = DownBack ?? normlBack;
                    break;
                default:
                    BackgroundImage = normlBack;
                    break;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            ControlState = ControlState.Hover;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ControlState = ControlState.Normal;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ControlState = ControlState.Pressed;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            ControlState = ClientRectangle.Contains(e.Location) ? ControlState.Hover : ControlState.Normal;
        }
    }
}
