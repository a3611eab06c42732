/*
 * Backs the list of configured live-streaming channels: it loads them from LiveStreamingModel,
 * deletes them after confirmation, and opens the create/edit overlay. Add and Edit fetch the
 * CreateOrEditLiveStreamingViewModel through ViewModelLocator, give it this view's dialog service
 * and LiveStreams collection, and open its overlay. When the form saves, it sends
 * RefreshLiveStreaming, which the constructor's registration turns into a reload through
 * GetLiveStreamingAsync. InitLiveStream resets the view flags and the option list. Delete and Edit
 * are gated by CanExecute on InProgress and LoaderVisibility.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Webinar;
using DorriVo.ModelLayer.Meetings.Interfaces;
using NORVITRO.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using NORVITRO.Core;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Utilities;
using System.Linq;
using System.Net.Http;

namespace NORVITRO.ViewModels.LiveStreaming
{
    using Properties = DorriVo.Common.Properties;

    public class ListLiveStreamingViewModel : LiveStreamingBaseViewModel
    {
        #region Fields
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(ListLiveStreamingViewModel) };
        /// <summary>
        /// Clone of the channel being deleted; its Id drives both the delete request and the lookup
        /// in LiveStreams.
        /// </summary>
        private LiveStreamConfigurationModel _liveStreamConfigurationModel;
        private bool _showCloseButton;
        private bool _showStreamingKey;
        private bool _isSettingsView;
        private bool _isIncallChannelView;
        private LiveStreamConfigurationModel _selectedLiveStreaming;
        private bool _isInCallStreamView;
        private string _pageHeading = string.Empty;
        private bool _isLiveStreaming;
        #endregion

        #region Properties
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                _showCloseButton = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowStreamingKey
        {
            get { return _showStreamingKey; }
            set
            {
                _showStreamingKey = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSettingsView
        {
            get { return _isSettingsView; }
            set
            {
                _isSettingsView = value;
                RaisePropertyChanged();
            }
        }

        public bool IsInCallChannelView
        {
            get { return _isIncallChannelView; }
            set
            {
                _isIncallChannelView = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Replaced with a fresh list by each InitLiveStream call rather than appended to.
        /// </summary>
        public IList<LiveStreamingOptions> LiveStreamingOptions { get; set; }

        /// <summary>
        /// Set by the view's selection; EditLiveStreamCommand reads this property instead of taking
        /// a command parameter.
        /// </summary>
        public LiveStreamConfigurationModel SelectedLiveStreaming
        {
            get { return _selectedLiveStreaming; }
            set
            {
                _selectedLiveStreaming = value;
                RaisePropertyChanged();
            }
        }

        public string PageHeading
        {
            get { return _pageHeading; }
            set
            {
                _pageHeading = value;
                RaisePropertyChanged();
            }
        }

        public bool IsInCallStreamView
        {
            get { return _isInCallStreamView; }
            set
            {
                _isInCallStreamView = value;
                RaisePropertyChanged();
            }
        }


        public bool IsLiveStreaming
        {
            get { return _isLiveStreaming; }
            set
            {
                _isLiveStreaming = value;
                RaisePropertyChanged(nameof(IsLiveStreaming));
            }
        }
        #endregion

        #region Constructors
        public ListLiveStreamingViewModel(IDialogService dialogService, ILiveStreamingModel liveStreamingModel) : 
            base(dialogService, liveStreamingModel)
        {
            // Every RefreshLiveStreaming message, such as the one sent after a successful save in
            // the form view model, reloads the whole list from the model.
            MessengerInstance.Register<RefreshLiveStreaming>(this, async (o) => await GetLiveStreamingAsync());
        }

        #endregion

        #region Commands
        public ICommand DeleteLiveStreamCommand
        {
            // The command parameter is the channel row to delete, unlike Edit, which uses
            // SelectedLiveStreaming.
            get { return new RelayCommand<LiveStreamConfigurationModel>(async (s) => await DeleteLiveStreamCommandMethod(s)); }
        }

        public ICommand AddStreamingCommand
        {
            get { return new RelayCommand(() => AddStreamingCommandMethod()); }
        }

        public ICommand EditLiveStreamCommand
        {
            get { return new RelayCommand(() => EditLiveStreamCommandMethod()); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// InProgress stays set while the confirmation dialog is open, so Delete or Edit pressed
        /// meanwhile is ignored by CanExecute. A null channel only toggles the flag.
        /// </summary>
        private async Task DeleteLiveStreamCommandMethod(LiveStreamConfigurationModel selectedLiveStreaming)
        {
            try
            {
                if (!CanExecute())
                    return;

                InProgress = true;
                if (selectedLiveStreaming != null)
                {
                    var confirmationResult = await DialogService.ShowConfirmDialog(
                    string.Format(Properties.Resources.Strlivestreamingdelete, selectedLiveStreaming.StreamName),
                    Properties.Resources.strDelete + " " + selectedLiveStreaming.StreamName,
                    Properties.Resources.strDelete,
                    Properties.Resources.strCancelLabel, optionsReverseRequired: true);

                    // Only an explicit Yes deletes; any other dialog result leaves the channel in
                    // place.
                    if (confirmationResult == DialogResult.Yes)
                        await DeleteLiveStreamMethod(selectedLiveStreaming);
                }
                InProgress = false;
            }
            catch(Exception e)
            {
                InProgress = false;
                Logger.Instance.Error(_entityIdentification, e, nameof(DeleteLiveStreamCommandMethod));
            }

        }

        /// <summary>
        /// Removes the channel on the server by Id. Only on a success status does it drop the
        /// matching item from LiveStreams and confirm with a dialog. A null or failed response
        /// shows nothing, but NoLiveStreams is re-notified either way.
        /// </summary>
        private async Task DeleteLiveStreamMethod(LiveStreamConfigurationModel selectedLiveStreaming)
        {
            _liveStreamConfigurationModel = selectedLiveStreaming.Clone() as LiveStreamConfigurationModel;

            var result = await LiveStreamingModel.DeleteLiveStream(_liveStreamConfigurationModel?.Id);

            if (result != null && result.IsSuccessStatusCode)
            {
                // Matched by Id rather than by reference, because the deleted object is a clone.
                var liveStream = LiveStreams?.FirstOrDefault(i=>i.Id == _liveStreamConfigurationModel?.Id);

                if (liveStream != null)
                {
                    LiveStreams?.Remove(liveStream);
                }
                await DialogService.ShowOkDialog(string.Format(Properties.Resources.StrlivestreamingdeleteSuccessfully, selectedLiveStreaming.StreamName),
                    Properties.Resources.strLiveStream);
            }
            RaisePropertyChanged(nameof(NoLiveStreams));
        }

        private void AddStreamingCommandMethod()
        {
            // If the locator returns no view, or its DataContext is another type, the command does
            // nothing.
            var view = ViewModelLocator.GetView<CreateOrEditLiveStreamingViewModel>();
            var detailViewModel = view?.DataContext as CreateOrEditLiveStreamingViewModel;
            if (detailViewModel != null)
            {
                detailViewModel.DialogService = DialogService;
                // Clearing the model and the edit flag makes the form open blank in create mode.
                detailViewModel.LiveStreamingModel.CleanUp();
                detailViewModel.PageHeading = Properties.Resources.LiveStreamHeader;
                // The same collection object is handed over, so the form's limit check counts the
                // channels shown here.
                detailViewModel.LiveStreams = LiveStreams;
                detailViewModel.ShowCloseButton = true;
                detailViewModel.LiveStreamingModel.IsLsEdit = false;

                detailViewModel.InitLiveStreamingOptions();

                detailViewModel.OpenOverlayViews(view);
            }
        }

        private void EditLiveStreamCommandMethod()
        {
            try
            {
                if (!CanExecute())
                    return;

                InProgress = true;
                var view = ViewModelLocator.GetView<CreateOrEditLiveStreamingViewModel>();
                var detailViewModel = view?.DataContext as CreateOrEditLiveStreamingViewModel;
                if (detailViewModel != null)
                {
                    detailViewModel.DialogService = DialogService;
                    detailViewModel.PageHeading = Properties.Resources.LiveStreamHeader;
                    detailViewModel.LiveStreams = LiveStreams;
                    detailViewModel.ShowCloseButton = true;
                    detailViewModel.InitLiveStreamingOptions();
                    // Must follow InitLiveStreamingOptions, because UpdateEditDetails picks the
                    // selected platform from that list.
                    detailViewModel.UpdateEditDetails(SelectedLiveStreaming);
                    detailViewModel.OpenOverlayViews(view);
                }
                InProgress = false;
            }
            catch (Exception e)
            {
                InProgress = false;
                Logger.Instance.Error(_entityIdentification, e, nameof(EditLiveStreamCommandMethod));
            }
        }

        /// <summary>
        /// Resets the view to the settings page and rebuilds the three platform options from
        /// scratch. IsDirty is cleared so the form's Save stays disabled until something changes.
        /// </summary>
        public void InitLiveStream()
        {
            ShowCloseButton = false;
            LiveStreamingOptions = new List<LiveStreamingOptions>();
            PageHeading = Properties.Resources.LiveStreamConfigurationLabel;
            IsSettingsView = true;
            IsInCallChannelView = false;
            IsInCallStreamView = false;
            IsLiveStreaming = false;
            //Default Off the flag
            LiveStreamingModel.IsDirty = false;

            LiveStreamingOptions.Add(
                new LiveStreamingOptions
                {
                    Description = Properties.Resources.StrYouTubeLive,
                    LiveStreamOption = LiveStreamOption.Youtube
                });
            LiveStreamingOptions.Add(
                new LiveStreamingOptions
                {
                    Description = Properties.Resources.StrFacebookLive,
                    LiveStreamOption = LiveStreamOption.Facebook
                });
            LiveStreamingOptions.Add(
                new LiveStreamingOptions
                {
                    Description = Properties.Resources.StrCustom,
                    LiveStreamOption = LiveStreamOption.Custom
                });
        }

        /// <summary>
        /// The base class adds the models, and NoLiveStreams is then re-notified so bindings
        /// depending on an empty list update.
        /// </summary>
        private void PopulateLiveStreams(IList<LiveStreamingDataModel> models)
        {
            AddLiveStreams(models);
            RaisePropertyChanged(nameof(NoLiveStreams));
        }

        /// <summary>
        /// Passes the model's response straight to PopulateLiveStreams without a null check or
        /// exception handling.
        /// </summary>
        public async Task GetLiveStreamingAsync()
        {
            var response = await LiveStreamingModel.GetLiveStreams();
            PopulateLiveStreams(response);
        }
        
        /// <summary>
        /// Returns false and logs both flags when a command is already running or the loader is
        /// visible.
        /// </summary>
        private bool CanExecute()
        {
            if (InProgress || LoaderVisibility)
            {
                Logger.Instance.Info(_entityIdentification,
                    $"Returning here since either flag is true InProgress - {InProgress}, LoaderVisibility - {LoaderVisibility}");
                return false;
            }
            return true;
        }
        #endregion

    }
}
