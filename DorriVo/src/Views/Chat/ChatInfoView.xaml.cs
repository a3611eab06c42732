/*
 * Code-behind that loads its XAML and scrolls its ScrollViewer from the mouse wheel itself.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Chat
{
    /// <summary>
    /// Interaction logic for ChatInfoView.xaml
    /// </summary>
    public partial class ChatInfoView : UserControl
    {

        public ChatInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subtracts the raw wheel delta from the offset. One notch up (Delta 120) moves the
        /// content up by 120. Marking the event handled stops nested controls from scrolling as
        /// well.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
