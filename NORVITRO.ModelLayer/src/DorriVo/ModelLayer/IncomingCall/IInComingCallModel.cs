/*
 * Declares the incoming call contract: building call room details and a title from posted room
 * details, accepting a call with a camera mute choice, sending the accept message, and controlling
 * the player and the incoming call window. Tag is a settable string.
 */
namespace DorriVo.ModelLayer.IncomingCall
{
    using DorriVo.Entities.Structs;
    using DorriVo.Entities.ResponseModels;
    using System.Threading.Tasks;
    using DorriVo.Entities;

    /// <summary>
    /// InCcomingCallModel
    /// </summary>
    public interface IInComingCallModel
    {
        string Tag { get; set; }

        void UpdateMyplayer();

        void MinimizeCall();

        /// <summary>
        /// The optional object parameter matches the TimerCallback signature, so this member can be
        /// passed directly as a timer callback.
        /// </summary>
        void StopShowing(object stateInfo = null);

        void MessageReceived();

        void CallingMessageReceived();

        Task SendCallAcceptMessage(string eventCategory, string eventAction);

        /// <summary>
        /// isMuteCamera has no default, so every caller must choose the camera state when
        /// accepting.
        /// </summary>
        Task AcceptCall(PostRoomDetailsModel callDetails, CallDataModel data, bool isMuteCamera);

        CallRoomDetailsModel InitializeCalling(PostRoomDetailsModel callDetails);

        string GetIncomingCallTitle(PostRoomDetailsModel callDetails);

        void StopPlayer();

        /// <summary>
        /// SetToBottomRight
        /// </summary>
        void SetInComingWindowToBottomRight();
    }
}
