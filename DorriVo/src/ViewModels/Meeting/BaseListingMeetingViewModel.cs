using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Services.Interfaces;
using AppResources = DorriVo.Common.Properties.Resources;

namespace NORVITRO.ViewModels.Meeting
{
    /// <summary>
    /// What the home, meetings and webinar screens share: the bound meeting list, the selected
    /// meeting with its details, and the meeting actions (join, edit, cancel, decline).
    /// </summary>
    public class BaseListingMeetingViewModel : BaseListingViewModel
    {
        public BaseListingMeetingViewModel(IProfileService profileService, IScheduleModel scheduleModel, IDialogService dialogService,
            ISocketService socketService, IServiceUtility serviceUtility, IJoinMeetingModel joinMeetingModel)
            : base(dialogService, socketService)
        {
            ProfileService = profileService;
            ScheduleModel = scheduleModel;
        }

        public IProfileService ProfileService { get; }

        public IScheduleModel ScheduleModel { get; }

        #region Meeting list

        private ObservableCollection<BindableMeetingDto> _meetingsBindingList;
        public ObservableCollection<BindableMeetingDto> MeetingsBindingList
        {
            get => _meetingsBindingList;
            set
            {
                _meetingsBindingList = value;
                RaisePropertyChanged(nameof(MeetingsBindingList));
            }
        }

        private BindableMeetingDto _selectedMeetingItem;
        /// <summary>
        /// Selecting a meeting prepares its invitation, collapses the participants panel and
        /// refreshes the details shown for it.
        /// </summary>
        public BindableMeetingDto SelectedMeetingItem
        {
            get => _selectedMeetingItem;
            set
            {
                _selectedMeetingItem = value;
                // Fills the meeting's participants before the views read them.
                ScheduleModel.SelectedMeetingMethod(value);
                RaisePropertyChanged(nameof(SelectedMeetingItem));
                RaisePropertyChanged(nameof(ParticipantsDetails));
                RaisePropertyChanged(nameof(DeclinedParticipantsDetails));
                RaisePropertyChanged(nameof(IsPastMeeting));
                RaisePropertyChanged(nameof(MeetingSubject));
                if (value == null)
                {
                    return;
                }

                SetInvitationUrls();
                PopulateForWebinar(GetSelectedMeetingDetail());
                ViewParticipantsToggleMethod(true);
            }
        }

        public List<ParticipantDto> ParticipantsDetails => SelectedMeetingItem?.ParticipantsDetails;

        public List<ParticipantDto> DeclinedParticipantsDetails => SelectedMeetingItem?.DeclinedParticipantsDetails;

        /// <summary>
        /// Null while nothing is selected.
        /// </summary>
        public bool? IsPastMeeting => SelectedMeetingItem?.IsPastMeeting;

        public string MeetingSubject => SelectedMeetingItem?.Name;

        public string MeetingId => SelectedMeetingItem?.MeetingId;

        public string Password => SelectedMeetingItem?.Pin;

        private string _selectedParticipant;
        /// <summary>
        /// User id of the participant picked in the selected meeting's list.
        /// </summary>
        public string SelectedParticipant
        {
            get => _selectedParticipant;
            set
            {
                _selectedParticipant = value;
                RaisePropertyChanged(nameof(SelectedParticipant));
            }
        }

        #endregion

        #region Display state

        private bool _viewTodayPastMeetings;
        /// <summary>
        /// The day shown is today.
        /// </summary>
        public bool ViewTodayPastMeetings
        {
            get => _viewTodayPastMeetings;
            set
            {
                _viewTodayPastMeetings = value;
                RaisePropertyChanged(nameof(ViewTodayPastMeetings));
            }
        }

        private bool _viewPastMeetings;
        /// <summary>
        /// Today's list shows the meetings that have ended instead of the coming ones.
        /// </summary>
        public bool ViewPastMeetings
        {
            get => _viewPastMeetings;
            set
            {
                _viewPastMeetings = value;
                RaisePropertyChanged(nameof(ViewPastMeetings));
            }
        }

        private bool _isFeatureDate;
        /// <summary>
        /// The day shown is before today.
        /// </summary>
        public bool IsFeatureDate
        {
            get => _isFeatureDate;
            set
            {
                _isFeatureDate = value;
                RaisePropertyChanged(nameof(IsFeatureDate));
            }
        }

        private bool _showPastMeetings;
        public bool ShowPastMeetings
        {
            get => _showPastMeetings;
            set
            {
                _showPastMeetings = value;
                RaisePropertyChanged(nameof(ShowPastMeetings));
            }
        }

