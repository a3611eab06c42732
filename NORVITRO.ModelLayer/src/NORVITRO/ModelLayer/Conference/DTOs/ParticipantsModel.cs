using System;
using DorriVo.Common.Properties;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Enums;
using NORVITRO.Services.Interfaces;
using NORVITRO.ModelLayer.Chat.DTOs;

namespace NORVITRO.ModelLayer.Conference.DTOs
{
    /// <summary>
    /// Participant state for the call. Clone is shallow, so copies share reference-typed members
    /// with the source.
    /// </summary>
    public class ParticipantsModel : DorriVo.Entities.Ui.ProfilePicInfo, ICloneable
    {

        #region Properties    

        private string _uri;

        /// <summary>
        /// Call leg URI
        /// </summary>
        public string Uri
        {
            get => _uri;
            set { _uri = value; RaisePropertyChanged(() => Uri); }
        }

        private string _id;

        /// <summary>
        /// Id for participant,Can be email Id or call leg URI.
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged(() => Id); }
        }

        private string _userLabel;

        /// <summary>
        /// label of person
        /// </summary>
        public string UserLabel
        {
            get { return _userLabel; }
            set { _userLabel = value; RaisePropertyChanged(() => UserLabel); }
        }

        /// <summary>
        /// Starts as true, and the constructor sets it again; participants count as contacts unless
        /// told otherwise.
        /// </summary>
        private bool _isContact = true;
        private bool _isVideoStatus;

        /// <summary>
        /// flag sets if participant is video or not
        /// </summary>
        public bool IsVideoStatus
        {
            get => _isVideoStatus;
            set
            {
                _isVideoStatus = value; RaisePropertyChanged(() => IsVideoStatus);
                // Both derived texts depend on IsVideoStatus, so they are re-raised here or bound
                // tooltips and labels would stay stale.
                RaisePropertyChanged("ParticipantVideoToolTip"); RaisePropertyChanged(() => AskVideoMsg);
            }
        }

        public string ParticipantVideoToolTip
        {
            get
            {
                if (!IsVideoStatus)
                    return Resources.StartVideoToolTip;
                else
                    return Resources.StopVideoToolTip;
            }
        }

        /// <summary>
        /// Label for the video menu item. Uses the start label only when the self user is host or
        /// co-host, otherwise the ask-to-start text; once video is on, always the stop label.
        /// </summary>
        public string AskVideoMsg
        {
            get
            {
                // IsHostOrCohost reads IsHost, IsCoHost and IsSelfUser, but changing those does
                // not raise AskVideoMsg; it refreshes only when IsVideoStatus is set.
                string strAskVideoTooltip = IsHostOrCohost() ? Resources.StartVideoLbl : Resources.strAskToStartVideo;
                if (!IsVideoStatus)
                    return strAskVideoTooltip;
                else
                    return Resources.StopVideoLbl;
            }
        }



        private bool _isAudioStatus;
        /// <summary>
        /// flag sets if participant is audio or not
        /// </summary>
        public bool IsAudioStatus
        {
            get => _isAudioStatus;
            // ParticipantMicToolTip has no setter, so this raise is what refreshes it when audio
            // changes.
            set { _isAudioStatus = value; RaisePropertyChanged(() => IsAudioStatus); RaisePropertyChanged("ParticipantMicToolTip"); }
        }

        private bool _isSelfUser;

        /// <summary>
        /// set to true if user is self user
        /// </summary>
        public bool IsSelfUser
        {
            get { return _isSelfUser; }
            set { _isSelfUser = value; RaisePropertyChanged(() => IsSelfUser); }
        }

        /// <summary>
        /// Offers unmute while audio is off and mute while it is on.
        /// </summary>
        public string ParticipantMicToolTip
        {
            get
            {
                if (!IsAudioStatus)
                    return Resources.MicUnmuteToolTip;
                else
                    return Resources.MicMuteToolTip;
            }
        }

        private bool _isEndCallStatus;

        /// <summary>
        /// Flag sets if user is in call or not
        /// </summary>
        public bool IsEndCallStatus
        {
            get => _isEndCallStatus;
            set { _isEndCallStatus = value; RaisePropertyChanged(() => IsEndCallStatus); }
        }

        private bool _isHost;

        /// <summary>
        /// Set to true if user is host
        /// </summary>
        public bool IsHost
        {
            get => _isHost;
            set { _isHost = value; RaisePropertyChanged(() => IsHost); }
        }

        private bool _isCurrentHost;

        /// <summary>
        /// flag sets if person is current host
        /// </summary>
        public bool IsCurrentHost
        {
            get => _isCurrentHost;
            set { _isCurrentHost = value; RaisePropertyChanged(() => IsCurrentHost); }
        }

        private bool _isParticipant;

        public bool IsParticipant
        {
            get => _isParticipant;
            set { _isParticipant = value; RaisePropertyChanged(() => IsParticipant); }
        }

        private string ipAddress;

        public string IpAddress
        {
            get => ipAddress;
            set { ipAddress = value; RaisePropertyChanged(() => IpAddress); }
        }

        private bool _isLegacy;

        /// <summary>
        /// flag sets whether the user is legacy.Used for background in UI
        /// </summary>
        public bool IsLegacy
        {
            get => _isLegacy;
            // NotLegacy is derived, so it must be raised together with IsLegacy for bindings that
            // need the inverse.
            set { _isLegacy = value; RaisePropertyChanged(() => IsLegacy); RaisePropertyChanged(() => NotLegacy); }
        }

        /// <summary>
        /// Inverse of IsLegacy for bindings that cannot negate a value.
        /// </summary>
        public bool NotLegacy
        {
            get
            {
                return !IsLegacy;
            }
        }

        private bool _isHandRaise;

        /// <summary>
        /// flag sets if hand is raised
        /// </summary>
        public bool IsHandRaise
        {
            get => _isHandRaise;
            set { _isHandRaise = value; RaisePropertyChanged(() => IsHandRaise); }
        }

        private bool _isCoHost;
        /// <summary>
        /// flag sets if person is cohost or not
        /// </summary>
        public bool IsCoHost
        {
            get => _isCoHost;
            set { _isCoHost = value; RaisePropertyChanged(() => IsCoHost); }
        }

        private bool _isRevokeHostVisible;

        /// <summary>
        /// flag sets visibility of Revoke host option
        /// </summary>
        public bool IsRevokeHostVisible
        {
            get => _isRevokeHostVisible;
            set { _isRevokeHostVisible = value; RaisePropertyChanged(() => IsRevokeHostVisible); }
        }

        private bool _isVcParticipantVisible;

        /// <summary>
        /// sets visibility of Add to VC participant list
        /// </summary>
        public bool IsVcParticipantVisible
        {
            get { return _isVcParticipantVisible; }
            set { _isVcParticipantVisible = value; RaisePropertyChanged(() => IsVcParticipantVisible); }
        }

        private bool _isVcProfileVisible;

        /// <summary>
        /// sets visibility of Start VC profile for participant
        /// </summary>
        public bool IsVcProfileVisible
        {
            get { return _isVcProfileVisible; }
            set { _isVcProfileVisible = value; RaisePropertyChanged(() => IsVcProfileVisible); }
        }

        private bool _isMakeHostVisible;

        /// <summary>
        /// sets visibility of Make Host option
        /// </summary>
        public bool IsMakeHostVisible
        {
            get { return _isMakeHostVisible; }
            set { _isMakeHostVisible = value; RaisePropertyChanged(() => IsMakeHostVisible); }
        }

        private bool _isMobileUser;

        /// <summary>
        /// set to true if user is using mobile
        /// </summary>
        public bool IsMobileUser
        {
            get { return _isMobileUser; }
            set { _isMobileUser = value; RaisePropertyChanged(() => IsMobileUser); }
        }

        private bool _isSelected;

        /// <summary>
        /// flag for selection model
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged(() => IsSelected); }
        }

        private bool _isRemoveOptionVisible;

        public bool IsRemoveOptionVisible
        {
            get { return _isRemoveOptionVisible; }
            set { _isRemoveOptionVisible = value; RaisePropertyChanged(() => IsRemoveOptionVisible); }
        }

        /// <summary>
        /// flag sets if participant is a contact
        /// </summary>
        public bool IsContact
        {
            get { return _isContact; }
            set { _isContact = value; RaisePropertyChanged(() => IsContact); }
        }
        #endregion

        /// <summary>
        /// The dialog service argument is not stored or used here.
        /// </summary>
        public ParticipantsModel(IDialogService dialogService)
        {
            _isContact = true;

        }

        /// <summary>
        /// Keeps the base hash, which is reference based unless the base class overrides it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        private bool _flagProcessing;

        /// <summary>
        /// used to show buffering wheel on UI
        /// </summary>
        public bool FlagProcessing
        {
            get { return _flagProcessing; }
            set { _flagProcessing = value; RaisePropertyChanged(() => FlagProcessing); }
        }

        private bool _isDowngradeVisible;

        /// <summary>
        /// sets visibility of audio downgrade to dialout option for participant
        /// </summary>
        public bool IsDowngradeVisible
        {
            get { return _isDowngradeVisible; }
            set { _isDowngradeVisible = value; RaisePropertyChanged(() => IsDowngradeVisible); }
        }

        private Reactions _reaction;

        public Reactions Reaction
        {
            get => _reaction;
            set { _reaction = value; RaisePropertyChanged(() => Reaction); }
        }


        private bool _isUserLabelVisible;

        /// <summary>
        /// This flag sets the visibility of user label
        /// </summary>
        public bool IsUserLabelVisible
        {
            get { return _isUserLabelVisible; }
            set { _isUserLabelVisible = value; RaisePropertyChanged(() => IsUserLabelVisible); }
        }

        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; RaisePropertyChanged(() => DisplayName); }
        }

        private bool _isBreakoutSessionProgress;

        /// <summary>
        /// returns true if a breakout session is in progress
        /// </summary>
        public bool IsBreakoutSessionProgress
        {
            get => _isBreakoutSessionProgress;
            set
            {
                _isBreakoutSessionProgress = value;
                RaisePropertyChanged(() => IsBreakoutSessionProgress);
            }
        }

        #region RTE
        /// <summary>
        /// True only for the local user holding a host or co-host role; another participant's role
        /// does not count.
        /// </summary>
        private bool IsHostOrCohost()
        {
            return (IsHost || IsCoHost) && IsSelfUser;
        }

        /// <summary>
        /// Shallow copy through MemberwiseClone: value fields are copied, strings and other
        /// references are shared.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion
    }
}
