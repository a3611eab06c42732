using System.Windows;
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

        /// <summary>
        /// Selects the row of the room that holds the mate, which the button's own handling of the
        /// mouse keeps from happening. Click is raised before the button's command runs, so
        /// OpenMoveParticipantsPopup finds the mate in SelectedBreakoutRoom and the move leaves
        /// from that room.
        /// </summary>
        private void OnMoveClick(object sender, RoutedEventArgs e)
        {
            ((ListBoxItem)ItemsControl.ContainerFromElement(lstBreakoutRooms, (DependencyObject)sender)).IsSelected = true;
        }
    }
}
