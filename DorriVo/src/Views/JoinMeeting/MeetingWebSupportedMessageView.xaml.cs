/*
 * Code-behind of a WPF user control that only loads its XAML layout and implements IView.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.JoinMeeting
{
    public partial class MeetingWebSupportedMessageView : UserControl, IView
    {
        public MeetingWebSupportedMessageView()
        {
            InitializeComponent();
        }
    }
}
