/*
 * Code-behind of a WPF user control that only loads its XAML layout and implements IView.
 */
using System.Windows.Controls;
using NORVITRO.Core;

namespace NORVITRO.Views.LiveStreaming
{
    public partial class CreateOrEditLiveStreamingView : UserControl, IView
    {
        public CreateOrEditLiveStreamingView()
        {
            InitializeComponent();
        }
    }
}
