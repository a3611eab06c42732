using DorriVo.Common.ScreenShare;
using System.Threading.Tasks;

namespace DorriVo.Common.InterProcess
{
    /// <summary>
    /// The client's side of the screen-share link: the screen-share process reports through the
    /// notification methods (over DorriVoClientWire), the client drives the process through the
    /// others.
    /// </summary>
    public interface IDorriVoClientMessaging
    {
        void InitializeScreenShare();
        void ScreenShareSuccessNotification(bool isScreenShare, int userId);
        void ScreenShareFailedNotification();
        void ScreenShareReJoinSuccessNotification();
        void ScreenShareStoppedNotification();
        void ScreenShareReStartedNotification();
        void ScreenShareStateChangedNotification(int errorType);
        bool ReceivedHealthCheckNotification();

        Task StartScreenShareProcess(string appId, string channelName);
        Task ReInitialiseScreenShareProcessIfClosed();
        Task<bool> StartScreenShare(AgoraScreenShareData agoraScreenShareData);
        void StopSceenShare();
        bool ShareOrStopComputerAudio(AgoraScreenShareData agoraScreenShareData);
        Task UpdateScreenShareParams(AgoraScreenShareData agoraScreenShareData);
        void Disconnect();
    }

    /// <summary>
    /// The room controller's (Sutra) side: replies to the commands it sent.
    /// </summary>
    public interface ISutraCommandReceiver
    {
        void ResponseDirectCallCommand(DTO.DorriVoToSutra response);
        void ResponseGenricCommand(DTO.GenericResponse response);
        void ResponseMeetingsCommand(DTO.MeetingCommandResponse response);
    }
}
