/*
 * Newtonsoft.Json mappings for connector statistics, where each JsonProperty binds a camelCase key
 * to a PascalCase property. ConnectorStats and VidyoStats both start from an array of UserStat,
 * and each UserStat holds RoomStat entries. Each RoomStat nests Bandwidth and RateShaper blocks
 * per media kind (audio, video, app), plus ParticipantStat and TransportInformation entries.
 * VidyoStats also carries LocalMicrophoneStat entries, which nest remote and local speaker
 * streams. Counters use long, so large values fit. A key absent from the JSON leaves its property
 * at 0 or null.
 */
using Newtonsoft.Json;

namespace DorriVo.Entities.ResponseModels
{
    public class ConnectorStats
    {
        [JsonProperty("userStats")]
        public UserStat[] UserStats { get; set; }
    }

    /// <summary>
    /// Codec and network figures for one remote speaker stream; it shares its JSON keys with
    /// RemoteSpeakerStreamMic.
    /// </summary>
    public class RemoteSpeakerStream
    {
        [JsonProperty("codecDtx")]
        public long CodecDtx { get; set; }

        [JsonProperty("bitsPerSample")]
        public long BitsPerSample { get; set; }

        [JsonProperty("sampleRate")]
        public long SampleRate { get; set; }

        [JsonProperty("codecName")]
        public string CodecName { get; set; }

        [JsonProperty("codecQualitySetting")]
        public long CodecQualitySetting { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("numberOfChannels")]
        public long NumberOfChannels { get; set; }

        [JsonProperty("sendNetworkBitRate")]
        public long SendNetworkBitRate { get; set; }

        [JsonProperty("sendNetworkRtt")]
        public double SendNetworkRtt { get; set; }
    }


