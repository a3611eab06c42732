/*
 * Backs the form for planning and editing a meeting. Property setters keep related options in
 * step: the exclusive audio, lobby and guest flags, and the daily, weekly or monthly repeat
 * pattern with its end date. Search text drives a people search, and picked results become
 * participant or co-host chips. ViewMeeting fills the form from an existing meeting.
 * AddOrUpdateMeetingMethod validates the form, has FormValidation write the UTC start and end
 * strings, binds a ScheduleMeetingModel and then creates or updates it through IScheduleModel,
 * while virtual hooks let subclasses change the model, the checks and the resets.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using DorriVo.Entities.Ui;
using Entities = DorriVo.Entities;
using AdvancedOptions = DorriVo.Entities.AdvancedOptions;

namespace NORVITRO.ViewModels.Meeting
{
    /// <summary>
    /// Holds the form in bindable properties whose setters raise change notifications and usually
    /// set IsChanged. Many setters also assign other properties, so one assignment can cascade
    /// through several setters; read a setter fully before reordering assignments anywhere in this
    /// class.
    /// </summary>
    public class CreateMeetingViewModel : RootViewModel
    {
        #region ReadOnly fields
        /// <summary>
        /// Runs the people search for both the participant box and the co-host box, with a
        /// different category string for each.
        /// </summary>
        private readonly IGlobalSearchModel _globalSearchModel;
        /// <summary>
        /// Does the form validation, the create and update calls, the copy-participant lookup and
        /// the mail content; its MailContent is read after each create or update response has been
        /// parsed.
        /// </summary>
        protected readonly IScheduleModel ScheduleModel;
        #endregion

        #region Private fields
        /// <summary>
        /// Built from the UI culture setting and used only to get localized weekday names for the
        /// weekly summary text.
        /// </summary>
        private readonly CultureInfo _cultureInfo = new CultureInfo(BaseGlobalVariables.Instance.UiCulture);
        /// <summary>
        /// Maps each weekday to the action that ticks that day's checkbox; filled by
        /// InitializeDayActions and used by SelectTodayInWeek to tick the start date's weekday.
        /// </summary>
        private Dictionary<DayOfWeek, Action> _dayOfWeek = new Dictionary<DayOfWeek, Action>();

        /// <summary>
        /// Maps validation codes to display text; filled once in the constructor and read by
        /// GetValidationError.
        /// </summary>
        private readonly Dictionary<CommonValidationErrors, string> _validationErrors = new Dictionary<CommonValidationErrors, string>();

        /// <summary>
        /// Collects names rejected as duplicates by IsCheckCopyInviteUserEligibility. Its count
        /// picks the single or multiple toast text, and DuplicateUserToastDisplay empties it after
        /// reporting.
        /// </summary>
        private readonly List<string> _isUserDuplicate = new List<string>();

        /// <summary>
        /// True while an entry marked invalid is in the participant list; AddOrUpdateMeetingMethod
        /// returns without scheduling while it is set. DisplayInvalidOrMaxLimitMessage sets it for
        /// invalid entries, and removing chips recomputes it.
        /// </summary>
        private bool _isInvalidUserAdded;
        #endregion

        protected IScheduleService ScheduleService;

        #region Static Readonly
        /// <summary>
        /// Tags every log entry written from this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "CreateMeetingViewModel"
        };
        #endregion

        /// <summary>
        /// PreferredConstructor tells MvvmLight's SimpleIoc which constructor to use when it builds
        /// this view model.
        /// </summary>
        [PreferredConstructor]
        public CreateMeetingViewModel(IScheduleService iScheduleService, IGlobalSearchModel globalSearchModel, IScheduleModel scheduleModel, IDialogService dialogService, IProfileService profileService) : base(dialogService)
        {
            ScheduleService = iScheduleService;
            _globalSearchModel = globalSearchModel;
            ScheduleModel = scheduleModel;
            // The interval is 60,000 ms with AutoReset on, so TimerCallback runs once a minute,
            // raised by System.Timers.Timer on a thread-pool thread.
            Timer timer = new Timer { Interval = TimeSpan.FromMinutes(1).TotalMilliseconds };
            timer.Elapsed += TimerCallback;
            timer.AutoReset = true;
            timer.Start();
            // A CloseScheduleMeetingMessage on the messenger takes the same path as
            // CloseMeetingCommand: the selection is cleared and the overlay closed.
            MessengerInstance.Register<CloseScheduleMeetingMessage>(this, CloseMeetingWindow);
            // The hour and minute lists are filled first, because later selections read entries
            // from them by index.
            PopulateDefaultList();
            // InitializeDayOfWeekActions fills _validationErrors with the text for each validation
            // code; the weekday actions are filled by InitializeDayActions on the next line.
            InitializeDayOfWeekActions();
            InitializeDayActions();
        }

        #region Properties

        private string _userSearchText = string.Empty;
        public string UserSearchText
        {
            get => _userSearchText;
            set
            {
                _userSearchText = value;
                RaisePropertyChanged(() => UserSearchText);
                // Each non-blank change starts a search without awaiting it, so results arrive
                // later through UpdateGlobalSearchNodeList on the dispatcher. Blank text closes
                // the participant results panel instead.
                if (!string.IsNullOrWhiteSpace(UserSearchText))
                {
                    UpdateGloablSearchResponse();
                }
                else
                {
                    IsGSPanelOpen = false;
                }
            }

        }

        private string _userSearchTextForCoHost = string.Empty;
        public string UserSearchTextForCoHost
        {
            get => _userSearchTextForCoHost;
            set
            {
                _userSearchTextForCoHost = value;
                RaisePropertyChanged(() => UserSearchTextForCoHost);
                // Same pattern as UserSearchText, for the co-host box: non-blank text starts a
                // co-host search and blank text closes the co-host panel.
                if (!string.IsNullOrWhiteSpace(UserSearchTextForCoHost))
                {
                    UpdateGloablSearchResponse(true);
                }
                else
                {
                    IsSearchpanelOpen = false;
                }
            }
        }

        private ObservableCollection<DateTime> _blackoutDates = new ObservableCollection<DateTime>();
        /// <summary>
        /// Once BlockOutDates has run, it holds every day before today.
        /// </summary>
        public ObservableCollection<DateTime> BlackoutDates
        {
            get => _blackoutDates;
            set
            {
                _blackoutDates = value;
                RaisePropertyChanged(() => BlackoutDates);
            }
        }
        private bool _isGSPanelOpen = false;
        public bool IsGSPanelOpen
        {
            get => _isGSPanelOpen;
            set
            {
                _isGSPanelOpen = value;
                RaisePropertyChanged(() => IsGSPanelOpen);
            }
        }

        private ObservableCollection<DateTime> _blackoutForEndDate = new ObservableCollection<DateTime>();
        public ObservableCollection<DateTime> BlackoutForEndDate
        {
            get => _blackoutForEndDate;

            set
            {
                _blackoutForEndDate = value;
                RaisePropertyChanged(() => BlackoutForEndDate);
            }
        }

        private ObservableCollection<string> _hoursList = new ObservableCollection<string>();
        public ObservableCollection<string> HoursList
        {
            get => _hoursList;
            set
            {
                _hoursList = value;
                RaisePropertyChanged(() => HoursList);
            }
        }

        private string _selectedHour;
        public string SelectedHour
        {
            get => _selectedHour;
            set
            {
                _selectedHour = value;
                RaisePropertyChanged(() => SelectedHour);
                IsChanged = true;
                // HoursList[23] is the last entry, 23 hours. At that length the 45-minute choice
                // is dropped and 30 minutes is preselected, so the longest duration offered is 23
                // hours 30 minutes. Any other hour gets all four minute choices; a null hour also
                // gets all four.
                if (SelectedHour != null && SelectedHour == HoursList[23])
                {
                    MinutesList = new ObservableCollection<string>
                    {
                        Resources.Str0minuts,
                        Resources.Str15minutes,
                        Resources.Str30minuts
                    };
                    SelectedMinutes = MinutesList[2];
                }
                else
                {
                    MinutesList = new ObservableCollection<string>
                    {
                        Resources.Str0minuts,
                        Resources.Str15minutes,
                        Resources.Str30minuts,
                        Resources.Str45minuts
                    };
                }
            }
        }
        private ObservableCollection<string> _minutesList = new ObservableCollection<string>();
        public ObservableCollection<string> MinutesList
        {
            get => _minutesList;
            set
            {
                _minutesList = value;
                RaisePropertyChanged(() => MinutesList);
            }
        }

        private bool _isAdvancedOptionsVisible = true;
        private bool _isMeetingSecurityVisible = true;
        private bool _advanceOptionsExpander = true;
        private bool _meetingOptionsExpander = true;
        private bool _isJoinbeforeHost = true;

        private List<Entities.Ui.Meetings.Participant> _participants;
        /// <summary>
        /// Raw participants of a loaded meeting; ResetProperties sets an empty list.
        /// </summary>
        public List<Entities.Ui.Meetings.Participant> Participants
        {
            get => _participants;
            set
            {
                _participants = value;
                RaisePropertyChanged("Participant");
            }
        }

        private List<Entities.Ui.Meetings.Participant> _participantsForCoHost;
        public List<Entities.Ui.Meetings.Participant> ParticipantsForCoHost
        {
            get => _participantsForCoHost;
            set
            {
                _participantsForCoHost = value;
                RaisePropertyChanged("Participant");
            }
        }

        private RecurringTypes _recurringTypes;
        /// <summary>
        /// Setting the type also sets the matching IsDaily, IsWeekly or IsMonthly flag through
        /// SetRrecurringTypes. Those setters clear the other two flags, so type and flags stay in
        /// step when changed this way.
        /// </summary>
        public RecurringTypes RrecurringTypes
        {
            get => _recurringTypes;
            set
            {
                _recurringTypes = value;
                RaisePropertyChanged(() => RrecurringTypes);
                SetRrecurringTypes();
                IsChanged = true;
            }
        }

        private string _selectedMinutes;
        public string SelectedMinutes
        {
            get => _selectedMinutes;
            set
            {
                _selectedMinutes = value;
                RaisePropertyChanged(() => SelectedMinutes);
                IsChanged = true;
            }
        }

        private string _pageHeader;
        public string PageHeader
        {
            get => _pageHeader;
            set
            {
                _pageHeader = value;
                RaisePropertyChanged(() => PageHeader);
            }
        }

        private string _scheduleText;
        public string ScheduleText
        {
            get => _scheduleText;
            set
            {
                _scheduleText = value;
                RaisePropertyChanged(() => ScheduleText);
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
                IsChanged = true;
            }
        }

        private string _topicText;
        public string TopicText
        {
            get => _topicText;
            set
            {
                // Emoji are stripped before the value is stored. HandleValidation then runs; it is
                // a hook that does nothing in this class.
                _topicText = CustomValidation.RemoveEmoj(value);
                RaisePropertyChanged(() => TopicText);
                IsChanged = true;
                HandleValidation();
            }
        }

        private string _defaultTopicText;
        /// <summary>
        /// Used as the topic when TopicText is empty at scheduling time; built by
        /// PopulateDefaultTopicText.
        /// </summary>
        public string DefaultTopicText
        {
            get => _defaultTopicText;
            set
            {
                _defaultTopicText = value;
                RaisePropertyChanged(() => DefaultTopicText);
            }
        }
        private string _id;

        /// <summary>
        /// A non-blank Id marks edit mode: BindFormDataToObject copies it to the model, and
        /// CreateOrUpdate then updates instead of creating.
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }
        private string _entryId;
        public bool IsAdvancedOptionsVisible
        {
            get => _isAdvancedOptionsVisible;
            set
            {
                _isAdvancedOptionsVisible = value;
                RaisePropertyChanged(() => IsAdvancedOptionsVisible);
            }
        }

        public bool IsMeetingSecurityVisible
        {
            get => _isMeetingSecurityVisible;
            set
            {
                _isMeetingSecurityVisible = value;
                RaisePropertyChanged(() => IsMeetingSecurityVisible);
            }
        }
        public bool AdvanceOptionsExpander
        {
            get => _advanceOptionsExpander;
            set
            {
                _advanceOptionsExpander = value;
                RaisePropertyChanged(() => AdvanceOptionsExpander);
                // The expander does not copy its value into the visibility flag; each assignment
                // flips IsAdvancedOptionsVisible, so assigning the same value twice flips it
                // twice.
                IsAdvancedOptionsVisible = !IsAdvancedOptionsVisible;
            }
        }
        public bool MeetingOptionsExpander
        {
            get => _meetingOptionsExpander;
            set
            {
                _meetingOptionsExpander = value;
                RaisePropertyChanged(() => MeetingOptionsExpander);
                // As with the advanced options, each assignment flips IsMeetingSecurityVisible
                // rather than copying the value.
                IsMeetingSecurityVisible = !IsMeetingSecurityVisible;
            }
        }

        /// <summary>
        /// Records whether an edit applies to the whole series or to one occurrence; copied from
        /// the meeting in UpdateRecurringMeeting.
        /// </summary>
        public DialogResult RecurringMeetingEditType { get; set; }

        public string EntryId
        {
            get => _entryId;
            set
            {
                _entryId = value;
                RaisePropertyChanged(() => EntryId);
            }
        }
        private string _endDateTime;
        /// <summary>
        /// The end in a compact UTC form, written by FormValidation next to EndDateTime.
        /// </summary>
        public string EndISODateTime { get; set; }
        /// <summary>
        /// The UTC end as yyyy-MM-ddTHH:mm:ss. FormValidation writes it and PopulateAdvanceOptions
        /// reads it, so FormValidation must run before the model is bound.
        /// </summary>
        public string EndDateTime
        {
            get => _endDateTime;
            set
            {
                _endDateTime = value;
                RaisePropertyChanged(() => EndDateTime);
                IsChanged = true;
            }
        }

        private string _startDateTime;
        public string StartISODateTime { get; set; }
        /// <summary>
        /// The UTC start, written and read on the same path as EndDateTime.
        /// </summary>
        public string StartDateTime
        {
            get => _startDateTime;
            set
            {
                _startDateTime = value;
                RaisePropertyChanged(() => StartDateTime);
                IsChanged = true;
            }
        }

        private int _duration;
        /// <summary>
        /// Length in minutes from CalculateMeetingDuration when a meeting is viewed;
        /// ResetProperties sets zero.
        /// </summary>
        public int MeetingDuration
        {
            get => _duration;
            set
            {
                _duration = value;
                RaisePropertyChanged(() => MeetingDuration);
            }
        }

        private bool _muteParticipantAudio;
        public bool MuteParticipantAudio
        {
            get => _muteParticipantAudio;
            set
            {
                _muteParticipantAudio = value;
                RaisePropertyChanged(() => MuteParticipantAudio);
                IsChanged = true;
                // Soft mute and hard mute exclude each other: turning one on turns the other off.
                // Turning one off changes nothing else, so the pair can't loop; true here sets
                // HardMuteParticipantAudio false, and that setter then stops.
                if (_muteParticipantAudio) HardMuteParticipantAudio = false;
            }
        }

        private bool _hardMuteParticipantAudio;
        public bool HardMuteParticipantAudio
        {
            get => _hardMuteParticipantAudio;
            set
            {
                _hardMuteParticipantAudio = value;
                RaisePropertyChanged(() => HardMuteParticipantAudio);
                IsChanged = true;
                // Mirror of the rule in MuteParticipantAudio.
                if (_hardMuteParticipantAudio) MuteParticipantAudio = false;
            }
        }
        private bool _isWaitingRoom;
        public bool IsWaitingRoom
        {
            get => _isWaitingRoom;
            set
            {
                _isWaitingRoom = value;
                RaisePropertyChanged(() => IsWaitingRoom);
                IsChanged = true;
                // A waiting room and joining before the host exclude each other, with the same
                // one-way pattern as the mute pair.
                if (_isWaitingRoom) IsJoinbeforeHost = false;
            }
        }
        private bool _isClassRoomMode;
        public bool IsClassRoomMode
        {
            get => _isClassRoomMode;
            set
            {
                _isClassRoomMode = value;
                RaisePropertyChanged(() => IsClassRoomMode);
                IsChanged = true;
            }
        }

        public bool IsJoinbeforeHost
        {
            get => _isJoinbeforeHost;
            set
            {
                _isJoinbeforeHost = value;
                RaisePropertyChanged(() => IsJoinbeforeHost);
                IsChanged = true;
                // Mirror of the rule in IsWaitingRoom.
                if (_isJoinbeforeHost) IsWaitingRoom = false;
            }
        }
        private bool _isColleagueOnly;
        public bool IsColleagueOnly
        {
            get => _isColleagueOnly;
            set
            {
                _isColleagueOnly = value;
                RaisePropertyChanged(() => IsColleagueOnly);
                IsChanged = true;
                // Colleague-only and IsGuestUsers exclude each other. IsGuestUsers is sent and
                // read back as loggedInOnly.
                if (_isColleagueOnly) IsGuestUsers = false;
            }
        }

        //It is mapped at dynamic room api with variable name as "isTenantPresent",variable is used to display the checkbox,baseon versionflag.
        private bool _isTenantPresent;
        public bool IsTenantPresent
        {
            get => _isTenantPresent;
            set
            {
                _isTenantPresent = value;
                RaisePropertyChanged(() => IsTenantPresent);
            }
        }

        private bool _isGuestUsers;
        public bool IsGuestUsers
        {
            get => _isGuestUsers;
            set
            {
                _isGuestUsers = value;
                RaisePropertyChanged(() => IsGuestUsers);
                IsChanged = true;
                // Mirror of the rule in IsColleagueOnly.
                if (_isGuestUsers) IsColleagueOnly = false;
            }
        }

        private bool _participantVideoOFF;
        /// <summary>
        /// The ON and OFF video flags don't update each other. Only the ON flags go into the model,
        /// and ViewMeeting sets each OFF flag to the inverse of its ON flag.
        /// </summary>
        public bool ParticipantVideoOFF
        {
            get => _participantVideoOFF;
            set
            {
                _participantVideoOFF = value;
                RaisePropertyChanged(() => ParticipantVideoOFF);
                IsChanged = true;
            }
        }

        private bool _participantVideoON = true;
        public bool ParticipantVideoON
        {
            get => _participantVideoON;
            set
            {
                _participantVideoON = value;
                RaisePropertyChanged(() => ParticipantVideoON);
                IsChanged = true;
            }
        }

        private bool _hostVideoFF;
        public bool HostVideoOFF
        {
            get => _hostVideoFF;
            set
            {
                _hostVideoFF = value;
                RaisePropertyChanged(() => HostVideoOFF);
                IsChanged = true;
            }
        }

        private bool _hostVideoON = true;
        public bool HostVideoON
        {
            get => _hostVideoON;
            set
            {
                _hostVideoON = value;
                RaisePropertyChanged(() => HostVideoON);
                IsChanged = true;
            }
        }
        private bool _isRepeatMeetingVisible;
        /// <summary>
        /// Decides whether the repeat toggle shows. ResetRecurringOptions takes it from the
        /// RecurringMeetingEnabled config flag, and UpdateRecurringMeeting hides it when a whole
        /// series is edited.
        /// </summary>
        public bool IsRepeatMeetingVisible
        {
            get => _isRepeatMeetingVisible;
            set
            {
                _isRepeatMeetingVisible = value;
                RaisePropertyChanged(() => IsRepeatMeetingVisible);
            }
        }
        private bool _isRepeatMeeting;
        public bool IsRepeatMeeting
        {
            get => _isRepeatMeeting;
            set
            {
                _isRepeatMeeting = value;
                RaisePropertyChanged(() => IsRepeatMeeting);
                IsChanged = true;
                // Turning repeat on starts from a daily pattern. IsDaily clears weekly and monthly
                // and sets the end three months out, and the weekday boxes are cleared so that a
                // later switch to weekly ticks just the start day.
                if (_isRepeatMeeting)
                {
                    IsDaily = true;
                    RrecurringTypes = RecurringTypes.Daily;
                    IsTillDateVisible = true;
                    ResetWeekDays();
                }

                // Turning repeat off clears all three pattern flags and hides the end date; the
                // weekday boxes keep their values.
                if (!_isRepeatMeeting)
                {
                    IsDaily = false;
                    IsWeekly = false;
                    IsMonthly = false;
                    IsTillDateVisible = false;
                }
            }
        }
        private bool isSun;
        public bool IsSun
        {
            get => isSun;
            set
            {
                isSun = value;
                RaisePropertyChanged(() => IsSun);
                IsChanged = true;
                // With all seven days ticked, the summary becomes the every-day text. Otherwise it
                // is rebuilt from the ticked days, which only changes it while weekly is selected.
                // The other six day setters follow the same rule.
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }
        private bool isMon;
        public bool IsMon
        {
            get => isMon;
            set
            {
                isMon = value;
                RaisePropertyChanged(() => IsMon);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }
        private bool isTue;
        public bool IsTue
        {
            get => isTue;
            set
            {
                isTue = value;
                RaisePropertyChanged(() => IsTue);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }
        private bool isWed;
        public bool IsWed
        {
            get => isWed;
            set
            {
                isWed = value;
                RaisePropertyChanged(() => IsWed);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }
        private bool isThu;
        public bool IsThu
        {
            get => isThu;
            set
            {
                isThu = value;
                RaisePropertyChanged(() => IsThu);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }
        private bool isFri;
        public bool IsFri
        {
            get => isFri;
            set
            {
                isFri = value;
                RaisePropertyChanged(() => IsFri);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }

        private bool isSat;
        public bool IsSat
        {
            get => isSat;
            set
            {
                isSat = value;
                RaisePropertyChanged(() => IsSat);
                IsChanged = true;
                if (!SetAllDayText()) RepeatMeetingDaysText();
            }
        }

        private bool isSunEnabled;
        /// <summary>
        /// The enabled flags for the day boxes start false and are set only to true, all at once,
        /// by EnableWeekDays.
        /// </summary>
        public bool IsSunEnabled
        {
            get => isSunEnabled;
            set
            {
                isSunEnabled = value;
                RaisePropertyChanged(() => IsSunEnabled);
            }
        }

        private bool isMonEnabled;
        public bool IsMonEnabled
        {
            get => isMonEnabled;
            set
            {
                isMonEnabled = value;
                RaisePropertyChanged(() => IsMonEnabled);
            }
        }

        private bool isTueEnabled;
        public bool IsTueEnabled
        {
            get => isTueEnabled;
            set
            {
                isTueEnabled = value;
                RaisePropertyChanged(() => IsTueEnabled);
            }
        }

        private bool isWedEnabled;
        public bool IsWedEnabled
        {
            get => isWedEnabled;
            set
            {
                isWedEnabled = value;
                RaisePropertyChanged(() => IsWedEnabled);
            }
        }

        private bool isThuEnabled;
        public bool IsThuEnabled
        {
            get => isThuEnabled;
            set
            {
                isThuEnabled = value;
                RaisePropertyChanged(() => IsThuEnabled);
            }
        }

        private bool isFriEnabled;
        public bool IsFriEnabled
        {
            get => isFriEnabled;
            set
            {
                isFriEnabled = value;
                RaisePropertyChanged(() => IsFriEnabled);
            }
        }

        private bool isSatEnabled;
        public bool IsSatEnabled
        {
            get => isSatEnabled;
            set
            {
                isSatEnabled = value;
                RaisePropertyChanged(() => IsSatEnabled);
            }
        }

        private bool _isDaily;
        public bool IsDaily
        {
            get => _isDaily;
            set
            {
                _isDaily = value;
                RaisePropertyChanged(() => IsDaily);
                IsChanged = true;
                IsTillDateVisible = IsDaily || IsWeekly || IsMonthly;
                // Choosing daily clears PreviousSelected, so a later weekly choice runs its setup
                // again. It also clears the other patterns and sets the end three months after the
                // start date; a start on the 15th ends on the 15th three months later.
                if (_isDaily)
                {
                    PreviousSelected = false;
                    IsWeekly = false;
                    IsMonthly = false;
                    RecurringTillDate = CommonUtility.GetShortDate(MeetingFromDate.AddMonths(3));
                }
            }
        }

        private bool _previousSelected;
        /// <summary>
        /// Guards IsWeekly's setup. Once weekly is set up, setting IsWeekly true again, as
        /// RrecurringTypes does right after, skips the setup, so the ticked days and end date
        /// already in place are kept. Daily and monthly reset it.
        /// </summary>
        public bool PreviousSelected
        {
            get => _previousSelected;
            set
            {
                _previousSelected = value;
                RaisePropertyChanged(() => PreviousSelected);
            }
        }

        private bool _isWeekly;
        public bool IsWeekly
        {
            get => _isWeekly;
            set
            {
                _isWeekly = value;
                RaisePropertyChanged(() => IsWeekly);
                // Unlike daily and monthly, this setter neither sets IsChanged nor does anything
                // when set false. The setup runs only on the first true after another pattern.
                if (_isWeekly && !PreviousSelected)
                {
                    PreviousSelected = true;
                    IsDaily = false;
                    IsMonthly = false;
                    SelectTodayInWeek();
                    IsTillDateVisible = IsDaily || IsWeekly || IsMonthly;
                    // Weekly repeats end six months after the start date by default.
                    RecurringTillDate = CommonUtility.GetShortDate(MeetingFromDate.AddMonths(6));
                }
            }
        }

        private bool _isMonthly;
        public bool IsMonthly
        {
            get => _isMonthly;
            set
            {
                _isMonthly = value;
                RaisePropertyChanged(() => IsMonthly);
                IsChanged = true;
                IsTillDateVisible = IsDaily || IsWeekly || IsMonthly;
                // Monthly clears the other patterns and turns on OnDayCheck, which copies the
                // start date's day into OnDayMonthly. The end is set one year after the start
                // date.
                if (_isMonthly)
                {
                    PreviousSelected = false;
                    IsWeekly = false;
                    IsDaily = false;
                    OnDayCheck = true;
                    RecurringTillDate = CommonUtility.GetShortDate(MeetingFromDate.AddMonths(12));
                }
            }
        }

        private bool _isCalendarToggleClicked = false;
        public bool IsCalendarToggleClicked
        {
            get => _isCalendarToggleClicked;
            set
            {
                _isCalendarToggleClicked = value;
                RaisePropertyChanged(() => IsCalendarToggleClicked);
            }
        }

        private bool _isRecurCalendarToggleClicked = false;
        public bool IsRecurCalendarToggleClicked
        {
            get => _isRecurCalendarToggleClicked;
            set
            {
                _isRecurCalendarToggleClicked = value;
                RaisePropertyChanged(() => IsRecurCalendarToggleClicked);
            }
        }

        private string _repeatMeetingDays = string.Empty;
        /// <summary>
        /// The weekly summary text, built by RepeatMeetingDaysText or set to the every-day text by
        /// SetAllDayText.
        /// </summary>
        public string RepeatMeetingDays
        {
            get => _repeatMeetingDays;
            set
            {
                _repeatMeetingDays = value;
                RaisePropertyChanged(() => RepeatMeetingDays);
                IsChanged = true;
            }
        }

        private List<DayOfWeek> _weekDays = new List<DayOfWeek>();
        /// <summary>
        /// AddWeekDays rebuilds this from the day flags, in Sunday-to-Saturday order, on each
        /// FormValidation; GetweekDaysDayOfWeek relies on that ascending order.
        /// </summary>
        public List<DayOfWeek> WeekDays
        {
            get => _weekDays;
            set
            {
                _weekDays = value;
                RaisePropertyChanged(() => WeekDays);
            }
        }

        private bool _isTillDateVisible;
        public bool IsTillDateVisible
        {
            get => _isTillDateVisible;
            set
            {
                _isTillDateVisible = value;
                RaisePropertyChanged(() => IsTillDateVisible);
            }
        }
        private int _numberOfDays;
        /// <summary>
        /// Set by ShowPastDateDialog from the gap in days between the chosen date and today.
        /// </summary>
        public int NumberOfDays
        {
            get => _numberOfDays;
            set
            {
                _numberOfDays = value;
                RaisePropertyChanged(() => NumberOfDays);
            }
        }
        private bool _onDayMonthlyCheck;

        public bool OnDayCheck
        {
            get => _onDayMonthlyCheck;
            set
            {
                _onDayMonthlyCheck = value;
                RaisePropertyChanged(() => OnDayCheck);
                // Either value overwrites OnDayMonthly with the start date's day of month; a start
                // on the 9th gives "9". OnDayMonthly's own setter already refreshes the monthly
                // summary text.
                OnDayMonthly = MeetingFromDate.Day.ToString();
                if (OnDayCheck)
                {
                    UntillTextMonthly = string.Format(Resources.strEveryMonth, OnDayMonthly);
                }
            }
        }

        private string _onDayMonthly = string.Empty;
        /// <summary>
        /// The monthly day is kept as text, and writing it refreshes the monthly summary text
        /// before the change notification.
        /// </summary>
        public string OnDayMonthly
        {
            get => _onDayMonthly;
            set
            {
                _onDayMonthly = value;
                UntillTextMonthly = string.Format(Resources.strEveryMonth, value);
                RaisePropertyChanged(() => OnDayMonthly);
            }
        }
        private string _untillTextMonthly;
        public string UntillTextMonthly
        {
            get => _untillTextMonthly;
            set
            {
                _untillTextMonthly = value;
                RaisePropertyChanged(() => UntillTextMonthly);
            }
        }

        private bool _isAdvanceOptionsOpen;
        public bool IsAdvanceOptionsOpen
        {
            get => _isAdvanceOptionsOpen;
            set
            {
                _isAdvanceOptionsOpen = value;
                RaisePropertyChanged(() => IsAdvanceOptionsOpen);
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        private bool _isChanged;
        /// <summary>
        /// Set true by most editable setters and by ResetProperties; nothing in this class sets it
        /// false.
        /// </summary>
        public bool IsChanged
        {
            get => _isChanged;
            set
            {
                _isChanged = value;
                RaisePropertyChanged(() => IsChanged);
            }
        }
        private bool _searchListVisibility;
        public bool SearchListVisibility
        {
            get => _searchListVisibility;
            set
            {
                _searchListVisibility = value;
                RaisePropertyChanged(() => SearchListVisibility);
            }
        }



        private GlobalSearchDisplayDto _selectedUserNodeModel;
        /// <summary>
        /// Picking a search result sets this, and UserNodeSelectedMethod then adds or removes the
        /// matching participant at once; null is ignored there.
        /// </summary>
        public GlobalSearchDisplayDto SelectedUserNodeModel
        {
            get => _selectedUserNodeModel;
            set
            {
                _selectedUserNodeModel = value;
                RaisePropertyChanged(() => SelectedUserNodeModel);
                UserNodeSelectedMethod();
            }
        }

        private GlobalSearchDisplayDto _selectedUserNodeModelForCoHost;
        /// <summary>
        /// Co-host counterpart of SelectedUserNodeModel, handled by
        /// UserNodeSelectedMethodForCoHost.
        /// </summary>
        public GlobalSearchDisplayDto SelectedUserNodeModelForCoHost
        {
            get => _selectedUserNodeModelForCoHost;
            set
            {
                _selectedUserNodeModelForCoHost = value;
                RaisePropertyChanged(() => SelectedUserNodeModelForCoHost);
                UserNodeSelectedMethodForCoHost();
            }
        }

        private ObservableCollection<GlobalSearchDisplayDto> _globalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
        public ObservableCollection<GlobalSearchDisplayDto> GlobalSearchNodeList
        {
            get => _globalSearchNodeList;
            set
            {
                _globalSearchNodeList = value;
                RaisePropertyChanged(() => GlobalSearchNodeList);
            }
        }

        private ObservableCollection<GlobalSearchDisplayDto> _globalSearchNodeListForCoHost = new ObservableCollection<GlobalSearchDisplayDto>();
        public ObservableCollection<GlobalSearchDisplayDto> GlobalSearchNodeListForCoHost
        {
            get => _globalSearchNodeListForCoHost;
            set
            {
                _globalSearchNodeListForCoHost = value;
                RaisePropertyChanged(() => GlobalSearchNodeListForCoHost);
            }
        }

        private string _meetingId;
        public string MeetingId
        {
            get => _meetingId;
            set
            {
                _meetingId = value;
                RaisePropertyChanged(() => MeetingId);
            }
        }

        private string _mailContent;
        public string MailContent
        {
            get => _mailContent;
            set
            {
                _mailContent = value;
                RaisePropertyChanged(() => MailContent);
            }
        }

        private MailBody _mailBody;
        public MailBody MailBody
        {
            get => _mailBody;
            set
            {
                _mailBody = value;
                RaisePropertyChanged(() => MailBody);
            }
        }

        private string _attendeeMailContent;
        public string AttendeeMailContent
        {
            get => _attendeeMailContent;
            set
            {
                _attendeeMailContent = value;
                RaisePropertyChanged(() => AttendeeMailContent);
            }
        }

        private ObservableCollection<SelectedParticipantDto> _selectedUsers;
        public ObservableCollection<SelectedParticipantDto> SelectedUsers
        {
            get => _selectedUsers;
            set
            {
                _selectedUsers = value;
                RaisePropertyChanged(() => SelectedUsers);
            }
        }

        private ObservableCollection<SelectedParticipantDto> _selectedUsersForCoHost;
        public ObservableCollection<SelectedParticipantDto> SelectedUsersForCoHost
        {
            get => _selectedUsersForCoHost;
            set
            {
                _selectedUsersForCoHost = value;
                RaisePropertyChanged(() => SelectedUsersForCoHost);
            }
        }

        private ObservableCollection<UserNodeDto> _usersList = null;
        public ObservableCollection<UserNodeDto> UserNodeList
        {
            get => _usersList;
            set
            {
                _usersList = value;
                RaisePropertyChanged(() => UserNodeList);
            }
        }

        private bool _isRestrictedMeeting = false;
        public bool IsRestrictedmeeting
        {
            get => _isRestrictedMeeting;
            set
            {
                _isRestrictedMeeting = value;
                // A restricted meeting turns off both colleague-only and IsGuestUsers.
                // Notifications are raised for all three so bound views refresh even when those
                // flags were already false.
                if (_isRestrictedMeeting)
                {
                    IsColleagueOnly = false;
                    IsGuestUsers = false;
                }
                IsChanged = true;
                RaisePropertyChanged(() => IsColleagueOnly);
                RaisePropertyChanged(() => IsGuestUsers);
                RaisePropertyChanged(() => IsRestrictedmeeting);
            }
        }

        private bool _isRestrictedMeetingVisible;
        public bool IsRestrictedMeetingVisible
        {
            get => _isRestrictedMeetingVisible;

            set
            {
                _isRestrictedMeetingVisible = value;
                RaisePropertyChanged(() => IsRestrictedMeetingVisible);
            }
        }

        private bool _isClassRoomModeVisible;
        public bool IsClassRoomModeVisible
        {
            get => _isClassRoomModeVisible;

            set
            {
                _isClassRoomModeVisible = value;
                RaisePropertyChanged(() => IsClassRoomModeVisible);
            }
        }

        private bool _isInviteParticipantsEnabled;
        public bool IsInviteParticipantsEnabled
        {
            get => _isInviteParticipantsEnabled;
            set
            {
                _isInviteParticipantsEnabled = value;
                RaisePropertyChanged(() => IsInviteParticipantsEnabled);
            }
        }

        private bool _googleCalendarSyncEnabled;
        public bool GoogleCalendarSyncEnabled
        {
            get => _googleCalendarSyncEnabled;
            set
            {
                _googleCalendarSyncEnabled = value;
                RaisePropertyChanged(() => GoogleCalendarSyncEnabled);
            }
        }

        private bool _isScheduleBtnEnabled;
        public bool IsScheduleBtnEnabled
        {
            get => _isScheduleBtnEnabled;
            set
            {
                _isScheduleBtnEnabled = value;
                RaisePropertyChanged(() => IsScheduleBtnEnabled);
            }
        }

        private bool _isSearchpanelOpen;
        public bool IsSearchpanelOpen
        {
            get => _isSearchpanelOpen;
            set
            {
                _isSearchpanelOpen = value;
                RaisePropertyChanged(() => IsSearchpanelOpen);
            }
        }

        /// <summary>
        /// Reads false when the app config has not loaded.
        /// </summary>
        public bool IsCreateCoHostFeatureEnabled =>
            GlobalInstance.AppConfig?.isCreateCoHostFeatureEnabled ?? false;


       
        private bool _noContactFound;
        public bool NoContactFound
        {
            get => _noContactFound;
            set
            {
                _noContactFound = value;
                RaisePropertyChanged(() => NoContactFound);
            }
        }

        private bool _isInvalidparticipant;
        public bool IsInvalidparticipant
        {
            get => _isInvalidparticipant;
            set
            {
                _isInvalidparticipant = value;
                RaisePropertyChanged(() => IsInvalidparticipant);
            }
        }

        private bool _isSelectedParticipant;
        public bool IsSelectedParticipant
        {
            // Reports a selection only when the app is logged in through the NORVITRO login, even
            // if participants are held.
            get => _isSelectedParticipant && GlobalInstance.NORVITROLogin;
            set
            {
                _isSelectedParticipant = value;
                RaisePropertyChanged(() => IsSelectedParticipant);
            }
        }

        private string _invalidMessage;
        public string InvalidMessage
        {
            get => _invalidMessage;
            set
            {
                _invalidMessage = value;
                RaisePropertyChanged(() => InvalidMessage);
            }
        }

        public bool OttVisiblity => GlobalInstance.NORVITROLogin;

        /// <summary>
        /// Tooltip text carrying the profile's copyPasteMailLimit, the same limit that caps the
        /// participant list.
        /// </summary>
        public string InviteLimitToolTip => string.Format(Resources.InviteeparticipantsPopupMsg,
             GlobalInstance.UserProfile.copyPasteMailLimit);

        private DateTime _meetingFromDate;
        public DateTime MeetingFromDate
        {
            get => _meetingFromDate;

            set
            {
                _meetingFromDate = value;
                RaisePropertyChanged(() => MeetingFromDate);
                //Used to setup start time or default meeting date.
                SetDateTime();
                IsChanged = true;
                // A repeating meeting recomputes its end date, or its weekly days, for the new
                // start. Otherwise ResetRecurringOptions re-reads the feature flag and clears the
                // repeat settings.
                if (IsRepeatMeeting)
                {
                    UpdateMeetingFromDate();
                }
                else
                {
                    ResetRecurringOptions();
                }
            }
        }

        private DateTime _displayStartDate;
        public DateTime DisplayStartDate
        {
            get => _displayStartDate;
            set
            {
                _displayStartDate = value;
                RaisePropertyChanged(() => DisplayStartDate);
            }
        }

        private DateTime _displayEndDate;
        public DateTime DisplayEndDate
        {
            get => _displayEndDate;
            set
            {
                _displayEndDate = value;
                RaisePropertyChanged(() => DisplayEndDate);
            }
        }

        private string _recurringTillDate;
        /// <summary>
        /// The repeat end as text in CommonUtility's short date format. FormValidation and
        /// IsValidateRepeatMeeting parse it back with GetShortDateFormat, and a failed parse gives
        /// DateTime.MinValue.
        /// </summary>
        public string RecurringTillDate
        {
            get => _recurringTillDate;
            set
            {
                _recurringTillDate = value;
                RaisePropertyChanged(() => RecurringTillDate);
            }
        }

        private DateTime _displayRepeatUntill;
        public DateTime DisplayRepeatUntill
        {
            get => _displayRepeatUntill;
            set
            {
                _displayRepeatUntill = value;
                RaisePropertyChanged(() => DisplayRepeatUntill);
            }
        }
        private DateTime _displayStartDateTime_3;
        /// <summary>
        /// The chosen start time. TimeRoundUp takes its date part, while the meeting's calendar
        /// date lives in MeetingFromDate; ViewMeeting loads the server's local start into it.
        /// </summary>
        public DateTime DisplayStartDateTime_3
        {
            get => _displayStartDateTime_3;
            set
            {
                _displayStartDateTime_3 = value;
                RaisePropertyChanged(() => DisplayStartDateTime_3);
                IsChanged = true;
            }
        }

        private string _selectedDate;
        public string SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
                IsChanged = true;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command getter returns a new RelayCommand on every read.
        /// </summary>
        public ICommand CloseMeetingCommand => new RelayCommand(() => CloseMeetingWindow());

        public ICommand CalendarToggledClickedCommand => new RelayCommand(CalendarToggledClickedMethod);
        public ICommand RecurCalendarToggledClickedCommand => new RelayCommand(RecurCalendarToggledClickedMethod);

        public ICommand AdvancedOptionsCommand => new RelayCommand(() => AdvanceOptionsExpander = !AdvanceOptionsExpander);
        /// <summary>
        /// Scheduling runs only when CanExecuteCommand allows it. The false argument marks a normal
        /// meeting, not a webinar.
        /// </summary>
        public ICommand AddMeetingCommand => new RelayCommand(() => AddOrUpdateMeetingMethod(false), CanExecuteCommand);

        public ICommand IsAdvanceOptionsOpenCommand => new RelayCommand(() => IsAdvanceOptionsOpen = !IsAdvanceOptionsOpen);

        public ICommand MeetingOptionsCommand => new RelayCommand(() => MeetingOptionsExpander = !MeetingOptionsExpander);
        public ICommand RemoveSelectedUsersCommand => new RelayCommand<SelectedParticipantDto>(RemoveSelectedUsersExecution);
        public ICommand RemoveSelectedUsersCommandForCoHost => new RelayCommand<SelectedParticipantDto>(RemoveSelectedUsersExecutionForCoHost);
        public ICommand RemoveAllParticipantsCommand => new RelayCommand(RemoveAllParticipants);
        #endregion

        /// <summary>
        /// Mapping DailyMeeting and WeeklyMeeting and MonthlyMeeting in a single mehtod
        /// </summary>
        private void SetRrecurringTypes()
        {
            // Each case sets only the matching flag to true, and that flag's setter clears the
            // others. Any other value leaves all flags as they were.
            switch (RrecurringTypes)
            {
                case RecurringTypes.Daily:
                    IsDaily = true;
                    break;
                case RecurringTypes.Weekly:
                    IsWeekly = true;
                    break;
                case RecurringTypes.Monthly:
                    IsMonthly = true;
                    break;
            }
        }

        /// <summary>
        /// PopulateDefaultList() function initialises the Hours and Minutes list which are shown in duration calculation
        /// </summary>
        private void PopulateDefaultList()
        {
            // Builds 24 hour entries, index 0 to 23: two resource texts for 0 and 1 hour, then
            // each number from 2 to 23 followed by the hours suffix. SelectedHour relies on index
            // 23 being the last entry.
            HoursList = new ObservableCollection<string>
            {
                Resources.Str0hour,
                Resources.str1Hour
            };
            for (int i = 2; i < 24; i++)
            {
                HoursList.Add(i + Resources.Strhours);
            }

            MinutesList = new ObservableCollection<string>
            {
                Resources.Str0minuts,
                Resources.Str15minutes,
                Resources.Str30minuts,
                Resources.Str45minuts
            };
        }

        /// <summary>
        /// UpdateMeetingFromDate() function  updated the MeetingFromDate value and passed into RecurringTillDate field,this function based on repeate meeting field
        /// </summary>
        private void UpdateMeetingFromDate()
        {
            // Daily resets the end to three months after the new start. Weekly clears and re-ticks
            // the days for the new weekday with a six-month end. Monthly reruns IsMonthly's
            // setter, which re-copies the day and sets a one-year end.
            if (IsDaily)
            {
                RecurringTillDate = CommonUtility.GetShortDate(MeetingFromDate.AddMonths(3));
            }
            else if (IsWeekly)
            {
                GetWeekDaysDetails();
            }
            else if (IsMonthly)
            {
                IsMonthly = true;
            }
        }

        /// <summary>
        /// GetWeekDaysDetails() function will update and get the week day details,it is based on Repeat Meeting setting.
        /// </summary>
        private void GetWeekDaysDetails()
        {
            ResetWeekDays();
            SelectTodayInWeek();
            RecurringTillDate = CommonUtility.GetShortDate(MeetingFromDate.AddMonths(6));
        }

        /// <summary>
        /// RepeatMeetingDaysText() function,this function collected day details from repeat meeting settings
        /// </summary>
        private void RepeatMeetingDaysText()
        {
            // Each helper returns the localized day name followed by ", " when that day is ticked,
            // or null, which string concatenation treats as empty.
            string sun = IsValidSunday();
            string mon = IsValidMonday();
            string tue = IsValidTuesday();
            string wed = IsValidWedsday();
            string thus = IsValidThusday();
            string fri = IsValidFriday();
            string sat = IsValidSatday();
            // With Monday and Thursday ticked, the text is the occurs-every text, then "Monday,
            // Thursday, " in the UI language, then the until text; the next step removes the final
            // separator.
            if (IsWeekly) RepeatMeetingDays = GetRepeatMeetingDays(sun, mon, tue, wed, thus, fri, sat);

            RepeatMeetingDaysandWeekly();
        }

        /// <summary>
        /// GetRepeatMeetingDays() function will get string value based on all dates holds
        /// </summary>
        /// <param name="sunday"></param>
        /// <param name="monday"></param>
        /// <param name="tuesday"></param>
        /// <param name="wednesday"></param>
        /// <param name="thursday"></param>
        /// <param name="friday"></param>
        /// <param name="saturday"></param>
        /// <returns>string</returns>

        private string GetRepeatMeetingDays(string sunday, string monday, string tuesday, string wednesday, string thursday, string friday,
            string saturday)
        {
            return Resources.strOccursevery + sunday + monday + tuesday + wednesday + thursday + friday +
                                       saturday + Resources.Struntil;
        }

        /// <summary>
        /// IsValidSatday() function check the satday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidSatday()
        {
            return IsSat
                                       ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Saturday)}, "
                                       : null;
        }

        /// <summary>
        /// IsValidFriday() function check the friday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidFriday()
        {
            return IsFri
                                       ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Friday)}, "
                                       : null;
        }

        /// <summary>
        /// IsValidThusday() function check the Thusday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidThusday()
        {
            return IsThu
                                       ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Thursday)}, "
                                       : null;
        }

        /// <summary>
        /// IsValidWedsday() function check the Wednesday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidWedsday()
        {
            return IsWed
                                            ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Wednesday)}, "
                                            : null;
        }

        /// <summary>
        /// IsValidTuesday() function check the Tuesday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidTuesday()
        {
            return IsTue
                                            ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Tuesday)}, "
                                            : null;
        }

        /// <summary>
        /// IsValidMonday() function check the Monday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidMonday()
        {
            return IsMon
                                            ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Monday)}, "
                                            : null;
        }

        /// <summary>
        /// IsValidSunday() function check the Sunday is valid or not
        /// </summary>
        /// <returns>string</returns>
        private string IsValidSunday()
        {
            return IsSun
                                            ? $"{_cultureInfo.DateTimeFormat.GetDayName(DayOfWeek.Sunday)}, "
                                            : null;
        }

        /// <summary>
        /// RepeatMeetingDaysandWeekly() function check that repeat meeting days on every day,if it is true then mark it as weekly
        /// </summary>
        private void RepeatMeetingDaysandWeekly()
        {
            if (!string.IsNullOrEmpty(RepeatMeetingDays) && IsWeekly)
            {
                // LastIndexOf finds the final comma. When the two resource texts contain none,
                // that is the comma after the last ticked day, and Remove(index, 2) drops it with
                // the space after it. With no comma found, nothing is removed.
                int index = RepeatMeetingDays.LastIndexOf(',');
                RemoveRepeatMeetingDays(index);
            }
        }

        /// <summary>
        /// RemoveRepeatMeetingDays() function removes the separator at the given position from the repeat meeting days text
        /// </summary>
        /// <param name="index"></param>
        private void RemoveRepeatMeetingDays(int index)
        {
            if (index >= 0)
                RepeatMeetingDays = RepeatMeetingDays.Remove(index, 2);
        }

        /// <summary>
        /// SetAllDayText() function checks whether all days are selected and appends the text
        /// </summary>
        /// <returns>bool</returns>
        private bool SetAllDayText()
        {
            // Returns true when it has set the every-day text, telling the day setters not to
            // rebuild the list.
            if (IsSun && IsMon && IsTue && IsWed && IsThu && IsFri && IsSat)
            {
                RepeatMeetingDays = Resources.strEveryDay;
                return true;
            }

            return false;
        }

        /// <summary>
        /// TimeRoundUpDate() function returns the meetingfromdate to roundup time in to nearest 15 mins
        /// </summary>
        /// <returns>DateTime</returns>
        private DateTime TimeRoundUpDate(DateTime input)
        {
            // Seconds are dropped, then the time is rounded up to the next quarter hour before the
            // date is taken, so a time near midnight moves to the next day. 23:50 becomes 00:00 of
            // the next day, while 23:45 stays on the same day.
            DateTime dt = new DateTime(input.Year, input.Month, input.Day, input.Hour, input.Minute, 0);
            dt = dt.AddMinutes(input.Minute % 15 == 0 ? 0 : 15 - input.Minute % 15);
            return dt.Date;
        }

        /// <summary>
        /// TimeRoundUp() function returns the  Displaystarttime or meetingfromdate to roundup time in to nearest 15 mins
        /// </summary>
        /// <returns>DateTime</returns>
        private DateTime TimeRoundUp(DateTime input)
        {
            // Takes the date from DisplayStartDateTime_3 and the hour and minute from input,
            // dropping seconds, then rounds up to a multiple of 15. 10:07 gives 10:15, 10:15
            // stays, 10:53 gives 11:00, and 23:50 moves to the next day.
            DateTime dt = new DateTime(DisplayStartDateTime_3.Year, DisplayStartDateTime_3.Month, DisplayStartDateTime_3.Day, input.Hour, input.Minute, 0);
            return dt.AddMinutes(input.Minute % 15 == 0 ? 0 : 15 - input.Minute % 15);
        }

        /// <summary>
        /// UpdateGloablSearchResponse() function updated the Global Search Reponse by calling API and pass to node and updated the responsed list 
        /// </summary>
        /// <param name="isForCoHost"></param>
        /// <returns></returns>
        private async Task UpdateGloablSearchResponse(bool isForCoHost = false)
        {
            // Runs unawaited from the search text setters, so any exception is logged here rather
            // than reaching the caller. The loader is cleared in finally even when the token check
            // returns early.
            try
            {
                // Each search starts by showing the loader and hiding the no-results and
                // no-contact states left by the previous search.
                LoaderVisibility = true;
                SearchListVisibility = false;
                NoContactFound = false;
                // No search runs without an access token or after a forced logout.
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || GlobalInstance.ForceLogOut) return;

                string privilegeSearch = string.Empty;

                if (isForCoHost)
                {
                    // Co-host search never includes groups. Participant search includes groups
                    // only under the NORVITRO login.
                    privilegeSearch = "users,contacts,contacts_ex";
                    var globalSearchResponse = await _globalSearchModel.SearchUserNodeMethod(UserSearchTextForCoHost, privilegeSearch);
                    UpdateGlobalSearchNodeList(globalSearchResponse, true);
                }
                else
                {
                    privilegeSearch = GlobalInstance.NORVITROLogin ? "users,contacts,groups,contacts_ex" : "users,contacts,contacts_ex";
                    var globalSearchResponse = await _globalSearchModel.SearchUserNodeMethod(UserSearchText, privilegeSearch);
                    UpdateGlobalSearchNodeList(globalSearchResponse);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateGloablSearchResponse));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        /// <summary>
        /// UpdateGlobalSearchNodeList() function updated the Global search Response list
        /// </summary>
        /// <param name="globalSearchResponse"></param>
        private void UpdateGlobalSearchNodeList(ObservableCollection<GlobalSearchDisplayDto> globalSearchResponse, bool isForCoHost = false)
        {
            // Results are applied through the dispatcher with BeginInvoke, so the bound
            // collections change on the UI thread after this method returns. When App.Current is
            // null, nothing is applied.
            App.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isForCoHost)
                {
                    // A null result becomes an empty list, which sets NoContactFound for the
                    // co-host panel.
                    GlobalSearchNodeListForCoHost = globalSearchResponse ?? new ObservableCollection<GlobalSearchDisplayDto>();
                    NoContactFound = GlobalSearchNodeListForCoHost.Count == 0;
                    IsSearchpanelOpen = NoContactFound || GlobalSearchNodeListForCoHost.Any();
                    return;
                }

                // An empty participant result turns the typed text into an invite entry when it is
                // an email address or a ten-digit number.
                if (globalSearchResponse == null || globalSearchResponse.Count == 0)
                {
                    GlobalSearchNodeList = new ObservableCollection<GlobalSearchDisplayDto>();
                    SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
                    AddOrUpdateSearchedUser();
                }
                else
                {
                    GlobalSearchNodeList = globalSearchResponse;
                }

                // AddOrUpdateSearchedUser clears UserSearchText, and that setter closes the panel.
                // This line runs afterwards and reopens the panel when an invite entry was added
                // or when the no-results state applies.
                IsGSPanelOpen = SearchListVisibility || GlobalSearchNodeList.Any();
            }));
        }

        /// <summary>
        /// AddOrUpdateSearchedUser() function invite user and add / update searched user
        /// </summary>
        private void AddOrUpdateSearchedUser()
        {
            //User search method Invting user
            if (IsValidateUserSearchText() || IsValidFormateUserSearchText())
            {
                // The entry has no Id and has InviteRequired set. When picked,
                // PopulateInviteparticipants strips the invite prefix from the name and, unless it
                // is marked IsContactInList, adds a chip named by the typed text.
                GlobalSearchNodeList.Add(new GlobalSearchDisplayDto
                {
                    Name = Resources.strInvite + UserSearchText,
                    InviteRequired = true
                });
                UserSearchText = string.Empty;
            }

            // SearchListVisibility is true only when the list is empty: nothing matched, and the
            // text was neither an email nor a ten-digit number.
            SearchListVisibility = GlobalSearchNodeList.Count == 0;
        }

        private bool IsValidFormateUserSearchText()
        {
            // Accepts text that is not all digits and passes the email check after trimming spaces
            // and semicolons, so a trailing separator from a pasted list is ignored.
            return !UserSearchText.Trim().All(char.IsDigit) && CustomValidation.IsValidEmailFormat(UserSearchText.Trim(' ', ';'));
        }

        private bool IsValidateUserSearchText()
        {
            // Accepts exactly ten digits after spaces and semicolons are trimmed. The digit test
            // trims only whitespace, so a trailing semicolon makes it fail.
            return UserSearchText.Trim().All(char.IsDigit) && UserSearchText.Trim(' ', ';').Length == 10;
        }
        /// <summary>
        /// RemoveSelectedUsersExecution() function remove selected users command  execute 
        /// </summary>
        /// <param name="parameter"></param>
        private void RemoveSelectedUsersExecution(SelectedParticipantDto parameter)
        {
            // The signed-in user's own chip can't be removed. Afterwards the invalid state is
            // recomputed from the chips still carrying the invalid border value, and
            // _isInvalidUserAdded follows it, so removing the last invalid chip lets scheduling
            // proceed.
            if (parameter != null && !string.Equals(GlobalInstance.UserProfile._id, parameter.Id))
            {
                SelectedUsers.Remove(parameter);
            }
            IsInvalidparticipant = SelectedUsers?.Any(x => x.BorderBrush == "#DE5E37") ?? false;
            if (SelectedUsers?.Count <= 0)
            {
                IsInvalidparticipant = false;
            }
            IsSelectedParticipant = SelectedUsers?.Count > 0;
            _isInvalidUserAdded = IsInvalidparticipant;
        }

        private void RemoveSelectedUsersExecutionForCoHost(SelectedParticipantDto parameter)
        {
            // Same rule as for participants: the signed-in user's own co-host entry is kept. No
            // invalid-state bookkeeping applies to co-hosts.
            if (parameter != null && !string.Equals(GlobalInstance.UserProfile._id, parameter.Id))
            {
                SelectedUsersForCoHost.Remove(parameter);
            }
        }

        private void UserNodeSelectedMethod(bool remove = false)
        {
            try
            {
                if (SelectedUserNodeModel == null) return;

                // A person already listed as a co-host can't also be picked as a participant. The
                // toast names them, and the search text is left as typed.
                if (SelectedUsersForCoHost?.Any(x => x.Id == SelectedUserNodeModel.Id) ?? false)
                {
                    ToastNotificationViewModel.DisplayToastMessage(string.Format(Resources.StrCoHostAlready, SelectedUserNodeModel.Name));
                    return;
                }

                SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
                // IsCheckInviteUserEligibility returns false for a duplicate, after showing a
                // toast and clearing the search text.
                if (IsCheckInviteUserEligibility(remove))
                {
                    UpdateSelectedUser(SelectedUserNodeModel, SelectedUsers);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UserNodeSelectedMethod));
            }
        }

        private bool IsCheckInviteUserEligibility(bool remove)
        {
            if (CheckInviteUserEligibility(remove))
            {
                // The multiple-name text applies when _isUserDuplicate already holds more than one
                // name from earlier checks.
                ToastNotificationViewModel.DisplayToastMessage(string.Format(_isUserDuplicate.Count > 1
                    ? Resources.StrParticipantMultiple
                    : Resources.StrParticipantAlready, SelectedUserNodeModel.Name));
                UserSearchText = string.Empty;
                return false;
            }

            return true;
        }

        private void UserNodeSelectedMethodForCoHost()
        {
            try
            {
                if (SelectedUserNodeModelForCoHost == null) return;

                // Three checks run in turn: a current participant can't be made a co-host, a
                // repeated co-host is refused, and the profile's coHostLimit is enforced. The
                // person is added only when all three pass.
                if (SelectedUsers?.Any(x => x.Id == SelectedUserNodeModelForCoHost.Id) ?? false)
                {
                    ToastNotificationViewModel.DisplayToastMessage(string.Format(Resources.StrParticipantAlready, SelectedUserNodeModelForCoHost.Name));
                    ClearUserText();
                    return;
                }

                SelectedUsersForCoHost = SelectedUsersForCoHost ?? new ObservableCollection<SelectedParticipantDto>();

                if (SelectedUsersForCoHost?.Any(x => x.Id == SelectedUserNodeModelForCoHost.Id) ?? false)
                {
                    ToastNotificationViewModel.DisplayToastMessage(string.Format(_isUserDuplicate.Count > 1
                        ? Resources.StrParticipantMultiple
                        : Resources.StrCoHostAlready, SelectedUserNodeModelForCoHost.Name));
                    UserSearchTextForCoHost = string.Empty;
                }
                else if (SelectedUsersForCoHost?.Count == GlobalInstance.UserProfile.coHostLimit)
                {
                    ClearUserText();
                    ToastNotificationViewModel.DisplayToastMessage(string.Format(Resources.CoHostUnsuccessfullToastMsg, GlobalInstance.UserProfile.coHostLimit),
                        false, true, Resources.CoHostUnsuccessfullToastLabel);
                }
                else
                {
                    UpdateSelectedUser(SelectedUserNodeModelForCoHost, SelectedUsersForCoHost, true);
                    SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UserNodeSelectedMethodForCoHost));
            }
        }

        private void UpdateSelectedUser(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants, bool isCohost = false)
        {
            // The result's IsSelected flag decides the direction: an unselected result is added
            // and marked selected, and a selected one is removed and unmarked. Both paths end by
            // clearing the search boxes.
            if (!selectedUserNodeModel.IsSelected)
            {
                AddSelectedUsers(selectedUserNodeModel, selectedParticipants, isCohost);
                DuplicateUserToastDisplay();
            }
            else
            {
                RemoveSelectedUsers(selectedUserNodeModel);
            }

            IsSelectedParticipant = SelectedUsers?.Count > 0;
            ClearUserText();
        }

        public void ClearUserText()
        {
            // Clearing both search texts runs their setters, which close the participant and
            // co-host result panels.
            UserNodeList = null;
            UserSearchText = string.Empty;
            UserNodeList = null;
            UserSearchTextForCoHost = string.Empty;
        }

        private bool CheckInviteUserEligibility(bool remove)
        {
            //Remove Search user text from search node and name text
            SelectedUserNodeModel.Name = SelectedUserNodeModel.Name.Contains(Resources.strInvite) ? SelectedUserNodeModel.Name.Replace("Invite", "").Trim() : SelectedUserNodeModel.Name;
            // Returns true for a duplicate. && binds tighter than ||, so the test reads: (not
            // removing, the pick has an Id, and a chip with that Id exists) or (the pick has no Id
            // and a chip has the same Name). Invite entries without an Id are matched by name.
            return !remove && SelectedUsers.Any(x => x.Id == SelectedUserNodeModel.Id) && SelectedUserNodeModel?.Id != null
                || SelectedUserNodeModel?.Id == null && SelectedUsers.Any(x => x.Name == SelectedUserNodeModel.Name);
        }

        private void AddSelectedUsers(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants, bool isCohost = false)
        {
            // Adding a pick also closes both result panels.
            PopulateInviteparticipants(selectedUserNodeModel, selectedParticipants, isCohost);
            IsGSPanelOpen = false;
            IsSearchpanelOpen = false;

        }

        private void UpdateSelectedUserDetails(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants, bool isCohost = false)
        {
            SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();
            // The profile's copyPasteMailLimit caps the list, and at or above it nothing is added.
            // On the co-host path DisplayInvalidOrMaxLimitMessage returns at once, so the pick is
            // dropped without a message.
            if (selectedParticipants?.Count >= GlobalInstance.UserProfile.copyPasteMailLimit)
            {
                DisplayInvalidOrMaxLimitMessage(false, isCohost);
            }
            else if (selectedUserNodeModel?.Id.Contains("g") == true)
            {
                MapGroupParticipantToSelectedUserDTO(selectedUserNodeModel, selectedParticipants);
            }
            else
            {
                UpdateUserSelected(selectedUserNodeModel, selectedParticipants);
            }
        }

        private void UpdateUserSelected(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants)
        {
            if (selectedUserNodeModel == null) return;

            // IsCheckCopyInviteUserEligibility returns true for a duplicate and records the name
            // for a later toast, so only new people are added.
            if (!IsCheckCopyInviteUserEligibility(selectedUserNodeModel?.Name, selectedUserNodeModel?.Id, selectedParticipants))
            {
                var participants = new SelectedParticipantDto()
                {
                    Id = selectedUserNodeModel.Id,
                    Name = selectedUserNodeModel.Name,
                    IsContact = true,
                    IsGroup = false,
                    IsVCRoom = false,
                    PhoneNo = selectedUserNodeModel.PhoneNo,
                    TenantId = selectedUserNodeModel.TenantId,
                    ProfilePicture = selectedUserNodeModel.ProfilePicture,
                    Email = selectedUserNodeModel.Email,
                    IsMobileUser = IsValidMobileUser(selectedUserNodeModel)
                };
                participants.UpdateProfilePicData(false);

                selectedParticipants?.Add(participants);
            }
        }

        private void PopulateInviteparticipants(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants, bool isCohost = false)
        {
            // The result is marked selected, and UpdateSelectedUser reads that flag on a later
            // pick. A UserId, when present, replaces Id, so chips carry user ids.
            selectedUserNodeModel.IsSelected = true;
            selectedUserNodeModel.Id = selectedUserNodeModel.UserId ?? selectedUserNodeModel.Id;
            // Contacts go through the limit, group and duplicate checks. Other picks become a
            // plain invite chip without an Id, named by the typed text and added to SelectedUsers;
            // it counts as a mobile user when the name is all digits.
            if (selectedUserNodeModel.IsContactInList)
            {
                UpdateSelectedUserDetails(selectedUserNodeModel, selectedParticipants, isCohost);
            }
            else
            {
                selectedUserNodeModel.Name = selectedUserNodeModel.Name.Replace(Resources.strInvite, string.Empty).Trim();
                SelectedParticipantDto participant = new SelectedParticipantDto()
                {
                    Name = selectedUserNodeModel.Name,
                    BgColor = "#F3F3F3",
                    BorderBrush = "#EDEDED",
                    IsMobileUser = selectedUserNodeModel.Name.Trim().All(char.IsDigit),
                    Email = selectedUserNodeModel.Email
                };
                participant.UpdateProfilePicData(false);
                SelectedUsers.Add(participant);
            }

            IsSelectedParticipant = SelectedUsers?.Count > 0;
        }

        /// <summary>
        /// True when the name is all digits, which marks a phone-number entry.
        /// </summary>
        private bool IsValidMobileUser(GlobalSearchDisplayDto selectedUserNodeModel) => selectedUserNodeModel.Name != null && selectedUserNodeModel.Name.Trim().All(char.IsDigit);

        private void RemoveSelectedUsers(GlobalSearchDisplayDto selectedUserNodeModel)
        {
            selectedUserNodeModel.IsSelected = false;
            // Chips without an Id are not found by this match.
            var participantToRemove = SelectedUsers.FirstOrDefault(x => x.Id == SelectedUserNodeModel?.Id);
            if (participantToRemove != null)
            {
                SelectedUsers.Remove(participantToRemove);
            }
        }

        private void TimerCallback(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Once a minute, if the chosen date has fallen behind today, for example because
                // the form stayed open past midnight, every date field moves to today. Assigning
                // MeetingFromDate also runs its setter chain, including SetDateTime.
                if (MeetingFromDate.Date < DateTime.Now.Date)
                {
                    MeetingFromDate = DateTime.Now.Date;
                    DisplayStartDate = DateTime.Now.Date;
                    DisplayEndDate = DateTime.Now.Date;
                    DisplayRepeatUntill = DateTime.Now.Date;
                    RecurringTillDate = CommonUtility.GetShortDate(DateTime.Now.Date);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(TimerCallback));
            }
        }

        private void CloseMeetingWindow(CloseScheduleMeetingMessage model = null)
        {
            SelectedUsers = null;
            SelectedUsersForCoHost = null;
            IsRestrictedmeeting = false;
            IsSelectedParticipant = false;
            IsInvalidparticipant = false;
            _isInvalidUserAdded = false;
            // Resetting RrecurringTypes to Daily also runs IsDaily's setter, which sets a
            // three-month end date. CloseOverlayViews is called last, after the lists and flags
            // are cleared.
            RrecurringTypes = RecurringTypes.Daily;
            CloseOverlayViews();
        }
        private void CalendarToggledClickedMethod()
        {
            IsCalendarToggleClicked = !IsCalendarToggleClicked;
        }
        private void RecurCalendarToggledClickedMethod()
        {
            IsRecurCalendarToggleClicked = !IsRecurCalendarToggleClicked;
        }

        /// <summary>
        /// SetDateTime() function set startTime/EndTime/MeetingFromDate
        /// </summary>
        public void SetDateTime()
        {
            try
            {
                // A date of today or later recomputes the start time; an earlier date shows the
                // past-date warning instead. Then CustomResetParams(true) lets a subclass react to
                // the date change; in this class it does nothing.
                if (MeetingFromDate.Date >= DateTime.Now.Date)
                {
                    GetDisplayStartDateTime();
                }
                else
                {
                    ShowPastDateDialog();
                }

                CustomResetParams(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(SetDateTime));

            }
        }

        private void ShowPastDateDialog()
        {
            DialogService.ShowOkDialog(Resources.PastDateWarning, Resources.DorriVoTitle);
            // The gap in whole days between the chosen date and today; a date two days back gives
            // -2.
            NumberOfDays = (int)(MeetingFromDate - DateTime.Now.Date).TotalDays;
            if (NumberOfDays > 10)
            {
                NumberOfDays = 10;
            }
        }

        public void GetDisplayStartDateTime()
        {
            // Keeps the chosen start when it is after the current minute, and otherwise takes now,
            // then rounds up to a quarter hour. At 10:07, with a start not later than now, the
            // time becomes 10:15.
            DisplayStartDateTime_3 = TimeRoundUp(DisplayStartDateTime_3.CompareTo(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0)) > 0 ? DisplayStartDateTime_3 : DateTime.Now.ToLocalTime());
            if (DisplayStartDateTime_3 == DateTime.Now.ToLocalTime())
            {
                DisplayStartDateTime_3.AddMinutes(15);
            }
        }
        public virtual void ViewMeeting(MeetingDetailDto meetingDetail)
        {
            // Fills the form from an existing meeting: identity and topic first, then times,
            // options, recurrence and chips. Subclasses can override either step.
            SetBasicViewMeetingDetails(meetingDetail);
            SetAdvanceOptionsViewMeetingDetails(meetingDetail);
        }

        protected virtual void SetBasicViewMeetingDetails(MeetingDetailDto meetingDetail)
        {
            // The raw participant list is also kept in GlobalInstance.SelectedParticipants, as an
            // empty list when the meeting has none.
            GlobalInstance.SelectedParticipants = GetSelectedParticipants(meetingDetail);
            Id = meetingDetail._id;
            // TopicText's setter strips emoji and runs HandleValidation.
            TopicText = meetingDetail.topic;
        }
        private List<Entities.Ui.Meetings.Participant> GetSelectedParticipants(MeetingDetailDto meetingDetail)
        {
            return meetingDetail.participants?.Count > 0 ? meetingDetail.participants.ToList() : new List<Entities.Ui.Meetings.Participant>();
        }

        protected virtual void SetAdvanceOptionsViewMeetingDetails(MeetingDetailDto meetingDetail)
        {
            ScheduleText = Resources.strSave;
            // MeetingFromDate is assigned before DisplayStartDateTime_3 because its setter runs
            // SetDateTime, which rounds DisplayStartDateTime_3; the exact server start assigned
            // afterwards then stands. When IsRepeatMeeting is off at this point, the setter also
            // clears the repeat settings.
            MeetingFromDate = meetingDetail.startTime.ToLocalTime().Date;
            // Duration in minutes: 10:00 to 11:30 gives 90.
            MeetingDuration = CalculateMeetingDuration(meetingDetail.startTime.ToLocalTime(), (meetingDetail.endTime).ToLocalTime());

            DisplayStartDateTime_3 = meetingDetail.startTime.ToLocalTime();
            SelectedDate = CommonUtility.GetShortDate(DisplayStartDateTime_3);
            TimeSpan time = (meetingDetail.endTime).ToLocalTime() - meetingDetail.startTime.ToLocalTime();

            // The span's hours and minutes pick the entries: 1 h 30 min selects the 1-hour and
            // 30-minute entries. Spans of a day or more lose the days, since TimeSpan.Hours runs
            // from 0 to 23.
            GetHoursList(time.Hours, time.Minutes);
            // The server stores whether participant audio is allowed, so mute is its inverse. The
            // exclusive pairs are assigned in sequence, so when both flags of a pair come back
            // true the later one wins: hard mute over mute, join-before-host over waiting room,
            // IsGuestUsers over colleague-only.
            MuteParticipantAudio = !meetingDetail.advancedOptions.participantAudio;
            HardMuteParticipantAudio = meetingDetail.advancedOptions.participantHardAudioMute;
            IsWaitingRoom = meetingDetail.advancedOptions.waitingRoom;
            IsJoinbeforeHost = meetingDetail.advancedOptions.joinBeforeHost;
            // IsRestrictedmeeting clears colleague-only and IsGuestUsers, which the next two lines
            // then set from the server.
            IsRestrictedmeeting = meetingDetail.advancedOptions.isRestrictedMeeting;
            IsColleagueOnly = meetingDetail.advancedOptions.colleagueOnly;
            IsGuestUsers = meetingDetail.advancedOptions.loggedInOnly;
            IsClassRoomMode = meetingDetail.advancedOptions.isClassroomMode;
            HostVideoON = meetingDetail.advancedOptions.hostVideo;
            HostVideoOFF = !HostVideoON;
            ParticipantVideoON = meetingDetail.advancedOptions.participantVideo;
            ParticipantVideoOFF = !ParticipantVideoON;
            Participants = meetingDetail.participants.ToList();
            ParticipantsForCoHost = meetingDetail.cohosts?.ToList();
            IsRepeatMeetingVisible = true;

            // A repeat pattern counts only when repeatOptions exists and its repeat is not
            // Constants.none. Turning repeat on first applies the daily defaults, and
            // UpdateRecurringMeeting then overwrites them with the stored pattern.
            IsRepeatMeeting = meetingDetail.repeatOptions != null && meetingDetail.repeatOptions?.repeat != Constants.none;
            if (IsRepeatMeeting)
            {
                UpdateRecurringMeeting(meetingDetail);
            }
            // Co-hosts are mapped before participants so the participant pass can skip anyone
            // already listed as a co-host. The participant pass shows no toast of its own;
            // DuplicateUserToastDisplay then reports the names recorded as duplicates.
            MapParticipantToSelectedUserForCoHostDTO(meetingDetail.cohosts);
            MapParticipantToSelectedUserDTO(meetingDetail.participants, false);
            DuplicateUserToastDisplay();
        }

        private void UpdateRecurringMeeting(MeetingDetailDto meetingDetail)
        {
            RecurringMeetingEditType = meetingDetail.recurringMeetingEditType;
            // Editing the whole series hides the repeat toggle; editing one occurrence shows it.
            if (meetingDetail.recurringMeetingEditType == DialogResult.EntireSeries)
            {
                IsRepeatMeetingVisible = false;
            }
            else if (meetingDetail.recurringMeetingEditType == DialogResult.JustThis)
            {
                IsRepeatMeetingVisible = true;
            }

            switch (meetingDetail.repeatOptions.repeat)
            {
                case "daily":
                    IsDaily = true;
                    RrecurringTypes = RecurringTypes.Daily;
                    break;
                // Weekly: IsWeekly's setup ticks the start day when none is ticked, then the
                // stored days overwrite every box. Setting RrecurringTypes afterwards sets
                // IsWeekly again, which PreviousSelected turns into a no-op.
                case "weekly":
                    UpdateDays(meetingDetail);
                    RrecurringTypes = RecurringTypes.Weekly;
                    break;
                case "monthly":
                    IsMonthly = true;
                    // OnDayCheck and RrecurringTypes (through IsMonthly) are set before OnDayMonthly
                    // because both reset the day to the start date's day. The server's dateInMonth
                    // must be applied afterwards to survive.
                    OnDayCheck = true;
                    RrecurringTypes = RecurringTypes.Monthly;
                    OnDayMonthly = meetingDetail.repeatOptions.dateInMonth.ToString();
                    break;
            }

            if (meetingDetail.repeatOptions?.endDate != null)
            {
                // The stored end is read as a date and time, converted to local time, cut to its
                // date and moved back one day; adding one tick keeps that date. An end at the
                // local midnight that starts the 11th shows as the 10th.
                DateTime endDate = Convert.ToDateTime(meetingDetail.repeatOptions.endDate).ToLocalTime().Date.AddDays(-1);
                RecurringTillDate = CommonUtility.GetShortDate(endDate.AddTicks(1));
            }
        }

        private void UpdateDays(MeetingDetailDto meetingDetail)
        {
            IsWeekly = true;
            if (meetingDetail.repeatOptions.daysOfWeek != null)
            {
                // Index 0 is Sunday through index 6 Saturday, the same order SetRepeatOptions
                // sends. Each assignment runs that day's setter, which refreshes the weekly
                // summary text.
                IsSun = meetingDetail.repeatOptions.daysOfWeek[0];
                IsMon = meetingDetail.repeatOptions.daysOfWeek[1];
                IsTue = meetingDetail.repeatOptions.daysOfWeek[2];
                IsWed = meetingDetail.repeatOptions.daysOfWeek[3];
                IsThu = meetingDetail.repeatOptions.daysOfWeek[4];
                IsFri = meetingDetail.repeatOptions.daysOfWeek[5];
                IsSat = meetingDetail.repeatOptions.daysOfWeek[6];
            }
        }
        private void MapParticipantToSelectedUserDTO(IList<Entities.Ui.Meetings.Participant> participants, bool showToast = true)
        {
            // Null or empty input leaves the list untouched.
            if (participants == null || !participants.Any()) return;

            SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();

            AddSelectedUsers(participants, SelectedUsers, false, showToast);

            RaisePropertyChanged(() => SelectedUsers);
        }

        private bool ValidateUserAdded(bool isCoHost, Entities.Ui.Meetings.Participant participant)
        {
            // Keeps a person from being both participant and co-host. Mapping co-hosts rejects
            // anyone already in SelectedUsers, and mapping participants rejects anyone in
            // SelectedUsersForCoHost; either name or id counts as a match.
            if (isCoHost && (SelectedUsers?.Any(x => x.Name == GetparticipantName(participant) || x.Id == GetparticipantId(participant)) ?? false))
            {
                return false;
            }

            if (!isCoHost && (SelectedUsersForCoHost?.Any(x => x.Name == GetparticipantName(participant) || x.Id == GetparticipantId(participant)) ?? false))
            {
                return false;
            }

            return true;
        }

        private void AddSelectedUsers(IList<Entities.Ui.Meetings.Participant> participants, ObservableCollection<SelectedParticipantDto> selectedParticipants, bool isCoHost = false, bool showToast = true)
        {
            int duplicatecount = 0;
            string duplicateParticipant = string.Empty;

            foreach (var participant in participants)
            {
                // At copyPasteMailLimit the limit message shows and the remaining people are
                // skipped.
                if (selectedParticipants?.Count >= GlobalInstance.UserProfile.copyPasteMailLimit)
                {
                    DisplayInvalidOrMaxLimitMessage(false, false);
                    return;
                }
                else if (!ValidateUserAdded(isCoHost, participant))
                {
                    // People found in the other list are counted, and the last one's name is kept
                    // for the summary toast.
                    duplicatecount++;
                    duplicateParticipant = GetparticipantName(participant);
                    ClearUserText();
                    continue;
                }
                else
                {
                    // The chip is removable unless it is the signed-in user. The host is not
                    // added, and a repeat within the same list is recorded in _isUserDuplicate
                    // instead of being added.
                    var selectedParticipant = new SelectedParticipantDto
                    {
                        Id = GetparticipantId(participant),
                        Name = GetparticipantName(participant),
                        IsContact = true,
                        IsGroup = false,
                        IsVCRoom = false,
                        PhoneNo = participant.phoneNo,
                        RemoveParticipants = IsValidRemoveparticipant(participant),
                        Email = participant.email
                    };
                    selectedParticipant.UpdateProfilePicData(false);

                    if (!IsCheckCopyInviteUserEligibility(selectedParticipant.Name, selectedParticipant.Id, selectedParticipants) && !participant.isHost)
                    {
                        selectedParticipants?.Add(selectedParticipant);
                    }
                }
            }

            // IsSelectedParticipant follows SelectedUsers, even when this call filled the co-host
            // list.
            IsSelectedParticipant = SelectedUsers?.Count > 0;

            //Multiple Parameter toast message
            if (duplicatecount > 0 & showToast)
            {
                MultipleToastAddUser(duplicatecount, isCoHost, duplicateParticipant);
            }
        }

        private void MultipleToastAddUser(int duplicatecount, bool isCoHost, string duplicateName)
        {
            // Three duplicates, the last one named X, give "X +2"; a single duplicate gives just
            // the name.
            var name = duplicatecount > 1 ? $"{duplicateName} +{duplicatecount - 1}" : duplicateName;
            // When co-hosts are mapped, the clash is with existing participants, so the
            // participant texts apply. When participants are mapped, the clash is with co-hosts,
            // and the co-host text is used for one or many.
            var toastSingle = isCoHost ? Resources.StrParticipantAlready : Resources.StrCoHostAlready;
            var toastMultiple = isCoHost ? Resources.StrParticipantMultiple : Resources.StrCoHostAlready;
            ToastNotificationViewModel.DisplayToastMessage(string.Format(duplicatecount > 1 ? toastMultiple : toastSingle, name));
        }

        private void MapParticipantToSelectedUserForCoHostDTO(IList<Entities.Ui.Meetings.Participant> participantsForCoHost)
        {
            if (participantsForCoHost == null || !participantsForCoHost.Any()) return;

            SelectedUsersForCoHost = SelectedUsersForCoHost ?? new ObservableCollection<SelectedParticipantDto>();

            AddSelectedUsers(participantsForCoHost, SelectedUsersForCoHost, true);

            RaisePropertyChanged(() => SelectedUsersForCoHost);
        }

        /// <summary>
        /// The signed-in user's own chip is not removable.
        /// </summary>
        private bool IsValidRemoveparticipant(Entities.Ui.Meetings.Participant participant) => participant.userId != GlobalInstance.UserProfile?._id;

        /// <summary>
        /// The display name falls back from FullName to email to phone number.
        /// </summary>
        private string GetparticipantName(Entities.Ui.Meetings.Participant participant) => participant.FullName ?? participant.email ?? participant.phoneNo;

        private bool IsCheckCopyInviteUserEligibility(string name, string id = null, ObservableCollection<SelectedParticipantDto> selectedParticipants = null)
        {
            // Returns true for a duplicate and records the name in _isUserDuplicate. With an id,
            // duplicates are matched by id only, and with no list nothing counts as a duplicate;
            // without an id, they are matched by name.
            var duplicateMobileUser = (!string.IsNullOrEmpty(id) && selectedParticipants != null && selectedParticipants.Any(x => x.Id == id)) ||
                (string.IsNullOrEmpty(id) && selectedParticipants?.Any(x => x.Name == name) == true);

            if (duplicateMobileUser)
            {
                _isUserDuplicate.Add(name);
            }

            return duplicateMobileUser;
        }

        private int CalculateMeetingDuration(DateTime startTime, DateTime endTime)
        {
            // Total minutes, rounded by Convert.ToInt32 to the nearest whole number, with halves
            // going to the even one.
            return Convert.ToInt32((endTime - startTime).TotalMinutes);
        }

        protected virtual async void AddOrUpdateMeetingMethod(bool iswebinar)
        {
            try
            {
                // This is async void because a command runs it, so every exception is caught here.
                // The checks run in order: connectivity, then the start date and any webinar
                // checks, then FormValidation, which also writes the UTC start and end strings.
                if (IsConnectedToInternet(true) && ValidateMeeting(iswebinar) && FormValidation(iswebinar))
                {
                    // While an invalid chip remains, scheduling stops here with no new dialog
                    // until the chip is removed.
                    if (_isInvalidUserAdded) return;

                    RaisePropertyChanged(()=>SelectedUsers);
                    RaisePropertyChanged(()=>SelectedUsersForCoHost);

                    // An empty topic takes the default before CheckFormValidation validates again,
                    // so the second check and the model both see a topic.
                    if (CustomValidation.IsEmpty(TopicText))
                    {
                        TopicText = DefaultTopicText;
                    }
                    await CheckFormValidation(iswebinar);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(AddOrUpdateMeetingMethod), ex, null, nameof(AddOrUpdateMeetingMethod));
            }
            finally
            {
                // InProgress and the loader are cleared on every exit, failures included.
                InProgress = false;
                LoaderVisibility = false;
            }
        }

        private async Task CheckFormValidation(bool iswebinar)
        {
            // FormValidation runs a second time and rebuilds the form data from the current
            // fields, so its outcome and the start and end strings reflect the topic filled in
            // just before.
            if (FormValidation(iswebinar))
            {
                LoaderVisibility = true;
                InProgress = true;
                await CreateOrUpdate();
            }
        }

        private bool ValidateMeeting(bool iswebinar)
        {
            // Only the date part is compared, so an earlier time today passes this check.
            if (MeetingFromDate.Date < DateTime.Now.Date)
            {
                DialogService.ShowOkDialog(Resources.PastDateWarning, Resources.DorriVoTitle);
                return false;
            }

            if (iswebinar && !ValidateWebinar())
            {
                return false;
            }
            return true;
        }

        private async Task CreateOrUpdate()
        {
            // GetScheduleMeetingModel is virtual, so a subclass can supply a derived model, such
            // as the ScheduleWebinarModel that TakeActionOnMeetingOptionsPopup and
            // DeserializeAndCheckResponse test for.
            ScheduleMeetingModel model = GetScheduleMeetingModel();
            BindFormDataToObject(model);
            // A non-blank _id, copied from Id by BindFormDataToObject, means an edit.
            if (!string.IsNullOrWhiteSpace(model._id))
            {
                await Update(model);
            }
            else
            {
                await Create(model);
            }

            // The meeting lists are refreshed after either path. ScheduledMeetingId is set after
            // the refresh because MeetingMessageRefresh clears it.
            RefreshMeetingList();
            RrecurringTypes = RecurringTypes.Daily;
            if (!string.IsNullOrWhiteSpace(model._id))
            {
                GlobalInstance.ScheduledMeetingId = model._id;
            }
        }

        // Create Webinar Method
        protected virtual bool ValidateWebinar()
        {
            // Hook for webinar checks; always true in this class.
            return true;
        }

        #region protected methods

        protected virtual ScheduleMeetingModel GetScheduleMeetingModel()
        {
            return new ScheduleMeetingModel();
        }

        protected async Task Update(ScheduleMeetingModel meetingDetail)
        {
            // On success the overlay closes and a toast model is sent through the messenger. A
            // null response from the schedule model ends without a toast. Exceptions are logged
            // and tracked, and IsRestrictedmeeting is turned off.
            try
            {
                LoaderVisibility = true;
                if (!IsConnectedToInternet(true))
                {
                    return;
                }

                // Marks when the request started; it is passed through to the schedule model call.
                var hitStartTime = DateTime.Now;

                var postCreateOrUpdateResult = await PostCreateOrUpdate(meetingDetail, hitStartTime);
                if (!postCreateOrUpdateResult) return;

                GlobalInstance.CloseOverlayView();
                MessengerInstance.Send(new ToastDisplayModel
                {
                    Name = string.Empty,
                    Mesage = Resources.StrMeetingScheduledUpdateMsg
                });
                return;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_EditMeeting, ex, null, nameof(Update));
                CommonUtility.TrackError(ex);
                IsRestrictedmeeting = false;
            }
            finally
            {
                LoaderVisibility = false;
            }

        }

        private void RefreshMeetingList()
        {
            // Clears cached selections and meeting details, then signals the meeting views through
            // MeetingMessageRefresh.
            BaseGlobalVariables.ResetSelections();
            GlobalInstance.SelectedParticipants = new List<Entities.Ui.Meetings.Participant>();
            GlobalInstance.CalendarDashBoardMeetingDetails = null;
            GlobalInstance.UpcomingMeetingDetails = null;
            MeetingMessageRefresh();
        }

        private async Task<bool> PostCreateOrUpdate(ScheduleMeetingModel meetingDetail, DateTime hitStartTime)
        {
            bool updateScheduleMeeting = await UpdateScheduleMeeting(meetingDetail, hitStartTime);

            if (!updateScheduleMeeting) return false;
            return true;
        }

        private async Task<bool> UpdateScheduleMeeting(ScheduleMeetingModel meetingDetail, DateTime hitStartTime)
        {
            // A null response means failure. Otherwise the response text is parsed as an edit to
            // rebuild MailBody and the mail content.
            var updateMeeting = await ScheduleModel.UpdateScheduleMeeting(meetingDetail, hitStartTime);
            if (updateMeeting == null) return false;
            await PostCreateOrUpdateForOthers(updateMeeting, false);
            return true;
        }

        protected async Task<bool> Create(ScheduleMeetingModel meetingDetail, bool meetingOptionsPopup = true)
        {
            // Returns true once the server has returned meeting details. Then either the calendar
            // options open with MailBody or, for a webinar with its portal enabled, the overlay
            // just closes.
            try
            {
                LoaderVisibility = true;
                if (!IsConnectedToInternet(true))
                {
                    return false;
                }

                var hitStartTime = DateTime.Now;

                var createMeetingScheduledByClientApps = await CreateMeetingScheduledByClientApps(meetingDetail, hitStartTime);
                if (!createMeetingScheduledByClientApps)
                {
                    return false;
                }
                TakeActionOnMeetingOptionsPopup(meetingDetail, meetingOptionsPopup);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, GAConstants.GA_CreateScheduleMeeting, ex, null, nameof(Create));
                CommonUtility.TrackError(ex);
                IsRestrictedmeeting = false;
                return false;
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        private void TakeActionOnMeetingOptionsPopup(ScheduleMeetingModel meetingDetail, bool meetingOptionsPopup)
        {
            var mettingObj = meetingDetail as ScheduleWebinarModel;
            // A ScheduleWebinarModel with an enabled portal suppresses the popup even when the
            // caller asked for it.
            if (mettingObj?.webinar != null && mettingObj.webinar.webinarPortal.enabled)
            {
                meetingOptionsPopup = false;
            }

            if (meetingOptionsPopup)
            {
                OpenCalenderOptions(MailContent);
            }
            else
            {
                GlobalInstance.CloseOverlayView();
            }
        }

        private async Task<bool> CreateMeetingScheduledByClientApps(ScheduleMeetingModel meetingDetail, DateTime hitStartTime)
        {
            var createScheduleMeeting = await CreateScheduleMeeting(meetingDetail, hitStartTime);
            if (!createScheduleMeeting) return false;
            return true;
        }

        private async Task<bool> CreateScheduleMeeting(ScheduleMeetingModel meetingDetail, DateTime hitStartTime)
        {
            var createScheduleMeeting = await ScheduleModel.CreateScheduleMeeting(meetingDetail, hitStartTime);
            // Fails on a null response or when the parsed response has no meetingDetails.
            if (createScheduleMeeting == null || !await DeserializeAndCheckResponse(createScheduleMeeting, meetingDetail)) return false;
            return true;
        }

        private async Task<bool> DeserializeAndCheckResponse(string meetingDetails, ScheduleMeetingModel meetingDetail)
        {
            // The response is parsed here only to check for meetingDetails;
            // ParseCreateMeetingResponse parses it again for the mail data. When details are
            // missing, the server's errors text is the dialog message.
            var response = JsonConvert.DeserializeObject<CreateResponseScheduleDto>(meetingDetails);
            if (response?.meetingDetails == null)
            {
                await DialogService.ShowOkDialog(response?.errors, Resources.GeneralErrorMessage);
                return false;
            }
            // Mail content is built first, then webinar registration fields are sent for webinars.
            await PostCreateOrUpdateForOthers(meetingDetails, true);

            var scheduleWebinar = meetingDetail as ScheduleWebinarModel;
            await RequiredWebinarRegistrationFieldsmelrito(scheduleWebinar, response);

            return true;
        }

        private async Task RequiredWebinarRegistrationFieldsmelrito(ScheduleWebinarModel scheduleWebinar, CreateResponseScheduleDto response)
        {
            // Only an enabled webinar gets the default registration form: first name, last name
            // and email required and phone optional, in orders 0 to 3, sent against the new
            // meeting's _id.
            if (scheduleWebinar?.webinar != null && scheduleWebinar.webinar.enabled)
            {
                List<Field> fields = new List<Field>
                {
                   new Field { name = "First Name", order=0, required=true, custom=false, key="firstName"},
                   new Field { name = "Last Name", order= 1, required= true, custom=false , key="lastName"},
                   new Field {name = "Email ID", order= 2, required= true, custom= false , key= "emailId"},
                   new Field {name = "Phone No.", order= 3, required= false, custom= false , key="phoneNo"}
                };

                var webinarRegistrationFieldsmelrito = new WebinarRegistrationFieldsmelrito { fields = fields };
                await ScheduleModel.WebinarRegistrationFieldsmelrito(webinarRegistrationFieldsmelrito,
                    response.meetingDetails._id, GAConstants.GA_WebinarRegField, GAConstants.GA_WebinarSendRegFields);
            }
        }

        protected virtual void MeetingMessageRefresh()
        {
            // Clears the selected meeting and the scheduled id, then broadcasts a MeetingMessage
            // for "meetings" on the default messenger.
            GlobalInstance.SelectedMeeting = null;
            GlobalInstance.ScheduledMeetingId = null;
            Messenger.Default.Send(new MeetingMessage("meetings", false, false, true));
        }

        private async Task PostCreateOrUpdateForOthers(string meetingResponse, bool create)
        {
            // Parsing passes the new MailBody to ScheduleModel.SetMailContent, and
            // ScheduleModel.MailContent is copied to MailContent and GlobalInstance.MailContent
            // after that.
            await GetParseCreateMeetingResponse(meetingResponse, create);
            MailContent = ScheduleModel.MailContent;
            GlobalInstance.MailContent = ScheduleModel.MailContent;
        }

        private async Task<string> GetParseCreateMeetingResponse(string meetingResponse, bool create)
        {
            return create ? await ParseCreateMeetingResponse(meetingResponse) : ParseEditMeetingResponse(meetingResponse);
        }

        protected virtual Task<string> ParseCreateMeetingResponse(string response)
        {
            // Virtual so a subclass can parse its own response. Returns the meeting URL, or null
            // when the response has no meetingDetails.
            var model = JsonConvert.DeserializeObject<CreateResponseScheduleDto>(response);
            var meetingDetails = model.meetingDetails;

            if (meetingDetails == null) { return Task.FromResult((string)null); }

            string url = meetingDetails.meetingUrl;
            // scheduledDuration is in milliseconds: 5,400,000 gives 90 in the strMins text.
            string callDuration = string.Format(Resources.strMins, TimeSpan.FromMilliseconds(meetingDetails.scheduledDuration).TotalMinutes);

            MailBody = new MailBody()
            {
                Url = meetingDetails.meetingUrl,
                Extension = meetingDetails.dorrivoId ?? string.Empty,
                Pin = meetingDetails.pin,
                GatewayIp = meetingDetails.gatewayIp ?? string.Empty,
                Topic = meetingDetails.topic,
                StartTime = CommonUtility.GetCopyInvitationTime(meetingDetails.startTime),
                MeetingId = meetingDetails.dorrivoId,
                EndTime = CommonUtility.GetCopyInvitationTime(meetingDetails.endTime),
                AddToJmtUrl = meetingDetails.addToJmtUrl,
                ParticipantNames = ServiceUtility.GetParticipantList(meetingDetails.participants),
                LegacyConnectDetail = meetingDetails.legacyConnect,
                IsRestrictedMeeting = IsRestrictedmeeting,
                CallDuration = callDuration,
                IsWebinar = meetingDetails?.Webinar?.enabled ?? false,
                DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(meetingDetails.dorrivoId, meetingDetails.pin),
                Id = meetingDetails._id,
                Date=meetingDetails.startTime
            };

            ScheduleModel.SetMailContent(MailBody);
            GlobalInstance.MeetingDetails = meetingDetails;
            return Task.FromResult(url);
        }

        protected virtual string ParseEditMeetingResponse(string response)
        {
            // Builds the mail data from an update response. Unlike the create path, it sets no
            // webinar flag, legacy connect data, id or date, and GlobalInstance.MeetingDetails
            // keeps only start, end, topic, URL and participants. A JSON null response returns an
            // empty string.
            var model = JsonConvert.DeserializeObject<UpdateMeetingDetailDto>(response);
            if (model == null) { return string.Empty; }

            MailBody = new MailBody()
            {
                Url = model.meetingUrl,
                Extension = model.dorrivoId ?? string.Empty,
                Pin = model.pin,
                GatewayIp = model.gatewayIp ?? string.Empty,
                Topic = model.topic,
                StartTime = CommonUtility.GetCopyInvitationTime(model.startTime),
                MeetingId = model.dorrivoId,
                EndTime = CommonUtility.GetCopyInvitationTime(model.endTime),
                AddToJmtUrl = model.addToJmtUrl,
                ParticipantNames = ServiceUtility.GetParticipantList(model.participants),
                IsRestrictedMeeting = IsRestrictedmeeting,
                CallDuration = GetMeetingCallDuration(model),
                DownloadIcsUrl = CommonUtility.GetDownloadIcsUrl(model?.dorrivoId, model?.pin)
            };

            ScheduleModel.SetMailContent(MailBody);
            GlobalInstance.MeetingDetails = new MeetingDetailDto()
            {
                startTime = model.startTime,
                endTime = model.endTime,
                topic = model.topic,
                meetingUrl = model.meetingUrl
            };
            GlobalInstance.MeetingDetails.participants = model.participants;
            return model.meetingUrl;
        }

        private string GetMeetingCallDuration(UpdateMeetingDetailDto meetingDetails)
        {
            return string.Format(Resources.strMins, TimeSpan.FromMilliseconds(meetingDetails.scheduledDuration).TotalMinutes);
        }

        private void OpenCalenderOptions(string content)
        {
            GlobalInstance.MailContent = content;
            // The MailBody object itself is the message sent on the default messenger.
            Messenger.Default.Send(MailBody);
        }

        #endregion protected methods

        protected virtual void BindFormDataToObject(ScheduleMeetingModel meetingDetail)
        {
            try
            {//Used to validate and populate meeting fields
                // Virtual so a subclass can add fields. This version copies Id only when editing,
                // then PopulateAdvanceOptions fills options, times, topic, participants and repeat
                // settings.
                if (!string.IsNullOrWhiteSpace(Id))
                {
                    meetingDetail._id = Id;
                }

                PopulateAdvanceOptions(meetingDetail);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(BindFormDataToObject), ex, null, nameof(BindFormDataToObject));
            }
        }

        /// <summary>
        /// PopulatedAdvanceOptions is used to populate details based on the form values.
        /// </summary>
        /// <param name="meetingDetail"></param>
        protected void PopulateAdvanceOptions(ScheduleMeetingModel meetingDetail)
        {
            try
            {
                SetPopulateParticipants(meetingDetail);
                SetPopulateParticipantsForCoHost(meetingDetail);

                // Mute is sent inverted as participantAudio, IsGuestUsers is sent as loggedInOnly,
                // and video uses the ON flags only.
                var advancedOptions = (new DorriVo.Entities.AdvancedOptions
                {
                    hostVideo = HostVideoON,
                    participantAudio = !MuteParticipantAudio,
                    participantHardAudioMute = HardMuteParticipantAudio,
                    participantVideo = ParticipantVideoON,
                    waitingRoom = IsWaitingRoom,
                    joinBeforeHost = IsJoinbeforeHost,
                    colleagueOnly = IsColleagueOnly,
                    loggedInOnly = IsGuestUsers,
                    isRestrictedMeeting = IsRestrictedmeeting,
                    isClassroomMode = IsClassRoomMode
                });

                meetingDetail.advancedOptions = advancedOptions;
                meetingDetail.recur = false;

                meetingDetail.topic = TopicText;
                // FormValidation formats these strings with a custom pattern whose ':' is the
                // culture's time separator; replacing '.' turns the output of a culture that uses
                // dots back into the colon form.
                meetingDetail.startTime = StartDateTime.Replace(".", ":");
                meetingDetail.endTime = EndDateTime.Replace(".", ":");
                meetingDetail.isDynamicRoom = true;
                meetingDetail.isPinEnabled = true;
                // Repeat defaults to Constants.none and is replaced only when IsRepeatMeeting is
                // on.
                meetingDetail.repeatOptions = new RepeatOptions { repeat = Constants.none };

                IsValidateRepeatMeeting(meetingDetail);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(BindFormDataToObject), ex, null, nameof(PopulateAdvanceOptions));
            }
        }

        private void SetPopulateParticipants(ScheduleMeetingModel meetingDetail)
        {
            // Participants are sent only when SelectedUsers exists and holds no error entry; a
            // null list gives null here and skips the block, while an empty list still sends the
            // owner. The owner's id comes first, then chip ids, then the names of chips without an
            // id. Two contacts and one invite give owner, id, id, name.
            if (SelectedUsers?.Any(x => x.IsErrorParticipant) == false)
            {
                meetingDetail.participants = meetingDetail.participants ?? new List<string>();
                meetingDetail.participants.Add(GlobalInstance.UserProfile?._id);
                meetingDetail.participants.AddRange(SelectedUsers.ToList()
                    .FindAll(x => x.Id != null).Select(x => x.Id).ToList());
                meetingDetail.participants.AddRange(SelectedUsers.ToList()
                    .FindAll(x => x.Id == null).Select(x => x.Name).ToList());
            }
        }

        private void SetPopulateParticipantsForCoHost(ScheduleMeetingModel meetingDetail)
        {
            // Co-hosts with an id are sent twice, in cohosts and again in participants; those
            // without an id are left out.
            if (SelectedUsersForCoHost?.Any(x => x.IsErrorParticipant) == false)
            {
                meetingDetail.cohosts = meetingDetail.cohosts ?? new List<string>();

                meetingDetail.cohosts.AddRange(SelectedUsersForCoHost.ToList()
                    .FindAll(x => x.Id != null).Select(x => x.Id).ToList());

                meetingDetail.participants = meetingDetail.participants ?? new List<string>();

                meetingDetail.participants.AddRange(SelectedUsersForCoHost.ToList()
                    .FindAll(x => x.Id != null).Select(x => x.Id).ToList());
            }
        }

        private void IsValidateRepeatMeeting(ScheduleMeetingModel meetingDetail)
        {
            if (IsRepeatMeeting)
            {
                SetRepeatOptions(meetingDetail, RrecurringTypes);
                // A failed parse leaves endDate at DateTime.MinValue. The end goes out as the last
                // moment of the chosen local day, converted to UTC and cut to whole seconds by the
                // format: with a +05:30 offset, 23:59:59 local becomes 18:29:59 on that day.
                DateTime.TryParseExact(RecurringTillDate, CommonUtility.GetShortDateFormat(), null, DateTimeStyles.None, out DateTime endDate);
                meetingDetail.repeatOptions.endDate = endDate.Date.AddDays(1).AddTicks(-1).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
                meetingDetail.repeatOptions.timeZone = CommonUtility.GetLocalZoneCode();
            }
        }

        private void SetRepeatOptions(ScheduleMeetingModel meetingDetail, RecurringTypes recurringTypes)
        {
            switch (recurringTypes)
            {
                // Daily sends all seven days. Every pattern sends weeksInMonth as five false
                // entries.
                case RecurringTypes.Daily:
                    meetingDetail.repeatOptions.repeat = "daily";
                    meetingDetail.repeatOptions.daysOfWeek = new List<bool> { true, true, true, true, true, true, true };
                    meetingDetail.repeatOptions.weeksInMonth = new List<bool> { false, false, false, false, false };
                    break;
                case RecurringTypes.Weekly:
                    meetingDetail.repeatOptions.repeat = "weekly";
                    // Sunday-first order, matching the indexes UpdateDays reads back.
                    meetingDetail.repeatOptions.daysOfWeek = new List<bool> { IsSun, IsMon, IsTue, IsWed, IsThu, IsFri, IsSat };
                    meetingDetail.repeatOptions.weeksInMonth = new List<bool> { false, false, false, false, false };
                    break;
                case RecurringTypes.Monthly:
                    meetingDetail.repeatOptions.repeat = "monthly";
                    meetingDetail.repeatOptions.weeksInMonth = new List<bool> { false, false, false, false, false };
                    meetingDetail.repeatOptions.daysOfWeek = new List<bool> { false, false, false, false, false, false, false };
                    IsValidateOnDayCheck(meetingDetail);
                    break;
                default:
                    break;
            }
        }

        private void IsValidateOnDayCheck(ScheduleMeetingModel meetingDetail)
        {
            if (OnDayCheck)
            {
                // An empty day text sends 0.
                meetingDetail.repeatOptions.dateInMonth =
                    string.IsNullOrEmpty(OnDayMonthly) ? 0 : Convert.ToInt32(OnDayMonthly);
            }
        }

        protected bool FormValidation(bool iswebinar = false)
        {
            // Builds MeetingFormData from the fields, moves its start to the first real occurrence
            // for weekly or monthly repeats and lets ScheduleModel.FormValidation judge it. A
            // RecurringTillDate that doesn't parse gives DateTime.MinValue here.
            DateTime.TryParseExact(RecurringTillDate, CommonUtility.GetShortDateFormat(), null, DateTimeStyles.None, out DateTime recurring);

            MeetingFormData meetingFormData = new MeetingFormData
            {
                TopicText = TopicText,
                DefaultTopicText = DefaultTopicText,
                SelectedUsers = SelectedUsers?.ToList(),
                StartDate = MeetingFromDate,
                StartDateTime = DisplayStartDateTime_3,
                SelectedStartDateTime = MeetingFromDate,
                SelectedHour = SelectedHour,
                SelectedMinutes = SelectedMinutes,
                IsRecuring = _isRepeatMeeting,
                RecurringEnd = recurring,
                IsMonthly = IsMonthly,
                IsWeekly = IsWeekly,
                OnDayCheck = OnDayCheck,
                OnDayMonthly = OnDayMonthly,
                SelectedUsersForCoHost = SelectedUsersForCoHost?.ToList(),
                SelectedDate = SelectedDate
            };

            AddWeekDays();

            meetingFormData.weekDays = WeekDays.Select(s => s).ToArray();

            if (IsRestrictedmeeting) meetingFormData.IsRestrictedMeeting = true;

            StartDateBasedOnDate(meetingFormData);

            var result = ScheduleModel.FormValidation(meetingFormData);

            // Written from the form data after validation, on success or failure. Two UTC forms
            // are kept: the dashed one used for the request model, and a compact one ending in a
            // literal Z for the ISO properties.
            StartDateTime = meetingFormData.StartDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
            StartISODateTime = meetingFormData.StartDate.ToUniversalTime().ToString("yyyyMMddTHHmmssZ");
            EndDateTime = meetingFormData.EndDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss");
            EndISODateTime = meetingFormData.EndDate.ToUniversalTime().ToString("yyyyMMddTHHmmssZ");

            // The message is looked up even on success, where it is not shown.
            var validationResult = GetValidationError(result.ErrorMessage, iswebinar);

            if (!result.Successful)
            {
                DialogService.ShowOkDialog(validationResult, Resources.AlertMessage);
            }

            return result.Successful;
        }

        private void AddWeekDays()
        {
            WeekDays = new List<DayOfWeek>();
            if (IsSun)
                WeekDays.Add(DayOfWeek.Sunday);

            if (IsMon)
                WeekDays.Add(DayOfWeek.Monday);

            if (IsTue)
                WeekDays.Add(DayOfWeek.Tuesday);

            if (IsWed)
                WeekDays.Add(DayOfWeek.Wednesday);

            if (IsThu)
                WeekDays.Add(DayOfWeek.Thursday);

            if (IsFri)
                WeekDays.Add(DayOfWeek.Friday);

            if (IsSat)
                WeekDays.Add(DayOfWeek.Saturday);
        }

        private void StartDateBasedOnDate(MeetingFormData meetingFormData)
        {
            // At most one adjustment applies. Monthly with a valid day takes priority; otherwise
            // weekly moves the start when its weekday isn't ticked.
            if (IsValidStateOnDayMonthly())
            {
                var lastDaysInMonth = DateTime.DaysInMonth(MeetingFromDate.Year, MeetingFromDate.Month);
                TimeSpan startTime = meetingFormData.StartDate.TimeOfDay;

                // The order matters. First, a start day past the chosen day moves to that day of
                // the next month (or its last day, if shorter). Next, a chosen day beyond the
                // month length clamps to the month's last day. The last step only acts when both
                // of its conditions still hold. For example, day 10 chosen with a start on the
                // 20th gives the 10th of next month; day 31 chosen in a 30-day month gives the 30th.
                SetSartDateOnDayMonthly(meetingFormData, startTime);
                SetSetSartDateLastDaysInMonth(meetingFormData, startTime, lastDaysInMonth);
                SetSartDateOnYear(meetingFormData, startTime, lastDaysInMonth);
            }
            else if (IsValidStateWeekDays(meetingFormData))
            {
                GetweekDaysDayOfWeek(meetingFormData);
            }
        }

        private bool IsValidStateWeekDays(MeetingFormData meetingFormData)
        {
            // True only for weekly with at least one ticked day, none of them the start's weekday;
            // a start already on a ticked day is kept.
            return IsWeekly && meetingFormData.weekDays.Any() && !meetingFormData.weekDays.Contains(meetingFormData.StartDate.DayOfWeek);
        }

        private bool IsValidStateOnDayMonthly()
        {
            // Requires the monthly day text to hold a number from 1 to 31.
            return IsMonthly && !string.IsNullOrEmpty(OnDayMonthly) && Convert.ToInt16(OnDayMonthly) > 0 && !(Convert.ToInt16(OnDayMonthly) > 31);
        }

        private void GetweekDaysDayOfWeek(MeetingFormData meetingFormData)
        {
            int firstDayOfWeek;
            // Finds the next ticked day after the start's weekday or, when none is later in the
            // week, the earliest ticked day of next week. Start Wednesday (3), ticked Monday and
            // Friday: Friday (5), (5-3+7)%7 = 2 days on. Only Monday ticked: (1-3+7)%7 = 5 days
            // on. The time of day is kept.
            if (meetingFormData.weekDays.Any(x => (int)x > (int)meetingFormData.StartDate.DayOfWeek))
            {
                firstDayOfWeek = (int)meetingFormData.weekDays.FirstOrDefault(x => (int)x >= (int)meetingFormData.StartDate.DayOfWeek);
            }
            else
            {
                firstDayOfWeek = (int)meetingFormData.weekDays.FirstOrDefault(x => (int)x <= (int)meetingFormData.StartDate.DayOfWeek);
            }
            var daysToAdd = ((firstDayOfWeek - (int)meetingFormData.StartDate.DayOfWeek) + 7) % 7;
            meetingFormData.StartDate = meetingFormData.StartDate.AddDays(daysToAdd);
        }

        private void SetSartDateOnYear(MeetingFormData meetingFormData, TimeSpan startTime, int lastDaysInMonth)
        {
            if (meetingFormData.StartDate.Day > Convert.ToInt32(OnDayMonthly) && Convert.ToInt32(OnDayMonthly) > lastDaysInMonth)
            {
                meetingFormData.StartDate = new DateTime(meetingFormData.StartDate.Year, meetingFormData.StartDate.Month, Convert.ToInt32(OnDayMonthly)) + startTime;
            }
        }

        private void SetSetSartDateLastDaysInMonth(MeetingFormData meetingFormData, TimeSpan startTime, int lastDaysInMonth)
        {
            if (Convert.ToInt32(OnDayMonthly) > lastDaysInMonth)
            {
                meetingFormData.StartDate = new DateTime(meetingFormData.StartDate.Year, meetingFormData.StartDate.Month, lastDaysInMonth) + startTime;
            }
        }

        private void SetSartDateOnDayMonthly(MeetingFormData meetingFormData, TimeSpan startTime)
        {
            // Example: a start on the 25th with OnDayMonthly "5" becomes the 5th of the next
            // month, at the same time of day. A chosen day beyond the next month's length clamps
            // to its last day (a start on 31 January with day 30 becomes 28 or 29 February).
            if (meetingFormData.StartDate.Day > Convert.ToInt32(OnDayMonthly))
            {
                meetingFormData.StartDate = meetingFormData.StartDate.AddMonths(1);
                meetingFormData.StartDate = new DateTime(meetingFormData.StartDate.Year, meetingFormData.StartDate.Month, Math.Min(Convert.ToInt32(OnDayMonthly), DateTime.DaysInMonth(meetingFormData.StartDate.Year, meetingFormData.StartDate.Month))) + startTime;
            }
        }

        /// <summary>
        ///  Initialise the Error validation messages
        /// </summary>
        private void InitializeDayOfWeekActions()
        {
            // Dictionary.Add throws on a repeated key, so this must run once per instance; the
            // constructor is its only caller. The start date message embeds the current short date
            // format.
            _validationErrors.Add(CommonValidationErrors.InvalidDuration, Resources.InvalidDuration);
            _validationErrors.Add(CommonValidationErrors.MaxInterval, Resources.MaxInterval);
            _validationErrors.Add(CommonValidationErrors.LeastInterval, Resources.LeastInterval);
            _validationErrors.Add(CommonValidationErrors.EmptyOnDay, Resources.EmptyOnDay);
            _validationErrors.Add(CommonValidationErrors.InvalidParticipants, Resources.InvalidParticipant);
            _validationErrors.Add(CommonValidationErrors.RecurringEndDate, Resources.RecurringEndDate);
            _validationErrors.Add(CommonValidationErrors.InvalidMeetingTopic, Resources.InvalidMeetingTopic);
            _validationErrors.Add(CommonValidationErrors.RestrictedMeeting, Resources.RestrictedMeeting);
            _validationErrors.Add(CommonValidationErrors.NoMeetingForRecurring, Resources.NoMeetingForRecurring);
            _validationErrors.Add(CommonValidationErrors.NoWeekDaySelected, Resources.NoWeekDaySelected);
            _validationErrors.Add(CommonValidationErrors.NoOnDaySelected, Resources.NoOnDaySelected);
            _validationErrors.Add(CommonValidationErrors.InvalidStartDate, string.Format(Resources.InvalidStartDate, CommonUtility.GetShortDateFormat()));
        }

        protected string GetValidationError(CommonValidationErrors validationError, bool iswebinar)
        {
            string result = string.Empty;

            // Codes found in the dictionary map straight to text, Schedule1MinuteFromNow has a
            // webinar variant, and any other code gives an empty string.
            if (_validationErrors.ContainsKey(validationError))
                return _validationErrors[validationError];

            if (validationError == CommonValidationErrors.Schedule1MinuteFromNow)
                result = GetErrorMinuteFromNow(iswebinar);

            return result;
        }

        private string GetErrorMinuteFromNow(bool iswebinar)
        {
            if (!iswebinar)
                return Resources.Schedule1MinuteFromNow;
            else
                return Resources.SchedulEvent1MinuteFromNow;
        }

        /// <summary>
        /// Get the picklist value for Hours and Minutes to Display in start and end of meeting
        /// </summary>
        /// <param name="hours"></param>
        /// <param name="minutes"></param>
        private void GetHoursList(int hours, int minutes)
        {
            // Hours must be set first. Setting SelectedHour replaces MinutesList, and for the
            // 23-hour entry also selects 30 minutes, so the minute search then runs over the list
            // that fits the hour.
            SetHoursSelectedItem(hours);
            SetMinutesSelectedItem(minutes);
        }

        /// <summary>
        /// Set the minutes picklist to the selected value
        /// </summary>
        /// <param name="minutes"></param>
        private void SetMinutesSelectedItem(int minutes)
        {
            foreach (string min in MinutesList)
            {
                // The first run of digits in each entry is taken as its value, such as 30 for the
                // 30-minute text. A value with no entry, such as 20, leaves SelectedMinutes
                // unchanged.
                int v = Convert.ToInt32(Regex.Match(min, @"\d+").Value);
                if (v == minutes)
                {
                    SelectedMinutes = min;
                    break;
                }
            }
        }

        /// <summary>
        /// Set the Hours picklist to the selected Value
        /// </summary>
        /// <param name="hours"></param>
        private void SetHoursSelectedItem(int hours)
        {
            foreach (string hour in HoursList)
            {
                // Same parse for hours: entries 2 to 23 begin with their number.
                int v = Convert.ToInt32(Regex.Match(hour, @"\d+").Value);
                if (v == hours)
                {
                    SelectedHour = hour;
                    break;
                }
            }
        }

        /// <summary>
        /// BlockOutDates to track and block the days that occurred in past
        /// </summary>
        private void BlockOutDates()
        {

            // One entry per day from DateTime.MinValue through yesterday; the count is the number
            // of days from MinValue to yesterday plus one.
            var blockedDates = Enumerable.Range(0, 1 + DateTime.Today.AddDays(-1).Subtract(DateTime.MinValue).Days).Select(offset => DateTime.MinValue.AddDays(offset)).ToList();
            BlackoutDates = new ObservableCollection<DateTime>(blockedDates);

        }

        /// <summary>
        /// Initialise the day actions for day of week calculation
        /// </summary>
        private void InitializeDayActions()
        {
            // All seven weekdays are keys, so the lookup in SelectTodayInWeek finds an action for
            // any date.
            _dayOfWeek = new Dictionary<DayOfWeek, Action>
            {
                {DayOfWeek.Sunday, Sunday},

                {DayOfWeek.Monday, Monday},

                {DayOfWeek.Tuesday, Tuesday },

                {DayOfWeek.Wednesday, Wednesday},

                {DayOfWeek.Thursday, Thursday},

                {DayOfWeek.Friday, Friday},

                {DayOfWeek.Saturday, Saturday}
            };
        }

        private void Sunday() => IsSun = true;

        private void Monday() => IsMon = true;

        private void Tuesday() => IsTue = true;

        private void Wednesday() => IsWed = true;

        private void Thursday() => IsThu = true;

        private void Friday() => IsFri = true;

        private void Saturday() => IsSat = true;

        /// <summary>
        /// Check for Meeting already started or not, on enabling recurring option
        /// </summary>
        private void SelectTodayInWeek()
        {
            // Acts only when no day is ticked, so days chosen earlier or loaded from a meeting are
            // not overwritten. It then ticks the start date's weekday and enables all seven boxes.
            if (!CheckSelectionValidity()) return;

            _dayOfWeek[MeetingFromDate.DayOfWeek].Invoke();
            EnableWeekDays();
        }

        private bool CheckSelectionValidity()
        {
            return !IsSun && !IsMon && !IsTue && !IsWed && !IsThu && !IsFri && !IsSat;
        }

        private void EnableWeekDays()
        {
            IsSunEnabled = true;
            IsMonEnabled = true;
            IsTueEnabled = true;
            IsWedEnabled = true;
            IsThuEnabled = true;
            IsFriEnabled = true;
            IsSatEnabled = true;
        }

        private void ResetWeekDays()
        {
            // Each assignment runs that day's setter, which marks the form changed and refreshes
            // the summary text.
            IsSun = false;
            IsMon = false;
            IsTue = false;
            IsWed = false;
            IsThu = false;
            IsFri = false;
            IsSat = false;
        }

        private void ResetRecurringOptions()
        {
            // Visibility comes from the RecurringMeetingEnabled config flag, and is false when
            // config is missing. Repeat settings are cleared only when the toggle is visible.
            IsRepeatMeetingVisible = GlobalVariables.Instance.AppConfig?.RecurringMeetingEnabled ?? false;
            if (IsRepeatMeetingVisible)
            {
                IsRepeatMeeting = false;
                IsDaily = false;
                ResetWeekDays();
            }
        }

        /// <summary>
        /// ResetProperties is used to reset all the createMeeting fields
        /// </summary>
        public void ResetProperties()
        {
            try
            {
                // Returns the form to a new-meeting state. Setters cascade, so later lines
                // override side effects of earlier ones.
                BlockOutDates();
                // Preselects 0 hours and 30 minutes; SelectedHour and SelectedMinutes are set
                // again near the end to the same entries.
                GetHoursList(0, 30);
                IsRepeatMeetingVisible = false;
                ResetRecurringOptions();
                UserSearchText = string.Empty;
                MeetingDuration = 0; // Resetting Meeting Duration
                // The date comes from now rounded up to the quarter hour, so from 23:46 on it
                // becomes tomorrow. Its setter runs SetDateTime and the recurring reset.
                MeetingFromDate = TimeRoundUpDate(DateTime.Now.ToLocalTime());
                DisplayStartDate = DateTime.Now.Date;
                DisplayEndDate = DateTime.Now.Date;
                DisplayStartDateTime_3 = DateTime.Now;
                DisplayRepeatUntill = DateTime.Now.Date;
                RecurringTillDate = CommonUtility.GetShortDate(DateTime.Now.Date);
                IsTillDateVisible = false;
                EndDateTime = string.Empty;
                StartDateTime = string.Empty;
                SelectedUsers = null;
                SelectedUsersForCoHost = null;
                UserNodeList = null;
                ScheduleText = Resources.ScheduleText;
                IsEnabled = true;
                GlobalInstance.ScheduledSelectedParticipants = null;
                Id = string.Empty;
                TopicText = string.Empty;
                PopulateDefaultTopicText();
                IsAdvanceOptionsOpen = false;
                // The expander setter flips IsAdvancedOptionsVisible rather than copying, so the
                // next line sets visibility explicitly.
                AdvanceOptionsExpander = true;
                IsAdvancedOptionsVisible = true;
                IsChanged = true;
                IsWaitingRoom = false;
                MuteParticipantAudio = false;
                HardMuteParticipantAudio = false;
                CustomResetParams();
                IsGuestUsers = false;
                // Set after IsWaitingRoom is false; true here would also clear the waiting room.
                IsJoinbeforeHost = true;
                IsColleagueOnly = false;
                Participants = new List<Entities.Ui.Meetings.Participant>();
                ParticipantsForCoHost = new List<Entities.Ui.Meetings.Participant>();
                IsGSPanelOpen = false;
                IsRestrictedmeeting = false;
                IsClassRoomMode = false;
                InProgress = false;
                SelectedHour = HoursList[0];
                // MinutesList[2] is the 30-minute entry in both minute lists.
                SelectedMinutes = MinutesList[2];
                IsSearchpanelOpen = false;
                UserSearchTextForCoHost = string.Empty;
                NoContactFound = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Meetings, nameof(ResetProperties), ex, null, nameof(ResetProperties));
            }
        }

        /// <summary>
        /// Hook for subclasses. SetDateTime passes true after a date change, and ResetProperties
        /// calls it without arguments.
        /// </summary>
        protected virtual void CustomResetParams(bool isDateReset = false)
        {
        }

        protected virtual void PopulateDefaultTopicText()
        {
            // The default topic fills the meeting title resource with the user's full name; a
            // missing profile gives a null name.
            DefaultTopicText = string.Format(Resources.DorriVoMeetingTitle,
                GlobalInstance.UserProfile?.FullName);
        }

        /// <summary>
        /// Called after every topic change; empty in this class.
        /// </summary>
        public virtual void HandleValidation() { }

        public void UpdatePageHeader(MeetingDetailDto meetingModel)
        {
            // A null meeting sets the plan header. Otherwise the edit header is set and the form
            // filled from the meeting.
            if (meetingModel == null)
            {
                PageHeader = Resources.PlanMeetingLabel;
                return;
            }
            PageHeader = Resources.strEditMeeting;
            ViewMeeting(meetingModel);
        }

        /// <summary>
        /// GetParticipantList
        /// </summary>
        /// <param name="copyParticipants"></param>
        public async Task GetParticipantList(CopyParticipants copyParticipants)
        {
            try
            {
                // Fills chips from a copy-participants lookup: registered users become contact
                // chips, unregistered entries plain chips, and on a 400 with errors the invalid
                // entries become chips with the invalid border, which blocks scheduling.
                LoaderVisibility = true;
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) || GlobalInstance.ForceLogOut) return;

                var result = await ScheduleModel.GetParticipantList(copyParticipants);
                // Registered and unregistered people are mapped when either list has entries.
                if (result != null && (result.registeredUsers?.Count > 0 || (result != null && result.unregisteredUsers?.Count > 0)))
                {
                    MapParticipantToSelectedUserDTO(result?.registeredUsers);
                    MapParticipantsUnregisterandInvalid(result?.unregisteredUsers);
                }

                if (result?.customCode == 400 && !string.IsNullOrEmpty(result.errors))
                {
                    // Invalid entries are added as chips first; the invalid message is then set
                    // when any came back.
                    MapParticipantsUnregisterandInvalid(result?.invalid, true);
                    DisplayInvalidOrMaxLimitMessage(result?.invalid?.Any() == true);
                }
                IsSelectedParticipant = SelectedUsers?.Count > 0;
                DuplicateUserToastDisplay();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetParticipantList));
            }
            finally
            {
                LoaderVisibility = false;
            }
        }

        private void MapParticipantsUnregisterandInvalid(List<string> Users, bool invalid = false)
        {
            SelectedUsers = SelectedUsers ?? new ObservableCollection<SelectedParticipantDto>();

            // Each string becomes both the chip's name and email, and digits only marks a phone
            // number. Duplicates by name are skipped and recorded, and reaching the limit stops
            // the loop with the limit message.
            foreach (var item in Users ?? new List<string>())
            {
                if (SelectedUsers?.Count >= GlobalInstance.UserProfile.copyPasteMailLimit)
                {
                    DisplayInvalidOrMaxLimitMessage();
                    return;
                }

                var participants = new SelectedParticipantDto
                {
                    Name = item.ToString(),
                    BgColor = "#F3F3F3",
                    BorderBrush = invalid ? "#DE5E37" : "#F3F3F3",
                    IsMobileUser = item.Trim().All(char.IsDigit),
                    Email = item.ToString()
                };

                participants.UpdateProfilePicData(false);
                if (!IsCheckCopyInviteUserEligibility(participants.Name, selectedParticipants: SelectedUsers))
                {
                    SelectedUsers.Add(participants);
                }
            }

            // The invalid message and _isInvalidUserAdded are set when the input held any invalid
            // entry, even if each was a duplicate and none was added.
            if (invalid && Users != null && Users.Any())
            {
                DisplayInvalidOrMaxLimitMessage(invalid);
            }
        }

        /// <summary>
        /// Prefers userId over _id.
        /// </summary>
        private string GetparticipantId(Entities.Ui.Meetings.Participant participant) => participant.userId ?? participant._id;

        private void MapGroupParticipantToSelectedUserDTO(GlobalSearchDisplayDto selectedUserNodeModel, ObservableCollection<SelectedParticipantDto> selectedParticipants)
        {
            // Null members are skipped. Reaching the limit shows the message and stops, keeping
            // the members added so far.
            foreach (var item in selectedUserNodeModel.Members)
            {
                if (item == null) continue;
                if (selectedParticipants?.Count >= GlobalInstance.UserProfile.copyPasteMailLimit)
                {
                    DisplayInvalidOrMaxLimitMessage();
                    break;
                }

                var participants = new SelectedParticipantDto()
                {
                    Id = item.UserId ?? item.Id,
                    Name = item.Name,
                    IsContact = true,
                    IsGroup = false,
                    IsVCRoom = false,
                    PhoneNo = item.PhoneNo,
                    TenantId = item.TenantId,
                    ProfilePicture = item.ProfilePicture,
                    Email = item.Email,
                    IsMobileUser = item.Name.Trim().All(char.IsDigit)
                };
                participants.UpdateProfilePicData(false);
                if (!IsCheckCopyInviteUserEligibility(participants.Name, participants.Id, selectedParticipants))
                {
                    selectedParticipants?.Add(participants);
                }
            }
        }

        private void DisplayInvalidOrMaxLimitMessage(bool invalid = false, bool isCohost = false)
        {
            // Co-host calls do nothing. The limit case sets IsInvalidparticipant for the message
            // but leaves _isInvalidUserAdded false, so it does not block scheduling; the invalid
            // case does block it.
            if (isCohost) return;
            IsInvalidparticipant = true;
            _isInvalidUserAdded = invalid;
            InvalidMessage = invalid ? Resources.InvalidParticipantMessage :
                string.Format(Resources.LimitParticipantMessage , GlobalInstance.UserProfile.copyPasteMailLimit);

            ClearUserText();
        }

        private void RemoveAllParticipants()
        {
            // Clearing the list also clears both invalid flags, so scheduling is no longer
            // blocked.
            SelectedUsers = null;
            IsSelectedParticipant = false;
            IsInvalidparticipant = false;
            _isInvalidUserAdded = false;
        }
        private void DuplicateUserToastDisplay()
        {
            if (_isUserDuplicate?.Any() == true)
            {
                // Three recorded names show as the first name plus "+2". The list is cleared
                // afterwards, so each batch is reported once.
                var name = _isUserDuplicate.Count > 1 ? $"{_isUserDuplicate.FirstOrDefault()} +{_isUserDuplicate.Count - 1}" : _isUserDuplicate.FirstOrDefault();
                ToastNotificationViewModel.DisplayToastMessage(string.Format(_isUserDuplicate.Count > 1
                    ? Resources.StrParticipantMultiple
                    : Resources.StrParticipantAlready, name));
                ClearUserText();
                _isUserDuplicate.Clear();
            }
        }
    }
}
