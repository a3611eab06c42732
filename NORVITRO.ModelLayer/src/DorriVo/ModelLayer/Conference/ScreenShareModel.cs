/*
 * Runs desktop, window and whiteboard sharing for a conference. Before a local monitor or window
 * share, it asks the room service for permission and share credentials, keeps them in a DTO, and
 * passes the chosen source with that DTO to the call wrapper singleton. Messenger messages
 * registered in the constructor and the results of its own calls become ScreenShareState values,
 * raised through the ScreenShareInfo event with BeginInvoke. GlobalInstance.SharingOn is set after
 * a successful start and cleared on stop. A failed local start goes through the same handler as a
 * ShareFailed message, and that handler calls the stop path.
 */
using System;
using System.Threading.Tasks;
using Connector.Model;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.ModelLayer;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.MediaEngine.Conference;
using DorriVo.ModelLayer.Conference.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;

namespace DorriVo.ModelLayer.Conference
{
    public class ScreenShareModel : BaseModel, IScreenShareModel
    {
        private readonly IRoomConnectStatus _roomConnectStatus;
        private readonly IWhiteBoardService _whiteBoardService;
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ScreenShareModel) };
        /// <summary>
        /// Replaced by a new instance on every non-reshare start, even when the check then fails. A
        /// reshare skips the check and reuses whatever instance is already here.
        /// </summary>
        private ScreenShareDto _screenShareDTO;

        /// <summary>
        /// Compared with CurrentParticipantUri in StopScreenShare to decide whether the room
        /// service must be told about the stop.
        /// </summary>
        public string ShareParticipantUri { get; set; }
        public string CurrentParticipantUri { get; set; }
        public event ScreenShareInfoDelegate ScreenShareInfo;

        public ScreenShareModel(IRoomConnectStatus roomConnectStatus, IWhiteBoardService whiteBoardService)
        {
            _roomConnectStatus = roomConnectStatus;
            _whiteBoardService = whiteBoardService;
            MessengerInstance.Register(this, (ShareSuccess o) => ShareSuccessMessageReceived(o));
            // A failure message and a failed local start both go through
            // ShareFailedMessageReceived, so both may end in a full stop.
            MessengerInstance.Register(this, async (ShareFailed o) => await ShareFailedMessageReceived(o));
            MessengerInstance.Register(this, (ShareRejoin o) => ShareRejoinMessageReceived());
            MessengerInstance.Register(this, (ShareStopped o) => ShareStoppedMessageReceived());
            MessengerInstance.Register(this, (ShareReStarted o) => ShareReStartedMessageReceived());
        }

        /// <summary>
        /// Starts monitor share
        /// </summary>
        public async Task StartMonitorShare(LocalMonitorModel localMonitorModel, bool isReshare = false)
        {
            ToastAttributes toastAttr = new ToastAttributes();
            // The check short-circuits. On a reshare the permission call is skipped, and if the
            // permission call fails, SelectLocalMonitorAsync is never reached. The toast
            // description is only filled when the server rejected the request. Error type -1 makes
            // the failure handler raise ShareFailed and stop the share.
            if ((!isReshare && !await GetScreenShareDetails(toastAttr)) ||
                !await TaltalixCallWrapper.GetInstance().SelectLocalMonitorAsync(localMonitorModel, _screenShareDTO))
            {
                await ShareFailedMessageReceived(new ShareFailed(-1) { ErrorMessage = toastAttr.ToastDescription });
                return;
            }
            // Only reached when the wrapper accepted the monitor, so SharingOn is never set for a
            // rejected start.
            CommonUtility.TrackEvent("Desktop Share");
            GlobalInstance.SharingOn = true;
            Logger.Instance.Info(_entityIdentification, $"Desktop Share: name = {localMonitorModel.DisplayName}, id = {localMonitorModel.Id}");
        }

        /// <summary>
        /// Starts window share
        /// </summary>
        public async Task StartWindowShare(LocalWindowModel localWindowModel, bool isReshare = false)
        {
            ToastAttributes toastAttr = new ToastAttributes();
            // Same short-circuit as the monitor path, using the window selection call instead.
            if ((!isReshare && !await GetScreenShareDetails(toastAttr)) ||
                !await TaltalixCallWrapper.GetInstance().SelectLocalWindowShareAsync(localWindowModel, _screenShareDTO))
            {
                await ShareFailedMessageReceived(new ShareFailed(-1) { ErrorMessage = toastAttr.ToastDescription });
                return;
            }
            CommonUtility.TrackEvent("App Share");
            GlobalInstance.SharingOn = true;
            Logger.Instance.Info(_entityIdentification, $"Window Share: name = {localWindowModel.DisplayName}, id = {localWindowModel.Id}");
        }

        /// <summary>
        /// Stops the screen share
        /// </summary>
        public async Task StopScreenShare(bool isOverride = false)
        {
            try
            {
                // The server stop is sent only when this participant is the sharer and no override
                // was asked for. For example, both URIs "a" with isOverride false sends Stop,
                // while isOverride true skips the server and still does the local cleanup. Two
                // null URIs also count as equal.
                if (string.Equals(CurrentParticipantUri, ShareParticipantUri) && !isOverride)
                    await ShareScreenCheckAPI(ScreenShareCheckAction.Stop);
                GlobalInstance.SharingOn = false;
                TaltalixCallWrapper.GetInstance().EnableOrDisableComputerAudio(false);
                // Both selections are cleared with null, whatever kind of share was active.
                await TaltalixCallWrapper.GetInstance().SelectLocalWindowShareAsync(null, null);
                await TaltalixCallWrapper.GetInstance().SelectLocalMonitorAsync(null, null);
                // Raises ShareStopped directly, the same as a ShareStopped message would.
                ShareStoppedMessageReceived();
            }
            catch (Exception e)
            {
                // An exception ends the sequence at the step that threw, and it is only logged.
                // The caller gets no signal.
                Logger.Instance.Error(_entityIdentification, e);
            }
        }

        /// <summary>
        /// Starts WhiteBoard Share
        /// </summary>
        public async Task StartWhiteBoardShare(string currentParticipantURI)
        {
            // The URI is handed straight to the whiteboard service. This class's participant URIs
            // are not changed.
            var response = await _whiteBoardService.Start(currentParticipantURI);
            if (response.HasError)
            {
                Logger.Instance.Error(_entityIdentification, "Failed to start whiteboard share");
                // The failure state carries no payload, and SharingOn keeps its earlier value.
                ScreenShareInfo?.BeginInvoke(ScreenShareState.WBStartShareFailed, null, null, null);
                return;
            }
            GlobalInstance.SharingOn = true;
            ScreenShareInfo?.BeginInvoke(ScreenShareState.WBStartShareSuccess, response.Data, null, null);
        }

        /// <summary>
        /// Fetches details of a whiteboard already started elsewhere. A non-empty whiteboardId is
        /// the only test of success. The given ParticipantInfo is the payload in both outcomes, and
        /// SharingOn is never touched here.
        /// </summary>
        public async Task StartRemoteWhiteBoardShare(ParticipantInfo participantInfo)
        {
            var response = await _whiteBoardService.GetDetails();
            if (string.IsNullOrEmpty(response?.Data?.whiteboardId))
            {
                Logger.Instance.Error(_entityIdentification, "Failed to start remote whiteboard share");
                ScreenShareInfo?.BeginInvoke(ScreenShareState.WBStartShareFailed, participantInfo, null, null);
                return;
            }
            // The caller's ParticipantInfo object is changed in place, so subscribers get the
            // details through it.
            participantInfo.Response = response.Data;
            ScreenShareInfo?.BeginInvoke(ScreenShareState.WBStartShareSuccess, participantInfo, null, null);
        }

        /// <summary>
        /// A non-null stopRequestModel marks the request as a whiteboard one. The event is raised
        /// only for a whiteboard Stop. Any other action only logs a failure, and the caller sees
        /// nothing.
        /// </summary>
        public async Task ShareScreenCheckAPI(ScreenShareCheckAction screenShareCheckAction, StopRequestModel stopRequestModel = null)
        {
            bool isError = false;
            bool isWhiteBoard = stopRequestModel != null;
            var response = await _roomConnectStatus.ShareScreenCheck(GetDorriVoId(), CurrentParticipantUri, screenShareCheckAction, isWhiteBoard);
            // A null Data, success set to false or HasError each count as failure.
            if (response?.Data is null || !response.Data.success || response.HasError)
            {
                isError = true;
                Logger.Instance.LogWarningMessage(_entityIdentification, $"Failed to {screenShareCheckAction} screen share and error message is {response?.Message}");
            }
            if (isWhiteBoard && screenShareCheckAction == ScreenShareCheckAction.Stop)
            {
                ScreenShareInfo?.BeginInvoke(isError ? ScreenShareState.WBStopShareFailed : ScreenShareState.WBStopShareSuccess, stopRequestModel, null, null);
            }            
        }

        /// <summary>
        /// Afterwards both URIs equal empty, so a later StopScreenShare treats this participant as
        /// the sharer.
        /// </summary>
        public void Reset()
        {
            ShareParticipantUri = string.Empty;
            CurrentParticipantUri = string.Empty;
        }

        public ScreenShareDto GetScreenShareDTO()
        {
            return _screenShareDTO;
        }

        /// <summary>
        /// Returns true only when the service returned Agora share info, which is copied into a
        /// fresh DTO. On every other path it returns false, and the toast text is set only when the
        /// first response was rejected.
        /// </summary>
        private async Task<bool> GetScreenShareDetails(ToastAttributes toastAttributes)
        {
            bool result = false;
            try
            {
                Logger.Instance.Info(_entityIdentification, "Start checking screen share status");
                string dorrivoId = GetDorriVoId();                
                _screenShareDTO = new ScreenShareDto();
                ScreenShareCheckAction action = ScreenShareCheckAction.Start;
                var response = await _roomConnectStatus.ShareScreenCheck(dorrivoId, CurrentParticipantUri, action);
                if (response?.Data is null || !response.Data.success || response.HasError)
                {
                    toastAttributes.ToastDescription = GetShareToastMessage(response);
                    Logger.Instance.LogWarningMessage(_entityIdentification, $"Failed to {action} screen share. DorriVoID {dorrivoId}, ParticipantURI {CurrentParticipantUri} and error message is {response?.Message}");
                    return result;
                }
                // A successful answer without share info is taken to mean a share is already
                // running. It is stopped on the server and the start is asked for once more.
                if (response.Data.success && response.Data.agoraScreenShareInfo is null)
                {
                    Logger.Instance.LogWarningMessage(_entityIdentification, "Screen share is already running!");
                    await ShareScreenCheckAPI(ScreenShareCheckAction.Stop);
                    response = await _roomConnectStatus.ShareScreenCheck(dorrivoId, CurrentParticipantUri, action);
                }
                // If the retry also lacks share info, the method returns false and the caller
                // reports failure.
                if (response.Data.agoraScreenShareInfo != null)
                {
                    _screenShareDTO.agoraUid = response.Data.agoraScreenShareInfo.agoraUid;
                    _screenShareDTO.agoraToken = response.Data.agoraScreenShareInfo.agoraToken;
                    // The HD flag mirrors whether computer audio is being shared.
                    _screenShareDTO.isHDSharingEnabled = GlobalInstance.IsComputerAudioShared;
                    result = true;
                }
                else
                    Logger.Instance.Error(_entityIdentification, "agoraScreenShareInfo is null");                
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, Constant.GAConstants.GA_InsideCall, Constant.GAConstants.GA_ShareScreen, ex);
            }
            Logger.Instance.Info(_entityIdentification, "Completed checking screen share status");
            return result;
        }

        private string GetShareToastMessage(ServiceResult<ScreenShareInfo> serviceResult)
        {
            // A non-empty message other than the two codes maps to IncorrectScreenShare. A null
            // result, an empty message, or either code (for example "STARTSCREENSHARELOCKED")
            // falls through to GeneralShareError.
            if (!string.IsNullOrEmpty(serviceResult?.Message) &&
                !serviceResult.Message.Equals("STARTSCREENSHARELOCKED") &&
                !serviceResult.Message.Equals("HOST_RESTRICTED_SCREENSHARE"))
            {
                return Resources.IncorrectScreenShare;
            }

            return Resources.GeneralShareError;
        }

        private void ShareSuccessMessageReceived(ShareSuccess shareSuccess)
        {
            ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareSuccess, shareSuccess, null, null);
        }

        private async Task ShareFailedMessageReceived(ShareFailed shareFailed)
        {
            // Only logged. The null-conditional calls below keep going without raising anything.
            if (ScreenShareInfo == null)
            {
                Logger.Instance.Error(_entityIdentification, "ScreenShareInfo is null");
            }

            // Any error type other than -1 is the capture's video error code, reported as a share
            // video error, and no local stop happens here. Only -1 triggers a full stop.
            if (shareFailed.ErrorType != -1)
            {
                ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareVideoError, shareFailed, null, null);
                return;
            }

            ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareFailed, shareFailed, null, null);
            // With isOverride false, the room service is told to stop only when this participant
            // is the recorded sharer.
            await StopScreenShare(isOverride: false);
        }

        private void ShareRejoinMessageReceived()
        {
            ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareRejoin, null, null, null);
        }

        private void ShareStoppedMessageReceived()
        {
            ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareStopped, null, null, null);
        }

        private void ShareReStartedMessageReceived()
        {
            ScreenShareInfo?.BeginInvoke(ScreenShareState.ShareReStarted, null, null, null);
        }

        private string GetDorriVoId()
        {
            // Null when there are no room details. The warning is only logged, and the null or
            // empty value is still sent to the room service.
            var dorriVoId = GlobalInstance.RoomDetails?.dorrivoId;

            if (string.IsNullOrEmpty(dorriVoId))
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, "DorriVoId is empty");
            }

            return dorriVoId;
        }
    }
}
