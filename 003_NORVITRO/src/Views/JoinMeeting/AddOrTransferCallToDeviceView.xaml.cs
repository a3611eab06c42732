using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.JoinMeeting
{
    public partial class AddOrTransferCallToDeviceView : UserControl, IView
    {
        public AddOrTransferCallToDeviceView()
        {
            InitializeComponent();
        }
    }
}
