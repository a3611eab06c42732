using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for ChangePasswordView.xaml
    /// </summary>
    public partial class ChangePasswordView : UserControl, IView
    {
        public ChangePasswordView()
        {
            // Builds the XAML tree and named fields such as txtOldPass.
            InitializeComponent();
        }
    }
}
