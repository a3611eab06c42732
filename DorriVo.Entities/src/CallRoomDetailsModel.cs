/*
 * Room connection details for a call: identifiers, gateway and private addresses, dial-in and PIN
 * settings, advanced and legacy options, device ids and the media-engine credentials.
 * AgoraScreenShareDetails holds a second token and uid for screen sharing and is nested both here
 * and in CallDataModel.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.Ui.Meetings;

namespace DorriVo.Entities
{
    [Serializable]
    public class CallRoomDetailsModel
    {
        public string roomid { get; set; }
        public string roomkey { get; set; }
        public string roomurl { get; set; }
        public string extension { get; set; }
        public string dorrivoId { get; set; }
        public string gatewayip { get; set; }
        public string private_ip { get; set; }
        public string dial_in_no { get; set; }

        /// <summary>
        /// isPinEnabled is a flag of its own; a roomPin value can be present whatever it says.
        /// </summary>
        public bool isPinEnabled { get; set; }
        public string roomPin { get; set; }
        public string vpin { get; set; }
        public string callDuration { get; set; }
        public AdvancedOptions advancedOptions { get; set; }
        
        public LegacyConnect legacyConnect { get; set; }
        
        public List<String> deviceIds { get; set; }

        public string agoraToken { get; set; }

        public string agoraRtmToken { get; set; }

        public int agoraUid { get; set; }

        /// <summary>
        /// Starts at 30 for any instance built through the constructor, the same default
        /// CallDataModel uses.
        /// </summary>
        public int agoraMaxParticipants { get; set; } = 30;

        public AgoraScreenShareDetails agoraScreenShareInfo { get; set; }

        public string mediaEngine { get; set; }

        public bool forBetaTesting { get; set; }


    }

    /// <summary>
    /// Also [Serializable], so it can be serialized together with the room or call model that
    /// contains it.
    /// </summary>
    [Serializable]
    public class AgoraScreenShareDetails
    {
        public string agoraToken { get; set; }

        public int agoraUid { get; set; }
    }
}
