/*
 * Code-behind for the participants tab control view; it only loads its XAML and has no logic of
 * its own.
 */
using DorriVo.Entities.Messages;
using NORVITRO.ViewModels.Conference;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for ParticipantsTabControlView.xaml
    /// </summary>
    public partial class ParticipantsTabControlView : UserControl
    {
        public ParticipantsTabControlView()
        {
            InitializeComponent();
        }
    }
}
