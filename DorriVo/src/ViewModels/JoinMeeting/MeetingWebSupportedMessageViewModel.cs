/*
 * Backs an overlay whose texts start from resource strings about joining via the web. It holds
 * bindable meeting id, password, mic, video and button-visibility values, each raising
 * PropertyChanged when set. One command opens a dashboard address derived from the API endpoint.
 * The other closes the overlay and restores the close button and two of the message texts to their
 * defaults.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Common = DorriVo.Common;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class MeetingWebSupportedMessageViewModel : RootViewModel
    {
        private readonly IServiceUtility _serviceUtility;
        private readonly IScheduleService _scheduleService;
        private readonly IScheduleModel _scheduleModel;
        #region Variable/Property Declaration
        /// <summary>
        /// Callers may overwrite these three texts; CancelDialogMethod restores only the second and
        /// third.
        /// </summary>
        private string _meetingWebSupportedMsg = Common.Properties.Resources.MeetingWebSupportedMsg;
        public string MeetingWebSupportedMsg
        {
            get { return _meetingWebSupportedMsg; }
            set { _meetingWebSupportedMsg = value; RaisePropertyChanged(nameof(MeetingWebSupportedMsg)); }
        }
        private string _meetingRedirectionToWebMsg = Common.Properties.Resources.MeetingRedirectionToWebMsg;
        public string MeetingRedirectionToWebMsg
        {
            get { return _meetingRedirectionToWebMsg; }
            set { _meetingRedirectionToWebMsg = value; RaisePropertyChanged(nameof(MeetingRedirectionToWebMsg)); }
        }
        private string _joiningMeetingInSecMsg = Common.Properties.Resources.JoiningMeetingFiveSecMsg;
        public string JoiningMeetingInSecMsg
        {
            get { return _joiningMeetingInSecMsg; }
            set { _joiningMeetingInSecMsg = value; RaisePropertyChanged(nameof(JoiningMeetingInSecMsg)); }
        }

        private bool _isDisplayButtonsVisible;
        public bool IsDisplayButtonsVisible
        {
            get { return _isDisplayButtonsVisible; }
            set { _isDisplayButtonsVisible = value; RaisePropertyChanged(nameof(IsDisplayButtonsVisible)); }
        }
        private string _meetingId;
        public string MeetingId
        {
            get => _meetingId;
            set { _meetingId = value; RaisePropertyChanged(nameof(MeetingId)); }

        }
        private string _meetingPassword;
        public string MeetingPassword
        {
            get => _meetingPassword;
            set { _meetingPassword = value; RaisePropertyChanged(nameof(MeetingPassword)); }

        }
        /// <summary>
        /// Starts true and is set back to true on cancel, so the close button shows on the next
        /// display even if it was hidden meanwhile.
        /// </summary>
        private bool _isCloseBtnVisible = true;
        public bool IsCloseBtnVisible
        {
            get => _isCloseBtnVisible;
            set { _isCloseBtnVisible = value; RaisePropertyChanged(nameof(IsCloseBtnVisible)); }

        }

        private bool _isMicEnable;
        public bool IsMicEnable
        {
            get { return _isMicEnable; }
            set { _isMicEnable = value; RaisePropertyChanged(nameof(IsMicEnable)); }
        }
        private bool _isVideoEnable;
        public bool IsVideoEnable
        {
            get { return _isVideoEnable; }
            set { _isVideoEnable = value; RaisePropertyChanged(nameof(IsVideoEnable)); }
        }

        #endregion
        public MeetingWebSupportedMessageViewModel(IDialogService dialogService, IServiceUtility serviceUtility, IScheduleService scheduleService, IScheduleModel scheduleModel) : base(dialogService)
        {

            _serviceUtility = serviceUtility;
            _scheduleService = scheduleService;
            _scheduleModel = scheduleModel;
        }

        #region Command

        /// <summary>
        /// Each read builds a new RelayCommand around the handler.
        /// </summary>
        public ICommand CallFromBrowserCommand => new RelayCommand(() => CallFromBrowserMethod());
        public ICommand CancelCommand => new RelayCommand(() => CancelDialogMethod());

        #endregion

        #region Methods        

        private static readonly Common.IEntityIdentification _entityIdentification =
           new Common.EntityIdentification() { EntityName = "MeetingWebSupportedMessageViewModel" };
        private void CallFromBrowserMethod()
        {
            try
            {
                // The address is the API base endpoint with 'api/' removed and Constants.Dashboard
                // appended, so a base ending in 'api/' becomes its root plus the dashboard path.
                // Process.Start hands it to the system, and a failure to launch is only logged.
                System.Diagnostics.Process.Start(Constants.BaseEndPoint.Replace("api/", "") + Constants.Dashboard);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, "CallFromBrowserMethod");
            }

        }
        private void CancelDialogMethod()
        {
            // Closes the overlay first, then resets state so a later display begins with the close
            // button visible and the default wording.
            DialogService.CloseOverlayViews(false);
            IsCloseBtnVisible = true;
            MeetingRedirectionToWebMsg = Common.Properties.Resources.MeetingRedirectionToWebMsg;
            JoiningMeetingInSecMsg = Common.Properties.Resources.JoiningMeetingFiveSecMsg;
        }

        #endregion

    }
}
