/*
 * Code-behind for a popup user control with no logic of its own; the constructor only loads the
 * XAML layout.
 */
using NORVITRO.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for ProfilePopupView.xaml
    /// </summary>
    public partial class ProfilePopupView : UserControl
    {
        public ProfilePopupView()
        {
            InitializeComponent();
        }
    }
}