        private bool _showParticipants;
        public bool ShowParticipants
        {
            get => _showParticipants;
            set
            {
                _showParticipants = value;
                RaisePropertyChanged(nameof(ShowParticipants));
            }
        }

        private bool _isRecorded;
        public bool IsRecorded
        {
            get => _isRecorded;
            set
            {
                _isRecorded = value;
                RaisePropertyChanged(nameof(IsRecorded));
            }
        }

        private List<Recording> _recordings;
        /// <summary>
        /// The selected meeting's recordings, asked for when its recordings panel opens.
        /// </summary>
        public List<Recording> Recordings
        {
            get => _recordings;
            set
            {
                _recordings = value;
                RaisePropertyChanged(nameof(Recordings));
            }
        }

        private bool _isNormalMeetingVisible;
        public bool IsNormalMeetingVisible
        {
            get => _isNormalMeetingVisible;
            set
            {
                _isNormalMeetingVisible = value;
                RaisePropertyChanged(nameof(IsNormalMeetingVisible));
            }
        }

        private bool _inProgress;
        public bool InProgress
        {
            get => _inProgress;
            set
            {
                _inProgress = value;
                RaisePropertyChanged(nameof(InProgress));
            }
        }

        private string _meetingDate;
        public string MeetingDate
        {
            get => _meetingDate;
            set
            {
                _meetingDate = value;
                RaisePropertyChanged(nameof(MeetingDate));
            }
        }

        private string _allMeetingMessage;
        public string AllMeetingMessage
        {
            get => _allMeetingMessage;
            set
            {
                _allMeetingMessage = value;
                RaisePropertyChanged(nameof(AllMeetingMessage));
            }
        }

        private string _invitationURL;
        public string InvitationURL
        {
            get => _invitationURL;
            set
            {
                _invitationURL = value;
                RaisePropertyChanged(nameof(InvitationURL));
            }
        }

