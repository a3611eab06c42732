/*
 * Code-behind for the conference mute dialog control; it only builds its XAML content.
 */
using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for MuteDialogView.xaml
    /// </summary>
    public partial class MuteDialogView : UserControl, IView
    {
        public MuteDialogView()
        {
            InitializeComponent();
        }
    }
}
