/*
 * Holds the client's application configuration, with a default for most settings so that a new
 * instance is usable before any other values are assigned. Scalar and array defaults come from
 * property initializers, which run before the constructor body. The constructor then calls
 * SetDefaultValues to build the nested objects: keys, cloud and file logging, bandwidth profiles,
 * popup tips and event URLs. SetDefaultValues in turn calls GetDefaultVBImages to build the
 * default virtual-background list. IsWebSupportedMediaEnginesExists is the only public method, and
 * it checks a call's media engine against webSupportedMediaEngines. The companion classes below
 * carry the nested settings.
 */
using System.Collections.Generic;
using DorriVo.Entities.Enums;
using System;
using System.Linq;
using DorriVo.Entities.RequestModels;
using DorriVo.Constant;
using System.Web;

namespace DorriVo.Entities.ResponseModels
{
    public class AppConfig
    {

        /// <summary>
        /// forceUpgrade, version and every other member without an initializer or a
        /// SetDefaultValues assignment start at false, null or zero.
        /// </summary>
        public bool forceUpgrade { get; set; }

        public string version { get; set; }
        public bool Pinning_Enabled { get; set; }
        public bool isDiagnosticsEventsCaptureEnabled { get; set; }
        public bool ShowEnvironmentSelectionPopup { get; set; }
        public bool isAudioProcessingFeatureEnabled { get; set; }

        /// <summary>
        /// Starts null, since nothing here gives it a default, unlike popupTipsFeatures.
        /// </summary>
        public List<WhatsNewFeature> WhatsNewFeature { get; set; }
        public bool DisableSOLLERASpecificVPNConfiguration { get; set; }
        public bool IsBitrateConfigurationSet { get; set; }
        public bool EnableBitrateConfigurationInCustomLayout { get; set; }
        public bool NoInternetCheckEnabled { get; set; }
        public bool AppHangCaptureEnabled { get; set; }
        public bool IsLastmileTestEnabled { get; set; }
        public bool isFileDataProtectionEnabled { get; set; }

        public BrandingUrlInfo BrandingUrlInfo { get; set; }

        public string PubNubPublishKey { get; set; }
        public string PubNubSubscribeKey { get; set; }

        /// <summary>
        /// Nullable, so it starts null and stays distinguishable from an explicit 0.
        /// </summary>
        public uint? agoraAreaCode { get; set; }
        public string agoraAppID { get; set; }

        public NorvitroLogging NORVITROLoggingConfig { get; set; }
        public NorvitroLogging AgoraLogConfig { get; set; }
        public CloudLogging CloudLogginConfig { get; set; }
        public AgoraBandwidthConfig agoraBandwidthConfig { get; set; }

        public bool disableProxyForHttpClient { get; set; }
        public bool disableProxyDetection { get; set; }
        public bool disablePingCheck { get; set; }

        public bool IsVoucherBannerEnable { get; set; }
        public bool IsTimerBasedRenderRequired { get; set; }

