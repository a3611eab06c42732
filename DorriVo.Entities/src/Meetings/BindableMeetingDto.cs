/*
 * Holds one meeting's display state for a meetings list. Its members come in two kinds: properties
 * backed by private fields, which raise a property-change notification through the MvvmLight
 * ViewModelBase every time they are set, and plain auto-properties, which carry data with no
 * notification. A view bound to a notifying property refreshes whenever that property is assigned.
 * A plain property is read when its binding is first evaluated, and later changes to it are not
 * announced. Several visibility flags start true, so a new item shows those elements unless code
 * clears them; the class computes nothing and relies on its caller to fill every value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using DorriVo.Entities.Ui.Login;

namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// MeetingDto to Bind in Meetings List View Model
    /// </summary>
    public class BindableMeetingDto : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the notifying properties. Each is read and written only through its
        /// property, so every change passes through RaisePropertyChanged; writing a field directly
        /// would leave bound views showing the old value.
        /// </summary>
        private string _description;
        private bool _isShowDelete;
        private bool _isShowEdit;
        private bool _isInviteParticipantsEnabled;
        private string _editText;
        private bool _isParticipant;
        private bool _isPersonalMeeting;
        /// <summary>
        /// Starts true, so a new item counts as a normal meeting until IsNormalMeeting is set
        /// false. _isPersonalMeeting starts false, and this class does not keep the two flags
        /// opposite to each other.
        /// </summary>
        private bool _isNormalMeeting = true;
        private string _timeRemaining;
        /// <summary>
        /// The remaining-time and add-to-calendar elements start visible and stay that way until
        /// their properties are set false.
        /// </summary>
        private bool _isRemainingTimeVisible = true;
        private bool _addtoCalendarVisible = true;
        private bool _isDateVisible;
        private bool _isWebinar;
        private bool _isStartButtonVisible;
        private bool _isRepeatMeeting;
        /// <summary>
        /// Starts as an empty string rather than null, so a binding to RepeatMeetingText shows
        /// blank text before any value is assigned. _sortby below starts the same way.
        /// </summary>
        private string _repeatMeetingText = string.Empty;
        private string _panelistsURL;
        private string _attendeesURL;
        private bool _isScheduled;
        private bool _isHostDetailsVisible;
        private bool _isPastMeeting;
        private string _logoUrl;
        private string _closeBeforeDays;
        private string _createdby;
        private string _ownerName;
        private string _ownerPhoneNo;
        private string _ownerEmailId;
        private string _tenantId;
        private string _ownerTenantId;
        /// <summary>
        /// Created for each instance, so ContextMenuCollection is not null on a new item. Adding or
        /// removing entries notifies through ObservableCollection's own CollectionChanged; only
        /// replacing the whole collection goes through the property setter.
        /// </summary>
        private ObservableCollection<ContextMenuData> _contextMenuCollection = new ObservableCollection<ContextMenuData>();
        private string _sortby = string.Empty;
        /// <summary>
        /// Starts true, like the other visibility defaults above, so the id is shown unless
        /// DorriVoIdVisible is cleared.
        /// </summary>
        private bool _dorriVoIdVisible = true;
        private bool _isOngoingCall;
        private bool _isButtonTextJoin;
        private bool _isMoreOptionsVisible;
        private bool _isCustomWebinar;
        private bool _isRestrictedMeeting;
        private bool _ongoing;
        private bool _isActive;
        private bool _isScheduledMeeting;

        /// <summary>
        /// The members from here down to Pin are plain auto-properties and raise no notification.
        /// Set them before the item is bound, or the view keeps whatever it read first.
        /// </summary>
        public string MeetingDate { get; set; }

        public string MeetingId { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Time { get; set; }

        public double ScheduledDuration { get; set; }

        /// <summary>
        /// DateTime.Now is evaluated when each instance is constructed. Until assigned, both actual
        /// times hold the local creation moment, not DateTime.MinValue.
        /// </summary>
        public DateTime ActualStartTime { get; set; } = DateTime.Now;

        public DateTime ActualEndTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Start and end times are kept here as text. The class has separate DateTime members,
        /// StartDateTime and EndDateTime, and does not keep the text and DateTime forms in step.
        /// </summary>
        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string HostName { get; set; }

        public string HostEmail { get; set; }

        public string Pin { get; set; }

        /// <summary>
        /// Each notifying setter stores the value first and then raises PropertyChanged with the
        /// property's name, so a handler that reads the property sees the new value. There is no
        /// equality check: assigning the same value again still notifies bound views.
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        public bool IsShowDelete
        {
            get => _isShowDelete;
            set
            {
                _isShowDelete = value;
                RaisePropertyChanged(nameof(IsShowDelete));
            }
        }

        public bool IsShowEdit
        {
            get => _isShowEdit;
            set
            {
                _isShowEdit = value;
                RaisePropertyChanged(nameof(IsShowEdit));
            }
        }

        public bool IsInviteParticipantsEnabled
        {
            get => _isInviteParticipantsEnabled;
            set
            {
                _isInviteParticipantsEnabled = value;
                RaisePropertyChanged(nameof(IsInviteParticipantsEnabled));
            }
        }

        public string EditText
        {
            get => _editText;
            set
            {
                _editText = value;
                RaisePropertyChanged(nameof(EditText));
            }
        }

        public bool IsParticipant
        {
            get => _isParticipant;
            set
            {
                _isParticipant = value;
                RaisePropertyChanged(nameof(IsParticipant));
            }
        }

        public bool IsPersonalMeeting
        {
            get => _isPersonalMeeting;
            set
            {
                _isPersonalMeeting = value;
                RaisePropertyChanged(nameof(IsPersonalMeeting));
            }
        }

        /// <summary>
        /// Bound alongside IsPersonalMeeting and IsWebinar. Each is an independent flag, so the
        /// caller must set them consistently if the view expects only one of them to be true.
        /// </summary>
        public bool IsNormalMeeting
        {
            get => _isNormalMeeting;
            set
            {
                _isNormalMeeting = value;
                RaisePropertyChanged(nameof(IsNormalMeeting));
            }
        }

        /// <summary>
        /// Holds ready-made text. Nothing in this class updates it as time passes, so the caller
        /// has to reassign it to refresh the display.
        /// </summary>
        public string TimeRemaining
        {
            get => _timeRemaining;
            set
            {
                _timeRemaining = value;
                RaisePropertyChanged(nameof(TimeRemaining));
            }
        }

        public bool IsRemainingTimeVisible
        {
            get => _isRemainingTimeVisible;
            set
            {
                _isRemainingTimeVisible = value;
                RaisePropertyChanged(nameof(IsRemainingTimeVisible));
            }
        }

        public bool AddtoCalendarVisible
        {
            get => _addtoCalendarVisible;
            set
            {
                _addtoCalendarVisible = value;
                RaisePropertyChanged(nameof(AddtoCalendarVisible));
            }
        }

        public bool IsDateVisible
        {
            get => _isDateVisible;
            set
            {
                _isDateVisible = value;
                RaisePropertyChanged(nameof(IsDateVisible));
            }
        }

        public bool IsWebinar
        {
            get => _isWebinar;
            set
            {
                _isWebinar = value;
                RaisePropertyChanged(nameof(IsWebinar));
            }
        }

        public bool IsStartButtonVisible
        {
            get => _isStartButtonVisible;
            set
            {
                _isStartButtonVisible = value;
                RaisePropertyChanged(nameof(IsStartButtonVisible));
            }
        }

        public bool IsRepeatMeeting
        {
            get => _isRepeatMeeting;
            set
            {
                _isRepeatMeeting = value;
                RaisePropertyChanged(nameof(IsRepeatMeeting));
            }
        }

        public string RepeatMeetingText
        {
            get => _repeatMeetingText;
            set
            {
                _repeatMeetingText = value;
                RaisePropertyChanged(nameof(RepeatMeetingText));
            }
        }


        public string PanelistsURL
        {
            get => _panelistsURL;
            set
            {
                _panelistsURL = value;
                RaisePropertyChanged(nameof(PanelistsURL));
            }
        }

        public string AttendeesURL
        {
            get => _attendeesURL;
            set
            {
                _attendeesURL = value;
                RaisePropertyChanged(nameof(AttendeesURL));
            }
        }

        /// <summary>
        /// Separate from IsScheduledMeeting further down. Both notify, but setting one does not
        /// change the other.
        /// </summary>
        public bool IsScheduled
        {
            get => _isScheduled;
            set
            {
                _isScheduled = value;
                RaisePropertyChanged(nameof(IsScheduled));
            }
        }

        public bool IsHostDetailsVisible
        {
            get => _isHostDetailsVisible;
            set
            {
                _isHostDetailsVisible = value;
                RaisePropertyChanged(nameof(IsHostDetailsVisible));
            }
        }

        public bool IsPastMeeting
        {
            get => _isPastMeeting;
            set
            {
                _isPastMeeting = value;
                RaisePropertyChanged(nameof(IsPastMeeting));
            }
        }

        public string LogoUrl
        {
            get => _logoUrl;
            set
            {
                _logoUrl = value;
                RaisePropertyChanged(nameof(LogoUrl));
            }
        }

        /// <summary>
        /// Stored as a string here, while Registration.closeBeforeDays on the webinar model is an
        /// int, so copying the value across needs a conversion.
        /// </summary>
        public string CloseBeforeDays
        {
            get => _closeBeforeDays;
            set
            {
                _closeBeforeDays = value;
                RaisePropertyChanged(nameof(CloseBeforeDays));
            }
        }

        public string Createdby
        {
            get => _createdby;
            set
            {
                _createdby = value;
                RaisePropertyChanged(nameof(Createdby));
            }
        }

        public string OwnerName
        {
            get => _ownerName;
            set
            {
                _ownerName = value;
                RaisePropertyChanged(nameof(OwnerName));
            }
        }

        public string OwnerPhoneNo
        {
            get => _ownerPhoneNo;
            set
            {
                _ownerPhoneNo = value;
                RaisePropertyChanged(nameof(OwnerPhoneNo));
            }
        }

        public string OwnerEmailId
        {
            get => _ownerEmailId;
            set
            {
                _ownerEmailId = value;
                RaisePropertyChanged(nameof(OwnerEmailId));
            }
        }

        public string TenantId
        {
            get => _tenantId;
            set
            {
                _tenantId = value;
                RaisePropertyChanged(nameof(TenantId));
            }
        }

        public string OwnerTenantId
        {
            get => _ownerTenantId;
            set
            {
                _ownerTenantId = value;
                RaisePropertyChanged(nameof(OwnerTenantId));
            }
        }

        /// <summary>
        /// These three members sit between notifying properties but are plain auto-properties, so
        /// changes made to them after binding do not reach the view.
        /// </summary>
        public bool EnabledUploadCloudVideo { get; set; }

        public string MeetingTime { get; set; }

        public string ShortDate { get; set; }

        /// <summary>
        /// The setter replaces the reference and then notifies, which is how a bound list switches
        /// over to the new collection. Assigning null is not blocked here, and a later read would
        /// then return null.
        /// </summary>
        public ObservableCollection<ContextMenuData> ContextMenuCollection
        {
            get => _contextMenuCollection;
            set
            {
                _contextMenuCollection = value;
                RaisePropertyChanged(nameof(ContextMenuCollection));
            }
        }

        public string Sortby
        {
            get => _sortby;
            set
            {
                _sortby = value;
                RaisePropertyChanged(nameof(Sortby));
            }
        }

        public bool DorriVoIdVisible
        {
            get => _dorriVoIdVisible;
            set
            {
                _dorriVoIdVisible = value;
                RaisePropertyChanged(nameof(DorriVoIdVisible));
            }
        }

        /// <summary>
        /// IsOngoingCall, Ongoing and the plain OnGoingMeeting near the end are three separate
        /// members. None of them sets another.
        /// </summary>
        public bool IsOngoingCall
        {
            get => _isOngoingCall;
            set
            {
                _isOngoingCall = value;
                RaisePropertyChanged(nameof(IsOngoingCall));
            }
        }

        public bool IsButtonTextJoin
        {
            get => _isButtonTextJoin;
            set
            {
                _isButtonTextJoin = value;
                RaisePropertyChanged(nameof(IsButtonTextJoin));
            }
        }

        public bool IsMoreOptionsVisible
        {
            get => _isMoreOptionsVisible;
            set
            {
                _isMoreOptionsVisible = value;
                RaisePropertyChanged(nameof(IsMoreOptionsVisible));
            }
        }

        public bool IsCustomWebinar
        {
            get => _isCustomWebinar;
            set
            {
                _isCustomWebinar = value;
                RaisePropertyChanged(nameof(IsCustomWebinar));
            }
        }

        public bool IsRestrictedMeeting
        {
            get => _isRestrictedMeeting;
            set
            {
                _isRestrictedMeeting = value;
                RaisePropertyChanged(nameof(IsRestrictedMeeting));
            }
        }

        /// <summary>
        /// Notifying flag. OnGoingMeeting below is a different, non-notifying auto-property with no
        /// link to this one.
        /// </summary>
        public bool Ongoing
        {
            get => _ongoing;
            set
            {
                _ongoing = value;
                RaisePropertyChanged(nameof(Ongoing));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Apart from IsScheduledMeeting, the remaining members are plain auto-properties without
        /// notification.
        /// </summary>
        public string GroupId { get; set; }

        public string BannerUrl { get; set; }

        public bool IsTurnOffMicroPhone { get; set; }

        public bool IsTurnOffVideo { get; set; }

        public bool IsSelectedSameMeeting { get; set; }

        public bool IsOnAddTransferScreen { get; set; }

        public bool TransferCall { get; set; }

        public bool IsRecorded { get; set; }

        /// <summary>
        /// Nothing initialises this list, so it is null until assigned, and readers must check for
        /// null before enumerating it. The same holds for ParticipantsDetails and
        /// DeclinedParticipantsDetails.
        /// </summary>
        public List<string> HistoryIds { get; set; }

        public bool FlagProcessing { get; set; }


        public string PersonalMeetingId { get; set; }

        public string PersonalMeetingName { get; set; }

        /// <summary>
        /// Has a notifying setter like the properties above, unlike the auto-properties around it.
        /// </summary>
        public bool IsScheduledMeeting
        {
            get => _isScheduledMeeting;
            set
            {
                _isScheduledMeeting = value;
                RaisePropertyChanged(nameof(IsScheduledMeeting));
            }
        }

        public List<ParticipantDto> ParticipantsDetails { get; set; }
        public List<ParticipantDto> DeclinedParticipantsDetails { get; set; }
        public bool IsHost { get; set; }
        /// <summary>
        /// One stream-settings object per platform, all of the same type. Each is null until
        /// assigned.
        /// </summary>
        public ResponseModels.PortalStream YoutubeSettings { get; set; }
        public ResponseModels.PortalStream FacebookSettings { get; set; }
        public ResponseModels.PortalStream CustomSettings { get; set; }
        /// <summary>
        /// With no initialiser, these default to DateTime.MinValue. ActualStartTime and
        /// ActualEndTime, by contrast, default to the creation time.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string Extension { get; set; }
        public string GatewayIp { get; set; }
        public string PrivateIp { get; set; }
        public string EventStartDate { get; set; }
        /// <summary>
        /// TodayMeeting, TomorrowMeeting, OnGoingMeeting and IsEnded are independent booleans, and
        /// nothing here stops more than one of them from being true at once.
        /// </summary>
        public bool TodayMeeting { get; set; }
        public bool TomorrowMeeting { get; set; }
        public bool OnGoingMeeting { get; set; }
        public bool IsEnded { get; set; }
        public string UserId { get; set; }
    }
}
