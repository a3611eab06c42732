/*
 * Code-behind with no logic beyond loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for MoveParticipantsToBreakoutRoom.xaml
    /// </summary>
    public partial class MoveParticipantsToBreakoutRoom : UserControl
    {
        public MoveParticipantsToBreakoutRoom()
        {
            InitializeComponent();
        }
    }
}
