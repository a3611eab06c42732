/*
 * Backs a breakout-room dialog with three text properties and three flags that the view binds to,
 * and each setter raises a change notification. Three commands each broadcast a distinct
 * NotificationMessageForConference on the default MVVM Light messenger, so a listener elsewhere
 * carries out the delete, end or leave. The view model holds no room state and does not act on the
 * flags itself; which action is offered is set from outside through the Is… properties.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Conference
{
    public class LeaveBreakoutRoomViewModel : RootViewModel
    {

        
        
        /// <summary>
        /// Backing fields for the bindable properties. They are written only through their setters,
        /// so the view is notified of every change.
        /// </summary>
        private string channelText;
        private string actionDescription;
        private string subDescription;
        private bool isDeleteBreakout;
        private bool isEndBreakout;
        private bool isLeaveBreakout;


        
        
        /// <summary>
        /// The dialog service goes straight to RootViewModel; this class adds no construction
        /// logic.
        /// </summary>
        public LeaveBreakoutRoomViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
        }


        
        
        
        public string ChannelText
        {
            get { return channelText; }
            set { channelText = value; RaisePropertyChanged(nameof(ChannelText)); }
        }

        public string ActionDescription
        {
            get
            {
                return actionDescription;
            }
            set
            {
                actionDescription = value;
                RaisePropertyChanged(nameof(ActionDescription));
            }
        }







        public string SubDescription
        {
            get
            {
                return subDescription;
            }
            set
            {
                subDescription = value;
                RaisePropertyChanged(nameof(SubDescription));
            }
        }

        /// <summary>
        /// The three Is… flags are independent switches: setting one does not clear the others, so
        /// the caller decides which combination is shown.
        /// </summary>
        public bool IsDeleteBreakout
        {
            get
            {
                return isDeleteBreakout;
            }
            set
            {
                isDeleteBreakout = value;
                RaisePropertyChanged(nameof(IsDeleteBreakout));
            }
        }

        public bool IsEndBreakout
        {
            get
            {
                return isEndBreakout;
            }
            set
            {
                isEndBreakout = value;
                RaisePropertyChanged(nameof(IsEndBreakout));
            }
        }

        public bool IsLeaveBreakout
        {
            get
            {
                return isLeaveBreakout;
            }
            set
            {
                isLeaveBreakout = value;
                RaisePropertyChanged(nameof(IsLeaveBreakout));
            }
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand with no CanExecute, so the
        /// command is always enabled.
        /// </summary>
        public ICommand DeleteBreakoutCommand
        {
            get
            {
                return new RelayCommand(() => DeleteBreakout());
            }
        }

        public ICommand EndBreakoutCommand
        {
            get
            {
                return new RelayCommand(() => EndBreakout());
            }
        }

        public ICommand LeaveBreakoutCommand
        {
            get
            {
                return new RelayCommand(() => LeaveBreakout());
            }
        }

        
        
        /// <summary>
        /// The message text is the only payload, so a recipient must match these exact strings:
        /// "DeleteBreakoutRoom", "EndBreakoutRoom" and "LeaveBreakoutRoom".
        /// </summary>
        private void DeleteBreakout()
        {
            Messenger.Default.Send(new NotificationMessageForConference("DeleteBreakoutRoom"));
        }

        private void EndBreakout()
        {
            Messenger.Default.Send(new NotificationMessageForConference("EndBreakoutRoom"));
        }

        private void LeaveBreakout()
        {
            Messenger.Default.Send(new NotificationMessageForConference("LeaveBreakoutRoom"));
        }

    }
}
