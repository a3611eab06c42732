/*
 * Code-behind for the invitation-sent view; it only loads its XAML content.
 */
using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views.Contacts
{
    public partial class InvitationSentView : UserControl, IView
    {
        public InvitationSentView()
        {
            InitializeComponent();
        }

    }
}
