// Stand-in for the enums of the Agora RTC SDK for Windows: the members the client and ObreNex name,
// plus the few the stand-in engine reports by itself.
namespace agora.rtc
{
    public enum ERROR_CODE_TYPE
    {
        ERROR_OK = 0,
        ERROR_FAILED = 1,
        ERROR_ABORTED = 2,
        ERROR_JOIN_CHANNEL_REJECTED = 17,
    }

    public enum AREA_CODE : uint
    {
        AREA_CODE_OC = 0x00000010,
        AREA_CODE_GLOB = 0xFFFFFFFF,
    }

    public enum LOG_LEVEL
    {
        LOG_LEVEL_INFO = 1,
        LOG_LEVEL_WARN = 2,
    }

    public enum AUDIO_PROFILE_TYPE
    {
        AUDIO_PROFILE_SPEECH_STANDARD = 1,
    }

    public enum AUDIO_SCENARIO_TYPE
    {
        AUDIO_SCENARIO_DEFAULT = 0,
    }

    /// <summary>ObreNex maps a configured profile number to these: 0 communication, 1 live broadcasting, 2 game.</summary>
    public enum CHANNEL_PROFILE_TYPE
    {
        CHANNEL_PROFILE_COMMUNICATION = 0,
        CHANNEL_PROFILE_LIVE_BROADCASTING = 1,
        CHANNEL_PROFILE_GAME = 2,
    }

    public enum CLIENT_ROLE_TYPE
    {
        CLIENT_ROLE_BROADCASTER = 1,
        CLIENT_ROLE_AUDIENCE = 2,
    }

    public enum CLOUD_PROXY_TYPE
    {
        NONE_PROXY = 0,
        UDP_PROXY = 1,
    }

    public enum CONNECTION_STATE_TYPE
    {
        CONNECTION_STATE_DISCONNECTED = 1,
        CONNECTION_STATE_CONNECTED = 3,
        CONNECTION_STATE_RECONNECTING = 4,
        CONNECTION_STATE_FAILED = 5,
    }

    public enum CONNECTION_CHANGED_REASON_TYPE
    {
        CONNECTION_CHANGED_JOIN_SUCCESS = 1,
        CONNECTION_CHANGED_INTERRUPTED = 2,
        CONNECTION_CHANGED_JOIN_FAILED = 4,
        CONNECTION_CHANGED_LEAVE_CHANNEL = 5,
        CONNECTION_CHANGED_SAME_UID_LOGIN = 19,
        CONNECTION_CHANGED_TOO_MANY_BROADCASTERS = 20,
    }

    public enum LOCAL_AUDIO_STREAM_STATE
    {
        LOCAL_AUDIO_STREAM_STATE_RECORDING = 1,
        LOCAL_AUDIO_STREAM_STATE_ENCODING = 2,
    }

    public enum LOCAL_AUDIO_STREAM_ERROR
    {
        LOCAL_AUDIO_STREAM_ERROR_OK = 0,
        LOCAL_AUDIO_STREAM_ERROR_FAILURE = 1,
        LOCAL_AUDIO_STREAM_ERROR_DEVICE_NO_PERMISSION = 2,
        LOCAL_AUDIO_STREAM_ERROR_RECORD_FAILURE = 4,
        LOCAL_AUDIO_STREAM_ERROR_ENCODE_FAILURE = 5,
        LOCAL_AUDIO_STREAM_ERROR_NO_RECORDING_DEVICE = 6,
        LOCAL_AUDIO_STREAM_ERROR_NO_PLAYOUT_DEVICE = 7,
    }

    public enum LOCAL_VIDEO_STREAM_STATE
    {
        LOCAL_VIDEO_STREAM_STATE_STOPPED = 0,
        LOCAL_VIDEO_STREAM_STATE_CAPTURING = 1,
    }

