// Stand-in for the data types of the Agora RTC SDK for Windows: plain holders of the fields the
// client and ObreNex set and read.
namespace agora.rtc
{
    public class LogConfig
    {
        public string filePath;
        public int fileSize;
        public LOG_LEVEL level;
    }

    public class RtcEngineConfig
    {
        public RtcEngineConfig(string appId, LogConfig logConfig, AREA_CODE areaCode)
        {
            this.appId = appId;
            this.logConfig = logConfig;
            this.areaCode = areaCode;
        }

        public string appId;
        public LogConfig logConfig;
        public AREA_CODE areaCode;
    }

    public class RtcEngineContext
    {
        public RtcEngineContext(string appId, AREA_CODE areaCode, LogConfig logConfig = null)
        {
            this.appId = appId;
            this.areaCode = areaCode;
            this.logConfig = logConfig;
        }

        public string appId;
        public AREA_CODE areaCode;
        public LogConfig logConfig;
    }

    public class RtcConnection
    {
        public RtcConnection(string channelId, uint localUid)
        {
            this.channelId = channelId;
            this.localUid = localUid;
        }

        public string channelId;
        public uint localUid;
    }

    public class ChannelMediaOptions
    {
        public bool autoSubscribeAudio = true;
        public bool autoSubscribeVideo = true;
    }

    public struct DeviceInfo
    {
        public DeviceInfo(string deviceId, string deviceName)
        {
            this.deviceId = deviceId;
            this.deviceName = deviceName;
        }

        public string deviceId;
        public string deviceName;
    }

    public class VideoDimensions
    {
        public VideoDimensions()
        {
        }

        public VideoDimensions(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width;
        public int height;
    }

    public class VideoEncoderConfiguration
    {
        public VideoDimensions dimensions = new VideoDimensions(640, 360);
        public FRAME_RATE frameRate = (FRAME_RATE)15;
        public int bitrate;
    }

    public class VideoCanvas
    {
        public VideoCanvas()
        {
        }

        public VideoCanvas(ulong view, RENDER_MODE_TYPE renderMode, string channelId, uint uid)
        {
            this.view = view;
            this.renderMode = renderMode;
            this.channelId = channelId;
            this.uid = uid;
        }

        public ulong view;
        public RENDER_MODE_TYPE renderMode;
        public string channelId;
        public uint uid;
    }

    public class VirtualBackgroundSource
    {
        public BACKGROUND_SOURCE_TYPE background_source_type;
        public BACKGROUND_BLUR_DEGREE blur_degree;
        public string source;
    }

    public class LastmileProbeConfig
    {
        public bool probeUplink;
        public bool probeDownlink;
        public uint expectedUplinkBitrate;
        public uint expectedDownlinkBitrate;
    }

    public class LastmileProbeOneWayResult
    {
        public uint packetLossRate;
    }

    public class LastmileProbeResult
    {
        public LASTMILE_PROBE_RESULT_STATE state;
        public LastmileProbeOneWayResult uplinkReport = new LastmileProbeOneWayResult();
        public LastmileProbeOneWayResult downlinkReport = new LastmileProbeOneWayResult();
        public uint rtt;
    }

    public class SIZE
    {
        public SIZE(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width;
        public int height;
    }

    /// <summary>A capture region; an empty one means the whole display or window.</summary>
    public class Rectangle
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }

    public class ScreenCaptureParameters
    {
        public ScreenCaptureParameters(VideoDimensions dimensions, int frameRate, BITRATE bitrate,
            bool captureMouseCursor, bool applyToStream, ulong[] excludeWindowList)
        {
            this.dimensions = dimensions;
            this.frameRate = frameRate;
            this.bitrate = (int)bitrate;
            this.captureMouseCursor = captureMouseCursor;
            this.applyToStream = applyToStream;
            this.excludeWindowList = excludeWindowList;
        }

        public VideoDimensions dimensions;
        public int frameRate;
        public int bitrate;
        public bool captureMouseCursor;
        public bool applyToStream;
        public ulong[] excludeWindowList;
    }

    public class ScreenCaptureSourceInfo
    {
        public ScreenCaptureSourceType type;
        public ulong sourceId;
        public string sourceName;
        public ScreenCaptureSourceState state;
        public ScreenCaptureSourceStateReason stateReason;
        public bool hasAudio;
        public bool hasVideo;
        public int errorCode;
    }

    public class AudioVolumeInfo
    {
        public uint uid;
        public uint volume;
        public uint vad;
    }

    public class UserInfo
    {
        public uint uid;
        public string userAccount;
    }

    public class RtcStats
    {
        public uint duration;
        public uint txBytes;
        public uint rxBytes;
        public uint txAudioBytes;
        public uint txVideoBytes;
        public uint rxAudioBytes;
        public uint rxVideoBytes;
        public ushort txKBitRate;
        public ushort rxKBitRate;
        public ushort rxAudioKBitRate;
        public ushort txAudioKBitRate;
        public ushort rxVideoKBitRate;
        public ushort txVideoKBitRate;
        public ushort lastmileDelay;
        public ushort txPacketLossRate;
        public ushort rxPacketLossRate;
        public uint userCount;
        public double cpuAppUsage;
        public double cpuTotalUsage;
        public int gatewayRtt;
        public double memoryAppUsageRatio;
        public double memoryTotalUsageRatio;
        public int memoryAppUsageInKbytes;
    }

    public class LocalVideoStats
    {
        public int sentFrameRate;
        public int encoderOutputFrameRate;
        public int encodedFrameWidth;
        public int encodedFrameHeight;
    }

    public class RemoteVideoStats
    {
        public uint uid;
        public int width;
        public int height;
        public int decoderOutputFrameRate;
        public int packetLossRate;
        public REMOTE_VIDEO_STREAM_TYPE rxStreamType;
        public int totalFrozenTime;
        public int frozenRate;
    }

    public class LocalAudioStats
    {
        public ushort txPacketLossRate;
    }

    public class RemoteAudioStats
    {
        public uint uid;
        public int audioLossRate;
    }
}