    /// <summary>
    /// Pairs a name with a count read from the "occurances" key; the attribute keeps that key
    /// spelling, so it must stay unchanged for binding to work.
    /// </summary>
    public class LogDataStat
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("occurances")]
        public long Occurances { get; set; }
    }

    /// <summary>
    /// One user's statistics, grouped as an array with one RoomStat per room.
    /// </summary>
    public class UserStat
    {
        [JsonProperty("roomStats")]
        public RoomStat[] RoomStats { get; set; }
    }

    /// <summary>
    /// One room's snapshot. It holds CPU and bandwidth headroom as percentages, current and maximum
    /// pixel rates for encode and decode, and total and available bit rates for send and receive.
    /// It also holds separate Bandwidth and RateShaper blocks for audio, video and app, each under
    /// its own key.
    /// </summary>
    public class RoomStat
    {
        [JsonProperty("availableEncodeBwPercent")]
        public long AvailableEncodeBwPercent { get; set; }

        [JsonProperty("bandwidthAudio")]
        public Bandwidth BandwidthAudio { get; set; }

        [JsonProperty("availableDecodeBwPercent")]
        public long AvailableDecodeBwPercent { get; set; }

        [JsonProperty("bandwidthApp")]
        public Bandwidth BandwidthApp { get; set; }

        [JsonProperty("currentBandwidthEncodePixelRate")]
        public long CurrentBandwidthEncodePixelRate { get; set; }

        [JsonProperty("availableDecodeCpuPercent")]
        public long AvailableDecodeCpuPercent { get; set; }

        [JsonProperty("availableEncodeCpuPercent")]
        public long AvailableEncodeCpuPercent { get; set; }

        [JsonProperty("cpuUsage")]
        public long CpuUsage { get; set; }

        [JsonProperty("conferenceId")]
        public string ConferenceId { get; set; }

        [JsonProperty("callId")]
        public string CallId { get; set; }

        [JsonProperty("maxVideoSources")]
        public long MaxVideoSources { get; set; }

        /// <summary>
        /// Typed object[] so the element shape is left open. Newtonsoft fills each element with a
        /// JSON token such as JObject, which the caller has to inspect or convert itself.
        /// </summary>
        [JsonProperty("participantGenerationStats")]
        public object[] ParticipantGenerationStats { get; set; }

        [JsonProperty("rateShaperAudio")]
        public RateShaper RateShaperAudio { get; set; }

        [JsonProperty("currentCpuEncodePixelRate")]
        public long CurrentCpuEncodePixelRate { get; set; }

        [JsonProperty("reflectorId")]
        public string ReflectorId { get; set; }

        [JsonProperty("bandwidthVideo")]
        public Bandwidth BandwidthVideo { get; set; }

        [JsonProperty("sendBitRateTotal")]
        public long SendBitRateTotal { get; set; }

        [JsonProperty("currentBandwidthDecodePixelRate")]
        public long CurrentBandwidthDecodePixelRate { get; set; }

        [JsonProperty("staticSources")]
        public long StaticSources { get; set; }

        [JsonProperty("currentCpuDecodePixelRate")]
        public long CurrentCpuDecodePixelRate { get; set; }

        [JsonProperty("maxDecodePixelRate")]
        public long MaxDecodePixelRate { get; set; }

        [JsonProperty("participantStats")]
        public ParticipantStat[] ParticipantStats { get; set; }

        [JsonProperty("maxEncodePixelRate")]
        public long MaxEncodePixelRate { get; set; }

        [JsonProperty("rateShaperApp")]
        public RateShaper RateShaperApp { get; set; }

        [JsonProperty("sendBitRateAvailable")]
        public long SendBitRateAvailable { get; set; }

        /// <summary>
        /// An array, so one room can report several transport entries, each told apart by its
        /// ConnectionId.
        /// </summary>
        [JsonProperty("transportInformation")]
        public TransportInformation[] TransportInformation { get; set; }

        [JsonProperty("rateShaperVideo")]
        public RateShaper RateShaperVideo { get; set; }

        [JsonProperty("receiveBitRateAvailable")]
        public long ReceiveBitRateAvailable { get; set; }

        [JsonProperty("receiveBitRateTotal")]
        public long ReceiveBitRateTotal { get; set; }
    }

    /// <summary>
    /// Bit-rate figures for one media kind: available bandwidth, retransmit and total transmit
    /// rates, actual versus target encoder rate, and a delay value. RoomStat holds three of these,
    /// one each for audio, video and app.
    /// </summary>
    public class Bandwidth
    {
        [JsonProperty("availableBandwidth")]
        public long AvailableBandwidth { get; set; }

        [JsonProperty("retransmitBitRate")]
        public long RetransmitBitRate { get; set; }

        [JsonProperty("totalTransmitBitRate")]
        public long TotalTransmitBitRate { get; set; }

        [JsonProperty("actualEncoderBitRate")]
        public long ActualEncoderBitRate { get; set; }

        [JsonProperty("leakyBucketDelay")]
        public long LeakyBucketDelay { get; set; }

        [JsonProperty("targetEncoderBitRate")]
        public long TargetEncoderBitRate { get; set; }
    }

    public class ParticipantStat
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Like ParticipantGenerationStats, these three arrays stay untyped, so their elements
        /// arrive as raw JSON tokens rather than typed objects.
        /// </summary>
        [JsonProperty("remoteCameraStats")]
        public object[] RemoteCameraStats { get; set; }

        [JsonProperty("remoteMicrophoneStats")]
        public object[] RemoteMicrophoneStats { get; set; }

        [JsonProperty("remoteWindowShareStats")]
        public object[] RemoteWindowShareStats { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }
    }

    /// <summary>
    /// Packet, delay and drop counters, split into normal and retransmit traffic; RoomStat holds
    /// one of these per media kind.
    /// </summary>
    public class RateShaper
    {
        [JsonProperty("delayRetransmit")]
        public long DelayRetransmit { get; set; }

        [JsonProperty("packetsRetransmit")]
        public long PacketsRetransmit { get; set; }

        [JsonProperty("delayNormal")]
        public long DelayNormal { get; set; }

        [JsonProperty("dropNormal")]
        public long DropNormal { get; set; }

        [JsonProperty("packetsNormal")]
        public long PacketsNormal { get; set; }
    }

    /// <summary>
    /// Connection details, all held as text except the numeric ConnectionId. Internal and external
    /// addresses are kept as separate pairs, each with a local and a remote end.
    /// </summary>
    public class TransportInformation
    {
        [JsonProperty("connectionId")]
        public long ConnectionId { get; set; }

        [JsonProperty("addressType")]
        public string AddressType { get; set; }

        [JsonProperty("connectionType")]
        public string ConnectionType { get; set; }

        [JsonProperty("componentType")]
        public string ComponentType { get; set; }

        [JsonProperty("externalLocalAddr")]
        public string ExternalLocalAddr { get; set; }

        [JsonProperty("interfaceName")]
        public string InterfaceName { get; set; }

        [JsonProperty("externalRemoteAddr")]
        public string ExternalRemoteAddr { get; set; }

        [JsonProperty("transportPlugIn")]
        public string TransportPlugIn { get; set; }

        [JsonProperty("interfaceType")]
        public string InterfaceType { get; set; }

        [JsonProperty("internalLocalAddr")]
        public string InternalLocalAddr { get; set; }

        [JsonProperty("internalRemoteAddr")]
        public string InternalRemoteAddr { get; set; }
    }

    public class RemoteSpeakerStreamMic
    {
        [JsonProperty("codecDtx")]
        public long CodecDtx { get; set; }

        [JsonProperty("bitsPerSample")]
        public long BitsPerSample { get; set; }

        [JsonProperty("sampleRate")]
        public long SampleRate { get; set; }

        [JsonProperty("codecName")]
        public string CodecName { get; set; }

        [JsonProperty("codecQualitySetting")]
        public long CodecQualitySetting { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("numberOfChannels")]
        public long NumberOfChannels { get; set; }

        [JsonProperty("sendNetworkBitRate")]
        public long SendNetworkBitRate { get; set; }

        /// <summary>
        /// Declared long, whereas RemoteSpeakerStream maps the same "sendNetworkRtt" key to a
        /// double.
        /// </summary>
        [JsonProperty("sendNetworkRtt")]
        public long SendNetworkRtt { get; set; }
    }

    /// <summary>
    /// Has no properties. Under Newtonsoft's default of ignoring unknown members, each JSON element
    /// therefore becomes an empty instance, and only the array's length carries information.
    /// </summary>
    public class LocalSpeakerStream
    {
    }

    /// <summary>
    /// One local microphone's capture format, sample rates, channel count and processing figures,
    /// plus the local and remote speaker streams reported with it.
    /// </summary>
    public class LocalMicrophoneStat
    {
        [JsonProperty("aecEchoCoupling")]
        public long AecEchoCoupling { get; set; }

        [JsonProperty("agcAverageGain")]
        public long AgcAverageGain { get; set; }

        [JsonProperty("sampleRateSet")]
        public long SampleRateSet { get; set; }

        [JsonProperty("localSpeakerStreams")]
        public LocalSpeakerStream[] LocalSpeakerStreams { get; set; }

        [JsonProperty("bitsPerSample")]
        public long BitsPerSample { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        /// <summary>
        /// The property name differs from its "remoteSpeakerStreams" key, and only the JsonProperty
        /// attribute binds them, so a rename must keep the attribute.
        /// </summary>
        [JsonProperty("remoteSpeakerStreams")]
        public RemoteSpeakerStreamMic[] RemoteSpeakerStreamsMic { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("noiseSuppressionSnr")]
        public long NoiseSuppressionSnr { get; set; }

        [JsonProperty("numberOfChannels")]
        public long NumberOfChannels { get; set; }

        [JsonProperty("sampleRateMeasured")]
        public long SampleRateMeasured { get; set; }
    }

    /// <summary>
    /// Extends the ConnectorStats shape with localMicrophoneStats at the top level. Both roots hold
    /// the same UserStat array under "userStats", so code that walks a UserStat tree works with
    /// either root.
    /// </summary>
    public class VidyoStats
    {
        [JsonProperty("localMicrophoneStats")]
        public LocalMicrophoneStat[] MicrophoneStat { get; set; }

        [JsonProperty("userStats")]
        public UserStat[] UserStats { get; set; }
    }
}
