using agora.rtc;
using DorriVo.Common;
using DorriVo.Common.ScreenShare;
using DorriVo.Entities.Enums;
using System;

namespace ObreNex
{
    /// <summary>
    /// Bridges Agora engine callbacks to the receiver: logs every event and turns capture loss,
    /// connection loss and reconnection into share-state notifications plus starts or stops of the
    /// share timer.
    /// </summary>
    public partial class AgoraEventHandler : IAgoraRtcEngineEventHandler
    {
        private IScreenShareLog _logger => _screenShareLog;
        private static IEntityIdentification entityIdentification => _entityIdentification;

        public override void OnError(int err, string msg)
        {
            _logger.MediaError(entityIdentification, $"Screen Share Error Code {err} Description {msg}");
        }

        public override void OnJoinChannelSuccess(RtcConnection connection, int elapsed)
        {
            _logger.MediaInfo(entityIdentification, $"Joined channel successfully");
        }

        public override void OnLeaveChannel(RtcConnection connection, RtcStats stats)
        {
            _logger.MediaInfo(entityIdentification, $"Left channel successfully");
        }

        public override void OnRejoinChannelSuccess(RtcConnection connection, int elapsed)
        {
            _logger.MediaInfo(entityIdentification, $"Joined channel after reconnection");
        }

        public override void OnRtcStats(RtcConnection connection, RtcStats stats)
        {
            //RtcStats provides the real time information for latency adjustment preparation.
        }

        public override void OnNetworkQuality(RtcConnection connection, int uid, int txQuality, int rxQuality)
        {
            //Provides Networkquality based on latency changes
        }


        /// <summary>
        /// Only the DRM stop reason starts recovery; other reasons are ignored here. Starting the
        /// share timer means the share is reported failed unless a reconnect stops the timer first.
        /// </summary>
        public override void OnTempScreenCaptureStoppedOnDeviceInUse(RtcConnection connection, SCREEN_CAPTURE_STOPPED_REASON reason)
        {
            //Temporarily need this event from Agora. Currently, there is a problem in Agora. 
            //When sharing the browser tab, this call back is triggered with reason = 3 (SCREEN_CAPTURE_STOPPED_BY_DRM)
            if (reason == SCREEN_CAPTURE_STOPPED_REASON.SCREEN_CAPTURE_STOPPED_BY_DRM)
            {
                _logger.MediaInfo(entityIdentification, "starting Screen Share Recovery since Agora stopped sharing");
                _agoraEventReceiver.OnScreenShareStateChangedEvent((int)ScreenShareNetworkState.ShareRecoveryStarted);
                _agoraEventReceiver.StartShareTimer();
            }
        }


