/*
 * Backs a share-meeting panel with bindable topic, id, PIN, URL, header, date, time and mail text
 * that callers fill in, each raising PropertyChanged when set. The copy command shows a copied
 * label, waits a second, has the schedule model build the invitation, then exposes the model's
 * MailContent and records analytics. The share command puts Url on the clipboard.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common = DorriVo.Common;

namespace NORVITRO.ViewModels.JoinMeeting
{
    public class ShareMeetingViewModel : RootViewModel
    {
        private readonly IScheduleModel _scheduleModel;
        private readonly IServiceUtility _serviceUtility;
        #region Variable/Property Declaration
        private static readonly IEntityIdentification _entityIdentification =
             new EntityIdentification() { EntityName = nameof(ShareMeetingViewModel) };
        /// <summary>
        /// Backing fields for the properties below; each setter stores the value and raises
        /// PropertyChanged under the property's name.
        /// </summary>
        private string topic;
        private string dorrivoId;
        private string roomPIN;
        private string url;
        private string header;
        private string mailContent;
        public string Topic
        {
            get { return topic; }
            set { topic = value; RaisePropertyChanged(nameof(Topic)); }
        }
        public string DorrivoId
        {
            get { return dorrivoId; }
            set { dorrivoId = value; RaisePropertyChanged(nameof(DorrivoId)); }
        }


        public string RoomPIN
        {
            get { return roomPIN; }
            set { roomPIN = value; RaisePropertyChanged(nameof(RoomPIN)); }
        }
        public string Url
        {
            get { return url; }
            set { url = value; RaisePropertyChanged(nameof(Url)); }
        }
        /// <summary>
        /// Starts as the copy-to-clipboard prompt, switches to the copied text when the copy
        /// starts, and then to the invitation-copied text on success.
        /// </summary>
        private string copyMeetingMsg = Common.Properties.Resources.StrCopytoClipboard;
        public string CopyMeetingMsg
        {
            get { return copyMeetingMsg; }
            set { copyMeetingMsg = value; RaisePropertyChanged(nameof(CopyMeetingMsg)); }
        }
        public string Header
        {
            get { return header; }
            set { header = value; RaisePropertyChanged(nameof(Header)); }
        }
        public string MailContent
        {
            get { return mailContent; }
            set { mailContent = value; RaisePropertyChanged(nameof(MailContent)); }
        }
        public BindableMeetingDto MeetingItem { get; set; }
        private string _startDate;
        public string StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                RaisePropertyChanged(nameof(StartDate));
            }
        }
        private string _time;
        public string Time
        {
            get => _time;
            set
            {
                _time = value;
                RaisePropertyChanged(nameof(Time));
            }
        }

        /// <summary>
        /// Read only when the copy command runs, so it must be set before then.
        /// </summary>
        private bool _isPMI;
        public bool IsPMI
        {
            get { return _isPMI; }
            set { _isPMI = value; RaisePropertyChanged(nameof(IsPMI)); }
        }

        #endregion
        public ShareMeetingViewModel(IDialogService dialogService, IScheduleModel scheduleModel, IServiceUtility serviceUtility) : base(dialogService)
        {
            _scheduleModel = scheduleModel;
            _serviceUtility = serviceUtility;
        }

        #region Command 
        /// <summary>
        /// The async lambda becomes an async void Action; CopyPersonnelMeetingInvitation catches
        /// its own exceptions, so none escape it.
        /// </summary>
        public ICommand CopyPersonnelMeetingInvitationCommand => new RelayCommand(async () => await CopyPersonnelMeetingInvitation());
        public ICommand ShareMeetingInvitationCommand => new RelayCommand(() => ShareMeetingInvitation());
        #endregion

        #region Methods

        private async Task CopyPersonnelMeetingInvitation()
        {
            try
            {
                // The copied label appears, then a 1000 ms delay passes before the invitation is
                // built, so the label changes ahead of the actual copy.
                CopyMeetingMsg = Common.Properties.Resources.strCopied;
                await Task.Delay(1000);
                // A personal meeting room invitation is built from dorrivoId; any other meeting
                // is built from MeetingItem.
                if (IsPMI)
                {
                    // Uses the dorrivoId field, which the DorrivoId property writes.
                    await _scheduleModel.CopyPersonnelMeetingInvitation(dorrivoId);
                }
                else
                {
                    _scheduleModel.CopyInvitationMethod(null,MeetingItem);
                }
                // MailContent is read back from the model after either branch, so it holds
                // whatever the model last produced.
                MailContent = _scheduleModel.MailContent;
                _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, GAConstants.GA_CopiedtoClipboard, GAConstants.GA_Success);
                CopyMeetingMsg = Common.Properties.Resources.InvitionCopy;
            }
            catch (Exception exception)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_StartMeeting, GAConstants.GA_CopiedtoClipboard, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, exception, nameof(CopyPersonnelMeetingInvitation));
            }

        }

        private void ShareMeetingInvitation()
        {
            try
            {
                // Only Url goes to the clipboard, not MailContent. Clipboard.SetText throws on a
                // null Url, and that error is logged below.
                Clipboard.SetText(Url);
                _serviceUtility.TrackGAEvent(GAConstants.GA_Meetings, GAConstants.GA_InvitationClicked);
            }
            catch (Exception exception)
            {
                Logger.Instance.Error(_entityIdentification, exception, nameof(ShareMeetingInvitation));
            }
        }

        #endregion

    }
}
