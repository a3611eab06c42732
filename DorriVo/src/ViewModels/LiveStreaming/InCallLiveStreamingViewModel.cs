/*
 * Drives the in-call live-streaming overlay: it lists the user's saved streaming channels and lets
 * one be checked. It then sends that channel's server URL and key to the backend and starts or
 * stops the stream. Init chooses between the channel list (not yet live) and the stop prompt
 * (already live). The GoLive command runs the start sequence: ProcessCustomFlags copies the chosen
 * channel into StreamingUrl, StreamingKey and StreamingOption, GetLiveStreamingModel wraps them,
 * PreStreamingUpdates sends the settings and StartLiveStreaming signals the start, and the outcome
 * is broadcast through the messenger. The view flags IsInCallChannelView, IsSettingsView and
 * AfterGolive are shared state that these steps toggle, so GoLive acts only while the channel view
 * is showing.
 */
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui.Meetings;
using DorriVo.Entities.Ui.Webinar;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DorriVo.ModelLayer.Meetings.Interfaces;
using Timer = System.Windows.Forms.Timer;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;

namespace NORVITRO.ViewModels.LiveStreaming
{
    /// <summary>
    /// Members such as LiveStreams, LiveStreamingModel, DialogService, GlobalInstance and
    /// MessengerInstance are used here without being declared, so they come from
    /// LiveStreamingBaseViewModel.
    /// </summary>
    public class InCallLiveStreamingViewModel : LiveStreamingBaseViewModel
    {
        #region Private Members Start

        /// <summary>
        /// Identifies this class in every log entry written by its catch blocks and its warning.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = nameof(InCallLiveStreamingViewModel) };

        /// <summary>
        /// Created anew by SetupProgressTimer on each Init while not live; the tick handler at the
        /// end of its count and HandleLiveStreamingFailure both stop it and detach the handler.
        /// </summary>
        private Timer _liveStreamingProgressTimer;

        private string _statusHeading = string.Empty;
        private string _progressText = string.Empty;
        private string _pageHeading = string.Empty;
        private bool _insideCallLiveStreaming;
        private bool _afterGoLive;
        private bool _showCloseButton;
        private string _streamingUrl = string.Empty;
        private string _streamingKey = string.Empty;
        private string _channelName = string.Empty;
        private bool _isInCallStreamView;
        private LiveStreamConfigurationModel _selectedLiveStreaming;
        private bool _isSettingsView;
        private int _streamingProgress;
        private bool _isLiveStreaming;
        private bool _isIncallChannelView;
        private bool _isChanged;
        private LiveStreamingOptions _selectedLiveStreamingOption;
        private LiveStreamOption _streamingOption;
        private bool _isWebinar;
        private string _selectedPlatfrom = string.Empty;

        #endregion Private Members End

        #region Constructor

        public InCallLiveStreamingViewModel(ILiveStreamingModel liveStreamingModel, IMeetingDialogService dialogService) : base(dialogService, liveStreamingModel)
        {
        }

        #endregion

        #region Commands Start

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand, so a binding keeps
        /// whichever instance it read.
        /// </summary>
        public ICommand AddStreamingCommand => new RelayCommand(AddStreamingCommandMethod);

        public ICommand SelectStreamingCommand
        {
            get { return new RelayCommand(SelectStreamingCommandMethod); }
        }

        public ICommand GoLiveCommand
        {
            // The string command parameter is ignored, and the caller does not await the async
            // lambda, so exceptions have to be caught inside GoLiveCommandMethod, as they are.
            get { return new RelayCommand<string>(async x => await GoLiveCommandMethod()); }
        }

        public ICommand StopLiveStreamingCommand
        {
            // Same pattern as GoLiveCommand; StopLiveStreamingMethodAsync catches its own
            // exceptions.
            get { return new RelayCommand<string>(async x => await StopLiveStreamingMethodAsync()); }
        }

        #endregion

        #region Public Properties Start

        public bool InsideCallStreaming
        {
            get => _insideCallLiveStreaming;
            set
            {
                _insideCallLiveStreaming = value;
                RaisePropertyChanged(nameof(InsideCallStreaming));
            }
        }

