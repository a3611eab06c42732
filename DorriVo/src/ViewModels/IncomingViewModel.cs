/*
 * Drives the incoming-call prompt. When the view loads, it uses the call details set on
 * IncomingCallDetails to prepare the room, the title, the label and the profile picture, and it
 * stores the room details in GlobalInstance. The accept, decline and minimize commands hand the
 * work to the incoming-call and conference models, record a success or failure tracking event, and
 * show the loader while they wait. Two messenger subscriptions pass CallAlreadyAccepted and
 * CallNotification messages to the incoming-call model on the UI dispatcher. IncomingCallDetails
 * must be assigned before any command runs, because the methods read its data directly.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.ModelLayer.Conference.Interfaces;
using DorriVo.ModelLayer.IncomingCall;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Entities = DorriVo.Entities;

namespace NORVITRO.ViewModels
{
    public class IncomingViewModel : RootViewModel
    {
        private readonly IConferenceModel _conferenceModel;
        private readonly IServiceUtility _serviceUtility;
        private readonly IInComingCallModel _inComingCallModel;

        public IncomingViewModel(IConferenceModel conferenceModel, IServiceUtility serviceUtility, IDialogService dialogService,
            IInComingCallModel inComingCallModel) : base(dialogService)
        {
            _conferenceModel = conferenceModel;
            _serviceUtility = serviceUtility;
            _inComingCallModel = inComingCallModel;
            // Both handlers run for every message of these types sent through the default
            // messenger while this instance stays registered, even when no prompt is on screen.
            Messenger.Default.Register<CallAlreadyAccepted>(this, CallingMessageReceived);
            Messenger.Default.Register<CallNotification>(this, MessageReceived);
        }

        #region Private properties

        private string _incomingCallTitle;
        private string _incomingCallLabel;
        /// <summary>
        /// Starts true, and SetCallingVisible sets it to true again; nothing in this class sets it
        /// to false.
        /// </summary>
        private bool _isCallingVisible = true;
        private Entities.Ui.ProfilePicInfo _profilePicData;
        /// <summary>
        /// Shared backing field for IncomingCallDetails. IncomingCall, the label builders and
        /// DeclineCallMethod all dereference its data, so it has to be set before LoadedCommand
        /// fires.
        /// </summary>
        private PostRoomDetailsModel _callDetails;

        #endregion

        #region Public properties

        public string IncomingCallTitle
        {
            get => _incomingCallTitle;
            set
            {
                _incomingCallTitle = value;
                RaisePropertyChanged(() => IncomingCallTitle);
            }
        }

        public string IncomingCallLabel
        {
            get => _incomingCallLabel;
            set
            {
                _incomingCallLabel = value;
                RaisePropertyChanged(() => IncomingCallLabel);
            }
        }
        public Entities.Ui.ProfilePicInfo ProfilePicData
        {
            get => _profilePicData;
            set
            {
                _profilePicData = value;
                RaisePropertyChanged(nameof(ProfilePicData));
            }
        }

        public bool IsEnabled => !LoaderVisibility;
        public bool IsCallingVisible
        {
            get => _isCallingVisible;
            set
            {
                _isCallingVisible = value;
                RaisePropertyChanged(nameof(IsCallingVisible));
            }
        }

        public PostRoomDetailsModel IncomingCallDetails
        {
            get => _callDetails;
            set
            {
                _callDetails = value;
                RaisePropertyChanged(nameof(IncomingCallDetails));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs IncomingCall, which is the setup for the prompt.
        /// </summary>
        public RelayCommand LoadedCommand => new RelayCommand(IncomingCall);
        /// <summary>
        /// Passes false, so the call is accepted with the camera left on.
        /// </summary>
        public RelayCommand AcceptCallCommand => new RelayCommand(async () => await AcceptCallMethod(false));
        /// <summary>
        /// Uses the default isMuteCamera of true, so the camera is muted; this is also the flag
        /// that selects the audio-accept tracking label.
        /// </summary>
        public RelayCommand AcceptAudioCallCommand => new RelayCommand(async () => await AcceptCallMethod());
        public RelayCommand DeclineCallCommand => new RelayCommand(async () => await DeclineCallMethod());
        public RelayCommand MinimizeCallCommand => new RelayCommand(MinimizeCallMethod);

        #endregion

        #region Methods

        private void IncomingCall()
        {
            // Order matters: the model initializes the room before the title is read, and the
            // title then names the profile picture. Any exception is only logged, so a partial
            // setup leaves earlier values in place.
            try
            {
                var roomDetails = _inComingCallModel.InitializeCalling(_callDetails);
                IncomingCallTitle = _inComingCallModel.GetIncomingCallTitle(_callDetails);
                SetCallingVisible(IncomingCallTitle);
                // Shared global state. DeclineCallMethod clears it back to null.
                GlobalInstance.RoomDetails = roomDetails;
                _inComingCallModel.UpdateMyplayer();
                _serviceUtility.TrackGAScreenView(GAConstants.GA_IncomingCall);
            }
            catch (Exception err)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_IncomingCall, GAConstants.GA_IncomingCall, err);
            }
        }

        private void SetCallingVisible(string ottOwnerName)
        {
            // The label is chosen first from the call data, then the picture is built from the
            // owner's image metadata.
            UpdateInComingCallLabel();
            var profilePictureFromImageMeta = ServiceUtility.GetProfilePictureFromImageMeta(_callDetails.data.owner_imageMeta);
            // The incoming-call title is used as the display name on the picture.
            ProfilePicData = new Entities.Ui.ProfilePicInfo(ottOwnerName, profilePictureFromImageMeta, "#3252A1");
            IsCallingVisible = true;
        }

        private async Task AcceptCallMethod(bool isMuteCamera = true)
        {
            try
            {
                LoaderVisibility = true;
                // IncomingCallDetails reads the same field as _callDetails, so both arguments come
                // from one object; the null-conditional guards only the second one.
                await _inComingCallModel.AcceptCall(_callDetails, IncomingCallDetails?.data, isMuteCamera);
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Success);
                // On success this sends two events: a join event and the accept event, whose label
                // is audio-accept when the camera is muted.
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, isMuteCamera ? GAConstants.GA_AcceptAudioCall : GAConstants.GA_AcceptCall, GAConstants.GA_Success);
            }
            catch (Exception err)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_IncomingCall, "Call Accepted", err);
                _serviceUtility.TrackGAEvent(GAConstants.GA_JoinAMeeting, GAConstants.GA_JoinLabel, GAConstants.GA_Failure);
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, isMuteCamera ? GAConstants.GA_AcceptAudioCall : GAConstants.GA_AcceptCall, GAConstants.GA_Failure);
            }
            finally
            {
                // Runs on both success and failure, so the loader never stays visible after an
                // accept attempt.
                LoaderVisibility = false;
            }
        }

        public async Task DeclineCallMethod()
        {
            try
            {
                LoaderVisibility = true;
                // Each value falls back when the first is null: owner_id, then userId; room, then
                // room_id. For example, with room null and room_id "r1", both room arguments
                // become "r1".
                await _conferenceModel.SendCallDropMessageToHost(_callDetails.data.owner_id ?? _callDetails.data.userId,
                    _callDetails.data.room ?? _callDetails.data.room_id, _callDetails.data.room_id, "CallCutNotification");
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, GAConstants.GA_CallRejected, GAConstants.GA_Success);
            }
            catch (Exception err)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_IncomingCall, GAConstants.GA_CallRejected, err);
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, GAConstants.GA_CallRejected, GAConstants.GA_Failure);
            }
            finally
            {
                // These steps run even if sending the drop message fails, so a decline always
                // clears the room details and dismisses the prompt locally.
                GlobalInstance.RoomDetails = null;
                _inComingCallModel.StopShowing();
                LoaderVisibility = false;
            }
        }

        private void CallingMessageReceived(CallAlreadyAccepted msg)
        {
            // Invoke runs the handler synchronously on the UI thread. When App.Current is null,
            // the message is ignored.
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    _inComingCallModel.CallingMessageReceived();
                }
                catch (Exception err)
                {
                    Logger.Instance.Error(_entityIdentification, err, nameof(CallingMessageReceived));
                }
            });

        }

        private void MessageReceived(CallNotification model)
        {
            // Notifications are dropped while a call is already on, and also when the message has
            // no type.
            if (GlobalInstance.CallIsOn || string.IsNullOrEmpty(model.Type))
                return;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    _inComingCallModel.MessageReceived();
                }
                catch (Exception err)
                {
                    Logger.Instance.Error(_entityIdentification, err, nameof(MessageReceived));
                }
            });
        }

        private void MinimizeCallMethod()
        {
            try
            {
                _inComingCallModel.MinimizeCall();
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, GAConstants.GA_MinimizeCallCommand, GAConstants.GA_Success);
            }
            catch (Exception error)
            {
                Logger.Instance.Error(_entityIdentification,error, nameof(MinimizeCallMethod));
                _serviceUtility.TrackGAEvent(GAConstants.GA_IncomingCall, GAConstants.GA_MinimizeCallCommand, GAConstants.GA_Failure);
            }
        }

        /// <summary>
        /// Only forwards to the model's StopPlayer.
        /// </summary>
        public void UpdateMyplayer()
        {
            _inComingCallModel.StopPlayer();
        }

        public void SetTag(string tag)
        {
            _inComingCallModel.Tag = tag;
        }

        public void DisplayInBottomRight()
        {
            _inComingCallModel.SetInComingWindowToBottomRight();
        }
        #endregion
        private void UpdateInComingCallLabel()
        {
            // Checks are tried in order. A non-empty group id other than "0" uses the group rules.
            // Otherwise a meetingId containing "sm-" shows the topic. Otherwise the one-to-one
            // label is used only when there is exactly one user and speakerCount is 0. Example:
            // group_id "0", meetingId null, one user, speakerCount 0 gives the one-to-one label.
            if (!string.IsNullOrEmpty(_callDetails.data.group_id) && !_callDetails.data.group_id.Equals("0"))
            {
                GetGroupIncomingCallLabel();
            }
            else if (!string.IsNullOrEmpty(_callDetails.data.meetingId) &&
               _callDetails.data.meetingId.Contains("sm-"))
            {
                IncomingCallLabel = string.Format(Resources.IncomingCallFromInside, _callDetails.data.topic);
            }
            else
            {
                IncomingCallLabel = (_callDetails.data.users.Count == 1 && _callDetails.data.speakerCount == 0)
                    ? Resources.IncomingOnetoOneCall : Resources.IncomingGroupCallLabel;
            }
        }
        private void GetGroupIncomingCallLabel()
        {
            // A group call shows its title only when the title is present and speakerCount is 0;
            // any other case gets the generic group label.
            if (!string.IsNullOrEmpty(_callDetails.data.title) && _callDetails.data.speakerCount == 0)
                IncomingCallLabel = string.Format(Resources.IncomingCallFromInside, _callDetails.data.title);
            else
                IncomingCallLabel = Resources.IncomingGroupCallLabel;
        }

        /// <summary>
        /// Shared by every log call in this class to tag entries with the class name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        { EntityName = nameof(IncomingViewModel) };
    }
}
