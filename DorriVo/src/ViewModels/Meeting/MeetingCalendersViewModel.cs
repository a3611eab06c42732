namespace NORVITRO.ViewModels.Meeting
{
    using GalaSoft.MvvmLight.Command;
    using NORVITRO.Core;
    using NORVITRO.ModelLayer.Interfaces;
    using NORVITRO.Services.Interfaces;
    using NORVITRO.Utilities;
    using DorriVo.Common;
    using DorriVo.Constant;
    using DorriVo.Entities.Meetings;
    using DorriVo.Entities;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Meeting calendars view model class
    /// </summary>
    public class MeetingCalendersViewModel : RootViewModel
    {
        #region Members

        /// <summary>
        /// Shared by every instance. It only tags the log entries this class writes with the class
        /// name.
        /// </summary>
        private static IEntityIdentification _mcvmEntityIdentification = new EntityIdentification()
        {
            EntityName = nameof(MeetingCalendersViewModel),
        };

        private readonly IServiceUtility _serviceUtility;

        /// <summary>
        /// schedule model
        /// </summary>
        protected readonly IScheduleModel ScheduleModel;

        /// <summary>
        /// The meeting content
        /// </summary>
        private string meetingContent;

        /// <summary>
        /// The meeting scheduled text
        /// </summary>
        private string meetingScheduledText;

        /// <summary>
        /// The copied message
        /// </summary>
        private string copiedMessage;

        /// <summary>
        /// Starts as the normal copy label. CopyInvitation swaps in the copied text, and
        /// UpdateMeetingScheduledText puts this label back.
        /// </summary>
        private string strCopyText = DorriVo.Common.Properties.Resources.InvitionCopy;

        /// <summary>
        /// To handle copy user invitation popup.
        /// </summary>
        private bool isCopiedUrlpopupOpen;

        /// <summary>
        /// Bool Flag for check whether scheduled event is webinar
        /// </summary>
        private bool isWebinar;

        /// <summary>
        /// Is restricted meeting
        /// </summary>
        private bool isRestrictedMeeting;

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        private string url;

        /// <summary>
        /// Gets or sets the meeting PIN.
        /// </summary>
        private string pin;

        /// <summary>
        /// Gets or sets the meeting topic.
        /// </summary>
        private string topic;

        /// <summary>
        /// Gets or sets the Meeting start time.
        /// </summary>
        private string startTime;

        /// <summary>
        /// Gets or sets the duration
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        private string duration;

        /// <summary>
        /// Gets or sets the meeting identifier
        /// </summary>
        /// <value>
        /// The meeting identifier.
        /// </value>
        private string meetingId;

        /// <summary>
        /// The end time
        /// </summary>
        private string endTime;

        /// <summary>
        /// The Add To jmt URL
        /// </summary>
        private string addToJmtUrl;

        /// <summary>
        /// The host name
        /// </summary>
        private string hostName;

        /// <summary>
        /// The Add To Sip URL
        /// </summary>
        private string addToSipUrl;

        /// <summary>
        /// Backing field for DownloadIcsUrl, the address given to the shell when the calendar file
        /// download is requested.
        /// </summary>
        private string downloadIcsUrl;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MeetingCalendersViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="serviceUtility">The service utility.</param>
        /// <param name="scheduleModel">The schedule model.</param>
        public MeetingCalendersViewModel(IDialogService dialogService, IServiceUtility serviceUtility, IScheduleModel scheduleModel) : base(dialogService)
        {
            this._serviceUtility = serviceUtility;
            this.ScheduleModel = scheduleModel;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the meeting content.
        /// </summary>
        /// <value>
        /// The meeting content.
        /// </value>
        public string MeetingContent
        {
            get
            {
                return this.meetingContent;
            }

            set
            {
                this.meetingContent = value;
                this.RaisePropertyChanged(nameof(this.MeetingContent));
            }
        }

        /// <summary>
        /// Gets or sets the meeting scheduled text.
        /// </summary>
        /// <value>
        /// The meeting scheduled text.
        /// </value>
        public string MeetingScheduledText
        {
            get
            {
                return this.meetingScheduledText;
            }

            set
            {
                this.meetingScheduledText = value;
                this.RaisePropertyChanged(nameof(this.MeetingScheduledText));
            }
        }

        /// <summary>
        /// Gets or sets the copied message.
        /// </summary>
        /// <value>
        /// The copied message.
        /// </value>
        public string CopiedMessage
        {
            get
            {
                return this.copiedMessage;
            }

            set
            {
                this.copiedMessage = value;
                this.RaisePropertyChanged(nameof(this.CopiedMessage));
            }
        }

        /// <summary>
        /// Label of the invitation copy button. After a copy it keeps the copied text until
        /// UpdateMeetingScheduledText resets it. Nothing in this class restores it on a timer.
        /// </summary>
        public string CopiedButtonText
        {
            get
            {
                return this.strCopyText;
            }

            set
            {
                this.strCopyText = value;
                this.RaisePropertyChanged(nameof(this.CopiedButtonText));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is copied URL popup open].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is copied URL popup open]; otherwise, <c>false</c>.
        /// </value>
        public bool IsCopiedUrlPopupOpen
        {
            get
            {
                return this.isCopiedUrlpopupOpen;
            }

            set
            {
                this.isCopiedUrlpopupOpen = value;
                this.RaisePropertyChanged(nameof(this.IsCopiedUrlPopupOpen));
            }
        }

        /// <summary>
        /// Gets or sets the isWebinar.
        /// </summary>
        /// <value>
        /// The isWebinar.
        /// </value>
        public bool IsWebinar
        {
            get
            {
                return this.isWebinar;
            }

            set
            {
                this.isWebinar = value;
                this.RaisePropertyChanged(nameof(this.IsWebinar));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the meeting is restricted.
        /// </summary>
        /// <value>
        /// <c>true</c> if the meeting is restricted; otherwise, <c>false</c>.
        /// </value>
        public bool IsRestrictedmeeting
        {
            get
            {
                return this.isRestrictedMeeting;
            }

            set
            {
                this.isRestrictedMeeting = value;
                this.RaisePropertyChanged(nameof(this.IsRestrictedmeeting));
            }
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                this.url = value;
                this.RaisePropertyChanged(nameof(this.Url));
            }
        }

        /// <summary>
        /// Gets or sets the meeting PIN.
        /// </summary>
        public string Pin
        {
            get
            {
                return this.pin;
            }

            set
            {
                this.pin = value;
                this.RaisePropertyChanged(nameof(this.Pin));
            }
        }

        /// <summary>
        /// Gets or sets the meeting topic.
        /// </summary>
        public string Topic
        {
            get
            {
                return this.topic;
            }

            set
            {
                this.topic = value;
                this.RaisePropertyChanged(nameof(this.Topic));
            }
        }

        /// <summary>
        /// Gets or sets the Meeting start time.
        /// </summary>
        public string StartTime
        {
            get
            {
                return this.startTime;
            }

            set
            {
                this.startTime = value;
                this.RaisePropertyChanged(nameof(this.StartTime));
            }
        }

        /// <summary>
        /// Gets or sets the duration
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public string Duration
        {
            get
            {
                return this.duration;
            }

            set
            {
                this.duration = value;
                this.RaisePropertyChanged(nameof(this.Duration));
            }
        }

        /// <summary>
        /// Gets or sets the meeting identifier
        /// </summary>
        /// <value>
        /// The meeting identifier.
        /// </value>
        public string MeetingId
        {
            get
            {
                return this.meetingId;
            }

            set
            {
                this.meetingId = value;
                this.RaisePropertyChanged(nameof(this.MeetingId));
            }
        }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public string EndTime
        {
            get
            {
                return this.endTime;
            }

            set
            {
                this.endTime = value;
                this.RaisePropertyChanged(nameof(this.EndTime));
            }
        }

        /// <summary>
        /// Gets or sets the Add To jmt URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        public string AddToJmtUrl
        {
            get
            {
                return this.addToJmtUrl;
            }

            set
            {
                this.addToJmtUrl = value;
                this.RaisePropertyChanged(nameof(this.AddToJmtUrl));
            }
        }

        /// <summary>
        /// Gets or sets the host name
        /// </summary>
        /// <value>
        /// The host name.
        /// </value>
        public string HostName
        {
            get
            {
                return this.hostName;
            }

            set
            {
                this.hostName = value;
                this.RaisePropertyChanged(nameof(this.HostName));
            }
        }

        /// <summary>
        /// Gets or sets the Add To Sip URL.
        /// </summary>
        /// <value>
        /// The Add To Sip URL.
        /// </value>
        public string AddToSipUrl
        {
            get
            {
                return this.addToSipUrl;
            }

            set
            {
                this.addToSipUrl = value;
                this.RaisePropertyChanged(nameof(this.AddToSipUrl));
            }
        }

        /// <summary>
        /// Address of the calendar file. It goes to Process.Start as given, so an empty or null
        /// value only produces a logged exception.
        /// </summary>
        public string DownloadIcsUrl
        {
            get
            {
                return downloadIcsUrl;
            }
            set
            {
                downloadIcsUrl = value;
                RaisePropertyChanged(nameof(DownloadIcsUrl));
            }
        }

        /// <summary>
        /// Read from GlobalInstance.NORVITROLogin on every get. No change notification is raised for
        /// it, so a binding keeps the value it read first.
        /// </summary>
        public bool IsSipVisible
        {
            get
            {
                return GlobalInstance.NORVITROLogin;
            }
        }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; set; }
        #endregion Properties

        #region Commands

        /// <summary>
        /// Gets the copy meeting invitation command.
        /// </summary>
        public ICommand CopyMeetingInvitationCommand
        {
            // Each read builds a new RelayCommand with no can-execute check. The command is
            // therefore always enabled, even before MeetingContent is set.
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        this.CopyInvitation();
                    });
            }
        }

        /// <summary>
        /// Gets the copy meeting URL command.
        /// </summary>
        public ICommand CopyMeetingURLCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        this.CopyMeetingURLMethod();
                    });
            }
        }

        /// <summary>
        /// Opens Url through the shell. It is always enabled, and failures are only logged.
        /// </summary>
        public ICommand OpenLinkbrowserCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        this.OpenLinkbrowser();
                    });
            }
        }

        /// <summary>
        /// Opens AddToJmtUrl through the shell. It is always enabled, and failures are only logged.
        /// </summary>
        public ICommand OpenLinkCalenderbrowserCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        this.OpenLinkCalenderbrowser();
                    });
            }
        }
        /// <summary>
        /// Opens DownloadIcsUrl through the shell to fetch the calendar file.
        /// </summary>
        public ICommand OpenLinkDownloadICSbrowserCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        this.OpenLinkDownloadICSbrowser();
                    });
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Copies the invitation.
        /// </summary>
        private void CopyInvitation()
        {
            // Order matters here. The message, button text, popup and analytics event change only
            // after the clipboard write succeeds. SetDataObject throws if MeetingContent is null
            // or another process holds the clipboard open. In that case none of them change, and
            // the error is logged without telling the user.
            try
            {
                Clipboard.SetDataObject(this.MeetingContent);
                this.CopiedMessage = DorriVo.Common.Properties.Resources.InviteCopied;
                this.CopiedButtonText = DorriVo.Common.Properties.Resources.InviteCopied;
                this.IsCopiedUrlPopupOpen = true;
                this._serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_mcvmEntityIdentification, ex.ToString());
            }
        }

        /// <summary>
        /// Copies the Meeting URL.
        /// </summary>
        private void CopyMeetingURLMethod()
        {
            try
            {
                // Only the clipboard changes here. Unlike CopyInvitation, there is no message,
                // popup or analytics event. A null Url or a busy clipboard throws, and the error
                // is only logged.
                Clipboard.SetDataObject(this.Url);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_mcvmEntityIdentification, ex.ToString());
            }
        }
    
        /// <summary>
        /// Close overlay views.
        /// </summary>
        /// <param name="isClearAll">if set to <c>true</c> [is clear all].</param>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
            // Cleared before the close message goes out, so the restricted state does not carry
            // over if this instance shows the screen again.
            this.IsRestrictedmeeting = false;
            // The request is identified only by this Type string. Renaming it changes what
            // receivers of CloseScheduleMeetingMessage see.
            base.MessengerInstance.Send(new CloseScheduleMeetingMessage { Type = "IsCloseMeetingCommand" });
        }

        /// <summary>
        /// Updates the meeting scheduled text.
        /// </summary>
        public void UpdateMeetingScheduledText()
        {
            // The cast yields null when no details are stored and also when they are not a
            // WebinarDetailModel. Both cases are treated as a plain meeting.
            WebinarDetailModel meetDetails = GlobalVariables.Instance.MeetingDetails as WebinarDetailModel;
            // Reset each time the screen is filled, so a copied label left from an earlier
            // schedule does not linger.
            CopiedButtonText = DorriVo.Common.Properties.Resources.InvitionCopy;
            if (GlobalVariables.Instance.MeetingDetails != null && meetDetails != null && meetDetails.webinar != null)
            {
                this.MeetingScheduledText = DorriVo.Common.Properties.Resources.WebinarScheduledText;
            }
            else
            {
                this.MeetingScheduledText = DorriVo.Common.Properties.Resources.StrMeetingScheduled;
            }

            // This is the same test as the branch above, so the heading text and IsWebinar always
            // agree.
            this.IsWebinar = meetDetails?.webinar != null;
        }

        /// <summary>
        /// Opens the linkbrowser.
        /// </summary>
        public void OpenLinkbrowser()
        {
            try
            {
                // Process.Start with a URL lets the shell open it in the default handler. A null
                // or empty Url throws; the exception is logged and the user sees nothing.
                Process.Start(Url);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_mcvmEntityIdentification, ex);
            }
        }

        /// <summary>
        /// Calender url open in Browser
        /// </summary>
        public void OpenLinkCalenderbrowser()
        {
            try
            {
                // The same shell launch for the calendar address. A null or empty value throws and
                // is only logged.
                Process.Start(AddToJmtUrl);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_mcvmEntityIdentification, ex);
            }
        }

        private void OpenLinkDownloadICSbrowser()
        {
            try
            {
                Process.Start(DownloadIcsUrl);
            }
            catch (Exception ex)
            {
                // This overload also records an event tag and the method name along with the
                // exception.
                Logger.Instance.Error(_mcvmEntityIdentification, "DownloadICSFile", ex, nameof(OpenLinkDownloadICSbrowser));
            }
        }
        #endregion Methods
    }
}
