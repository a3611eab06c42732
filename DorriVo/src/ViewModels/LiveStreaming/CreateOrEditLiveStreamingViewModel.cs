/*
 * Drives the overlay form for creating or editing a live-streaming channel, whose field values
 * live on the shared LiveStreamingModel. The list view model prepares it by calling
 * InitLiveStreamingOptions and, for edits, UpdateEditDetails, then opens the overlay.
 * SaveStreamSettingsCommand validates the input and the channel limit, then calls
 * CreateUpdateLiveStream. On success it closes the overlay and sends a RefreshLiveStreaming
 * message so the list reloads. The model's IsLsEdit flag decides both whether the limit applies
 * and whether an id is sent, and CloseOverlayViews resets that flag together with the form.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui.Webinar;
using DorriVo.ModelLayer.Meetings.Interfaces;
using NORVITRO.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NORVITRO.Utilities;

namespace NORVITRO.ViewModels.LiveStreaming
{
    using Properties = DorriVo.Common.Properties;

    public class CreateOrEditLiveStreamingViewModel : LiveStreamingBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Shared identity that tags every log entry written by this view model.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(CreateOrEditLiveStreamingViewModel) };
        private LiveStreamOption _streamingOption = LiveStreamOption.None;
        /// <summary>
        /// Clone of the channel being edited, stored by UpdateEditDetails; its Id is what the save
        /// sends in edit mode.
        /// </summary>
        private LiveStreamConfigurationModel _liveStreamConfigurationModel;
        private bool _isInCallStreamView;
        private string _pageHeading = string.Empty;
        private bool _showCloseButton;
        private bool _showStreamingKey;
        private bool _isWebinar;
        /// <summary>
        /// Read once when the instance is built; falls back to 10 when no app config value is
        /// available.
        /// </summary>
        public readonly int MaxLiveChannelLimit = BaseGlobalVariables.Instance.AppConfig?.MaxLiveChannelLimit ?? 10;
            #endregion

        #region Properties
        public LiveStreamOption StreamingOption
        {
            get { return _streamingOption; }
            set
            {
                _streamingOption = value;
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

        public string PageHeading
        {
            get { return _pageHeading; }
            set
            {
                _pageHeading = value;
                RaisePropertyChanged();
            }
        }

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

        /// <summary>
        /// Filled by InitLiveStreamingOptions; UpdateEditDetails picks the selected entry from this
        /// list, so it must be filled first.
        /// </summary>
        public ObservableCollection<LiveStreamingOptions> LiveStreamingOptions { get; set; } =
            new ObservableCollection<LiveStreamingOptions>();

        public bool IsWebinar
        {
            get { return _isWebinar; }
            set
            {
                _isWebinar = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public CreateOrEditLiveStreamingViewModel(IDialogService dialogService,
            ILiveStreamingModel liveStreamingModel) : base(dialogService, liveStreamingModel)
        {
        }

        #endregion
        #region Commands

        /// <summary>
        /// A new command object is built on every get, and its can-execute predicate follows
        /// LiveStreamingModel.IsDirty, so Save is enabled only after the form has changed.
        /// </summary>
        public ICommand SaveStreamSettingsCommand
        {
            get
            {
                return new ModelClass(
                    async o => await SaveStreamSettingsCommandMethod(),
                    o => LiveStreamingModel.IsDirty);
            }
        }

        #endregion
        #region Methods

        private async Task SaveStreamSettingsCommandMethod()
        {
            try
            {
                // Checks short-circuit in this order, so the limit dialog appears only for input
                // that already passed validation, and InProgress blocks a second submit while one
                // is running.
                if (InProgress || !IsConnectedToInternet() || !LiveStreamingModel.ValidateLiveStreamInput() || !await ValidateLimitAsync())
                    return;

                InProgress = true;

                var actionText = string.Empty;
                // GetStreamType returns the display text for the chosen platform and fills
                // actionText through the ref parameter; actionText is what gets sent to the
                // server.
                var typeText =
                    LiveStreamingModel.GetStreamType(
                        LiveStreamingModel.SelectedLiveStreamingOption.LiveStreamOption,
                        ref actionText);

                // In edit mode the stored clone's Id is sent; for a new channel an empty string is
                // sent instead.
                var result = await LiveStreamingModel.CreateUpdateLiveStream(actionText,
                    LiveStreamingModel.IsLsEdit,
                    LiveStreamingModel.IsLsEdit ? _liveStreamConfigurationModel?.Id : string.Empty);
                // A non-null Data payload is treated as success; a null result or null Data takes
                // the error path.
                if (result?.Data != null)
                {
                    await UpdateLiveStreamsAsync(typeText);
                }
                else
                {
                    // The overlay is closed before the error dialog, and the server text is shown
                    // with the stream type filled in.
                    CloseOverlayViews();
                    await DialogService.ShowOkDialog(
                        FormatServerMessage(result?.Message, typeText),
                        Properties.Resources.strLiveStream);
                }
                InProgress = false;
            }
            catch (Exception e)
            {
                // Cleared here as well, otherwise a thrown exception would leave the command
                // blocked by the InProgress guard.
                InProgress = false;
                Logger.Instance.Error(_entityIdentification, e, nameof(SaveStreamSettingsCommandMethod));
            }

        }
        /// <summary>
        /// Substitutes typeText into the server message, or into the generic error text when the
        /// message is null; "Could not save {0}" with "YouTube" gives "Could not save YouTube". A
        /// message whose braces are not a valid format string is returned unchanged.
        /// </summary>
        private static string FormatServerMessage(string message, string typeText)
        {
            try
            {
                return string.Format(message ?? Properties.Resources.GeneralErrorMsg, typeText);
            }
            catch (FormatException)
            {
                return message;
            }
        }
        public void CleanView()
        {
            LiveStreamingModel.CleanUp();
            StreamingOption = LiveStreamOption.None;
        }
        /// <summary>
        /// Clears the edit flag so the next open defaults to create mode, and resets the form
        /// fields before the base class closes the overlay.
        /// </summary>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
            LiveStreamingModel.IsLsEdit = false;
            ShowStreamingKey = false;
            CleanView();
            base.CloseOverlayViews(isClearAll);
        }
        /// <summary>
        /// Safe to call on every open: each platform is added only when no entry with the same
        /// localized description exists, so repeated calls never duplicate entries.
        /// </summary>
        public void InitLiveStreamingOptions()
        {
            LiveStreamingOptions = LiveStreamingOptions ?? new ObservableCollection<LiveStreamingOptions>();
            if (!LiveStreamingOptions.Any(p => p.Description == Properties.Resources.StrYouTubeLive))
                LiveStreamingOptions.Add(new LiveStreamingOptions
                {
                    Description = Properties.Resources.StrYouTubeLive, LiveStreamOption = LiveStreamOption.Youtube
                });
            if (!LiveStreamingOptions.Any(p => p.Description == Properties.Resources.StrFacebookLive))
                LiveStreamingOptions.Add(new LiveStreamingOptions
                {
                    Description = Properties.Resources.StrFacebookLive, LiveStreamOption = LiveStreamOption.Facebook
                });

            if (!LiveStreamingOptions.Any(p => p.Description == Properties.Resources.StrCustom))
                LiveStreamingOptions.Add(new LiveStreamingOptions
                    {Description = Properties.Resources.StrCustom, LiveStreamOption = LiveStreamOption.Custom});
        }

        /// <summary>
        /// Copies the chosen channel's fields into the model and switches to edit mode. The
        /// selection starts as a "Select" placeholder and is replaced only for the platform codes
        /// "yt", "fb" and "custom". Any other code, or a null channel, keeps the placeholder.
        /// </summary>
        public void UpdateEditDetails(LiveStreamConfigurationModel selectedLiveStreaming)
        {
            LiveStreamingModel.ShowUrlsInvalid = false;

            LiveStreamingModel.IsLsEdit = true;
            LiveStreamingModel.ChannelName = selectedLiveStreaming?.StreamName;
            LiveStreamingModel.StreamingUrl = selectedLiveStreaming?.StreamingUrl;
            LiveStreamingModel.StreamingKey = selectedLiveStreaming?.StreamKey;
            LiveStreamingModel.SelectedLiveStreamingOption = new LiveStreamingOptions()
                { Description = Properties.Resources.StrSelect, LiveStreamOption = LiveStreamOption.None };
            switch (selectedLiveStreaming?.StreamPlatform)
            {
                case "yt":
                    // FirstOrDefault yields null when the option list has no matching entry,
                    // leaving the selection empty.
                    LiveStreamingModel.SelectedLiveStreamingOption = LiveStreamingOptions?.FirstOrDefault(o => o.LiveStreamOption == LiveStreamOption.Youtube);
                    break;
                case "fb":
                    LiveStreamingModel.SelectedLiveStreamingOption = LiveStreamingOptions?.FirstOrDefault(o => o.LiveStreamOption == LiveStreamOption.Facebook);
                    break;
                case "custom":
                    LiveStreamingModel.SelectedLiveStreamingOption = LiveStreamingOptions?.FirstOrDefault(o => o.LiveStreamOption == LiveStreamOption.Custom);
                    break;
            }

            // The clone's Id is used later by the save; if Clone does not return this type, the
            // as-cast stores null.
            _liveStreamConfigurationModel = selectedLiveStreaming?.Clone() as LiveStreamConfigurationModel;
        }

        /// <summary>
        /// Only edits show a success dialog; new channels close silently. The refresh message is
        /// what makes the list view model reload its channels.
        /// </summary>
        private async Task UpdateLiveStreamsAsync(string typeText)
        {
            if (LiveStreamingModel.IsLsEdit)
            {
                await DialogService.ShowOkDialog(
                    string.Format(Properties.Resources.StrLivestreamingsettingsUpdatesuccessfully, typeText),
                    Properties.Resources.strLiveStream);
            }

            CloseOverlayViews();
            MessengerInstance.Send(new RefreshLiveStreaming());
        }

        /// <summary>
        /// New channels are refused once the count reaches the limit: with a limit of 10 and 10
        /// channels, the dialog shows, the overlay closes and false is returned. A null LiveStreams
        /// makes the comparison false, so the check passes.
        /// </summary>
        public async Task<bool> ValidateLimitAsync()
        {
            //If Creating new limit check is needed, else edit no need to check the limit
            if(!LiveStreamingModel.IsLsEdit && LiveStreams?.Count >= MaxLiveChannelLimit)
            {
                await DialogService.ShowConfirmDialog(
                   string.Format(Properties.Resources.ChannelLimitMessage, MaxLiveChannelLimit),
                   Properties.Resources.ChannelFailureLabel,
                   Properties.Resources.strClose, string.Empty, true, false, true);
                CloseOverlayViews();
                return false;
            }
            return true;
        }
        #endregion
    }
}
