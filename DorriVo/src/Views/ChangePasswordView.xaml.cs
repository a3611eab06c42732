using NORVITRO.Core;
using NORVITRO.ViewModels;
using System.Windows;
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

        // PasswordBox.Password cannot be bound, so each masked box hands its password to the view model here.
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is ChangePasswordViewModel context)) return;
            var box = (PasswordBox)sender;
            if (box == pwdOldPass) context.Password = box.Password;
            else if (box == pwdNewPass) context.NewPassword = box.Password;
            else context.ConfirmPassword = box.Password;
        }

        // The view is reused and its view model's fields are emptied each time it opens, so the masked boxes start empty too.
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            pwdOldPass.Clear();
            pwdNewPass.Clear();
            pwdReNewPass.Clear();
        }
    }
}
