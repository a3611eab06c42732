using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// The meeting screen shown in the conference window: title, video layout and control bar.
    /// </summary>
    public partial class ConferenceView : UserControl, IView
    {
        public ConferenceView()
        {
            InitializeComponent();
        }
    }
}
