/*
 * Enumerates the reasons a connector connection can fail, so each failure is reported as one of
 * thirty-nine fixed values.
 */
namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Members number upward from 0, and the value is positional, so new reasons must only be
    /// appended at the end.
    /// </summary>
    public enum TaltalixConnectorFailReason
    {
        /// <summary>
        /// Only this member has an explicit value, and each later one is one greater than the
        /// member before it, so ConnectionLost is 1.
        /// </summary>
        TaltalixConnectorfailreasonConnectionFailed = 0,
        TaltalixConnectorfailreasonConnectionLost,
        TaltalixConnectorfailreasonConnectionTimeout,
        TaltalixConnectorfailreasonNoResponse,
        TaltalixConnectorfailreasonTerminated,
        TaltalixConnectorfailreasonInvalidToken,
        TaltalixConnectorfailreasonUnableToCreateResource,
        TaltalixConnectorfailreasonNoResponseFromResource,
        TaltalixConnectorfailreasonInvalidResourceId,
        TaltalixConnectorfailreasonResourceFull,
        TaltalixConnectorfailreasonNotMember,
        TaltalixConnectorfailreasonBanned,
        TaltalixConnectorfailreasonMediaNotEnabled,
        TaltalixConnectorfailreasonMediaFailed,
        TaltalixConnectorfailreasonMiscLocalError,
        TaltalixConnectorfailreasonMiscRemoteError,
        /// <summary>
        /// MiscError is 16, right after the local and remote miscellaneous reasons at 14 and 15.
        /// </summary>
        TaltalixConnectorfailreasonMiscError,
        TaltalixConnectorfailreasonInvalidDisplayNameLength,
        TaltalixConnectorfailreasonRoomLocked,
        TaltalixConnectorfailreasonRoomDisabled,
        TaltalixConnectorfailreasonAllLinesInUse,
        TaltalixConnectorfailreasonSeatLicenseExpired,
        TaltalixConnectorfailreasonNotLicensed,
        TaltalixConnectorfailreasonRejected,
        TaltalixConnectorfailreasonBrowserVersionNotSupported,
        /// <summary>
        /// From here the names spell FailReason with capital letters, but the numbering carries on
        /// unbroken, so TokenExpired is 25.
        /// </summary>
        TaltalixConnectorFailReasonTokenExpired,
        TaltalixConnectorFailReasonRoomKeyError,
        TaltalixConnectorFailReasonServiceUnavailableError,
        TaltalixConnectorFailReasonSignInFailed,
        TaltalixConnectorFailReasonSignInTimeOut,
        /// <summary>
        /// NoCameraAccess (30) and NoMicrophoneAccess (31) are separate values, so a camera failure
        /// and a microphone failure stay distinct.
        /// </summary>
        TaltalixConnectorFailReasonNoCameraAccess,
        TaltalixConnectorFailReasonNoMicrophoneAccess,
        TaltalixConnectorFailReasonInvalidAppId,
        TaltalixConnectorFailReasonInvalidAppIdOrToken,
        TaltalixConnectorFailReasonPermissionDenied,
        TaltalixConnectorFailReasonLeaveChannelRejected,
        TaltalixConnectorFailReasonAlreadyInUse,
        TaltalixConnectorFailReasonNotSupported,
        /// <summary>
        /// NoPermission is last at 38, so any number above 38 matches no named reason.
        /// </summary>
        TaltalixConnectorFailReasonNoPermission
    }
}