        public EventsUrlInfo EventsUrlInfo { get; set; }
        public bool isRemoteSubscribeFallbackRequired { get; set; }
        public bool IsLoudestSpeakerTimerRequired { get; set; }
        public bool isEnableDailyReStart { get; set; }
        public bool IsDeviceSwitchToastEnabled { get; set; }
        public bool isLiveStreamingFallbackEnabled { get; set; }
        public List<string> SupportedVersions { get; set; }
        public int SecondsToWaitBeforeSendingFailureScreenShareEvent { get; set; }
        public bool isCreateCoHostFeatureEnabled { get; set; }
        public bool isInviteeParticipantFeatureEnabled { get; set; }
        /// <summary>
        /// The constructor fills this with 15 local file paths through GetDefaultVBImages, and
        /// assigning a new array discards them.
        /// </summary>
        public DynamicVBProperties[] DefaultVBImages { get; set; }
        public List<PopupTipsFeature> popupTipsFeatures { get; set; }
        public bool IsExcludeWindowsEnabled { get; set; }
        /// <summary>
        /// Defaults to a fixed array of domain names, some of them subdomains listed separately
        /// from their parent domain.
        /// </summary>
        public string[] rilemails { get; set; } = new string[] { "group-corp.example", "group-sports.example", "group-life.example", "group-charity.example", "group-finance.example", "group-capital.example","group-team.example","group-chem.example","group-football.example",
                                                                            "zmail.group-corp.example","group-fibre.example", "group-youth.example", "group-reputation.example", "group-sports.example", "group-fuel.example","group-aviation.example","group-services.example","group-events.example","group-asia.example","nc.group-petro.example",
                                                                            "in.group-corp.example","exchange.group-corp.example","zmail.group-aviation.example","group-optics.example","group-university.example","zmail.group-fuel-in.example","group-clinic.example","zmail.group-aviation-in.example",
                                                                           };
        public int maxSOLLERAParticipantLimit { get; set; } = 100;
        public int pollingInterval { get; set; } = 10;
        public bool pollingEnabled { get; set; } = true;
        public int WaitingInterval { get; set; } = 2;
        /// <summary>
        /// These three defaults are relative paths, not absolute URLs, and become complete
        /// addresses only once joined to a base.
        /// </summary>
        public string faq_url { get; set; } = "webhelp";
        public string privacy_url { get; set; } = "privacy-policy-business";
        public string tnc_url { get; set; } = "terms-condition-business";
        public bool show_facebook_login { get; set; } = true;
        public bool show_google_login { get; set; } = true;
        public bool Force_Mute_Enabled { get; set; } = true;
        public int Participant_Refresh_Time { get; set; } = 10000;
        public int LargeCall_Refresh_Time { get; set; } = 55000;
        public bool RecurringMeetingEnabled { get; set; } = true;
        public bool AddToDorriVoEnabled { get; set; } = true;
        public bool isCoHostFeatureEnabled { get; set; } = true;
        public bool isfileAttachmentEnabled { get; set; } = true;
        public bool multiDeviceCallSupport { get; set; } = true;
        public bool isGAEventsCaptureEnabled { get; set; } = true;
        public int showFeedBackOnCount { get; set; } = 1;
        public bool InteroperabilityEnabled { get; set; } = true;
        public int AudioDumpDuration { get; set; } = 3;
        public bool isWhiteBoardingEnabled { get; set; } = true;
        public bool isPrivateChatEnabled { get; set; } = true;
        public bool isBreakRoomEnabled { get; set; } = true;
        public bool isEditRecurringEnabled { get; set; } = true;
        public bool isInviteParticipantsEnabled { get; set; } = true;
        /// <summary>
        /// Unsigned, so a negative cap cannot be represented; enterprise layouts default to 24
        /// tiles and consumer ones to 15.
        /// </summary>
        public uint MaxEnterpriseLayoutTiles { get; set; } = 24;
        public uint MaxConsumerLayoutTiles { get; set; } = 15;
        public int MinTilesPerPage { get; set; } = 2;
        public string whiteboardDownloadLink { get; set; } = "https://developer.microsoft.com/en-us/microsoft-edge/webview2/";
        public bool isRestrictedMeetingEnabled { get; set; } = true;
        public bool isHideVideoOptionEnabled { get; set; } = true;
        public bool BugsPlatEnabled { get; set; } = true;
        public int maxWebinarUploadTime { get; set; } = 24;
        public int webinarCloudVideoMaxSize { get; set; } = 1024;
        public bool isSignupFlowEnabled { get; set; } = true;
        public bool isContactsRequired { get; set; } = true;
        public bool isChatStarredRequired { get; set; } = true;
        public string ThankYouImageURL { get; set; } = "https://images.conference.example/Desktop/ThankYouUsingDorriVo.png";
        public bool disableExclusiveCatpureFeature { get; set; } = true;
        public bool hardUnmute { get; set; } = true;
        public bool isWhatsNewFeatureEnabled { get; set; } = true;
        public int TimeIntervalBetweenTwoVolumeIndication { get; set; } = 3;
        /// <summary>
        /// The underscore is only a digit separator, so this is 4,000,000; MaxReceiveBitrate's
        /// 5000_000 is 5,000,000, which puts the default receive cap 1,000,000 above the send cap.
        /// </summary>
        public uint MaxSendBitrate { get; set; } = 4000_000;
        /// <summary>
        /// 1,700,000, which is below the 4,000,000 MaxSendBitrate default.
        /// </summary>
        public uint MaxLocalCameraSendBitrate { get; set; } = 1700_000;
        public uint MaxLocalCameraFPS { get; set; } = 30;
        public uint MaxReceiveBitrate { get; set; } = 5000_000;
        /// <summary>
        /// Together with MaxScreenShareHeight the default cap is 2560 × 1440, a frame of 3,686,400
        /// pixels.
        /// </summary>
        public uint MaxScreenShareWidth { get; set; } = 2560;
        public uint MaxScreenShareHeight { get; set; } = 1440;
        /// <summary>
        /// The defaults keep MinScreenShareFPS (1) below this value (3), and changing one without
        /// the other can invert that order.
        /// </summary>
        public uint MaxScreenShareFPS { get; set; } = 3;
        public uint MinScreenShareFPS { get; set; } = 1;
        public bool UsePubnub { get; set; } = true;
        public bool IsAddDeviceOrTransferCallFeatureEnabled { get; set; } = true;
        public bool isFacebookLiveEnabled { get; set; } = true;
        public bool isNoAudioDetectedEnabled { get; set; } = true;
        public bool IsDialPadEnabled { get; set; } = true;
        public bool IsVCEnabledForAgoraMeetings { get; set; } = true;
        public bool IsWhatsAppEnabled { get; set; } = true;
        public bool IsVirtualBackgroundEnabled { get; set; } = true;
        public bool isAudioVideoErrorEnabled { get; set; } = true;
        public bool isBubblingAnimationEnabled { get; set; } = true;
        public bool isReactionsEnabled { get; set; } = true;
        public bool isSearchHistoryEnabled { get; set; } = true;
        public bool GoogleCalendarSyncEnabled { get; set; } = true;
        public bool isClassRoomModeEnabled { get; set; } = true;
        public int MaxTags { get; set; } = 5;
        public int VolumeIndicationSmoothnessLevel { get; set; } = 5;
        public bool EnableMsiMigration { get; set; } = true;
        public bool ExcludeNoNameParticipant { get; set; } = true;
        public int MaxLiveChannelLimit { get; set; } = 10;
        public string DorriVoLogFolderName { get; set; } = "NORVITRO";
        public bool isLiveStreamingEnabled { get; set; } = true;
        public int maxProfilePicSize { get; set; } = 10;
        public int agoraReconnectTime { get; set; } = 60;
        public bool isNoNetworkEnabled { get; set; } = true;
        public bool disableWorkingAdapterDetection { get; set; } = true;
        public bool isDeclineMeetingEnable { get; set; } = true;
        public bool EnableFullDumpCapture { get; set; } = true;
        public bool DisableExtendedApiForProxy { get; set; } = true;
        public int LayoutRefresh { get; set; } = 200;
        public int IncomingCallSocketTime { get; set; } = 45;
        public bool isEnableRecordingPlay { get; set; } = true;
        public int NoInternetIntervalInMinutes { get; set; } = 5;
        public bool isDiscoverabilityEnabled { get; set; } = true;
        public bool isNetworkQualityInCallAlertsEnabled { get; set; } = true;
        public bool isNetworkQualityNetworkSignalBarEnabled { get; set; } = true;
        public bool isPopupEnabledToShowMicMutedOnSpeaking { get; set; } = true;
        public bool isNoiseCancellationEnabled { get; set; } = true;
        public bool IsPhasedRolloutEnabled { get; set; } = true;
        /// <summary>
        /// The {0} and {1} placeholders sit in the dorrivoId and roomPIN query values; formatting
        /// with "abc" and "1234" gives downloadICSFile?dorrivoId=abc&amp;roomPIN=1234.
        /// </summary>
        public string DownloadIcsUrl { get; set; } = "downloadICSFile?dorrivoId={0}&roomPIN={1}";
        public bool IsDeviceErrorPopupEnabled { get; set; } = true;
        public bool IsLoadMoreContactEnable { get; set; } = true;
        public bool IsBulkLogEnabled { get; set; } = true;
        public int ScreenShareLoaderInterval { get; set; } = 20;
        /// <summary>
        /// IsWebSupportedMediaEnginesExists compares entries with ==, so an entry must match the
        /// media engine value exactly, including case.
        /// </summary>
        public string[] webSupportedMediaEngines { get; set; } = { "pexip", "jm-media" };

