/*
 * Code-behind for a user control that implements IView; its constructor only loads the
 * XAML-defined content and holds no other logic.
 */
using NORVITRO.Core;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Controls;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for ForgotPasswordView.xaml
    /// </summary>
    public partial class ForgotPasswordView : UserControl, IView
    {
        public ForgotPasswordView()
        {
            InitializeComponent();
        }
    }
}
