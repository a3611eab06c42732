/*
 * Code-behind for a leave-conference dialog control that only loads its XAML and implements IView.
 */
using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for LeaveConferenceDialogView.xaml
    /// </summary>
    public partial class LeaveConferenceDialogView : UserControl, IView
    {
        public LeaveConferenceDialogView()
        {
            InitializeComponent();
        }
    }
}