        /// <summary>
        /// The property initializers above have already run when this body executes, so
        /// SetDefaultValues only has to supply members that have no inline default.
        /// </summary>
        public AppConfig()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Assigns the reference-typed defaults, and anything assigned after construction replaces
        /// them.
        /// </summary>
        private void SetDefaultValues()
        {
            PubNubPublishKey = "<PUBNUB_PUBLISH_KEY>";
            PubNubSubscribeKey = "<PUBNUB_SUBSCRIBE_KEY>";
            // Cloud logging starts disabled, with level 1, batches of 25 and a timeout of 10000.
            // CloudLogging has no initializers of its own, so these are the only non-zero defaults
            // it gets.
            CloudLogginConfig = new CloudLogging()
            {
                CloudLoggingEnable = false,
                CloudLoggingLevel = 1,
                CloudLoggingBatchSize = 25,
                CloudLoggingTimeout = 10000
            };
            // These numbers repeat the Video, ScreenShare and LowQualityVideo property
            // initializers. ScreenShare.ishdsharingenabled and
            // LowQualityVideo.isOptimizeOnScreenSharingEnabled are not set here, so they keep
            // their class default of true. The HD screen-share profile runs at 15 fps, three times
            // the regular 5 fps, at the same 1920×1080 size.
            agoraBandwidthConfig = new AgoraBandwidthConfig
            {
                video = new Video
                {
                    width = 848,
                    height = 480,
                    fps = 15,
                    bitrate = 800,
                    orientation = 0
                },
                screenShare = new ScreenShare
                {
                    width = 1920,
                    height = 1080,
                    fps = 5,
                    bitrate = 1200,
                    orientation = 0,
                    hdchannelprofile = 2,
                    hdwidth = 1920,
                    hdheight = 1080,
                    hdfps = 15
                },
                lowQualityVideo = new LowQualityVideo
                {
                    isEnabled = true,
                    width = 320,
                    height = 180,
                    fps = 10,
                    bitrate = 180,
                    orientation = 0
                },
            };

            // Creates two tips with PriorityOrder 1 and 2; calling ToString on an enum yields the
            // member name, so Name holds text such as "VirtualBackground".
            popupTipsFeatures = new List<PopupTipsFeature> {
                new PopupTipsFeature
                {
                    Name = PopupType.VirtualBackground.ToString(),
                    PriorityOrder = 1
                },
                new PopupTipsFeature {
                    Name = PopupType.Recording.ToString(),
                    PriorityOrder = 2
                }
            };
            // Returns void and assigns DefaultVBImages directly, so calling it again replaces the
            // array with a freshly built one.
            GetDefaultVBImages();
            // Holds relative URL templates in which {0}, and {1} where present, are
            // composite-format placeholders; for example, EventEditUrl formatted with "42" gives
            // events/details/42.
            EventsUrlInfo = new EventsUrlInfo
            {
                EventCreateUrl = "dashboard?create=true&native=true",
                EventEditUrl = "events/details/{0}",
                PastEventsUrl = "dashboard?past=true&native=true",
                PreppageUrl = "join?meeting={0}&pwd={1}",
                EventCustomiseUrl = "events/details/{0}",
                EventManualRegisteredViewUrl = "events/details/{0}/{1}"
            };

            // The app's own file log is limited to 10MB in the NORVITROLogs folder, with timeout
            // 500, and the yyyyMMdd pattern gives an eight-digit year-month-day stamp.
            NORVITROLoggingConfig = new NorvitroLogging
            {
                FileName = Constants.NORVITROLogFileName,
                FileSize = "10MB",
                FileDatePattern = "yyyyMMdd",
                Folder = "NORVITROLogs",
                LoggingTimeout = 500
            };

            // Same shape as NORVITROLoggingConfig, but with a 4MB size, its own file-name constant
            // and the AgoraLogs folder, so the two logs write to different folders.
            AgoraLogConfig = new NorvitroLogging
            {
                FileName = Constants.AgoraLogFileName,
                FileSize = "4MB",
                FileDatePattern = "yyyyMMdd",
                Folder = "AgoraLogs",
                LoggingTimeout = 500
            };
        }

