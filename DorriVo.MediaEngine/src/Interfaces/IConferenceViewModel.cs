/*
 * Conference view model surface that the media engine calls. It fills and clears the local window
 * and monitor share lists and shows share labels. It also reports room-switch, lost-connection and
 * connect state, and receives remote camera and microphone changes with the owning participant.
 */
using Connector.Model;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Conference;

namespace DorriVo.MediaEngine.Interfaces
{
    public interface IConferenceViewModel
    {
        string CurrentParticipantURI { get; set; }
        void CleanSharingRelated();
        bool GetIsRoomSwitch();
        bool GetIsConnectionLost();
        void AddLocalWindow(LocalWindowModel window);
        void ShowShareLabels(ShareLabel shareLabel);
        void ClearLocalWindows();
        void AddLocalMonitor(LocalMonitorModel monitor);
        void ClearLocalMonitors();
        ConnectionState GetRoomConnectState();
        /// <summary>
        /// Same signature as IDorriVoRemoteMicrophoneListener.RemoteMicrophoneStateUpdated.
        /// </summary>
        void RemoteMicrophoneStateUpdated(IDorriVoRemoteMicrophone remoteMicrophone,
            IDorriVoParticipant participant, DorriVoDeviceState state);
        void RemoteCameraRemoved(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant);
        void RemoteCameraAdded(ITaltalixRemoteCamera remoteCamera, IDorriVoParticipant participant);
    }
}
