/*
 * Code-behind for a user control whose constructor only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    public partial class ParticipantBottomPanel : UserControl
    {
        public ParticipantBottomPanel()
        {
            InitializeComponent();
        }
    }
}
