using System.Windows.Controls;
using NORVITRO.Core;
using NORVITRO.ViewModels.JoinMeeting;

namespace NORVITRO.Views.JoinMeeting
{
    public partial class AddOrTransferCallToDeviceView : UserControl, IView
    {
        public AddOrTransferCallToDeviceView()
        {
            InitializeComponent();
            // The meeting-ended notice (a callFinish for this meeting) is listened for only while
            // this screen is shown.
            Loaded += (s, e) => (DataContext as AddOrTransferCallToDeviceViewModel)?.RegisterMessages();
            Unloaded += (s, e) => (DataContext as AddOrTransferCallToDeviceViewModel)?.UnregisterMessages();
        }
    }
}
