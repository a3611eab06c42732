/*
 * Renames one breakout room from the text the user typed. The command runs EditRoomNameMethod,
 * which picks the name, rejects blank names or names with restricted characters through an OK
 * dialog, and then calls the breakout room service. The call uses GlobalInstance.HistoryId and
 * this room's _ID. On success it records an analytics event, clears the input, and broadcasts a
 * "GetBreakoutRooms" conference notification. A service error or any exception is recorded as a
 * failure event.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Threading.Tasks;

namespace NORVITRO.ViewModels.Conference
{
    public class EditBreakRoomViewModel : RootViewModel
    {
        private readonly IBreakoutRoomService _breakoutRoomService;
        private readonly IServiceUtility _serviceUtility;
        
        /// <summary>
        /// A static identity shared by all instances, used to tag this class's log entries.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "EditBreakRoomViewModel" };

        private string _roomName;
        public string RoomName
        {
            get { return _roomName; }
            set { _roomName = value; RaisePropertyChanged("RoomName"); }
        }

        private string _editRoomName;
        public string EditRoomName
        {
            get { return _editRoomName; }
            set { _editRoomName = value; RaisePropertyChanged("EditRoomName"); }
        }

        private string _id;
        public string _ID
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("_ID"); }
        }

        public EditBreakRoomViewModel(IBreakoutRoomService breakoutRoomService, IServiceUtility serviceUtility, IMeetingDialogService dialogService) : base(dialogService)
        {
            _breakoutRoomService = breakoutRoomService;
            _serviceUtility = serviceUtility;
        }

        public System.Windows.Input.ICommand EditRoomNameCommand
        {
            // Each read of the property builds a new RelayCommand. The async lambda becomes a
            // fire-and-forget action, so EditRoomNameMethod catches its own exceptions.
            get { return new RelayCommand(async () => await EditRoomNameMethod()); }
        }

        private async Task EditRoomNameMethod()
        {
            try
            {
                // An empty or null EditRoomName keeps the current RoomName. Whitespace such as "
                // " is not empty, so it replaces RoomName and is then rejected by the next check.
                // RoomName is overwritten before validation, so a rejected entry remains in
                // RoomName.
                RoomName = string.IsNullOrEmpty(EditRoomName) ? RoomName : EditRoomName;
                if (string.IsNullOrWhiteSpace(RoomName))
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.BreakoutroomEmptyMsg, DorriVo.Common.Properties.Resources.BreakoutRoom);
                    return;
                }

                if (CommonUtility.CheckSpecialChar(RoomName))
                {
                    await DialogService.ShowOkDialog(Constants.CHARACTERRESTRICTIONS, DorriVo.Common.Properties.Resources.BreakoutRoom);
                    return;

                }

                // Sends the resolved name with the conference history id and this room's _ID.
                var getEditBreakoutRoomResult = await _breakoutRoomService.EditSingleBreakoutRoom(GlobalInstance.HistoryId, _ID, RoomName);
                if (!getEditBreakoutRoomResult.HasError)
                {
                    GAEditRoomEventStatus(GAConstants.GA_Success);
                    EditRoomName = string.Empty;
                    // Clearing the input before broadcasting means the next edit starts empty, and
                    // listeners on "GetBreakoutRooms" can refresh the room list.
                    Messenger.Default.Send(new NotificationMessageForConference("GetBreakoutRooms"));

                }
                else if (getEditBreakoutRoomResult.HasError)
                {
                    GAEditRoomEventStatus(GAConstants.GA_Failure);
                    // Shows the service's own message text to the user.
                    await DialogService.ShowOkDialog(getEditBreakoutRoomResult.Message, DorriVo.Common.Properties.Resources.BreakoutRoom);

                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged and counted as failures, but no dialog is shown.
                GAEditRoomEventStatus(GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, ex, "EditRoomNameMethod");

            }
        }

        /// <summary>
        /// Despite the parameter name, it carries either the success or the failure outcome
        /// constant for the rename analytics event.
        /// </summary>
        private void GAEditRoomEventStatus(string success)
        {
            _serviceUtility.TrackGAEvent(GAConstants.GA_BreakoutRoom, GAConstants.GA_RenameBreakoutRoom, success);
        }
    }
}
