/*
 * Drives a yes/no confirmation overlay that is reused for several actions: granting or revoking
 * co-host, choosing between one occurrence and a whole recurring series, and muting all
 * participants. The mode flags MakeHost, RevokeHost and IsDeleteRecur, along with the texts, are
 * set on the instance before it is shown. YesCommand and NoCommand pick the action from those
 * flags and leave the outcome in UserDialogResult and WaitingForConfirmation. Button texts start
 * from the shared yes/no resource strings.
 */
using System.Resources;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.DTOs.Conference;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Conference;

namespace NORVITRO.ViewModels.Conference
{
    public class MuteDialogViewModel : RootViewModel
    {
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Target user id that YesMethod puts into the co-host message.
        /// </summary>
        public string SelectedUserId { get; set; }
        private string _yesBtntext = DorriVo.Common.Properties.Resources.StrYes;

        public string YesBtntext
        {
            get { return _yesBtntext; }
            set
            {
                _yesBtntext = value;
                RaisePropertyChanged(nameof(YesBtntext));
            }
        }

        private string _noBtntext = DorriVo.Common.Properties.Resources.strNo;
        private bool _isDeleteRecur;

        public string NoBtntext
        {
            get { return _noBtntext; }
            set
            {
                _noBtntext = value;
                RaisePropertyChanged(nameof(NoBtntext));
            }
        }

        /// <summary>
        /// Only written in the recurring-delete mode; other modes leave whatever value it already
        /// held.
        /// </summary>
        public DialogResult UserDialogResult { get; set; }


        public bool IsDeleteRecur
        {
            get { return _isDeleteRecur; }
            set
            {
                _isDeleteRecur = value;
                RaisePropertyChanged(nameof(IsDeleteRecur));
            }
        }

        private bool _isJustOnceVisibility;

        public bool IsJustOnceVisibility
        {
            get { return _isJustOnceVisibility; }
            set
            {
                _isJustOnceVisibility = value;
                RaisePropertyChanged(nameof(IsJustOnceVisibility));
            }
        }

        private bool _isJustThis = true;

        /// <summary>
        /// IsJustThis and IsEntireSeries act as a radio pair: setting one to true sets the other to
        /// false, and that inner set with false does not recurse further. Setting one to false does
        /// not turn the other on, so both can end up false.
        /// </summary>
        public bool IsJustThis
        {
            get { return _isJustThis; }
            set
            {
                _isJustThis = value;
                RaisePropertyChanged(nameof(IsJustThis));
                if (_isJustThis)
                {
                    IsEntireSeries = false;
                }
            }
        }

        /// <summary>
        /// Default right margin of 125.
        /// </summary>
        private Thickness _margin = new Thickness(0, 0, 125, 0);

        public Thickness Margin
        {
            get { return _margin; }
            set
            {
                _margin = value;
                RaisePropertyChanged(nameof(Margin));
            }
        }

        private bool _isEntireSeries;

        public bool IsEntireSeries
        {
            get { return _isEntireSeries; }
            set
            {
                _isEntireSeries = value;
                RaisePropertyChanged(nameof(IsEntireSeries));
                if (_isEntireSeries)
                {
                    IsJustThis = false;
                }
            }
        }

        private string _header;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Starts true; AllowParticipantsCommand flips it on each run.
        /// </summary>
        private bool _allowParticipants = true;

        public bool AllowParticipants
        {
            get { return _allowParticipants; }
            set
            {
                _allowParticipants = value;
                RaisePropertyChanged(nameof(AllowParticipants));
            }
        }

        private bool _makeHost;

        public bool MakeHost
        {
            get { return _makeHost; }
            set
            {
                _makeHost = value;
                RaisePropertyChanged(nameof(MakeHost));
            }
        }

        private bool _revokeHost;

        public bool RevokeHost
        {
            get { return _revokeHost; }
            set
            {
                _revokeHost = value;
                RaisePropertyChanged(nameof(RevokeHost));
            }
        }
        /// <summary>
        /// Set by UpdateDialogService and cleared when Yes or No closes the overlay.
        /// </summary>
        public bool WaitingForConfirmation { get; set; }


        public MuteDialogViewModel(IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _serviceUtility = serviceUtility;
        }

        #region Commands

        public ICommand AllowParticipantsCommand => new RelayCommand(() =>
        {
            ToggleAllowParticipants();
        });

        public ICommand YesCommand => new RelayCommand(() =>
        {
            YesMethod();
        });

        public ICommand NoCommand => new RelayCommand(() =>
        {
            NoMethod();
        });

        #endregion

        #region Methods

        public void UpdateDialogService(IDialogService dialogService)
        {
            // Replaces the inherited dialog service and marks the dialog as waiting for an answer.
            DialogService = dialogService;
            WaitingForConfirmation = true;
        }


        private void ToggleAllowParticipants()
        {
            AllowParticipants = !AllowParticipants;
        }

        private void YesMethod()
        {
            // Modes are checked in the order MakeHost, RevokeHost, IsDeleteRecur, then mute-all,
            // so when several flags are set only the first applies.
            if (MakeHost)
            {
                MessengerInstance.Send(new CoHostDto
                {
                    userId = SelectedUserId,
                    makeCoHost = true
                });
                // The co-host branches send a CoHostDto and return early, so this method neither
                // closes the overlay nor clears WaitingForConfirmation for them.
                return;
            }
            else if (RevokeHost)
            {
                MessengerInstance.Send(new CoHostDto
                {
                    userId = SelectedUserId,
                    makeCoHost = false
                });
                return;
            }
            else
            {
                if (IsDeleteRecur)
                {
                    // With both radio options false, this records EntireSeries.
                    UserDialogResult = IsJustThis ? DialogResult.JustThis : DialogResult.EntireSeries;
                }
                else
                {
                    // The default mode broadcasts the mute-all notification on the default
                    // messenger and records a success analytics event.
                    Messenger.Default.Send(new NotificationMessageForConference(Constants.MuteAll));
                    _serviceUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ParticipantsMute, GAConstants.GA_Success, false);
                }
            }

            CloseOverlayViews(false);
            WaitingForConfirmation = false;

        }

        private void NoMethod()
        {
            // No only records a result in the recurring-delete mode; every mode then closes the
            // overlay and clears the waiting flag.
            if (IsDeleteRecur)
            {
                UserDialogResult = DialogResult.No;
            }

            CloseOverlayViews(false);
            WaitingForConfirmation = false;
        }

        #endregion
    }
}
