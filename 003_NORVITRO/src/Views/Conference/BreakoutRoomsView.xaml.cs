using System.Windows.Controls;
using System.Windows.Input;
using NORVITRO.ViewModels;
using ScrollViewer = System.Windows.Controls.ScrollViewer;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for BreakoutRoomsView.xaml
    /// </summary>
    public partial class BreakoutRoomsView : UIBaseControl
    {
        public BreakoutRoomsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls by the raw wheel delta, usually 120 per notch, and marks the event handled.
        /// While the add-participants popup is open, the wheel event is left unhandled here.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (ScrollViewer)sender;
           if (!(scv.DataContext as ConferenceViewModel).IsAddParticipantsPopupOpen)
            {
                scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
    }
}
