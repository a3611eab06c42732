namespace DorriVo.ModelLayer.Conference.Interfaces
{
    using DorriVo.Common;
    using DorriVo.Entities.Enums;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities.ResponseModels;
    using System.Threading.Tasks;
    using Connector.Model;

    /// <summary>
    /// ScreenShareHelper
    /// </summary>
    public interface IScreenShareModel
    {
        /// <summary>
        /// CurrentParticipantUri
        /// </summary>
        string CurrentParticipantUri { get; set; }

        /// <summary>
        /// ShareParticipantUri
        /// </summary>
        string ShareParticipantUri { get; set; }
        /// <summary>
        /// Raised when screen share state changes, locally or remotely.
        /// </summary>
        event ScreenShareInfoDelegate ScreenShareInfo;

        /// <summary>
        /// Start Monitor Share
        /// </summary>
        /// <param name="localMonitorModel"></param>
        /// <param name="isReshare"></param>
        /// <returns></returns>
        Task StartMonitorShare(LocalMonitorModel localMonitorModel, bool isReshare = false);

        /// <summary>
        /// Start Window Share
        /// </summary>
        /// <param name="localWindowModel"></param>
        /// <param name="isReshare"></param>
        /// <returns></returns>
        Task StartWindowShare(LocalWindowModel localWindowModel, bool isReshare = false);

        /// <summary>
        /// Stop ScreenShare
        /// </summary>
        Task StopScreenShare(bool isOverride = false);

        /// <summary>
        /// StartWhiteBoardShare
        /// </summary>
        /// <param name="currentParticipantURI"></param>
        Task StartWhiteBoardShare(string currentParticipantURI);

        /// <summary>
        /// Start Remote White Board Share
        /// </summary>
        /// <param name="participantInfo"></param>
        /// <returns></returns>
        Task StartRemoteWhiteBoardShare(ParticipantInfo participantInfo);

        /// <summary>
        /// Share ScreenCheck API
        /// </summary>
        /// <param name="screenShareCheckAction"></param>
        /// <param name="stopRequestModel"></param>
        /// <returns></returns>
        Task ShareScreenCheckAPI(ScreenShareCheckAction screenShareCheckAction, StopRequestModel stopRequestModel = null);

        /// <summary>
        /// Clears share state, including the participant URIs.
        /// </summary>
        void Reset();
        ScreenShareDto GetScreenShareDTO();
    }
}
