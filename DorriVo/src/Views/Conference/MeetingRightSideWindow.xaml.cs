using MahApps.Metro.Controls;
using DorriVo.Entities.Enums;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// The side window beside the meeting window that holds one panel at a time (participants,
    /// chat, settings, host controls, more options, layout or background).
    /// </summary>
    public partial class MeetingRightSideWindow : MetroWindow
    {
        public MeetingRightSideWindow()
        {
            InitializeComponent();
            // The panels are kept and shown again in the next side window, so a closed one lets go of its panel.
            Closed += (sender, e) => Content = null;
        }

        public ulong WindowID { get; internal set; }

        public BottomPanleViews OpenedView { get; set; }
    }
}