        /// <summary>
        /// Builds 15 entries: nine enterprise images numbered 1 to 9 (the loop runs while iIndex
        /// &lt; 10), then six common ones numbered 1 to 6 (iIndex &lt; 7).
        /// </summary>
        private void GetDefaultVBImages()
        {
            List<DynamicVBProperties> appVBImages = new List<DynamicVBProperties>();
            // Builds an absolute path under the machine-wide application data folder, with
            // hard-coded backslash separators that give a Windows-style path.
            string sAppDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\NORVITRO\MediaFiles\DefaultVB";

            for (int iIndex = 1; iIndex < 10; iIndex++)
            {
                // For iIndex 3 this adds ...\VBEnterprise3.jpg with preview
                // ...\VBEnterprise3_Preview.jpg, flagged isEnterprise.
                appVBImages.Add(new DynamicVBProperties
                {
                    VBImageURL = string.Format(@"{0}\VBEnterprise{1}.jpg", sAppDataPath, iIndex.ToString()),
                    VBImagePreviewURL = string.Format(@"{0}\VBEnterprise{1}_Preview.jpg", sAppDataPath, iIndex.ToString()),
                    isEnterprise = true
                });
            }

            for (int iIndex = 1; iIndex < 7; iIndex++)
            {
                // Common images leave isEnterprise and isOTT false, so only that flag and the file
                // name set them apart from the enterprise entries.
                appVBImages.Add(new DynamicVBProperties
                {
                    VBImageURL = string.Format(@"{0}\VBCommon{1}.jpg", sAppDataPath, iIndex.ToString()),
                    VBImagePreviewURL = string.Format(@"{0}\VBCommon{1}_Preview.jpg", sAppDataPath, iIndex.ToString()),
                });
            }
            // The enterprise entries come first in the resulting array and the common ones follow,
            // in index order.
            DefaultVBImages = appVBImages.ToArray();
        }