    /// <summary>
    /// The client names the window errors SCREEN_CAPTURE_WINDOW_*, ObreNex names them WINDOW_*:
    /// one value each, so an error ObreNex passes on is the one the client looks up.
    /// </summary>
    public enum LOCAL_VIDEO_STREAM_ERROR
    {
        LOCAL_VIDEO_STREAM_ERROR_OK = 0,
        LOCAL_VIDEO_STREAM_ERROR_FAILURE = 1,
        LOCAL_VIDEO_STREAM_ERROR_DEVICE_NO_PERMISSION = 2,
        LOCAL_VIDEO_STREAM_ERROR_DEVICE_BUSY = 3,
        LOCAL_VIDEO_STREAM_ERROR_CAPTURE_FAILURE = 4,
        LOCAL_VIDEO_STREAM_ERROR_ENCODE_FAILURE = 5,
        LOCAL_VIDEO_STREAM_ERROR_DEVICE_NOT_FOUND = 8,
        LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_MINIMIZED = 11,
        LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_CLOSED = 12,
        LOCAL_VIDEO_STREAM_ERROR_WINDOW_OCCLUDED = 13,
        LOCAL_VIDEO_STREAM_ERROR_WINDOW_NOT_SUPPORTED = 20,
        LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_FAILURE = 21,
        LOCAL_VIDEO_STREAM_ERROR_WINDOW_MINIMIZED = LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_MINIMIZED,
        LOCAL_VIDEO_STREAM_ERROR_WINDOW_CLOSED = LOCAL_VIDEO_STREAM_ERROR_SCREEN_CAPTURE_WINDOW_CLOSED,
    }

    /// <summary>Playback and playout name the same device type.</summary>
    public enum MEDIA_DEVICE_TYPE
    {
        AUDIO_PLAYOUT_DEVICE = 0,
        AUDIO_PLAYBACK_DEVICE = AUDIO_PLAYOUT_DEVICE,
        AUDIO_RECORDING_DEVICE = 1,
        VIDEO_CAPTURE_DEVICE = 3,
    }

    public enum MEDIA_DEVICE_STATE_TYPE
    {
        MEDIA_DEVICE_STATE_IDLE = 0,
        MEDIA_DEVICE_STATE_ACTIVE = 1,
        MEDIA_DEVICE_STATE_DISABLED = 2,
        MEDIA_DEVICE_STATE_NOT_PRESENT = 4,
        MEDIA_DEVICE_STATE_UNPLUGGED = 8,
    }

    public enum AudioDeviceTestVolumeType
    {
        MIC_DEVICE = 0,
        SPEAK_DEVICE = 1,
    }

    public enum QUALITY_TYPE
    {
        QUALITY_EXCELLENT = 1,
        QUALITY_GOOD = 2,
        QUALITY_POOR = 3,
        QUALITY_BAD = 4,
        QUALITY_VBAD = 5,
    }

    public enum REMOTE_AUDIO_STATE
    {
        REMOTE_AUDIO_STATE_STOPPED = 0,
        REMOTE_AUDIO_STATE_DECODING = 2,
    }

    public enum REMOTE_AUDIO_STATE_REASON
    {
        REMOTE_AUDIO_REASON_INTERNAL = 0,
        REMOTE_AUDIO_REASON_NETWORK_CONGESTION = 1,
        REMOTE_AUDIO_REASON_NETWORK_RECOVERY = 2,
        REMOTE_AUDIO_REASON_LOCAL_MUTED = 3,
        REMOTE_AUDIO_REASON_LOCAL_UNMUTED = 4,
        REMOTE_AUDIO_REASON_REMOTE_MUTED = 5,
        REMOTE_AUDIO_REASON_REMOTE_UNMUTED = 6,
        REMOTE_AUDIO_REASON_REMOTE_OFFLINE = 7,
    }

    public enum REMOTE_VIDEO_STATE
    {
        REMOTE_VIDEO_STATE_STOPPED = 0,
        REMOTE_VIDEO_STATE_DECODING = 2,
    }

    public enum REMOTE_VIDEO_STATE_REASON
    {
        REMOTE_VIDEO_STATE_REASON_INTERNAL = 0,
        REMOTE_VIDEO_STATE_REASON_LOCAL_UNMUTED = 4,
        REMOTE_VIDEO_STATE_REASON_REMOTE_MUTED = 5,
        REMOTE_VIDEO_STATE_REASON_REMOTE_UNMUTED = 6,
    }

