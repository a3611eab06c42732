/*
 * Filters key presses in the room IP address box: a Shift combination with a non-letter key is
 * rejected first, and any other key is kept only if ValidateKey accepts it.
 */
using NORVITRO.Core;
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for DialVCRoom.xaml
    /// </summary>
    public partial class DialVCRoom : UserControl,IView
    {
        #region ctr
        public DialVCRoom()
        {
            InitializeComponent();
        }
        #endregion ctr

        #region privatemethod
        /// <summary>
        /// This will fire when a key is pressed in the room IP address box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVCRoomIpAddressKeyDown(object sender, KeyEventArgs e)
        {
           
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
            {
                var keyValue = e.Key;
                // The letter keys form a contiguous range in the Key enum, so this rejects
                // Shift+D1 while Shift+A passes on to ValidateKey.
                if ((keyValue > Key.Z) || (keyValue < Key.A))
                {
                    e.Handled = true;
                }
            }
            if(!e.Handled)
            e.Handled = !ValidateKey(e);
        }
     
        private bool ValidateKey(KeyEventArgs e)
        {
            // The pattern runs against the Key enum name, which holds no space or period, so it
            // accepts names containing a digit, such as D1, NumPad5 or F1, while letter keys fail.
            if (Regex.IsMatch(e.Key.ToString(),"[0-9 .]")|| (e.Key.ToString().Equals("Tab") || e.Key.ToString().Equals("OemPeriod")|| e.Key.ToString().Equals("Decimal")))
            {
                return true;
            }
            return false;
        }
        #endregion privatemethod
    }
}
