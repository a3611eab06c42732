#region Namespaces
using DorriVo.Common;
using DorriVo.Entities.DTOs;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Contacts;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
#endregion
namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for ContactDetailsView.xaml
    /// </summary>
    public partial class ContactDetailsView : UIBaseControl
    {
        #region Ctor
        public ContactDetailsView()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Properties
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ContactDetailsView)
        };
        private DirectoryAndChannelViewModel _context => this.DataContext as DirectoryAndChannelViewModel;
        #endregion
        #region Events
        /// <summary>
        /// This will fire when a key is pressed in the room IP address box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVCRoomIpAddressKeyDown(object sender, KeyEventArgs e)
        {
            // The match is on the Key enum name, not the typed character. Any key whose name
            // contains a digit or period passes (D7, NumPad7), and Tab, OemPeriod and Decimal are
            // allowed by name.
            if (Regex.IsMatch(e.Key.ToString(),"[0-9 .]")|| (e.Key.ToString().Equals("Tab") || e.Key.ToString().Equals("OemPeriod")|| e.Key.ToString().Equals("Decimal")))
            {
                // Leaving Handled false lets the key reach the address box.
                e.Handled = false;
                return;
            }
            // Every other key is swallowed here, so it never reaches the box.
            e.Handled = true;
        }

        /// <summary>
        /// On navigate to a Url in hyper link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Opens the link with the system's default handler. Handled is only set if Start
                // succeeds; a failure is logged and not rethrown.
                Process.Start(e.Uri.AbsoluteUri);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(entityIdentification, "ContactDetailsView OnNavigate : " + ex, nameof(OnNavigate));
            }
        }

        /// <summary>
        /// This event is invoked whenever contextmenu is invoked over a gridrow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {

            ToggleButton toggleButton = sender as ToggleButton;

            // Only rows tagged "channelMember" change the selected member. It is set before the
            // base handler runs, so the selection is already in place by then.
            if (toggleButton.Tag.ToString() == "channelMember")
            {
                _context.DisplayGroupModel.SelectedMember = toggleButton.DataContext as CallUserDto;
            }

            base.OnPreviewMouseDownContextMenu(sender, e);
        }
        #endregion

        private void RecentCallGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scroll changes go to the view model, which decides whether to load more recent
            // calls.
            this._context.RecentHistoryScrollCommandMethod(e);
        }
    }
}
