/*
 * Code-behind that only loads its XAML layout; implementing IView adds no members here.
 */
using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for LeaveBreakoutRoom.xaml
    /// </summary>
    public partial class LeaveBreakoutRoom : UserControl, IView
    {
        public LeaveBreakoutRoom()
        {
            InitializeComponent();
        }
    }
}
