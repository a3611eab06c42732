/*
 * Code-behind for the email login form: it switches the password watermark on focus and copies the
 * PasswordBox content into EmailLoginViewModel on each change.
 */
using NORVITRO.Core;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Login
{
    public partial class EmailLoginView : UserControl, IView
    {
        public EmailLoginView()
        {
            InitializeComponent();
        }

        #region EVENT
        private void LoginPwd_GotFocus(object sender, RoutedEventArgs e)
        {
            // The watermark is hidden while either the PasswordBox or the plain text box has
            // focus; past this branch neither has focus, so the watermark shows when either field
            // is empty.
            if (LoginPwd.IsFocused || LoginPwdTxt.IsFocused)
            {
                PwdWaterMark.Visibility = Visibility.Hidden;
            }
            else if (!LoginPwd.IsFocused && string.IsNullOrEmpty(LoginPwd.Password))
            {
                PwdWaterMark.Visibility = Visibility.Visible;
            }
            else if (!LoginPwdTxt.IsFocused && string.IsNullOrEmpty(LoginPwdTxt.Text))
            {
                PwdWaterMark.Visibility = Visibility.Visible;
            }
        }

        // PasswordBox.Password cannot be bound, so the typed password is handed to the view model here.
        private void LoginPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Does nothing when DataContext is another type.
            if (DataContext is ViewModels.Login.EmailLoginViewModel context)
            {
                context.Password = LoginPwd.Password;
            }
        }
        #endregion
    }
}