        private string _registrationURL;
        public string RegistrationURL
        {
            get => _registrationURL;
            set
            {
                _registrationURL = value;
                RaisePropertyChanged(nameof(RegistrationURL));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the content of a bound list, keeping the collection the view is bound to.
        /// </summary>
        protected void ManipulateMeetingsBindingList(ObservableCollection<BindableMeetingDto> bindingList, List<BindableMeetingDto> meetings)
        {
            if (bindingList == null)
            {
                return;
            }

            bindingList.Clear();
            meetings?.ForEach(bindingList.Add);
        }

        /// <summary>
        /// Text for a day without meetings: today, a day already past, or a coming day.
        /// </summary>
        protected string GetDisplayMessage(bool viewTodayPastMeetings, bool isPastDate)
        {
            if (viewTodayPastMeetings)
            {
                return Resources["strNoMeetingsToday"];
            }

            return isPastDate ? Resources["strNoPreviousMeetings"] : Resources["strNoUpcomingMeetings"];
        }

        /// <summary>
        /// The meeting running on the given day, or else the next one to start, or else the first
        /// listed. The kind says which entries count: "meeting" leaves webinars out.
        /// </summary>
        public BindableMeetingDto GetCurrentMeeting(string date, string kind)
        {
            var meetings = MeetingsBindingList?.Where(x => kind != "meeting" || !x.IsWebinar).ToList();
            if (meetings == null || !meetings.Any())
            {
                return null;
            }

            return meetings.FirstOrDefault(x => x.Ongoing || x.OnGoingMeeting)
                ?? meetings.FirstOrDefault(x => !x.IsPastMeeting)
                ?? meetings.First();
        }

        /// <summary>
        /// Opens the preparation room to start or join the selected meeting: the join screen offers
        /// it by name and joins it by id.
        /// </summary>
        protected void OpenJoinMeeting()
        {
            MessengerInstance.Send(new PreparationRoomModel(false, false));
            MessengerInstance.Send(new StartMeeting
            {
                joinMeetingviaCalendar = true,
                meetingName = SelectedMeetingItem?.Name,
                isParticipant = SelectedMeetingItem?.IsParticipant ?? false,
                _id = SelectedMeetingItem?.Id,
                SelectedMeetingItem = SelectedMeetingItem
            });
        }

        /// <summary>
        /// A webinar the server redirects to the web opens in the browser; otherwise it is joined
        /// like a meeting.
        /// </summary>
        protected async Task IsWebinar()
        {
            var meetingDetail = GetSelectedMeetingDetail();
            var links = await ScheduleModel.GetIsWebinarDetails(new IsWebinarDataModel
            {
                dorrivoId = meetingDetail?.dorrivoId ?? SelectedMeetingItem?.MeetingId?.Replace(" ", string.Empty),
                pin = meetingDetail?.pin ?? SelectedMeetingItem?.Pin
            });
            if (links?.isWebinar == true && !string.IsNullOrEmpty(links.redirectUrl))
            {
                Process.Start(links.redirectUrl);
                return;
            }

            OpenJoinMeeting();
        }

        /// <summary>
        /// Opens the selected meeting in the schedule screen for editing.
        /// </summary>
        protected void EditMeetingMethod()
        {
            var meetingDetail = GetSelectedMeetingDetail();
            if (meetingDetail == null)
            {
                return;
            }

            OpenMeetingsNotification(meetingDetail);
        }

        protected async Task CancelMeeting(ObservableCollection<BindableMeetingDto> meetingsBindingList)
        {
            var meetingDetail = GetSelectedMeetingDetail();
            if (meetingDetail == null)
            {
                return;
            }

            string header = meetingDetail.Webinar?.enabled == true ? AppResources.CancelWebinarHeader : AppResources.CancelMeeting;
            // A recurring meeting asks whether this occurrence or the whole series is cancelled.
            var answer = SelectedMeetingItem?.IsRepeatMeeting == true
                ? await AskRecurringCancel(header)
                : await DialogService.ShowConfirmDialog(AppResources.CancelMeeting, header, optionsReverseRequired: true) == DialogResult.Yes ? DialogResult.JustThis : DialogResult.No;
            if (answer != DialogResult.JustThis && answer != DialogResult.EntireSeries)
            {
                return;
            }

            var error = await ScheduleModel.CancelMeeting(answer, meetingDetail, meetingsBindingList, GlobalInstance.CurrentPage == "Meetings");
            if (!string.IsNullOrEmpty(error))
            {
                HandleMeetingApiFailure(error);
            }
        }

        /// <summary>
        /// Shows the this-or-all chooser and waits for it to close: JustThis, EntireSeries or No.
        /// </summary>
        private async Task<DialogResult> AskRecurringCancel(string header)
        {
            var view = GetView<MuteDialogViewModel>();
            var chooser = (MuteDialogViewModel)view.DataContext;
            chooser.Header = header;
            chooser.Message = AppResources.CancelMeeting;
            chooser.IsDeleteRecur = chooser.IsJustThis = true;
            // The in-call co-host dialog shares this view model, and its flags win in YesMethod.
            chooser.MakeHost = chooser.RevokeHost = false;
            chooser.UserDialogResult = DialogResult.No;
            chooser.UpdateDialogService(DialogService);
            chooser.OpenOverlayViews(view, true);
            while (chooser.WaitingForConfirmation)
            {
                await Task.Delay(50);
            }

            chooser.IsDeleteRecur = false;
            return chooser.UserDialogResult;
        }

        protected async Task DeclineMeeting()
        {
            var meetingDetail = GetSelectedMeetingDetail();
            if (meetingDetail == null)
            {
                return;
            }

            var answer = await DialogService.ShowConfirmDialog(AppResources.DeclineMeeting, AppResources.DeclineMeeting, optionsReverseRequired: true);
            if (answer != DialogResult.Yes)
            {
                return;
            }

            var error = await ScheduleModel.DeclineMeeting(DialogResult.JustThis, meetingDetail);
            if (!string.IsNullOrEmpty(error))
            {
                HandleMeetingApiFailure(error);
            }
        }

        /// <summary>
        /// Shows the server's answer to a failed meeting request.
        /// </summary>
        protected virtual void HandleMeetingApiFailure(string content)
        {
            DialogService.ShowOkDialog(content, AppResources.GeneralErrorMessage);
        }

        protected virtual void SetInvitationUrls()
        {
            InvitationURL = GetSelectedMeetingDetail()?.meetingUrl;
        }

        /// <summary>
        /// Webinar screens fill their webinar details from the selected meeting; meetings have none.
        /// </summary>
        protected virtual void PopulateForWebinar(MeetingDetailDto model)
        {
        }

        protected virtual void OpenMeetingsNotification(MeetingDetailDto model)
        {
            // A webinar (the home list holds both) opens in the webinar form.
            MessengerInstance.Send(new MeetingsModel(false, false, model, false, model.Webinar?.enabled == true));
        }

        /// <summary>
        /// Screens with a participants panel collapse it when the selected meeting changes.
        /// </summary>
        public virtual void ViewParticipantsToggleMethod(bool selectedMeetingChange = false)
        {
        }

        private MeetingDetailDto GetSelectedMeetingDetail()
        {
            return GlobalInstance.UpcomingMeetingDetails?.FirstOrDefault(x => x._id == SelectedMeetingItem?.Id);
        }

        #endregion
    }
}