        /// <summary>
        /// Set true by ProcessCustomFlags when a go-live attempt begins; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool AfterGolive
        {
            get => _afterGoLive;
            set
            {
                _afterGoLive = value;
                RaisePropertyChanged(nameof(AfterGolive));
            }
        }

        public bool ShowCloseButton
        {
            get => _showCloseButton;
            set
            {
                _showCloseButton = value;
                RaisePropertyChanged(nameof(ShowCloseButton));
            }
        }

        public bool IsInCallStreamView
        {
            get => _isInCallStreamView;
            set
            {
                _isInCallStreamView = value;
                RaisePropertyChanged(nameof(IsInCallStreamView));
            }
        }

        public string StatusHeading
        {
            get => _statusHeading;
            set
            {
                _statusHeading = value;
                RaisePropertyChanged(nameof(StatusHeading));
            }
        }

        public LiveStreamConfigurationModel SelectedLiveStreaming
        {
            get => _selectedLiveStreaming;
            // A non-null value is looked up in LiveStreams by Id, and that entry, not the passed
            // instance, is marked checked. A null value is stored without raising a change
            // notification, so bindings keep the previous selection.
            set
            {
                _selectedLiveStreaming = value;
                if (_selectedLiveStreaming != null)
                {
                    var platform =
                        LiveStreams.FirstOrDefault(x => x.Id == _selectedLiveStreaming.Id);
                    // Chained assignment: both IsChecked and IsChanged become true.
                    IsChanged = platform.IsChecked = true;
                    RaisePropertyChanged(nameof(SelectedLiveStreaming));
                }
            }
        }

        public bool IsSettingsView
        {
            get => _isSettingsView;
            set
            {
                _isSettingsView = value;
                RaisePropertyChanged(nameof(IsSettingsView));
            }
        }

        public int StreamingProgress
        {
            get => _streamingProgress;
            set
            {
                _streamingProgress = value;
                RaisePropertyChanged(nameof(StreamingProgress));
            }
        }

