/*
 * Code-behind whose only behaviour runs when the grid loads: txtRoomName takes keyboard focus with
 * its caret placed after the existing text.
 */
using System.Windows.Controls;
using System.Windows;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for EditBreakRoom.xaml
    /// </summary>
    public partial class EditBreakRoom : NORVITRO.ViewModels.UIBaseControl
    {
        public EditBreakRoom()
        {
            InitializeComponent();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e) {
            txtRoomName.Focus();
            txtRoomName.SelectionStart = txtRoomName.Text.Length;
        }
    }
}
