/*
 * Backs a live-streaming settings form. The URL, key, channel name and chosen platform are
 * bindable properties, and each edit recomputes a dirty flag, set only when the three text fields
 * are filled and a platform other than the placeholder is selected. ValidateLiveStreamInput checks
 * that the URL matches the chosen YouTube or Facebook platform, while a custom platform skips the
 * check. The async methods forward to ILiveStreamingService, log any exception and return null
 * instead; CreateUpdateLiveStream builds its request from the current form values. CleanUp resets
 * the form to empty fields and a placeholder selection.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Webinar;
using DorriVo.ModelLayer.Meetings.Interfaces;
using NORVITRO.Services.Interfaces;
using DorriVo.Common.Properties;

namespace DorriVo.ModelLayer.Meetings
{
    public class LiveStreamingModel : ViewModelBase, ILiveStreamingModel
    {
        #region Protected Member Variables
        protected readonly ILiveStreamingService _liveStreamingService;
        #endregion


        #region Private Fields
        private static readonly IEntityIdentification _entityIdentification =
            new EntityIdentification { EntityName = "LiveStreamingModel" };

        private string _validationMessages = string.Empty;
        private string _streamingUrl = string.Empty;
        private string _streamingKey = string.Empty;
        private string _channelName = string.Empty;

        
        /// <summary>
        /// Mostly changed by MarkIsDirty, which writes this field directly, so those changes raise
        /// no IsDirty notification.
        /// </summary>
        private bool _isDirty = false;
        private LiveStreamingOptions _selectedLiveStreamingOption;
        private bool _showUrlsInvalid;
        #endregion
        /// <summary>
        /// While true, the selection setter ignores null, so the chosen platform survives a cleared
        /// selection in edit mode.
        /// </summary>
        public bool IsLsEdit { get; set; } 

        #region Properties
        public string ValidationMessages
        {
            get => _validationMessages;
            set
            {
                _validationMessages = value;
                RaisePropertyChanged(nameof(ValidationMessages));
            }
        }
        public bool IsDirty
        {
            get => _isDirty;
            set
            {
                _isDirty = value;
                RaisePropertyChanged(nameof(IsDirty));
            }
        }

        public string StreamingUrl
        {
            get => _streamingUrl;
            set
            {
                _streamingUrl = value;
                // Each text setter recomputes the dirty flag before raising its change.
                MarkIsDirty();
                RaisePropertyChanged(nameof(StreamingUrl));
            }
        }
        public string StreamingKey
        {
            get => _streamingKey;
            set
            {
                _streamingKey = value;
                MarkIsDirty();
                RaisePropertyChanged(nameof(StreamingKey));
            }
        }
        public string ChannelName
        {
            get => _channelName;
            set
            {
                _channelName = value;
                MarkIsDirty();
                RaisePropertyChanged(nameof(ChannelName));
            }
        }

        public LiveStreamingOptions SelectedLiveStreamingOption
        {
            get => _selectedLiveStreamingOption;
            set
            {
                // In edit mode null is dropped without any notification; outside it null is
                // stored, and MarkIsDirty then treats it as a chosen platform.
                if (IsLsEdit && value == null)
                    return;
                _selectedLiveStreamingOption = value;
                MarkIsDirty();
                RaisePropertyChanged(nameof(SelectedLiveStreamingOption));
            }
        }


        public bool ShowUrlsInvalid
        {
            get => _showUrlsInvalid;
            set
            {
                _showUrlsInvalid = value;
                RaisePropertyChanged(nameof(ShowUrlsInvalid));
            }
        }

        #endregion

       public LiveStreamingModel(ILiveStreamingService liveStreamingService)
        {
            _liveStreamingService = liveStreamingService;
        }

        public async Task<HttpResponseMessage> StartStopLiveStream(string dorrivoId, string liveStreamType,bool stop= false)
        {
            // Each service wrapper here returns null when the call throws, after logging, so
            // callers must test for null rather than catch.
            HttpResponseMessage response = null;
            try
            {
                response = await _liveStreamingService.StartStopLiveStream(dorrivoId, liveStreamType, stop);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return response;
        }
        public async Task<HttpResponseMessage> UpdateLiveStream(string dorrivoId,DorriVo.Entities.Ui.Webinar.LiveStreamingModel model, string liveStreamType)
        {
            HttpResponseMessage response = null;
            try
            {
                response = await _liveStreamingService.UpdateLiveStream(dorrivoId, model, liveStreamType);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return response;
        }
        public async Task<NORVITRO.Services.Models.ServiceResult<LiveStreamingDataModel>> CreateUpdateLiveStream(string type,bool isUpdate=false,string id="")
        {
            NORVITRO.Services.Models.ServiceResult<LiveStreamingDataModel> response = null;
            try
            {
                // The request is built from the form's current text fields; type is the platform
                // code, such as one set by GetStreamType.
                LiveStreamingDataModel model = new LiveStreamingDataModel()
                {
                    streamingUrl = StreamingUrl,
                    streamKey = StreamingKey,
                    streamName = ChannelName,
                    streamPlatform = type
                };
                response = await _liveStreamingService.CreateUpdateLiveStream(model, isUpdate, id);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return response;
        }
        public async Task<System.Collections.Generic.IList<LiveStreamingDataModel>> GetLiveStreams()
        {
            System.Collections.Generic.IList<LiveStreamingDataModel> response = null;
            try
            {
               response = await _liveStreamingService.GetLiveStreams();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return response;
        }
        public async Task<HttpResponseMessage> DeleteLiveStream(string liveStreamId)
        {
            HttpResponseMessage response = null;
            try
            {
                response = await _liveStreamingService.DeleteLiveStream(liveStreamId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            return response;
        }

        public string GetStreamType(LiveStreamOption streamingOption, ref string type)
        {
            // Options without a case, such as None, leave type unchanged and return an empty name.
            string streamingName = string.Empty;
            switch (streamingOption)
            {
                case LiveStreamOption.Youtube:
                    // Example: Youtube sets type to "yt" and returns the resource string
                    // strYoutube.
                    type = "yt";
                    streamingName = Resources.strYoutube;
                    break;
                case LiveStreamOption.Facebook:
                    type = "fb";
                    streamingName = Resources.StrFacebook;
                    break;
                case LiveStreamOption.Custom:
                    type = "custom";
                    streamingName = Resources.StrCustom;
                    break;
            }
            return streamingName;
        }
        public bool ValidateLiveStreamInput()
        {
            StringBuilder errors = new StringBuilder();
            // Messages are cleared first so earlier failures do not carry over; ShowUrlsInvalid,
            // by contrast, is set on failure and not cleared on success.
            ValidationMessages = string.Empty;

            // Requires a non-null selection; the custom platform bypasses the URL check entirely.
            bool permitNext = CheckLiveStreamingUrl(errors, SelectedLiveStreamingOption.LiveStreamOption == LiveStreamOption.Custom);

            if (!permitNext)
            {
                ValidationMessages = ValidationMessages + errors.ToString();
                ShowUrlsInvalid = true;
            }

            return permitNext;
        }
        private bool CheckLiveStreamingUrl(StringBuilder errors,bool iscustom)
        {
            // Lower-casing makes the platform match case-insensitive; StreamingUrl must be
            // non-null here.
            if (!iscustom && !CheckStreamingPlatform(StreamingUrl.ToLower()))
            {
                errors.Append(Resources.LiveInvalidStreamingUrl);
                return false;
            }
            return true;
        }

        public bool CheckStreamingPlatform(string Source)
        {
            // Example: a URL containing Constants.Youtubepathname passes only when YouTube is
            // selected; with Facebook selected it fails unless it also contains
            // Constants.Facebookpathname.
            if (Source.Contains(Constants.Youtubepathname))
            {
                if (SelectedLiveStreamingOption.LiveStreamOption.Equals(LiveStreamOption.Youtube))
                {
                    return true;
                }
            }
            if (Source.Contains(Constants.Facebookpathname))  //check for facebook url
            {
                if (SelectedLiveStreamingOption.LiveStreamOption.Equals(LiveStreamOption.Facebook))
                {
                    return true;
                }
            }
            return false;
        }

        public void MarkIsDirty()
        {
            // ChannelName needs non-whitespace text, but the URL and key only need to be
            // non-empty, so a key of spaces still counts.
            if (!string.IsNullOrEmpty(StreamingUrl) && !string.IsNullOrEmpty(StreamingKey) && !string.IsNullOrWhiteSpace(ChannelName))
            {
                // A null selection or description compares unequal to the placeholder text, so it
                // counts as a chosen platform.
                if (Resources.StrSelect != SelectedLiveStreamingOption?.Description?.ToString())
                {
                    _isDirty = true;
                    return;
                }
            }

            _isDirty = false;
        }

        public void CleanUp()
        {
            // Each setter reruns MarkIsDirty, so once the fields are empty the flag ends false.
            StreamingKey = string.Empty;
            StreamingUrl = string.Empty;
            ChannelName = string.Empty;
            // The placeholder replaces the selection even in edit mode, because the setter rejects
            // only null.
            SelectedLiveStreamingOption = new LiveStreamingOptions()
            {
                Description = Resources.StrSelect,
                LiveStreamOption = LiveStreamOption.None
            };
            ShowUrlsInvalid = false;
        }
    }
}
