/*
 * Code-behind for a user control whose constructor only loads its XAML content through
 * InitializeComponent and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for AddParticipantsToBreakoutRoomView.xaml
    /// </summary>
    public partial class AddParticipantsToBreakoutRoomView : UserControl
    {
        public AddParticipantsToBreakoutRoomView()
        {
            InitializeComponent();
        }
    }
}
