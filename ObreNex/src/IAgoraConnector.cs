/*
 * Defines what MainWindow drives on the Agora engine: one Initialise call with the app id, then
 * joining, starting a screen or window share, updating capture or channel settings, stopping and
 * leaving, plus a State that MainWindow sets to Idle or Connected.
 */
using DorriVo.Common.ScreenShare;
using DorriVo.Entities.Enums;
using System;

namespace ObreNex
{

    public interface IAgoraConnector : IDisposable
    {
        void Initialise(AgoraConnectorInit initData);
        bool JoinChannel(AgoraScreenShareData agoraScreenShareData);
        bool LeaveChannel();
        void StartScreenShare(AgoraScreenShareData agoraScreenShareData);
        bool StopScreenShare(AgoraScreenShareData agoraScreenShareData);
        void StartWindowShare(AgoraScreenShareData agoraScreenShareData);
        TaltalixConnectorState State { get; set; }
        void SetChannelProfile(AgoraScreenShareData agoraScreenShareData);
        void UpdateCaptureParameters(AgoraScreenShareData agoraScreenShareData);
    }
}
