/*
 * Resolves RewardedVoucherViewModel from SimpleIoc as the view's DataContext. When the copy button
 * is clicked and it already has a tooltip, that tooltip's text is replaced with the "copied"
 * resource and shown in a new ToolTip for three seconds.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.DashBoard
{
    public partial class RewardedVoucherView : NORVITRO.Core.IView
    {
        public RewardedVoucherView()
        {
            InitializeComponent();
            DataContext = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ViewModels.DashBoard.RewardedVoucherViewModel>();
        }

        private async void CopyCoupon_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                if (button.ToolTip != null)
                {
                    // The button keeps this new text after the popup closes, and the new ToolTip
                    // reuses it as its content.
                    button.ToolTip = DorriVo.Common.Properties.Resources.strCopied;

                    // Create a new ToolTip
                    ToolTip toolTip = new ToolTip
                    {
                        PlacementTarget = button,
                        Content = button.ToolTip,
                        StaysOpen = false,
                        IsOpen = true
                    };
                    // Awaiting frees the UI thread during the wait. Nothing awaits this async void
                    // handler, so each click opens and closes its own popup.
                    await Task.Delay(3000);
                    toolTip.IsOpen = false;
                }
            }
        }
    }
}