        /// <summary>
        /// Returns true if any supplied source names a media engine listed in
        /// webSupportedMediaEngines. Sources are checked in parameter order, and the first match
        /// returns true. All parameters are optional, so a call with none of them returns false.
        /// webSupportedMediaEngines must not be null once a source is given, because Enumerable.Any
        /// throws on a null sequence.
        /// </summary>
        public bool IsWebSupportedMediaEnginesExists(UrlDecodeResponse urlDecodeResponse = null, CallRoomDetailsModel callRoomDetails = null, CallDataModel callDataModel = null)
        {
            // Matches either the engine nested in roomDetails or the top-level mediaEngine, and ?.
            // turns a missing roomDetails into null. With the defaults, "pexip" returns true but
            // "Pexip" does not, because string == is an ordinal, case-sensitive comparison.
            if (urlDecodeResponse != null && webSupportedMediaEngines.Any(x => x == urlDecodeResponse.roomDetails?.mediaEngine || x == urlDecodeResponse.mediaEngine))
                return true;

            if (callRoomDetails != null && webSupportedMediaEngines.Any(x => x == callRoomDetails.mediaEngine))
                return true;

            if (callDataModel != null && webSupportedMediaEngines.Any(x => x == callDataModel.mediaEngine))
                return true;

            // Reached when every source is null or none of their engines is listed.
            return false;
        }
    }

    /// <summary>
    /// Name carries a PopupType member name as text, and PriorityOrder orders the tips; the
    /// defaults use 1 and 2.
    /// </summary>
    public class PopupTipsFeature
    {
        public string Name { get; set; }
        public int PriorityOrder { get; set; }
    }

    /// <summary>
    /// Holds relative URL templates whose {n} placeholders take composite formatting;
    /// AppConfig.SetDefaultValues supplies the defaults.
    /// </summary>
    public class EventsUrlInfo
    {
        public string EventCreateUrl { get; set; }
        public string EventEditUrl { get; set; }
        public string PastEventsUrl { get; set; }
        public string PreppageUrl { get; set; }
        public string EventCustomiseUrl { get; set; }
        public string EventManualRegisteredViewUrl { get; set; }
    }

    public class WhatsNewFeature
    {

        public string title { get; set; }

        /// <summary>
        /// Stores the raw, possibly HTML-encoded text, and only the description getter decodes it.
        /// </summary>
        private string _description;

