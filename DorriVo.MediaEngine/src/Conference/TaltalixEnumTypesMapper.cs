/*
 * Translates Agora RTC enum values into the application's own enums and back, so callers need not
 * depend on agora.rtc types. Each method is stateless, and any input value, including ones no case
 * lists, yields a defined result, either through a default or through a two-way comparison.
 */
using agora.rtc;
using DorriVo.Entities.Enums;

namespace DorriVo.MediaEngine.Conference
{
    public static class TaltalixEnumTypesMapper
    {
        #region Get Mapped Participant State

        /// <summary>
        /// Mapper to DorriVo supported enums
        /// </summary>
        /// <param name="remoteAudioSateReason">MeetDeviceState</param>
        /// <returns>DorriVoDeviceState</returns>
        public static DorriVoDeviceState GetMappedDorriVoDeviceState(REMOTE_AUDIO_STATE_REASON remoteAudioSateReason)
        {
            // Resumed is the default, so every reason not matched below, and the two cases that
            // only break, return Resumed.
            DorriVoDeviceState deviceState = DorriVoDeviceState.DorriVoDevicestateResumed;
            switch (remoteAudioSateReason)
            {
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_MUTED:
                    deviceState = DorriVoDeviceState.DorriVoDevicestatePaused;
                    break;
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_UNMUTED:
                    deviceState = DorriVoDeviceState.DorriVoDevicestateResumed;
                    break;
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_LOCAL_MUTED:
                    deviceState = DorriVoDeviceState.DorriVoDevicestatePaused;
                    break;
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_LOCAL_UNMUTED:
                    deviceState = DorriVoDeviceState.DorriVoDevicestateResumed;
                    break;
                // The internal reason is the only one mapped to ControlledByRemoteEntity.
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_INTERNAL:
                    deviceState = DorriVoDeviceState.DorriVoDevicestateControlledByRemoteEntity;
                    break;
                // Congestion keeps the default, so REMOTE_AUDIO_REASON_NETWORK_CONGESTION maps to
                // Resumed; REMOTE_OFFLINE below does the same.
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_NETWORK_CONGESTION:
                    break;
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_NETWORK_RECOVERY:
                    deviceState = DorriVoDeviceState.DorriVoDevicestateResumed;
                    break;
                case REMOTE_AUDIO_STATE_REASON.REMOTE_AUDIO_REASON_REMOTE_OFFLINE:
                    break;
            }
            return deviceState;
        }
        #endregion
        #region StreamQuality Mapper
        /// <summary>
        /// Mapper to DorriVo supported enums
        /// Stream Quality Low and High
        /// </summary>
        /// <param name="remoteStreamType"></param>
        /// <returns></returns>
        public static StreamQuality GetMappedStreamQuality(REMOTE_VIDEO_STREAM_TYPE remoteStreamType)
        {
            // Only REMOTE_VIDEO_STREAM_HIGH maps to High; every other stream type maps to Low.
            return remoteStreamType == REMOTE_VIDEO_STREAM_TYPE.REMOTE_VIDEO_STREAM_HIGH ? StreamQuality.High : StreamQuality.Low;
        }
        #endregion
        #region ClientRole Mapper
        /// <summary>
        /// Mapper from DorriVo to connector supported enums
        /// </summary>
        /// <param name="clientRoleType"></param>
        /// <returns></returns>
        public static CLIENT_ROLE_TYPE GetMappedClientRoleType(TaltalixClientRoleType clientRoleType)
        {
            // Only the broadcaster role carries across; every other TaltalixClientRoleType value
            // becomes CLIENT_ROLE_AUDIENCE.
            return clientRoleType == TaltalixClientRoleType.CLIENT_ROLE_BROADCASTER ? CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER : CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
        }
        #endregion
    }
}
