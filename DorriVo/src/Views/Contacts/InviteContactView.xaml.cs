#region Namespaces
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.DTOs;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Contacts;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
#endregion
namespace NORVITRO.Views.Contacts
{
    /// <summary>
    /// Interaction logic for InviteContactView.xaml
    /// </summary>
    public partial class InviteContactView : UIBaseControl
    {

        #region property
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(InviteContactView)
        };
        private InviteContactViewModel _viewModel => this.DataContext as InviteContactViewModel;
        #endregion

        #region variable
        /// <summary>
        /// This Windows Forms timer ticks on the UI thread and is used to delay the search while
        /// the user types.
        /// </summary>
        private Timer _timer = new Timer();
        #endregion

        #region ctr
        public InviteContactView()
        {
            InitializeComponent();

            // A 500 ms wait after the last key release.
            this._timer.Interval = 500;
            this._timer.Tick += OnTimerTick;

        }
        #endregion

        #region private
        /// <summary>  
        ///To call the AutoUserSearch
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void OnTimerTick(object sender, EventArgs e)
        {
            // The search only runs when the text actually changed. The old list is cleared before
            // the new text is set, so stale results are not left showing.
            if (_viewModel.UserSearchText != txtPeopleSearch.Text)
            {
                _viewModel.UserNodeList = null;
                _viewModel.UserSearchText = txtPeopleSearch.Text;
            }

            // One tick per restart; the next key release starts the timer again.
            this._timer.Stop();
        }
        #endregion

        #region event
        /// <summary>  
        /// Restarts the search timer when a key is released in the people search box
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void OnPeopleSearchKeyUp(object sender, KeyEventArgs e)
        {
            // Each key release restarts the wait. For example, keys at 0, 200 and 400 ms give a
            // single search at about 900 ms.
            this._timer.Stop();
            this._timer.Start();
            // The autofill panel is hidden while the user is typing.
            _viewModel.IsAutoFillPanelOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// Setting focus on the people search box on loading time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtPeopleSearch.Focus();
        }

        /// <summary>
        /// On Copy Invitation button click to set button content to Copied and after 3 sec reset to Invitation copy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnCopyInvitationClick(object sender,RoutedEventArgs e)
        {
            // Only the label changes here; the copy itself is not done in this handler. After the
            // await, execution resumes on the UI thread, so the button can be updated.
            this.btnCopyInvitation.Content = DorriVo.Common.Properties.Resources.strCopied;
            await Task.Delay(3000);
            // Every click starts its own delay. Clicks at 0 s and 2 s reset the label at 3 s, not
            // at 5 s.
            btnCopyInvitation.Content = DorriVo.Common.Properties.Resources.InvitionCopy;
        }

        /// <summary>
        /// On Copy URL button click to set button content to Copied and after 3 sec reset to Copy URL
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnCopyURLClick(object sender, RoutedEventArgs e)
        {
            this.btnCopyURL.Content = DorriVo.Common.Properties.Resources.strCopied;
            await Task.Delay(3000);
            btnCopyURL.Content = DorriVo.Common.Properties.Resources.strCopyurl;
        }


        /// <summary>
        /// users seleteion changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any selection change closes the panel. A cleared selection empties the model
                // without calling UserNodeSelectedMethod.
                this._viewModel.IsAutoFillPanelOpen = false;
                if (this.dgDirectory.SelectedItem != null)
                {
                    this._viewModel.SelectedUserNodeModel = this.dgDirectory.SelectedItem as UserNodeDto;
                    this._viewModel.UserNodeSelectedMethod(false, true);
                }
                else
                {
                    this._viewModel.SelectedUserNodeModel = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(OnSelectionChanged));
            }
        }

        /// <summary>
        /// On Preview Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press anywhere in the view closes the autofill panel.
            this._viewModel.IsAutoFillPanelOpen = false;
        }

        /// <summary>
        /// Border on Mouse Right Button Down To show InviteContact Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click on the border is the only place that opens the panel.
            _viewModel.IsAutoFillPanelOpen = true;
        }
        /// <summary>
        /// Userconrol on Mouse LeftButton Down to hide InviteContact Grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.IsAutoFillPanelOpen = false;
        }
        #endregion
    }
}