        public string ProgressText
        {
            get => _progressText;
            set
            {
                _progressText = value;
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        /// <summary>
        /// Init reads this to choose between the channel list and the stop prompt;
        /// UpdateLiveStreamResponse sets it true and HandleLiveStreamingFailure sets it false.
        /// </summary>
        public bool IsLiveStreaming
        {
            get => _isLiveStreaming;
            set
            {
                _isLiveStreaming = value;
                RaisePropertyChanged(nameof(IsLiveStreaming));
            }
        }

        public string PageHeading
        {
            get => _pageHeading;
            set
            {
                _pageHeading = value;
                RaisePropertyChanged(nameof(PageHeading));
            }
        }

        public bool IsInCallChannelView
        {
            get => _isIncallChannelView;
            set
            {
                _isIncallChannelView = value;
                RaisePropertyChanged(nameof(IsInCallChannelView));
            }
        }

        public bool IsChanged
        {
            get => _isChanged;
            set
            {
                _isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public LiveStreamingOptions SelectedLiveStreamingOption
        {
            get => _selectedLiveStreamingOption;
            set
            {
                _selectedLiveStreamingOption = value;
                RaisePropertyChanged(nameof(SelectedLiveStreamingOption));
            }
        }

        public LiveStreamOption StreamingOption
        {
            get => _streamingOption;
            set
            {
                _streamingOption = value;
                RaisePropertyChanged(nameof(StreamingOption));
            }
        }

        public string StreamingUrl
        {
            get => _streamingUrl;
            set
            {
                _streamingUrl = value;
                // Each of the three channel fields re-evaluates IsChanged before notifying, so
                // IsChanged already matches the new value when this property's change is raised.
                CheckSaveEnabel();
                RaisePropertyChanged(nameof(StreamingUrl));
            }
        }

        public string StreamingKey
        {
            get => _streamingKey;
            set
            {
                _streamingKey = value;
                CheckSaveEnabel();
                RaisePropertyChanged(nameof(StreamingKey));
            }
        }

        public string ChannelName
        {
            get => _channelName;
            set
            {
                _channelName = value;
                CheckSaveEnabel();
                RaisePropertyChanged(nameof(ChannelName));
            }
        }

        public bool IsWebinar
        {
            get => _isWebinar;
            set
            {
                _isWebinar = value;
                RaisePropertyChanged(nameof(IsWebinar));
            }
        }

        /// <summary>
        /// Holds the platform name returned by GetStreamType, which Init puts into the stop
        /// heading.
        /// </summary>
        public string SelectedPlatfrom
        {
            get { return _selectedPlatfrom; }
            set
            {
                _selectedPlatfrom = value;
                RaisePropertyChanged(nameof(SelectedPlatfrom));
            }
        }

        #endregion Public Properties End

        #region public Methods Start

        /// <summary>
        /// Resets progress and picks the panel from IsLiveStreaming. When not live, it shows the
        /// channel list, prepares a fresh progress timer and reloads saved channels. When live, it
        /// sets only the stop prompt and a heading naming the current platform. GoLive leaves
        /// IsInCallChannelView false, and calling Init again while not live sets it back to true.
        /// </summary>
        public async Task Init(LiveStreamPortalDetails details = null)
        {
            //present if already live streaming 
            ProgressText = string.Empty;
            StreamingProgress = 0;
            ShowCloseButton = true;
            // Both views show only when not already live; for example, IsLiveStreaming false gives
            // true for both.
            IsInCallStreamView = IsInCallChannelView = !IsLiveStreaming;
            IsSettingsView = false;

            if (!IsLiveStreaming)
            {
                PageHeading = Resources.LiveStreamHeader;
                IsSettingsView = false;
                IsChanged = false;
                SetupProgressTimer();
                await FetchChannels();
            }
            else
            {
                StatusHeading = Resources
                    .StopLiveStreamingAskMessage;

                var streamingType = string.Empty;
                // GetStreamType fills streamingType through its ref argument; only the returned
                // platform name is used here.
                SelectedPlatfrom = LiveStreamingModel.GetStreamType(StreamingOption, ref streamingType);

                PageHeading = string
                    .Format(Resources.StopLiveStreamingLabel, SelectedPlatfrom);
            }
        }

        #endregion Public Methods End

        #region Private Methods Start
        /// <summary>
        /// Opens the create/edit overlay. Its view model gets this dialog service and the same
        /// LiveStreams collection reference. If the located view is null or its DataContext is not
        /// a CreateOrEditLiveStreamingViewModel, nothing happens.
        /// </summary>
        private void AddStreamingCommandMethod()
        {
            IView editLiveStreamingView = ViewModelLocator.GetView<CreateOrEditLiveStreamingViewModel>(false);
            CreateOrEditLiveStreamingViewModel editLiveStreamingViewModel
                = editLiveStreamingView?.DataContext as CreateOrEditLiveStreamingViewModel;
            if (editLiveStreamingViewModel != null)
            {

                editLiveStreamingViewModel.IsInCallStreamView = true;
                editLiveStreamingViewModel.DialogService = DialogService;
                editLiveStreamingViewModel.PageHeading = Resources.LiveStreamHeader;
                editLiveStreamingViewModel.LiveStreams = LiveStreams;
                editLiveStreamingViewModel.ShowCloseButton = true;
                editLiveStreamingViewModel.InitLiveStreamingOptions();
                editLiveStreamingViewModel.IsWebinar = IsWebinar;
                editLiveStreamingViewModel.CleanView();
                // This overlay closes first, which also unchecks every entry in the shared
                // LiveStreams; only then does the editor open.
                CloseOverlayViews();
                editLiveStreamingViewModel.OpenOverlayViews(editLiveStreamingView, true);
            }
        }


        /// <summary>
        /// Loads the checked channel into the editable fields before going live. In the channel
        /// view it copies the name, URL and key, each setter re-running CheckSaveEnabel, and maps
        /// the platform code to StreamingOption; otherwise the option comes from
        /// SelectedLiveStreamingOption. Either way it leaves the channel view, so a second GoLive
        /// does nothing until CloseOverlayViews or Init sets IsInCallChannelView again.
        /// </summary>
        private void ProcessCustomFlags()
        {
            if (IsInCallChannelView)
            {
                ChannelName = SelectedLiveStreaming?.StreamName;
                StreamingUrl = SelectedLiveStreaming?.StreamingUrl;
                StreamingKey = SelectedLiveStreaming?.StreamKey;
                // Any code other than yt, fb or custom, or no selection at all, leaves
                // StreamingOption at its previous value.
                switch (SelectedLiveStreaming?.StreamPlatform)
                {
                    case "yt":
                        StreamingOption = LiveStreamOption.Youtube;
                        break;
                    case "fb":
                        StreamingOption = LiveStreamOption.Facebook;
                        break;
                    case "custom":
                        StreamingOption = LiveStreamOption.Custom;
                        break;
                }

                GetLiveStreamingModel();
            }
            else
            {
                StreamingOption = SelectedLiveStreamingOption.LiveStreamOption;
            }
            IsSettingsView = false;
            IsInCallChannelView = false;
            AfterGolive = true;
        }

        /// <summary>
        /// Loads saved channels into the base list through AddLiveStreams and refreshes
        /// NoLiveStreams. Any exception is logged and not rethrown, so Init still completes.
        /// </summary>
        public async Task FetchChannels()
        {
            try
            {
                var response = await LiveStreamingModel.GetLiveStreams();
                AddLiveStreams(response);
                RaisePropertyChanged(nameof(NoLiveStreams));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(FetchChannels));
            }
        }

        /// <summary>
        /// Sends the start signal; the last argument is false here, while
        /// StopLiveStreamingMethodAsync passes true. On a 200 reply whose JSON has success set, it
        /// copies a non-blank streamPageUrl into model. Returns the raw response, or null if the
        /// call itself threw. If parsing or the write to model throws after the reply arrived,
        /// response is already assigned, so the caller still sees the 200 status.
        /// </summary>
        private async Task<HttpResponseMessage> SignalLiveStream(string dorrivoId, string type, LiveStreamingModel model = null)
        {
            HttpResponseMessage response = null;
            try
            {
                response = await LiveStreamingModel.StartStopLiveStream(dorrivoId, type, false);
                if (response != null && response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                {
                    var postContent = await response.Content.ReadAsStringAsync();
                    LiveStreamingDataModel liveStreamUrlResponse = JsonConvert.DeserializeObject<LiveStreamingDataModel>(postContent);
                    if (liveStreamUrlResponse.success)
                    {
                        if (!string.IsNullOrWhiteSpace(liveStreamUrlResponse.streamPageUrl))
                        {
                            model.streamPageUrl = liveStreamUrlResponse?.streamPageUrl;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SignalLiveStream));
            }
            return response;
        }
        /// <summary>
        /// IsChanged is true only when URL and key are non-empty and the name has a non-space
        /// character; for example, a name of "  " keeps it false.
        /// </summary>
        private void CheckSaveEnabel()
        {
            if (!string.IsNullOrEmpty(StreamingUrl) &&
                !string.IsNullOrEmpty(StreamingKey) &&
                !string.IsNullOrWhiteSpace(ChannelName))
            {
                IsChanged = true;
            }
            else
            {
                IsChanged = false;
            }
        }
        /// <summary>
        /// Builds a fresh enabled model from the current URL and key only, so those fields must
        /// already hold the chosen channel, as ProcessCustomFlags ensures in GoLiveCommandMethod.
        /// </summary>
        private LiveStreamingModel GetLiveStreamingModel()
        {
            return new LiveStreamingModel()
            {
                enabled = true,
                serverUrl = StreamingUrl,
                streamKey = StreamingKey
            };
        }

        /// <summary>
        /// Maps a state to its resource text; a state without a case leaves ProgressText unchanged.
        /// </summary>
        private void ReportProgressMessage(ProgressState state)
        {
            switch (state)
            {
                case ProgressState.Prepare:
                    ProgressText = Resources.LiveStreamingPrepareMessage;
                    break;
                case ProgressState.Setup:
                    ProgressText = Resources.LiveStreamingSetupMessage;
                    break;
                case ProgressState.Success:
                    ProgressText = Resources.WebinarLiveStreamingSuccess;
                    break;
                case ProgressState.Failure:
                    ProgressText = Resources.WebinarLiveStreamingFailure;
                    break;
            }
        }

        /// <summary>
        /// Broadcasts the final go-live outcome together with the model on this view model's
        /// messenger.
        /// </summary>
        private void SignalLiveStreamResponse(LiveStreamingModel model, bool success)
        {
            MessengerInstance.Send(new LiveStreamingGeneralStatus { LiveStreamingModel = model, IsSuccess = success });
        }

        /// <summary>
        /// Asks the backend to stop the stream, using the type derived from StreamingOption. It
        /// closes the overlay only if the reply is 200 and its JSON reports success. The body is
        /// read before the status check so a failing reply's text can go into the warning.
        /// IsLiveStreaming is not changed here.
        /// </summary>
        private async Task StopLiveStreamingMethodAsync()
        {
            try
            {
                var streamingType = string.Empty;

                LiveStreamingModel.GetStreamType(StreamingOption, ref streamingType);
                // If LiveStreamingModel is null, the awaited value is null, and the
                // NullReferenceException this raises is caught and logged below.
                var response = await LiveStreamingModel
                  ?.StartStopLiveStream(GlobalInstance?.DorrivoId, streamingType, true);

                var postContent = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.OK && response.IsSuccessStatusCode)
                {
                    LiveStreamingDataModel liveStreamUrlResponse = JsonConvert.DeserializeObject<LiveStreamingDataModel>(postContent);
                    if(liveStreamUrlResponse?.success == true)
                    {
                        MessengerInstance.Send(new CloseMeetingOverlayView());
                    }
                }
                else
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification,
                      postContent.ToString() + " Fail to StopLiveStream", nameof(StopLiveStreamingMethodAsync));
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(StopLiveStreamingMethodAsync));
            }
        }
        #endregion Private Methods End

        /// <summary>
        /// Selects the first checked entry. With none checked, IsChanged becomes false and
        /// SelectedLiveStreaming is set to null without notification. With one checked, the setter
        /// marks it again and sets IsChanged true.
        /// </summary>
        private void SelectStreamingCommandMethod()
        {
            var isSelected = LiveStreams.FirstOrDefault(x => x.IsChecked);
            IsChanged = isSelected != null;
            SelectedLiveStreaming = isSelected;
        }

        /// <summary>
        /// Unchecks every channel, tells listeners to close the overlay and returns to the channel
        /// view, so the next GoLive is accepted again.
        /// </summary>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
            if (LiveStreams != null)
            {
                // ToList gives a List so ForEach can be used; the IsChecked changes apply to the
                // original items.
                LiveStreams.ToList().ForEach(x =>
                {
                    x.IsChecked = false;
                });
            }
            MessengerInstance.Send(new CloseMeetingOverlayView());
            IsInCallChannelView = true;
            IsSettingsView = false;
        }


        /// <summary>
        /// Runs the start sequence only while the channel view is showing. The settings update must
        /// return 200 before the start signal is sent, and either failure goes through
        /// HandleLiveStreamingFailure. The outcome is broadcast with Streamingtype filled in unless
        /// an exception escapes; in that case it is only logged and no status message is sent.
        /// </summary>
        private async Task GoLiveCommandMethod()
        {
            bool isFailure = false;
            try
            {
                if (IsInCallChannelView)
                {
                    ProcessCustomFlags();
                    // Built after ProcessCustomFlags so it carries the selected channel's URL and
                    // key.
                    LiveStreamingModel model = GetLiveStreamingModel();
                    var streamingType = string.Empty;
                    LiveStreamingModel.GetStreamType(StreamingOption, ref streamingType);
                    var updateStreamResponse = await PreStreamingUpdates(model, streamingType);

                    // PreStreamingUpdates returns null when the update call throws. A null
                    // response is then handled as a failure.
                    if (updateStreamResponse?.StatusCode == HttpStatusCode.OK)
                    {
                        // isFailure goes in as false and comes back true only if the start signal
                        // fails.
                        isFailure = await StartLiveStreaming(isFailure, model, streamingType, updateStreamResponse);
                    }
                    else
                    {
                        HandleLiveStreamingFailure(out isFailure);
                    }
                    model.Streamingtype = streamingType;
                    SignalLiveStreamResponse(model, !isFailure);
                    // The overlay is closed here as well as inside StartLiveStreaming, so it also
                    // closes on the path where the settings update failed.
                    GlobalInstance.CloseMeetingOverlayView(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(_entityIdentification, ex, nameof(GoLiveCommandMethod));
            }
        }

        /// <summary>
        /// Closes the overlay and sends the start signal. On 200, it marks the stream live using
        /// the settings-update response rather than the signal response; otherwise it records the
        /// failure. On success it returns the incoming isFailure unchanged.
        /// </summary>
        private async Task<bool> StartLiveStreaming(bool isFailure, LiveStreamingModel model, string type, HttpResponseMessage updateStreamResponse)
        {
            // SignalLiveStream returns null when its call throws, and the StatusCode check below
            // then treats it as a failure.
            GlobalInstance.CloseMeetingOverlayView(false);

            var signalStreamResponse = await SignalLiveStream(GlobalInstance.DorrivoId, type, model);
            if (signalStreamResponse?.StatusCode == HttpStatusCode.OK)
            {
                await UpdateLiveStreamResponse(updateStreamResponse, type);
            }
            else
            {
                HandleLiveStreamingFailure(out isFailure);
            }
            return isFailure;
        }

        /// <summary>
        /// Reads the body of the earlier settings update, tags it with the stream type and sends it
        /// on the default messenger. IsLiveStreaming becomes true even if the body parses to null,
        /// in which case a null SuccessResponse is sent.
        /// </summary>
        private async Task UpdateLiveStreamResponse(HttpResponseMessage updateStreamResponse, string type)
        {
            var postContent = await updateStreamResponse.Content.ReadAsStringAsync();
            SuccessResponse sr = JsonConvert.DeserializeObject<SuccessResponse>(postContent);
            if (sr != null)
            {
                sr.type = type;
            }
            IsLiveStreaming = true;
            Messenger.Default.Send(sr);
        }


        /// <summary>
        ///  UpdateSettings(Channel,UrlStream ,StreamingKey)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> PreStreamingUpdates(LiveStreamingModel model, string type)
        {
            HttpResponseMessage response = null;
            try
            {
                response =
                    await LiveStreamingModel.UpdateLiveStream(GlobalInstance?.DorrivoId, model, type);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(PreStreamingUpdates));
            }
            return response;
        }



        /// <summary>
        /// Shows the failure text, zeroes progress and marks the stream not live. It also stops the
        /// progress timer and detaches its handler so no further tick changes StreamingProgress. It
        /// reports through the out parameter so callers set their flag in one call.
        /// </summary>
        private void HandleLiveStreamingFailure(out bool failure)
        {
            ReportProgressMessage(ProgressState.Failure);
            failure = true;
            StreamingProgress = 0;
            IsLiveStreaming = false;
            if (_liveStreamingProgressTimer != null)
            {
                _liveStreamingProgressTimer.Stop();
                _liveStreamingProgressTimer.Tick -= LiveStreamingProgressTimer_Tick;
            }
        }

        /// <summary>
        /// Creates a new one-second WinForms timer, whose Tick runs on the UI thread, and attaches
        /// the handler; the timer is not started here.
        /// </summary>
        private void SetupProgressTimer()
        {
            _liveStreamingProgressTimer = new Timer();
            _liveStreamingProgressTimer.Interval = 1000;
            _liveStreamingProgressTimer.Tick += LiveStreamingProgressTimer_Tick;
        }

        /// <summary>
        /// Raises StreamingProgress by one per tick until it reaches 10; the next tick resets it to
        /// 0 and stops the timer. Starting from 0, it shows 10 after ten ticks, about ten seconds,
        /// and is reset on the eleventh.
        /// </summary>
        private void LiveStreamingProgressTimer_Tick(object sender, EventArgs e)
        {
            if (StreamingProgress < 10)
            {
                StreamingProgress++;
            }
            else
            {
                StreamingProgress = 0;
                if (_liveStreamingProgressTimer != null)
                {
                    _liveStreamingProgressTimer.Stop();
                    _liveStreamingProgressTimer.Tick -= LiveStreamingProgressTimer_Tick;
                }
            }
        }
    }
}