    public enum REMOTE_VIDEO_STREAM_TYPE
    {
        REMOTE_VIDEO_STREAM_HIGH = 0,
        REMOTE_VIDEO_STREAM_LOW = 1,
    }

    public enum RENDER_MODE_TYPE
    {
        RENDER_MODE_HIDDEN = 1,
        RENDER_MODE_FIT = 2,
    }

    public enum VIDEO_MIRROR_MODE_TYPE
    {
        VIDEO_MIRROR_MODE_DISABLED = 2,
    }

    public enum STREAM_FALLBACK_OPTIONS
    {
        STREAM_FALLBACK_OPTION_VIDEO_STREAM_LOW = 1,
        STREAM_FALLBACK_OPTION_AUDIO_ONLY = 2,
    }

    public enum USER_OFFLINE_REASON_TYPE
    {
        USER_OFFLINE_QUIT = 0,
        USER_OFFLINE_DROPPED = 1,
        USER_OFFLINE_BECOME_AUDIENCE = 2,
    }

    public enum BACKGROUND_SOURCE_TYPE
    {
        BACKGROUND_IMG = 2,
        BACKGROUND_BLUR = 3,
    }

    public enum BACKGROUND_BLUR_DEGREE
    {
        BLUR_DEGREE_HIGH = 3,
    }

    public enum VIRTUAL_BACKGROUND_SOURCE_STATE_REASON
    {
        VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_SUCCESS = 0,
        VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_IMAGE_NOT_EXIST = 1,
        VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_COLOR_FORMAT_NOT_SUPPORTED = 2,
        VIRTUAL_BACKGROUND_SOURCE_STATE_REASON_DEVICE_NOT_SUPPORTED = 3,
    }

    public enum ScreenCaptureSourceType
    {
        ScreenCaptureSourceType_Window = 0,
        ScreenCaptureSourceType_Screen = 1,
        ScreenCaptureSourceType_Browser = 3,
        ScreenCaptureSourceType_Computer = 4,
    }

    public enum ScreenCaptureSourceState
    {
        ScreenCaptureSourceState_Valid = 0,
        ScreenCaptureSourceState_Blur = 1,
    }

    public enum ScreenCaptureSourceStateReason
    {
        ScreenCaptureSourceStateReason_Audio = 1,
        ScreenCaptureSourceStateReason_AudioAndVideo = 5,
    }

    public enum SCREEN_CAPTURE_STOPPED_REASON
    {
        SCREEN_CAPTURE_STOPPED_BY_DRM = 3,
    }

    public enum BITRATE
    {
        SB_STANDARD = 0,
    }

    /// <summary>Frames per second; the client casts its configured rate to it.</summary>
    public enum FRAME_RATE
    {
    }

    /// <summary>
    /// This and the empty enums below have no members here, unlike the SDK, which names their
    /// values; a number cast to one still carries through.
    /// </summary>
    public enum LASTMILE_PROBE_RESULT_STATE
    {
    }

    public enum AUDIO_ROUTE_TYPE
    {
    }

    public enum SUPER_RESOLUTION_STATE_REASON
    {
    }

    public enum RTMP_STREAM_PUBLISH_STATE
    {
    }

    public enum RTMP_STREAM_PUBLISH_ERROR_TYPE
    {
    }

    public enum STREAM_PUBLISH_STATE
    {
    }

    public enum STREAM_SUBSCRIBE_STATE
    {
    }

    public enum AUDIO_MIXING_STATE_TYPE
    {
    }

    public enum AUDIO_MIXING_REASON_TYPE
    {
    }

    public enum NETWORK_TYPE
    {
    }

    public enum CHANNEL_MEDIA_RELAY_STATE
    {
    }

    public enum CHANNEL_MEDIA_RELAY_ERROR
    {
    }

    public enum CHANNEL_MEDIA_RELAY_EVENT
    {
    }

    public enum UPLOAD_ERROR_REASON
    {
    }
}
