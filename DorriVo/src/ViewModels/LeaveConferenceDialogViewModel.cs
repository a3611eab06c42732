/*
 * Backs the dialog shown when a user leaves a conference, giving the view its button labels and a
 * message chosen by the user's role. Each of the two commands broadcasts a conference notification
 * through the default messenger, then records a tracking event through the service utility. Reset
 * picks the message from the current `_isCaller` value, so set `IsCaller` before calling `Reset`.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common.Properties;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Messages;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    /// <summary>
    /// LeaveConferenceDialogViewModel
    /// </summary>
    public class LeaveConferenceDialogViewModel : Core.RootViewModel
    {
        /*** Variables ***/
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Role flag that `Reset` reads directly; a caller sees the end-for-all message.
        /// </summary>
        private bool _isCaller;
        /// <summary>
        /// Labels start from resource strings and can be replaced through the public setters.
        /// </summary>
        private string _buttonLeaveLabel = DorriVo.Common.Properties.Resources.strLeaveMeeting;
        private string _buttonEndLabel = DorriVo.Common.Properties.Resources.strMeetingEndAllLabel;
        private string _displayMessage;

        /*** Public Variables ***/
        public bool IsCaller
        {
            get => _isCaller;
            set
            {
                _isCaller = value;
                RaisePropertyChanged(nameof(IsCaller));
            }
        }

        /// <summary>
        /// Every public setter assigns the field and raises change notification, even when the
        /// value is unchanged.
        /// </summary>
        public string ButtonLeaveLabel
        {
            get => _buttonLeaveLabel;
            set
            {
                _buttonLeaveLabel = value;
                RaisePropertyChanged(nameof(ButtonLeaveLabel));
            }
        }
        public string ButtonEndLabel
        {
            get => _buttonEndLabel;
            set
            {
                _buttonEndLabel = value;
                RaisePropertyChanged(nameof(ButtonEndLabel));
            }
        }
        public string DisplayMessage
        {
            get => _displayMessage;
            set
            {
                _displayMessage = value;
                RaisePropertyChanged(nameof(DisplayMessage));
            }
        }

        /*** Constructors ***/
        public LeaveConferenceDialogViewModel(
            IServiceUtility serviceUtility,
            IMeetingDialogService dialogService)
            : base(dialogService)
        {
            _serviceUtility = serviceUtility;
        }

        /*** Commands ***/
        public ICommand EndAMeetingCommand => new RelayCommand(() => EndMeetingMethod());
        /// <summary>
        /// Each read of a command property builds a new `RelayCommand`, so a view binding twice
        /// gets two instances.
        /// </summary>
        public ICommand LeaveMeetingCommand => new RelayCommand(() => LeaveMeetingMethod());

        /*** Command Methods ***/
        private void EndMeetingMethod()
        {
            // The notification string is the only thing that tells receivers to end the meeting
            // for everyone, so it must match what the listener expects.
            Messenger.Default.Send(new NotificationMessageForConference("EndAllMeeting"));
            _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_EndMeeting);
        }
        private void LeaveMeetingMethod()
        {
            // Same send-then-track order as ending, but with the leave-only notification.
            Messenger.Default.Send(new NotificationMessageForConference("LeaveMeeting"));
            _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_LeaveMeeting);
        }

        /// <summary>
        /// Call after `IsCaller` changes; the message is not recomputed automatically when the role
        /// changes.
        /// </summary>
        public void Reset()
        {
            DisplayMessage = _isCaller ? Resources.strMeetingEndAllLbl : Resources.strMeetingleaveLbl;
        }
    }
}
