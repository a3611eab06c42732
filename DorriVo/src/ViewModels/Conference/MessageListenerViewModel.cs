/*
 * Turns incoming conference chat messages that carry a JSON control command into updates on the
 * conference view model. ChatMessageReceived filters each chat message and deserializes its body
 * into a VidyoMessage. It then looks up a handler by the exact message string: private-chat
 * commands addressed to the local participant use the private table, and everything else uses the
 * group table. Every handler runs its work on the WPF UI thread through
 * Application.Current.Dispatcher. Several async handlers hold the ParticipantsVM fetch lock while
 * they change roles or sharing state, and parse or dispatch exceptions are logged rather than
 * rethrown.
 */
using AutoMapper;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace NORVITRO.ViewModels.Conference
{
    public class MessageListenerViewModel : ListenerViewModelBase<ConferenceViewModel2>, IMessageListenerViewModel
    {
        /// <summary>
        /// Shared by every log call in this class so that all entries carry the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(MessageListenerViewModel) };
        /// <summary>
        /// Group command table, keyed by the exact, case-sensitive message string. Its handlers
        /// receive the parsed message, the sending participant and the target id worked out in
        /// ChatMessageReceived. The constructor replaces this initial empty dictionary.
        /// </summary>
        private Dictionary<string, Action<VidyoMessage, IDorriVoParticipant, string>> _groupMessageHandler = new Dictionary<string, Action<VidyoMessage, IDorriVoParticipant, string>>();
        /// <summary>
        /// Private command table. Its handlers take no target id because routing has already
        /// checked that the message is addressed to the local participant.
        /// </summary>
        private Dictionary<string, Action<VidyoMessage, IDorriVoParticipant>> _privateMessageHandler = new Dictionary<string, Action<VidyoMessage, IDorriVoParticipant>>();
        public MessageListenerViewModel(ConferenceViewModel2 viewModel) : base(viewModel)
        {
            // Both tables must be filled before the first ChatMessageReceived call. Lookups use
            // ContainsKey, so a message string that is in neither table is silently ignored.
            GroupMessageActions();
            PrivateMessageActions();
        }

        /// <summary>
        /// Pre-filter for ChatMessageReceived. It rejects a message when the connector is not
        /// connected and either argument is null. It also rejects a body that is null, empty, or
        /// lacks the text "type". That last test is a plain substring check, so a body such as
        /// {"message":"x"} never reaches the JSON parser, while any body containing the word passes
        /// to it.
        /// </summary>
        private bool ProcessedMessage(IDorriVoParticipant participant, IDorriVoChatMessage chatMessage)
        {
            if (GetConnectorState() != TaltalixConnectorState.TaltalixConnectorstateConnected && (participant == null || chatMessage == null))
                return false;
            if (string.IsNullOrEmpty(chatMessage.body) || !chatMessage.body.Contains("type"))
                return false;
            return true;
        }

        /// <summary>
        /// Entry point for each received chat message. A body that is not valid JSON for
        /// VidyoMessage makes DeserializeObject throw, and the catch below logs it, so a bad
        /// message never escapes to the caller.
        /// </summary>
        public void ChatMessageReceived(IDorriVoParticipant participant, IDorriVoChatMessage chatMessage)
        {
            try
            {
                if (!ProcessedMessage(participant, chatMessage))
                    return;

                // Logs the whole chat message, body included, before it is parsed, so even
                // messages that fail to deserialize appear in the log.
                Logger.Instance.Info(_entityIdentification, "Secret Message Received : " + JsonConvert.SerializeObject(chatMessage), true, nameof(ChatMessageReceived));

                VidyoMessage vidyoMessage = JsonConvert.DeserializeObject<VidyoMessage>(chatMessage.body);
                // Normalizes a missing name to an empty string, so handlers reading it later get a
                // non-null value.
                vidyoMessage.targetParticipantName = vidyoMessage.targetParticipantName ?? string.Empty;
                // The sender's connector id wins, and the id inside the body is used only when no
                // participant object came with the message. For example, a group command sent by
                // participant "p1" whose body names target "p2" reaches its handler with
                // targetParticipantId "p1".
                string targetParticipantId = participant?.GetId() ?? vidyoMessage.targetParticipantId;
                // Private routing needs all three tests to pass: type "PrivateChat", addressed to
                // the local participant, and a key in the private table. When any test fails the
                // message falls through to the group table. Keys that appear in both tables, such
                // as the force hard mute and host lower hand ones, therefore run the group handler
                // when the private message is addressed to someone else.
                if (IsPrivateMessage(vidyoMessage) && IsParticipantExists(vidyoMessage) && _privateMessageHandler.ContainsKey(vidyoMessage.message))
                {
                    // Resolves to the two-argument handler overloads, because the private table's
                    // delegate type has no target id parameter.
                    _privateMessageHandler[vidyoMessage.message].Invoke(vidyoMessage, participant);
                }
                else if (_groupMessageHandler.ContainsKey(vidyoMessage.message))
                {
                    _groupMessageHandler[vidyoMessage.message].Invoke(vidyoMessage, participant, targetParticipantId);
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.LogException(_entityIdentification, exception, nameof(ChatMessageReceived));
            }
        }

        #region  Message Action

        /// <summary>
        /// Builds the group table. Where a method name is overloaded (ForceHardMute,
        /// HostLowerHand), the three-parameter delegate type here selects the overload that takes
        /// targetParticipantId. The cohost URI key contains a space before the @, and CohostUri
        /// compares against the identical string, so the two must stay in sync.
        /// </summary>
        private void GroupMessageActions()
        {
            _groupMessageHandler = new Dictionary<string, Action<VidyoMessage, IDorriVoParticipant, string>>()
            {
                { "CVXVFGRGKMWQEWQIEJUIIOIQWEJOIQWJEOIJQWIEJQ@START", HostStartAudioMsg },
                { "CVXVFGRGKMWQEWQIEJUIIOIQWEJOIQWJEOIJQWIEJQ@STOP", HostStopAudioMsg },
                { "ASDBSAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@START", HostStartVideoMsg },
                { "ASDBSAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STOP", HostStopVideoMsg },
                { "ASFSDFASIJOIIKIJINBNMBLESIFJDBHHJRBMBNXXZC@LOCK", LockRoomMsg },
                { "POIYGNSGJLEGTBSKDBPEBHFTEKSSALND@UNLOCK", UnLockRoomMsg },
                { "QWEJKQKWEBKJCBXFCJDFKJSDSFDSFDSFDSFDS@ENDCALL", HostDisconnectCallMsg },
                { "RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@START", HostStartRecording },
                { "RECSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STOP", HostStopRecording },
                { "CONSTAHJDKDMNASBMASHWQEQWOECBEIWURGEWFBDSN@STARTCALL", HostStartCall },
                { "COHOSTURIEWBUBBWBWEFWEJBJKBBHJKJANRD @COHOST_URI", CohostUri },
                { "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE", ForceHardMute },
                { "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@LOWER_ALL_HANDS", HostLowerAllHands },
                { "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_UNMUTE", ForceHardUnmute },
                { "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE", HandRaise },
                { "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@PARTICIPANT_LOWER_HAND", ParticipantLowerHand },
                { "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HOST_LOWER_HAND", HostLowerHand },
                { "COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_GRANT", CohostGrant },
                { "COHEGUYGTUYGJHGBMABJIHJKJANMB@COHOST_REVOKE", CohostRevoke },
                { "WHHEGUYGTUYGJHGBMABJIHJKJANRD@START_WHITEBOARD", HostStartWhiteboard },
                { "WHHEGUYGTUYGJHGBMABJIHJKJANRD@STOP_WHITEBOARD", HostStopWhiteboard },
                { "KJHEGUYGTUYGJHGBMABJIHJKJANMB@START_SHARE", StartShare },
                { "PEERVGHSVXHSGVGPQRJHBSOUYSDQ@REACTION_SHARE", ReactionSent },
                { "KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE", OverrideShare },
            };
        }
        /// <summary>
        /// Builds the private table. The same overloaded method names resolve here to their
        /// two-parameter versions, which behave differently from the group ones.
        /// </summary>
        private void PrivateMessageActions()
        {
            _privateMessageHandler = new Dictionary<string, Action<VidyoMessage, IDorriVoParticipant>>()
            {
                { "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@START", ParticipantStartAudioMsg },
                { "ZFDSRTTOERJJDFBNDJKSFBNDFMNSDBBGNAERQW@STOP", ParticipantStopAudioMsg },
                { "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@START", ParticipantStartVideoMsg },
                { "MOKMJBNJDCBDSNFBSDFMNDSBFNMASDEIWEHDSA@STOP", ParticipantStopVideoMsg },
                { "BODSRTTOERJJDFBNDJKSFBNDFMNSDBBGNBRYERQW@END", ParticipantEndCallMsg },
                { "ZFDSRTTOERJJDFBNDNDFMNSDBBG@VIDEO_DECLINE", ParticipantDeclinedStartVideo },
                { "ZFDSRTTOERJJDFBNDNDFMNSDBBG@MIC_DECLINE", ParticipantDeclinedStartMic },
                { "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE", ForceHardMute },
                { "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HOST_LOWER_HAND", HostLowerHand },
                { "HOSTSTASDDAHJDKDMNASBMADASHWE@UPGRADE_AUDIENCE", UpgradeAudience },
                { "HOSTSTASDDAHJDKDMNASBMADASHW@DOWNGRADE_PARTICIPANT", DowngradeParticipant },
                { "KJHEGUYGTUYGJHGBMABJIHJKJANMB@STOP_SHARE", HostCohostStopShare },
            };
        }

        /// <summary>
        /// Records the sender's URI and user id on the view model before reporting the unmute. It
        /// passes the current IsForceMuted value, so an active forced mute is forwarded with the
        /// request, along with the host user id taken from the message.
        /// </summary>
        private void ParticipantStartAudioMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            // Dispatcher.Invoke is synchronous: the calling thread waits until the UI thread has
            // run the delegate. When Application.Current is null, the null-conditional skips the
            // whole update.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ViewModel.ParticipantURI = participant?.GetId();
                ViewModel.ParticipantId = participant?.GetUserId();
                ViewModel.ParticipantServerAudioStatusReceived("unmute", false, ViewModel.HostControlsVM.IsForceMuted, true, vidyoMessage.targetHostUserId, participant?.GetName());
            });
        }

        /// <summary>
        /// Reports a mute for the local participant. Unlike the start variant, it leaves
        /// ParticipantURI and ParticipantId unchanged and sends no host user id.
        /// </summary>
        private void ParticipantStopAudioMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage);
                ViewModel.ParticipantServerAudioStatusReceived("mute", false, false, true, string.Empty, participant.GetName());
            });
        }

        /// <summary>
        /// Mirrors ParticipantStartAudioMsg for video, except that it always passes false for the
        /// force flag.
        /// </summary>
        private void ParticipantStartVideoMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, null, participant);
                ViewModel.ParticipantURI = participant?.GetId();
                ViewModel.ParticipantId = participant?.GetUserId();
                ViewModel.ParticipantServerVideoStatusReceived("unmute", false, false, false, vidyoMessage.targetHostUserId, participant?.GetName());
            });
        }

        private void ParticipantStopVideoMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage);
                ViewModel.ParticipantServerVideoStatusReceived("mute", false, false, false, string.Empty, participant.GetName());
            });
        }
        /// <summary>
        /// Host-driven unmute. The second argument is true here, unlike the participant variant,
        /// and the current force-mute state is forwarded.
        /// </summary>
        private void HostStartAudioMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.ParticipantServerAudioStatusReceived(DorriVo.Constant.Constants.Unmute, true, ViewModel.HostControlsVM.IsForceMuted, true, string.Empty, participant.GetName());
            });
        }
        /// <summary>
        /// Host-driven mute. It always reports the force flag as false, whatever IsForceMuted
        /// holds.
        /// </summary>
        private void HostStopAudioMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.ParticipantServerAudioStatusReceived(DorriVo.Constant.Constants.Mute, true, false, true, string.Empty, participant.GetName());
            });
        }

        /// <summary>
        /// Host-driven video start. It reports the same flag pattern as the participant video
        /// start, but without a host user id.
        /// </summary>
        private void HostStartVideoMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.ParticipantServerVideoStatusReceived(DorriVo.Constant.Constants.Unmute, false, false, false, string.Empty, participant.GetName());
            });
        }

        private void HostStopVideoMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.ParticipantServerVideoStatusReceived(DorriVo.Constant.Constants.Mute, false, false, false, string.Empty, participant.GetName());
            });
        }

        /// <summary>
        /// Passes the lock state to HostControlsVM with the sender's name so the room status can be
        /// shown.
        /// </summary>
        private void LockRoomMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.HostControlsVM.ParticipantServerRoomStatusReceived(DorriVo.Constant.Constants.LockMeeting, true, participant.GetName());
            });
        }

        private void UnLockRoomMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.HostControlsVM.ParticipantServerRoomStatusReceived(DorriVo.Constant.Constants.UnlockMeeting, true, participant.GetName());
            });
        }

        /// <summary>
        /// The async lambda is wrapped in Action, which makes it async void. Dispatcher.Invoke
        /// therefore returns at the first await, and EventLeave completes later on the UI thread.
        /// Exceptions after that point are seen only by the inner try.
        /// </summary>
        private void HostDisconnectCallMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                Logger.Instance.Info(_entityIdentification, "EndCall: Meeting End All Message Received", true, nameof(HostDisconnectCallMsg));
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                try
                {
                    // EndType and AutoDisconnect are set before EventLeave, so the leave sequence
                    // sees an end-for-all that was not caused by an automatic disconnect.
                    ViewModel.EndType = DorriVo.Constant.Constants.strEndAll;
                    ViewModel.AutoDisconnect = false;
                    await ViewModel.EventLeave(participant?.GetName(), true);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostDisconnectCallMsg));
                }
            }));
        }

        /// <summary>
        /// Updates recording state first and then shows a toast. When the sender has no name, the
        /// toast uses the StringHost constant instead.
        /// </summary>
        private void HostStartRecording(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.OnRecordingStarted();
                string participantName = string.IsNullOrEmpty(participant?.GetName()) ? DorriVo.Constant.Constants.StringHost : participant?.GetName();
                ViewModel.DisplayToastMessage(string.Empty, string.Format(Resources.msgHostStartedRecording, participantName));
            });
        }

        private void HostStopRecording(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                ViewModel.OnRecordingStopped();
                string participantName = string.IsNullOrEmpty(participant?.GetName()) ? DorriVo.Constant.Constants.StringHost : participant?.GetName();
                ViewModel.DisplayToastMessage(string.Empty, string.Format(Resources.msgHostStoppedRecording, participantName));
            });
        }

        /// <summary>
        /// Shows the host-rights broadcast dialog only when the message is not flagged newlyJoined.
        /// The string comparison repeats this handler's table key.
        /// </summary>
        private void CohostUri(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(targetParticipantId: targetParticipantId);
                if (vidyoMessage.message == "COHOSTURIEWBUBBWBWEFWEJBJKBBHJKJANRD @COHOST_URI" && !vidyoMessage.newlyJoined)
                {
                    ViewModel.DialogService.ShowOkDialog(string.Format(Resources.GrantHostRightsBroadcast, participant.GetName()), Resources.DorriVoTitle, ViewModel.SmallPipBottomBar);
                }
            });
        }
        /// <summary>
        /// Order matters here: the timer is initialized, the notification list is built from the
        /// message's users, and only then are the calling list and count refreshed from that list.
        /// </summary>
        private void HostStartCall(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateVidyoMessage(targetParticipantId: targetParticipantId, participant: participant);
                    ViewModel.ParticipantsVM.InitilizeTimer();
                    ViewModel.ParticipantsVM.PrepareNotificationList(vidyoMessage.users);

                    ViewModel.ParticipantsVM.RefreshCallingList();
                    ViewModel.ParticipantsVM.RefreshCallingCount();
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostStartCall));
                }
            });
        }

        /// <summary>
        /// Exact, case-sensitive comparison: a type of "privatechat" routes as a group message.
        /// </summary>
        private bool IsPrivateMessage(VidyoMessage vidyoMessage) => vidyoMessage.type == "PrivateChat";

        /// <summary>
        /// The message is for the local participant when it matches by connector id or by user id
        /// against the guest id. If LocalParticipant is null, each side of a comparison is null, so
        /// the test is true only when the message field is null as well.
        /// </summary>
        private bool IsParticipantExists(VidyoMessage vidyoMessage) => (ViewModel.LocalParticipant?.GetId() == vidyoMessage.targetParticipantId ||
                ViewModel.LocalParticipant?.GetUserId() == vidyoMessage.targetParticipantGuestId);

        /// <summary>
        /// Applies the revocation only when the message targets the logged-in user's profile id.
        /// Without a profile, nothing changes.
        /// </summary>
        private void CohostRevoke(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateVidyoMessage(targetParticipantId: targetParticipantId);
                    if (ViewModel.GlobalInstance.UserProfile != null && vidyoMessage.targetParticipantId == ViewModel.GlobalInstance.UserProfile._id)
                    {
                        ViewModel.HandleCoHostRevoke(participant.GetName(), true);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(CohostRevoke));
                }
            });
        }

        /// <summary>
        /// Clears the target's raised hand on every client. The toast and the local lower-hand step
        /// run only when the target is the current participant. Like the other Action-wrapped async
        /// lambdas, it returns to the dispatcher at its first await.
        /// </summary>
        private void HostLowerHand(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                ValidateVidyoMessage(targetParticipantId: targetParticipantId, participant: participant);
                try
                {
                    ViewModel.SetHandRaised(vidyoMessage.targetParticipantId, false);
                    if (string.Equals(vidyoMessage.targetParticipantId, ViewModel.CurrentParticipantId))
                    {
                        ViewModel.DisplayToastMessage(Resources.strloweredhandTitle, string.Format(Resources.Strloweredyourhand, participant?.GetName()));
                        await ViewModel.LowerHandForCurrentParticipant();
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostLowerHand));
                }
            }));
        }

        /// <summary>
        /// Builds the hand-raise toast text, or returns null for a missing participant. With client
        /// profiles enabled, a non-empty map name replaces the connector name. A count of 0 or 1
        /// gives the single-person resource text, while a count of 3 gives "Name + 2 other(s)".
        /// </summary>
        private string HandRaiseMessage(IDorriVoParticipant participant)
        {
            if (participant == null)
                return null;
            string participantName = participant.GetName();
            int count = ViewModel.ParticipantMap.HandRaiseCount();
            if (ViewModel.IsClientProfileSupported && !string.IsNullOrEmpty(ViewModel.ParticipantMap.Get(participant.GetId()).participantName))
                participantName = ViewModel.ParticipantMap.Get(participant.GetId()).participantName;
            if (count <= 1)
                return string.Format(Resources.strhasraisedhand, participantName);
            return $"{participantName} + {count - 1} other(s)";
        }

        /// <summary>
        /// Marks the sender's map entry as raised before building the toast, so HandRaiseCount runs
        /// after this update.
        /// </summary>
        private void HandRaise(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE")
                    {
                        var participantObj = ViewModel.ParticipantMap.Get(participant.GetId());
                        if (participantObj != null)
                            participantObj.isHandRaise = true;

                        // The toast is shown when client profiles are off, when the sender is a
                        // Speaker, or when the sender is Audience and the local user is the
                        // caller. Audience hand raises are otherwise recorded silently.
                        if (!ViewModel.IsClientProfileSupported || (participantObj?.participantType == DorriVo.Constant.Constants.Speaker ||
                            (participantObj?.participantType == DorriVo.Constant.Constants.Audience && ViewModel.IsCaller)))
                            ViewModel.DisplayToastMessage(Resources.strHandRaiseTitle, HandRaiseMessage(participant));
                    }
                    // Raises the hand only for the hand-raise message string. Any other message
                    // routed here lowers it.
                    ViewModel.SetHandRaised(targetParticipantId, vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE");
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HandRaise));
                }
            });
        }

        /// <summary>
        /// Shares HandRaise's structure but builds the toast text with GetMessage.
        /// </summary>
        private void ParticipantLowerHand(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE")
                    {
                        var participantObj = ViewModel.ParticipantMap.Get(participant.GetId());
                        if (participantObj != null)
                            participantObj.isHandRaise = true;

                        int handRaisedParticipants = ViewModel.ParticipantMap.HandRaiseCount();
                        if (!ViewModel.IsClientProfileSupported || (participantObj?.participantType == DorriVo.Constant.Constants.Speaker ||
                            (participantObj?.participantType == DorriVo.Constant.Constants.Audience && ViewModel.IsCaller)))
                            ViewModel.DisplayToastMessage(Resources.strHandRaiseTitle, GetMessage(handRaisedParticipants, participant));
                    }

                    // For this handler's own table key the comparison is false, so the sender's
                    // hand is lowered.
                    ViewModel.SetHandRaised(targetParticipantId, vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@HAND_RAISE");
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(ParticipantLowerHand));
                }
            });
        }

        /// <summary>
        /// Uses the connector name only, never the map name. A count of 4 gives "Name + 3
        /// other(s)". A null participant formats as an empty name.
        /// </summary>
        private string GetMessage(int handRaisedParticipants, IDorriVoParticipant participant)
        {
            if (handRaisedParticipants > 1)
            {
                return string.Format("{0} + {1} other(s)", participant?.GetName(), handRaisedParticipants - 1);
            }

            return string.Format(Resources.strhasraisedhand, participant?.GetName());
        }

        /// <summary>
        /// Group force mute. IsForceMuted is set before the audio status is reported, so later
        /// ForceHardUnmute messages are accepted. It then switches the caller's button text and
        /// reports a mute with all flags true.
        /// </summary>
        private void ForceHardMute(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(delegate
            {
                try
                {
                    ValidateVidyoMessage(targetParticipantId: targetParticipantId);
                    if (vidyoMessage.message == "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE")
                    {
                        Logger.Instance.Info(_entityIdentification, string.Format("ForceHardMute: Mute {0}, ForAll {1}, HardMute {2}, Host {3}", DorriVo.Constant.Constants.Mute, true, true, participant.GetName()), true, nameof(ForceHardMute));
                        ViewModel.HostControlsVM.IsForceMuted = true;
                        MuteUnmuteAllContent(ViewModel.IsCaller);
                        ViewModel.ParticipantServerAudioStatusReceived(DorriVo.Constant.Constants.Mute, true, true, true, string.Empty, participant.GetName());
                    }
                    if (vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@LOWER_ALL_HANDS")
                    {
                        Task.Run(() => ViewModel.HostControlsVM.LowerAllHandsMethod(participant.GetName(), false));
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(ForceHardMute));
                }
            });
        }

        /// <summary>
        /// Only callers have the toggle button. After a forced mute it offers "unmute all", and for
        /// non-callers nothing changes.
        /// </summary>
        private void MuteUnmuteAllContent(bool isCaller)
        {
            if (isCaller)
                ViewModel.HostControlsVM.ForceMuteUnmuteAllBtnContent = Resources.UnmuteAll;
        }

        /// <summary>
        /// Lowers every raised hand when the lower-all-hands message arrives.
        /// </summary>
        private void HostLowerAllHands(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(delegate
            {
                ValidateVidyoMessage(targetParticipantId: targetParticipantId);
                if (vidyoMessage.message == "SAGHKGHJAGJHGAYWTYDTDUY@FORCE_HARD_MUTE")
                {
                    ViewModel.HostControlsVM.IsForceMuted = true;
                    MuteUnmuteAllContent(ViewModel.IsCaller);
                    ViewModel.ParticipantServerAudioStatusReceived(DorriVo.Constant.Constants.Mute, true, true, true, string.Empty, participant.GetName());
                }
                if (vidyoMessage.message == "QSGXVGHSVXHSGVGVSDJHBSOUYIUY@LOWER_ALL_HANDS")
                {
                    // Task.Run moves LowerAllHandsMethod onto the thread pool without awaiting it.
                    // The dispatcher delegate returns at once, and exceptions from that task are
                    // not observed here.
                    Task.Run(() => ViewModel.HostControlsVM.LowerAllHandsMethod(participant.GetName(), false));
                }
            });
        }

        /// <summary>
        /// Reverses a forced mute. The log entry is written before the guard, so every received
        /// unmute is logged even when it is ignored.
        /// </summary>
        private void ForceHardUnmute(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage, targetParticipantId);
                Logger.Instance.Info(_entityIdentification, string.Format("ForceHardUnmute: Mute {0}, ForAll {1}, HardMute {2}, Host {3}", DorriVo.Constant.Constants.Unmute, true, true, participant.GetName()), true, nameof(ForceHardUnmute));
                // A forced unmute with no forced mute in effect is ignored, which makes repeated
                // unmute messages harmless.
                if (!ViewModel.HostControlsVM.IsForceMuted)
                    return;
                if (ViewModel.IsCaller)
                    ViewModel.HostControlsVM.ForceMuteUnmuteAllBtnContent = Resources.strForceMute;
                ViewModel.ParticipantServerAudioStatusReceived(DorriVo.Constant.Constants.Unmute, true, true, false, string.Empty, participant.GetName());
            });
        }

        /// <summary>
        /// Handles removal of the local participant by the host. EndType is set to the participant
        /// value and AutoDisconnect is cleared before EventLeave runs, and the same async-void
        /// timing as HostDisconnectCallMsg applies.
        /// </summary>
        private void ParticipantEndCallMsg(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage);
                    ViewModel.EndType = DorriVo.Constant.Constants.strParticipant;
                    ViewModel.AutoDisconnect = false;
                    Logger.Instance.Info(_entityIdentification, "EndCall: Host Removed you from meeting", true, nameof(ParticipantEndCallMsg));
                    await ViewModel.EventLeave(participant?.GetName(), true);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(ParticipantEndCallMsg));
                }
            }));
        }

        /// <summary>
        /// Names the participant who declined: the participant-map entry for the sender's
        /// participantId, or else the sender name carried in the message.
        /// </summary>
        private void ParticipantDeclinedStartVideo(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage);
                var paricipantObj = ViewModel.ParticipantMap.Get(vidyoMessage?.sender?.participantId);
                ViewModel.DisplayToastMessage(Resources.StrVideo, string.Format(Resources.Strstartvideo, paricipantObj?.participantName ?? vidyoMessage?.sender?.name));
            });
        }

        private void ParticipantDeclinedStartMic(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage);
                var paricipantObj = ViewModel.ParticipantMap.Get(vidyoMessage?.sender?.participantId);
                ViewModel.DisplayToastMessage(Resources.txtAudio, string.Format(Resources.Strstartaudio, paricipantObj?.participantName ?? vidyoMessage?.sender?.name));
            });

        }
        /// <summary>
        /// Private force mute aimed at this participant. It reports the mute with the second
        /// argument false and leaves IsForceMuted and the button text unchanged, unlike the group
        /// overload.
        /// </summary>
        private void ForceHardMute(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                ValidateVidyoMessage(vidyoMessage);
                ViewModel.ParticipantServerAudioStatusReceived("mute", false, true, true, string.Empty, participant.GetName());
            });
        }
        /// <summary>
        /// Private routing has already matched the local participant, so the hand is lowered with
        /// no further target check.
        /// </summary>
        private void HostLowerHand(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    ViewModel.DisplayToastMessage(Resources.strloweredhandTitle, string.Format(Resources.Strloweredyourhand, participant?.GetName()));
                    await ViewModel.LowerHandForCurrentParticipant();
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostLowerHand));
                }
            }));
        }

        /// <summary>
        /// The role change runs under the participant fetch lock, which is released in finally even
        /// if the downgrade throws. The re-fetch runs only after the lock is released.
        /// </summary>
        private void DowngradeParticipant(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    await ViewModel.ParticipantsVM._participantFetchLock.WaitAsync();
                    try
                    {
                        ValidateVidyoMessage(vidyoMessage, participant: participant);
                        await ViewModel.SelfDowngradeToAudience(true, "Host");
                    }
                    finally
                    {
                        ViewModel.ParticipantsVM.ResetParticipantFetchLock();
                    }
                    await ViewModel.ParticipantsVM.ParticipantsReFetchMethod(true);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(DowngradeParticipant));
                }
            }));
        }
        /// <summary>
        /// Same lock pattern as DowngradeParticipant. The sender's participantId is passed through
        /// to the upgrade.
        /// </summary>
        private void UpgradeAudience(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    await ViewModel.ParticipantsVM._participantFetchLock.WaitAsync();
                    try
                    {
                        ValidateVidyoMessage(participant: participant);
                        await ViewModel.SelfUpgradeToParticipant(true, vidyoMessage.sender?.participantId, "Host");
                    }
                    finally
                    {
                        ViewModel.ParticipantsVM.ResetParticipantFetchLock();
                    }
                    await ViewModel.ParticipantsVM.ParticipantsReFetchMethod(true);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(UpgradeAudience));
                }
            }));
        }
        /// <summary>
        /// When the local participant is not the current sharer, it only shows a toast and logs the
        /// share state. Otherwise it stops the local share and reapplies the current layout and
        /// tiles so the view reflects the change.
        /// </summary>
        private void HostCohostStopShare(VidyoMessage vidyoMessage, IDorriVoParticipant participant)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage);
                    if (ViewModel.CurrentParticipantURI != ViewModel.ShareParticipantId)
                    {
                        ViewModel.DisplayToastMessage(string.Empty, string.Format(Resources.RemoteScreenShareStopped, participant.GetName()));
                        Logger.Instance.Info(_entityIdentification, $"{ViewModel.ShareParticipantId} {ViewModel.CurrentParticipantURI} {ViewModel.GlobalInstance.SharingOn}", true, nameof(HostCohostStopShare));
                        return;
                    }

                    await ViewModel.StopSharedScreen(true, participant, true, false);
                    ViewModel.LayoutVM.ChangeLayout(ViewModel.LayoutVM.CurrentLayout, ViewModel.LayoutVM.CurrentTiles, true);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostCohostStopShare));
                }
            }));
        }
        /// <summary>
        /// Acts only when the grant targets the logged-in profile. IsCaller and IsCoHost are set
        /// before HandleGeneralCoHostRequestStatus reads IsCaller.
        /// </summary>
        private void CohostGrant(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    ValidateVidyoMessage(targetParticipantId: targetParticipantId);
                    if (vidyoMessage.targetParticipantId == ViewModel.GlobalInstance.UserProfile?._id)
                    {
                        ViewModel.DisplayToastMessage(string.Empty, string.Format(Resources.GrantHostRightsAccept, participant.GetName()));
                        ViewModel.IsCaller = true;
                        ViewModel.IsCoHost = true;
                        ViewModel.IsRecorderEnabled = ViewModel.GetRecorderFlag;
                        ViewModel.HostControlsVM.HandleGeneralCoHostRequestStatus(ViewModel.IsCaller);

                        await ViewModel.ParticipantsVM.ParticipantsRenderingRefresh();
                        // In classroom mode both messenger broadcasts go out. IsChatTextEnable
                        // evaluates to true here, because IsCaller was just set.
                        if (ViewModel.IsClassroomMode)
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<WhiteboardRefreshModel>(new WhiteboardRefreshModel() { IsCaller = true });
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<RefreshChatBox>(new RefreshChatBox() { IsChatTextEnable = ViewModel.IsClassroomMode && ViewModel.IsCaller });
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(CohostGrant));
                }
            }));
        }

        /// <summary>
        /// Works out the sharer's display name. When the message name is empty or all digits, a
        /// participant-map entry may supply it. The map name is preferred in the end anyway: a
        /// message name of "12345" with a map entry "Host A" yields "Host A", while an empty name
        /// and no map entry yields an empty string.
        /// </summary>
        private void HostStartWhiteboard(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage, targetParticipantId, participant);
                    var participantObj = ViewModel.ParticipantMap.Get(targetParticipantId);
                    if (string.IsNullOrEmpty(vidyoMessage.targetParticipantName) || System.Text.RegularExpressions.Regex.IsMatch(vidyoMessage.targetParticipantName, @"^\d+$"))
                    {
                        if (participantObj != null)
                        {
                            vidyoMessage.targetParticipantName = string.IsNullOrEmpty(vidyoMessage.targetParticipantName) ? participantObj.participantName : vidyoMessage.targetParticipantName;
                        }
                    }
                    string participantName = participantObj?.participantName ?? vidyoMessage.targetParticipantName;
                    // The override check runs before ShareParticipantId changes, so it sees the
                    // share state that existed before this whiteboard started.
                    await ViewModel.ShareOverrideCheck(participantName, ViewModel.IsWhiteBoardShared);

                    ViewModel.ShareParticipantId = targetParticipantId;
                    await ViewModel.StartRemoteWhiteBoardShare(participantName);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostStartWhiteboard));
                }
            }));
        }

        /// <summary>
        /// The async lambda is passed as Func&lt;Task&gt;, so Dispatcher.Invoke returns the task
        /// once the first await is reached. That task is discarded here.
        /// </summary>
        private void HostStopWhiteboard(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Func<Task>(async () =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage, targetParticipantId, participant);
                    // The sharer comparison and the SharingOn test below read state after a 500 ms
                    // pause, not at the moment of receipt.
                    await Task.Delay(500);
                    if (ViewModel.CurrentParticipantURI != ViewModel.ShareParticipantId)
                    {
                        // Prefers the map name of the recorded sharer, falling back to the
                        // sender's connector name.
                        string participantName = ViewModel.ParticipantMap.ContainsKey(ViewModel.ShareParticipantId) ? ViewModel.ParticipantMap.Get(ViewModel.ShareParticipantId).participantName : participant.GetName();
                        ViewModel.DisplayToastMessage(string.Empty, string.Format(Resources.RemoteWBStopped, participantName));
                    }
                    // The shared view is torn down only when no screen share is active.
                    if (!BaseGlobalVariables.Instance.SharingOn)
                    {
                        await ViewModel.StopSharedScreen(false, null, false, true);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(HostStopWhiteboard));
                }
            }));
        }

        /// <summary>
        /// Holds the participant fetch lock for the whole sequence. In PIP mode it maximizes the
        /// page and waits 1 s, shows the loader unless audio-only, and waits another 1 s. The lock
        /// is therefore held for 1 to 2 s before the share state is set.
        /// </summary>
        private void StartShare(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(async () =>
            {
                try
                {
                    await ViewModel.ParticipantsVM._participantFetchLock.WaitAsync();
                    ValidateVidyoMessage(targetParticipantId: targetParticipantId, participant: participant);
                    if (ViewModel.IsInPIPMode)
                    {
                        ViewModel.MaximizeMeetingPage();
                        await Task.Delay(1000);
                    }


                    // Uses the participant-map name for the sender, falling back to the sender
                    // name in the message.
                    string participantName = ViewModel.ParticipantMap.Get(vidyoMessage?.sender?.participantId)?.participantName ?? vidyoMessage?.sender?.name;
                    if (!ViewModel.LayoutVM.IsAudioOnlyMode)
                        ViewModel.HandleLoader(string.Format(Resources.GoingToShareScreen, participantName));
                    await Task.Delay(1000);

                    // An active screen share or whiteboard goes through the override check first.
                    // SharingOn is then cleared before the new sharer is recorded.
                    if (ViewModel.GlobalInstance.SharingOn || ViewModel.IsWhiteBoardShared)
                    {
                        await ViewModel.ShareOverrideCheck(participantName, ViewModel.IsWhiteBoardShared);
                        ViewModel.GlobalInstance.SharingOn = false;
                    }
                    // Share state is updated in this order: override flag, sharer name and id,
                    // labels, then layout. The layout update is last so it reads the new sharer.
                    ViewModel.IsOverride = false;
                    ViewModel.ShareParticipantName = participantName;
                    ViewModel.ShareParticipantId = targetParticipantId;
                    ViewModel.ShowShareLabels(new ShareLabel() { stop = true, label = true, userName = participantName });
                    ViewModel.UpdateLayout(participantName, CustomLayoutUpdateType.SharingStart);
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(StartShare));
                }
                finally
                {
                    // Runs on every exit, including exceptions. It clears the loader with an empty
                    // string and releases the fetch lock taken at the start.
                    ViewModel.HandleLoader("");
                    ViewModel.ParticipantsVM.ResetParticipantFetchLock();
                }
            }));
        }

        private void ValidateVidyoMessage(VidyoMessage vidyoMessage = null, string targetParticipantId = null, IDorriVoParticipant participant = null)
        {
        }
        /// <summary>
        /// Sets the reaction on the sender only when reactionsType parses as a Reactions value. The
        /// default TryParse is case-sensitive, so an unknown or differently cased name is ignored.
        /// </summary>
        private void ReactionSent(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage, targetParticipantId, participant);
                    if (vidyoMessage.message == "PEERVGHSVXHSGVGPQRJHBSOUYSDQ@REACTION_SHARE" && Enum.TryParse(vidyoMessage.reactionsType, out Reactions result))
                    {
                        ViewModel.SetReaction(vidyoMessage.sender.participantId, (Reactions)Enum.Parse(typeof(Reactions), vidyoMessage.reactionsType));
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(ReactionSent));
                }
            });
        }
        /// <summary>
        /// Runs the share override check using the sender's name and the current whiteboard state.
        /// As in HostStopWhiteboard, the returned task is discarded by the caller.
        /// </summary>
        private void OverrideShare(VidyoMessage vidyoMessage, IDorriVoParticipant participant, string targetParticipantId)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(new Func<Task>(async () =>
            {
                try
                {
                    ValidateVidyoMessage(vidyoMessage, targetParticipantId, participant);

                    if (vidyoMessage.message == "KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE")
                    {
                        await ViewModel.ShareOverrideCheck(vidyoMessage?.sender?.name, ViewModel.IsWhiteBoardShared);
                    }
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(OverrideShare));
                }
            }));
        }

        #endregion
    }
}
