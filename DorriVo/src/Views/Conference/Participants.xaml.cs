/*
 * Code-behind for a participants view bound to a ParticipantsViewModel resolved from SimpleIoc.
 * The _viewModel property recasts DataContext on each access, so it is null if the context holds
 * another type. Each search box shows an OK dialog once its bound text already holds MaxLength
 * characters. The context menu handlers record the clicked person and refresh menu items from the
 * button's Tag before the base handler runs. Disposal only records that it happened.
 */
using GalaSoft.MvvmLight.Ioc;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Ui;
using NORVITRO.CustomControls;
using NORVITRO.ModelLayer.Conference.DTOs;
using NORVITRO.ViewModels;
using NORVITRO.ViewModels.Conference;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;



namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for Participants.xaml
    /// </summary>
    public partial class ParticipantsView : UIBaseControl, IDisposable
    {
        private bool _disposed;
        private ParticipantsViewModel _viewModel => DataContext as ParticipantsViewModel;
        /// <summary>
        /// Static identity handed to the logger, so errors from every instance of this view carry
        /// the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = "ParticipantsView"
        };
        public ParticipantsView()
        {
            InitializeComponent();
            DataContext = SimpleIoc.Default.GetInstance<ParticipantsViewModel>();
        }

        private void OnNonSpeakersSearchKeyDown(object sender, KeyEventArgs e)
        {
            int searchMaxLength = txtNonSpeakersSearch.MaxLength;
            // When the bound text already holds MaxLength characters, any further key other than
            // Tab, Enter, Shift or Ctrl shows the limit dialog; for example, with MaxLength 50 and
            // 50 characters typed, pressing A shows it.
            if (!string.IsNullOrEmpty(_viewModel.NonSpeakerSearch) && _viewModel.NonSpeakerSearch.Length == searchMaxLength && e.Key != Key.Tab && e.Key != Key.Return && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl)
            {
                _viewModel.DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.msgMaxLengthLimit, searchMaxLength), DorriVo.Common.Properties.Resources.GeneralErrorMessage);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The pattern match skips senders that are not a CachedProfilePic and contexts that
            // are not a ProfilePicInfo, including a null context.
            if (sender is CachedProfilePic picControl && picControl.DataContext is ProfilePicInfo profilePicInfo)
            {
                picControl.ValidateUrl(profilePicInfo);
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The GS panel is closed on every selection change, including when the selection
                // is cleared.
                _viewModel.IsGSPanelOpen = false;
                if (dgDirectory.SelectedItem != null)
                {
                    // The as-cast yields null when the selected row is not a
                    // GlobalSearchDisplayDto, which ends the same as the else branch.
                    _viewModel.SelectedConferenceUserNodeModel = dgDirectory.SelectedItem as DorriVo.Entities.DTOs.GlobalSearchDisplayDto;
                }
                else
                {
                    _viewModel.SelectedConferenceUserNodeModel = null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under this handler's name rather than rethrown, so the
                // failure does not escape the UI event.
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(OnSelectionChanged));
            }
        }

        /// <summary>
        /// Waiting-room buttons go straight to the base context menu handler, bypassing the
        /// override below that sets SelectedParticipant and refreshes menu items.
        /// </summary>
        protected void OnWaitingRoomMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDownContextMenu(sender, e);
        }

        protected override void OnPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            // Selection and menu refresh happen before the base call, so the menu is updated for
            // the clicked participant together with the button's Tag string.
            _viewModel.SelectedParticipant = toggleButton?.DataContext as ParticipantsModel;
            _viewModel.Context.ContextMenuItemsUpdate(toggleButton?.Tag?.ToString(), toggleButton?.DataContext as ParticipantsModel);
            base.OnPreviewMouseDownContextMenu(sender, e);
        }
        ~ParticipantsView()
        {
            // Passing false returns at once, so only an explicit Dispose call sets the flag.
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize stops the finalizer from running once the object has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool dispose)
        {
            // Repeated calls return early, so the flag is set at most once.
            if (_disposed || !dispose)
            {
                return;
            }

            _disposed = true;
        }

        private void OnNonSpeakerPreviewMouseDownContextMenu(object sender, MouseButtonEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            // Same sequence as the participant override, but the pick is stored as
            // SelectedNonSpeaker.
            _viewModel.SelectedNonSpeaker = toggleButton.DataContext as ParticipantsModel;
            _viewModel.Context.ContextMenuItemsUpdate(toggleButton?.Tag?.ToString(), toggleButton.DataContext as ParticipantsModel);
            base.OnPreviewMouseDownContextMenu(sender, e);
        }

        private void OnParticipantSearchPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput fires before the character is inserted, so a search already at
            // MaxLength shows the limit dialog for each extra character typed.
            if (!string.IsNullOrEmpty(_viewModel.ParticipantSearch) && _viewModel.ParticipantSearch.Length == txtParticipantsSearch.MaxLength)
            {
                _viewModel.DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.msgMaxLengthLimit, txtParticipantsSearch.MaxLength), DorriVo.Common.Properties.Resources.GeneralErrorMessage);
            }
        }
    }
}
