/*
 * Code-behind for mobile-number login. It allows only digits as typed input, manages the OTP
 * watermark, and passes a six-character OTP to MobileLoginViewModel. A WinForms timer closes the
 * OTP message popup five seconds after it opens by clearing IsOTPPopupOpened.
 */
using NORVITRO.Core;
using NORVITRO.ViewModels.Login;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace NORVITRO.Views.Login
{
    /// <summary>
    /// Interaction logic for MobileLoginView.xaml
    /// </summary>
    public partial class MobileLoginView : System.Windows.Controls.UserControl, IView
    {
        private Timer _timer = new Timer();
        public MobileLoginView()
        {
            InitializeComponent();
            _timer.Interval = 5000;
            _timer.Tick += new System.EventHandler(Timer_Tick);
        }

        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            // Handled is set when the text contains a non-digit, so "7" is accepted and "7a" or
            // "-" is blocked.
            e.Handled = IsTextNumeric(e.Text);
        }

        private static bool IsTextNumeric(string str)
        {
            Regex reg = new Regex("[^0-9]");
            return reg.IsMatch(str);
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            MobileLoginViewModel context = (MobileLoginViewModel)DataContext;
            context.IsOTPPopupOpened = false;
            _timer.Stop();
        }

        private void OTPMsgPopup_Opened(object sender, EventArgs e)
        {
            _timer.Stop();
            // Restarting gives a popup that reopens within the window a full 5 s again.
            _timer.Start();
        }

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
            MobileLoginViewModel context = (MobileLoginViewModel)DataContext;
            // The OTP reaches the view model only when the box holds exactly six characters;
            // shorter or longer text leaves context.OTP unchanged.
            if (!string.IsNullOrEmpty(txtOTP.Text) && (txtOTP.Text.Length == 6))
            {
                context.OTP = txtOTP.Text;
            }
        }
    }
}
