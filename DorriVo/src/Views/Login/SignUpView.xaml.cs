/*
 * Code-behind for the sign-up form; a click on the control's background takes focus away from
 * whichever input holds it.
 */
using NORVITRO.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Login
{
    public partial class SignUpView : UserControl, IView
    {
        #region Events
        public SignUpView()
        {
            InitializeComponent();
        }
        #endregion

        //To commit a textbox focus.
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing both the logical focus in txtFirstName's focus scope and the keyboard focus
            // makes the focused box lose focus, which runs its LostFocus binding updates.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(txtFirstName), null);
            Keyboard.ClearFocus();
        } 

    }
}
