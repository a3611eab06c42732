using agora.rtc;
using DorriVo.MediaEngine.Conference;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using static DorriVo.Constant.GAConstants;

namespace DorriVo.MediaEngine.Conference.Agora
{
    /// <summary>
    /// A chat message that holds only its text body.
    /// </summary>
    public class AgoraChatMessage : IDorriVoChatMessage
    {
        public AgoraChatMessage(string chatMessage)
        {
            this.body = chatMessage;
        }
        public string body { get; set; }
    }

    /// <summary>
    /// Startup settings for the connector. As a struct it is copied by value, and its default has
    /// every flag false, AppId null and AreaCode null.
    /// </summary>
    public struct TaltalixAgoraConnectorInit
    {
        /// Is Exclusive capture mode enabled
        public bool ExclusiveCaptureMode { get; set; }
        /// Reset the VPN configuration based on SOLLERA calls.
        public bool DisableSOLLERASpecificVPNConfiguration { get; set; }
        /// Is no audio detection enabled
        public bool IsNoAudioDetectedEnabled { get; set; }
        /// AgoraApp Id
        public string AppId { get; set; }
        /// Agora area code
        public uint? AreaCode { get; set; }

        /// <summary>
        /// Constructs TaltalixConnectorInit having settings for connector with  
        /// </summary>
        /// <param name="exclusiveCaptureMode">Is auto exclusive capture mode</param>
        /// <param name="disableSOLLERASpecificVPNConfiguration">Disable SOLLERA specific provider based VPN configuration</param>
        /// <param name="isNoAudioDetectedEnabled">Is no audio detection enabled</param>
        /// <param name="appId">Agora connector App Id</param>
        /// <param name="areaCode">agora area code</param>
        public TaltalixAgoraConnectorInit(bool exclusiveCaptureMode, bool disableSOLLERASpecificVPNConfiguration, bool isNoAudioDetectedEnabled, string appId, uint? areaCode)
        {
            ExclusiveCaptureMode = exclusiveCaptureMode;
            DisableSOLLERASpecificVPNConfiguration = disableSOLLERASpecificVPNConfiguration;
            IsNoAudioDetectedEnabled = isNoAudioDetectedEnabled;
            AppId = appId;
            AreaCode = areaCode;
        }
    }
}
