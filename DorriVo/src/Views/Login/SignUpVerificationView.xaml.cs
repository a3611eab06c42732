/*
 * Code-behind for sign-up OTP verification, working like the mobile login view: digits-only input,
 * an OTP watermark, passing a six-character OTP to SignUpVerificationViewModel, and a 5000 ms
 * timer that closes the OTP popup.
 */
using NORVITRO.Core;
using NORVITRO.ViewModels.Login;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Login
{
    public partial class SignUpVerificationView : UserControl, IView
    {
        public SignUpVerificationView()
        {
            InitializeComponent();
            _timer.Interval = 5000;
            _timer.Tick += Timer_Tick;
        }

        #region EVENT

        /// <summary>
        /// Field initializers run before the constructor body, so the timer exists when the
        /// constructor sets its interval and tick handler.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        private void txtOTP_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtOTP.IsFocused)
            {
                txtOTPWaterMark.Visibility = Visibility.Hidden;
            }
            else if (!txtOTP.IsFocused && string.IsNullOrEmpty(txtOTP.Text))
            {
                txtOTPWaterMark.Visibility = Visibility.Visible;
            }
        }

        private void txtOTP_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            SignUpVerificationViewModel context = (SignUpVerificationViewModel)DataContext;
            // Only a text of exactly six characters is passed on as the OTP.
            if (!string.IsNullOrEmpty(txtOTP.Text) && (txtOTP.Text.Length == 6))
            {
                context.OTP = txtOTP.Text;
            }
        }

        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextNumeric(e.Text);
        }

        private static bool IsTextNumeric(string str)
        {
            // Matches any character outside 0-9; a true result makes NumericOnly mark the input
            // handled, so "12" passes and "1.2" is blocked.
            Regex reg = new Regex("[^0-9]");
            return reg.IsMatch(str);
        }

        private void OTPMsgPopup_Opened(object sender, EventArgs e)
        {
            _timer.Stop();
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ((SignUpVerificationViewModel)DataContext).IsOTPPopupOpened = false;
            // Stopping makes the timer fire once; it runs again only when the popup reopens.
            _timer.Stop();
        }
        #endregion 

    }
}
