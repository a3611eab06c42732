/*
 * Code-behind for the meeting options selection view; it only builds the XAML-defined content and
 * marks the control as an IView.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.Webinar
{
    /// <summary>
    /// Interaction logic for MeetingOptionsSelectionView.xaml
    /// </summary>
    public partial class MeetingOptionsSelectionView : UserControl, IView
    {
        public MeetingOptionsSelectionView()
        {
            InitializeComponent();
        }
    }
}