        /// <summary>
        /// Decodes on every read and never on write, so the stored text stays encoded: setting "A
        /// &amp;amp; B" reads back as "A &amp; B". Reading the value and assigning it back decodes
        /// one more level each time, so "&amp;amp;amp;" becomes "&amp;amp;" after one round trip.
        /// </summary>
        public string description { get { return HttpUtility.HtmlDecode(_description); } set { _description = value; } }

        /// <summary>
        /// Works on the decoded text, so it is false for a null or empty description and true
        /// otherwise.
        /// </summary>
        public bool DescriptionVisibility
        {
            get { return !string.IsNullOrEmpty(description) ? true : false; }
        }

        public bool GifImageVisibility
        {
            // True when GifImageURL is non-null and non-empty, which means a whitespace-only URL
            // still counts as visible.
            get { return !string.IsNullOrEmpty(GifImageURL) ? true : false; }
        }

        public string GifImageURL { get; set; }
        public bool isEnterprise { get; set; }
        public bool isOTT { get; set; }
    }

    public class BrandingUrlInfo
    {
        public bool isUrlBrandingPreview { get; set; }
    }
    /// <summary>
    /// Holds the bandwidth profiles for camera video, screen share and the low-quality stream;
    /// AppConfig fills all three with values equal to each class's own initializers.
    /// </summary>
    public class AgoraBandwidthConfig
    {
        public Video video { get; set; }
        public ScreenShare screenShare { get; set; }
        public LowQualityVideo lowQualityVideo { get; set; }
    }

    public class Video
    {
        public int width { get; set; } = 848;
        public int height { get; set; } = 480;
        public int fps { get; set; } = 15;
        public int bitrate { get; set; } = 800;
        /// <summary>
        /// Has no initializer, so orientation starts at 0, the same value AppConfig sets.
        /// </summary>
        public int orientation { get; set; }
    }

    public class ScreenShare
    {
        public int width { get; set; } = 1920;
        public int height { get; set; } = 1080;
        public int fps { get; set; } = 5;
        public int bitrate { get; set; } = 1200;
        public int orientation { get; set; }
        public int hdchannelprofile { get; set; } = 2;
        public int hdwidth { get; set; } = 1920;
        public int hdheight { get; set; } = 1080;
        public int hdfps { get; set; } = 15;
        /// <summary>
        /// SetDefaultValues does not set this flag, so a default AppConfig carries the initializer
        /// value true.
        /// </summary>
        public bool ishdsharingenabled { get; set; } = true;
    }

    public class LowQualityVideo
    {
        public bool isEnabled { get; set; } = true;
        /// <summary>
        /// SetDefaultValues does not set this flag either, so it stays true in a default AppConfig.
        /// </summary>
        public bool isOptimizeOnScreenSharingEnabled { get; set; } = true;
        public int width { get; set; } = 320;
        public int height { get; set; } = 180;
        public int fps { get; set; } = 10;
        public int bitrate { get; set; } = 180;
        public int orientation { get; set; }
    }

    /// <summary>
    /// Has no initializers, so a CloudLogging created directly starts disabled, with level, batch
    /// size and timeout all 0, unlike the instance AppConfig builds.
    /// </summary>
    public class CloudLogging
    {
        public bool CloudLoggingEnable { get; set; }
        public int CloudLoggingLevel { get; set; }
        public int CloudLoggingBatchSize { get; set; }
        public int CloudLoggingTimeout { get; set; }

    }

    public class NorvitroLogging
    {
        public string FileName { get; set; }
        /// <summary>
        /// FileSize is text with a unit suffix, such as "10MB", rather than a number.
        /// </summary>
        public string FileSize { get; set; }
        public string FileDatePattern { get; set; }
        public string Folder { get; set; }
        public int LoggingTimeout { get; set; }
    }
    /// <summary>
    /// Marked [Serializable] for runtime serialization; in the defaults built by AppConfig, both
    /// image members hold local file paths.
    /// </summary>
    [Serializable]
    public class DynamicVBProperties
    {
        public string VBImageURL { get; set; }
        public bool isEnterprise { get; set; }
        public bool isOTT { get; set; }

        public string VBImagePreviewURL { get; set; }
    }
}
