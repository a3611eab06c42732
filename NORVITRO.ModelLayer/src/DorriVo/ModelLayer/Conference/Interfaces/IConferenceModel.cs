/*
 * Declares the call lifecycle contract: reacting when a call is joined or ended, leaving a
 * conference with given room details, and sending a call-drop message to the host. Every member is
 * asynchronous.
 */
using DorriVo.Entities;
using System.Threading.Tasks;

namespace DorriVo.ModelLayer.Conference.Interfaces
{
    public interface IConferenceModel
    {
        Task CallJoined(bool isEnded = false, bool showFeedbackPopup = false);
        Task LeaveConference(CallRoomDetailsModel roomDetails, string from, bool autoDisconnect = false, bool isCoHost = false, bool isBreakoutSessionProgress = false);
        Task SendCallDropMessageToHost(string ownerId, string roomKey, string roomID, string eventName, bool incomingCall = false);
    }
}
