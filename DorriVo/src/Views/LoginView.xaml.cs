/*
 * Caps the login field's length by its content (10 for all-digit text, 50 otherwise) and shows a
 * toast through the LoginViewModel when typing or pasting reaches that cap. Pasting is checked in
 * OnPaste and typing in the KeyDown handler, and both reset the toast first. A digit-only filter
 * is available for text input. A five-second WinForms timer, restarted each time the max-length
 * popup opens, closes the popups. Exceptions in the paste and key handlers are logged and
 * swallowed.
 */
#region Namespace
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using NORVITRO.Core;
using NORVITRO.ViewModels;
using DorriVo.Common;
using Forms = System.Windows.Forms;
using DorriVo.Common.Properties;
using NorvitroResources = DorriVo.Common.Properties.Resources;
#endregion

namespace NORVITRO.Views
{
    public partial class LoginView : UIBaseControl, IView
    {
        /// <summary>
        /// Global logger identification
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "LoginView"
        };

        /// <summary>
        /// Ticks through the window message loop on the UI thread, so Timer_Tick can touch the view
        /// and its view model directly.
        /// </summary>
        Forms.Timer _timer = new Forms.Timer();
        #region Instance

        /// <summary>
        /// Controls Construtor
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
            // 5000 ms, so the popup closes about five seconds after its last opening.
            _timer.Interval = 5000;
            _timer.Tick += Timer_Tick;
            // Pasted text is checked here, before it is inserted, so the cap and toast follow the
            // clipboard content and not only keystrokes.
            DataObject.AddPastingHandler(txtLoginEmail, OnPaste);
        }

        #endregion

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                // Only Unicode text (with conversion allowed) is checked; any other format returns
                // early and the paste is not cancelled.
                var isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
                if (!isText) return;


                var clipboardText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

                if (!string.IsNullOrEmpty(clipboardText))
                {
                    // The cap is chosen from the trimmed clipboard text: "0123456789" gives 10,
                    // while "name@mail" gives 50.
                    if (clipboardText.Trim().All(char.IsDigit))
                    {
                        txtLoginEmail.MaxLength = 10;
                    }
                    else
                    {
                        txtLoginEmail.MaxLength = 50;
                    }

                    var vm = (LoginViewModel)DataContext;
                    // The earlier toast is hidden so a toast is shown only when this paste is over
                    // the cap.
                    vm.IsToastVisible = false;

                    // The digit test uses the trimmed text but the length uses the raw text, so
                    // surrounding spaces count. Eleven digits give a toast naming 10, and sixty
                    // letters give a toast naming 50.
                    if ((clipboardText.Trim().All(char.IsDigit) && clipboardText.Length > 10) ||
                        !clipboardText.Trim().All(char.IsDigit) && clipboardText.Length > 50)
                    {
                        vm.ToastMessage = string.Format(NorvitroResources.msgMaxLengthLimit, txtLoginEmail.MaxLength);
                        vm.IsToastVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the paste still goes ahead.
                Logger.Instance.Error(_entityIdentification, ex, nameof(OnPaste));
            }
        }
        private void txtLoginEmail_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Any keystroke also clears the invalid-user flag. The length checks below use
                // vm.UserName, which is the text before this key is applied.
                var vm = (LoginViewModel)DataContext;
                vm.IsToastVisible = false;
                vm.IsInValidUser = false;

                // When UserName is empty, MaxLength keeps its previous value and no toast is
                // shown.
                if (!string.IsNullOrEmpty(vm.UserName))
                {
                    if (vm.UserName.Trim().All(char.IsDigit))
                    {
                        txtLoginEmail.MaxLength = 10;
                    }
                    else
                    {
                        txtLoginEmail.MaxLength = 50;
                    }

                    if (!IsSpecialKey(e.Key)) //For Ctrl+V kindof event :ignore to avoid toast message
                    {
                        // The check tests for equality because MaxLength stops the text from
                        // growing past the cap. For example, with ten digits already entered, the
                        // next key shows the toast.
                        if ((vm.UserName.Trim().All(char.IsDigit) && vm.UserName.Length == 10) 
                            ||
                            (!vm.UserName.Trim().All(char.IsDigit) && vm.UserName.Length == 50))
                        {
                            vm.ToastMessage = string.Format(NorvitroResources.msgMaxLengthLimit, txtLoginEmail.MaxLength);
                            vm.IsToastVisible = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(txtLoginEmail_KeyDown));
            }
        }

        private bool IsSpecialKey(Key key)
        {
            return key == Key.Return || key == Key.Tab || key == Key.LeftShift || key == Key.RightShift || key == Key.RightAlt || key == Key.LeftAlt || key == Key.LeftCtrl || key == Key.RightCtrl;
        }

        /// <summary>
        /// Setting Handled blocks the input whenever it contains a non-digit. "7" passes, while "a"
        /// or "7a" is rejected.
        /// </summary>
        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextNumeric(e.Text);
        }

        /// <summary>
        /// Returns true when the text contains any character outside 0-9. For example, "12a" gives
        /// true, while "123" and empty text give false.
        /// </summary>
        private static bool IsTextNumeric(string str)
        {
            var reg = new Regex("[^0-9]"); //regex that matches disallowed text
            return reg.IsMatch(str);
        }

        /// <summary>
        /// Clears both popup flags and closes the popup. Stopping the timer makes it fire once per
        /// opening.
        /// </summary>
        private void Timer_Tick(Object sender, EventArgs e)
        {
            var vm = (LoginViewModel)DataContext;
            vm.IsMaxLengthErrorPopupOpen = false;
            vm.IsOTPPopupOpened = false;
            LoginMaxLengthPopup.IsOpen = false;
             _timer.Stop();    
        }

        private void LoginMaxLengthPopup_Opened(object sender, EventArgs e)
        {
            // Stop followed by Start restarts the countdown, so reopening the popup gets a full
            // five seconds.
            _timer.Stop();
            _timer.Start();
        }
    }
}