        public override void OnScreenCaptureInfoUpdated(RtcConnection connection, ScreenCaptureSourceInfo beforeUpdate, ScreenCaptureSourceInfo afterUpdate)
        {
            try
            {
                //Propagate capture state changes to DorriVo Process 
                // Read before the browser check, but the final decision below recomputes from
                // hasAudio and hasVideo directly.
                var isVideoCaptured = afterUpdate.hasVideo;

                //Check if a capture type is BROWSER
                if (beforeUpdate.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Browser)
                {
                    //If BROWSER tab is sharing, Agora updates the tab capture type to COMPUTER
                    //after some time, which results in black screen. 
                    //This is temporary solution from Agora team.
                    //If this problem is not resolver, we need to explore alternate screen capture mode for browser

                    //Hack: If browser is sharing with video screen, ignore black video frame coming
                    if ((beforeUpdate.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Browser &&
                        afterUpdate.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Computer) &&
                        //ScreenShare would be audio shared state only
                        ((beforeUpdate.stateReason == ScreenCaptureSourceStateReason.ScreenCaptureSourceStateReason_Audio &&
                        afterUpdate.stateReason == ScreenCaptureSourceStateReason.ScreenCaptureSourceStateReason_AudioAndVideo) ||
                        (beforeUpdate.state == ScreenCaptureSourceState.ScreenCaptureSourceState_Blur &&
                        afterUpdate.state == ScreenCaptureSourceState.ScreenCaptureSourceState_Valid)))
                    {
                        _logger.MediaInfo(entityIdentification, $"Found Share state transition from {beforeUpdate.state} to {afterUpdate.state}");
                        return;
                    }
                }

                //Special case: When white screenshare does not have audio, Agora sends second notification with AudioAndVideo (state = 5)
                //Recovery sequences prompts two different dialogs. Ignoring the second popup. 

                if (beforeUpdate.state != afterUpdate.state &&
                    afterUpdate.type == ScreenCaptureSourceType.ScreenCaptureSourceType_Computer &&
                    (afterUpdate.stateReason == ScreenCaptureSourceStateReason.ScreenCaptureSourceStateReason_Audio ||
                    afterUpdate.stateReason == ScreenCaptureSourceStateReason.ScreenCaptureSourceStateReason_AudioAndVideo))
                {
                    _logger.MediaInfo(entityIdentification, $"Detected source type computer changes, state: {afterUpdate.state} stage reason: {afterUpdate.stateReason}, audio: {afterUpdate.hasAudio}, video: {afterUpdate.hasVideo} " );
                    return;
                }

                if (beforeUpdate.state != afterUpdate.state)
                {
                    _logger.MediaInfo(entityIdentification, $"Found Screen source state transition from {beforeUpdate.state} to {afterUpdate.state} and stateReason = {afterUpdate.stateReason}");

                    int? errorCode;
                    // The error code is forwarded when the source has both audio and video, or has
                    // no video at all; a video-only source yields null and nothing is sent.
                    errorCode = ((afterUpdate.hasAudio && afterUpdate.hasVideo) || !afterUpdate.hasVideo)
                        ? afterUpdate.errorCode
                        : null;

                    if (errorCode == null)
                    {
                        //When has video, no updates required
                        return;
                    }

                    _agoraEventReceiver.OnScreenShareStateChangedEvent((int)errorCode);
                }
            }
            catch (Exception ex)
            {
                _logger.MediaInfo(entityIdentification, $"Error while handling onScreenCaptureInfoUpdated due to {ex.Message}");
            }
        }

        public override void OnConnectionLost(RtcConnection connection)
        {
            _logger.MediaInfo(entityIdentification, $"Connection lost from Agora");
            StartReJoinIfRequired();
        }

        /// <summary>
        /// Shared by connection-lost and connection-failed. The receiver is passed in by the
        /// constructor, so the null check covers a handler built without one.
        /// </summary>
        private void StartReJoinIfRequired()
        {
            if (_agoraEventReceiver == null)
            {
                _logger.MediaInfo(entityIdentification, $"Agora reconnection isn't initiated from this event. Ignoring...");
                return;
            }

            _logger.MediaInfo(entityIdentification, $"Starting the Agora reconnection process now");
            _agoraEventReceiver.OnScreenShareStateChangedEvent((int)ScreenShareNetworkState.ShareRecoveryStarted);
            _agoraEventReceiver.StartShareTimer();
        }

        public override void OnConnectionStateChanged(RtcConnection connection, CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
            _logger.MediaInfo(entityIdentification, $"Connect State changed to {state} with reason {reason}");

            // Disconnected is left to OnConnectionLost so recovery is not started twice for one
            // drop.
            if (state == CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED)
            {
               //Ignore this event. If connection has lost, consider onConnectionLost event
               return;
            }

            // A reconnect sends rejoin success and stops the share timer before it can fire, which
            // cancels the pending failure report started by recovery.
            if (state == CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED && AgoraEventHandleFeatureManager.IsConnectionReestablished(reason))
            {
                _agoraEventReceiver.ScreenShareReJoinSuccessNotification();
                _agoraEventReceiver.StopShareTimer();
                return;
            }

            if (state == CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED)
            {
                StartReJoinIfRequired();
            }
        }

        public override void OnUploadLogResult(string requestId, bool success, UPLOAD_ERROR_REASON reason)
        {
            _logger.MediaInfo(entityIdentification, $"Upload agora logs to agora server is {success} with reason {reason}");
        }


    }
}
