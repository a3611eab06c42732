using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for NotificationPopupView.xaml
    /// </summary>
    public partial class NotificationPopupView : UserControl
    {
        public NotificationPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// XAML reader are scrolling inside the grid so this scroll inside grid not bubble to parent scroll. so this event to scroll inside grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Delta is +120 per upward notch, so one notch moves the offset back 120 units.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
