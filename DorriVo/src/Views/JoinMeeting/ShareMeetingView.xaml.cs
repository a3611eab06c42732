/*
 * Code-behind of a WPF user control that only loads its XAML and implements IView.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.JoinMeeting
{
    public partial class ShareMeetingView : UserControl, IView
    {
        public ShareMeetingView()
        {
            InitializeComponent();
        }
    }
}
