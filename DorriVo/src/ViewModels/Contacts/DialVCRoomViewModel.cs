/*
 * Lets the user dial a video-conferencing room by typing an IP address and choosing SIP or H.323,
 * then sends that address as a manual-IP invite for the current room. H323TypeCommand and
 * SIPTypeCommand set SelectedIpType, and ManulIpAddress updates IsChanged as the user types.
 * StartCallCommand validates the address, builds the invite request and hands it to the VC model.
 * GAEventStatus reports every outcome under an event chosen by the selected protocol.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using System;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Contacts
{
    public class DialVCRoomViewModel : RootViewModel
    {
        #region Confroom
        #region Variables
        private readonly IVCModel _vCModel;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Same instance given to the base constructor, kept here with its meeting-specific type so
        /// it can be passed to InviteVC.
        /// </summary>
        private readonly IMeetingDialogService _dialogService;
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "DialVCRoomViewModel" };
        private string _manulIpAddress;
        /// <summary>
        /// SIP is the protocol used until the user picks H.323.
        /// </summary>
        private string _selectedIpType = Constants.SIP;
        private bool vcRoomTypeVisibility;
        private bool _isChanged;
        #endregion
        #region Properties
        public string SelectedIpType
        {
            get
            {
                return _selectedIpType;
            }
            set
            {
                _selectedIpType = value;
                RaisePropertyChanged();
            }
        }

        public string ManulIpAddress
        {
            get
            {
                return _manulIpAddress;
            }
            set
            {
                _manulIpAddress = value;
                RaisePropertyChanged();
                // Uses IsNullOrEmpty rather than a whitespace check, so typing only spaces still
                // marks the field as changed; StartCallMethod rejects such input after trimming.
                IsChanged = !string.IsNullOrEmpty(ManulIpAddress);
            }
        }

        public bool VcRoomTypeVisibility { get { return vcRoomTypeVisibility; } set { vcRoomTypeVisibility = value; RaisePropertyChanged(); } }

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Constructor
        public DialVCRoomViewModel(IMeetingDialogService dialogService, IVCModel vCModel, IServiceUtility serviceUtility) : base(dialogService)
        {
            _vCModel = vCModel;
            _serviceUtility = serviceUtility;
            _dialogService = dialogService;
        }
        #endregion

        #region Commands
        public ICommand H323TypeCommand => new RelayCommand(() =>
          {
              SelectedIpType = "H.323";
          });

        public ICommand StartCallCommand => new RelayCommand(async () => await StartCallMethod());

        public ICommand SIPTypeCommand => new RelayCommand(() =>
        {
            SelectedIpType = Constants.SIP;
        });
        #endregion


        #region Methods      

        private async System.Threading.Tasks.Task StartCallMethod()
        {
            try
            {
                LoaderVisibility = true;
                // ManulIpAddress?.Trim() gives null for a null address and an empty string for
                // spaces only, so both fail the first test before IsValidIP is reached; the IP
                // check itself runs on the trimmed text.
                if (string.IsNullOrEmpty(ManulIpAddress?.Trim()) || !CustomValidation.IsValidIP(ManulIpAddress.Trim()))
                {
                    await DialogService.ShowOkDialog(Resources.InvalidIp, Resources.lblDialOutRoom);
                    GAEventStatus(GAConstants.GA_Failure);
                    return;
                }
                var inviteDtl = new VCInviteDtl();
                // The room ID comes from the global room details as a string; no VC room IDs are
                // sent, only the single manual address.
                inviteDtl.roomID = System.Convert.ToString(GlobalInstance.RoomDetails.roomid);
                inviteDtl.vcIds = new System.Collections.Generic.List<string>();
                inviteDtl.manualIps = new System.Collections.Generic.List<ManualIps>();
                // The trimmed address that was validated is the one sent.
                inviteDtl.manualIps.Add(new ManualIps { type = SelectedIpType, ipaddress = ManulIpAddress.Trim() });

                // The dialog service goes along to InviteVC; the overlay closes only when it
                // reports success, so a failed invite leaves the dial form open for another try.
                var isInvited = await _vCModel.InviteVC(inviteDtl, _dialogService);
                if (isInvited)
                {
                    CloseOverlayViews();
                }
                GAEventStatus(isInvited ? GAConstants.GA_Success : GAConstants.GA_Failure);
            }
            catch (Exception e)
            {
                GAEventStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, "InviteVC", e);
                // The loader flag is cleared in finally only after this dialog has been awaited.
                await DialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMessage, true, "");
            }
            finally
            {
                LoaderVisibility = false;
            }
        }


        private void GAEventStatus(string status)
        {
            // Compared to the literal "SIP", so any other value, including "H.323", is tracked
            // under the H event.
            if (SelectedIpType == "SIP")
                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_DialVCRoomSIP, status);
            else
                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_DialVCRoomH, status);
        }
        #endregion
        #endregion
    }
}
