/*
 * Holds the bindable state for one breakout room and for each participant listed in it, for a
 * conference view to display. Every setter stores the value and then calls RaisePropertyChanged
 * with the property's name as a literal string. It does not compare against the old value, so
 * assigning the same value still notifies bindings. Neither type does any loading, validation or
 * service calls; other code fills in the properties, and the view reacts to the change
 * notifications. A room's participants are reached through RoomMates, and SelectedRoomMate holds
 * the one currently picked.
 */
using DorriVo.Common;
using DorriVo.Entities.Messages;
using DorriVo.Entities.Ui;
using DorriVo.Entities.ResponseModels;
using System.Collections.ObjectModel;
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;

namespace NORVITRO.ViewModels.Conference
{
    /// <summary>
    /// One breakout room as the UI sees it; the parameterless constructor leaves every field null
    /// or false except ShowRoomName and IsRoomIconsEnable, which start true.
    /// </summary>
    public class BreakoutRoomViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _id;
        private string _name;
        private bool isDeleted;
        private string roomCount;
        private string _status;
        private string _historyId;
        private string _tenantId;
        private string _userId;
        /// <summary>
        /// Starts true, so the room name shows until some caller turns it off.
        /// </summary>
        private bool showRoomName = true;
        /// <summary>
        /// Starts true, so the room's icons are enabled by default.
        /// </summary>
        private bool _isRoomIconsEnable = true;
        private bool _isRoomExpanded;
        private bool _isMoveParticipantsPopup;
        private bool _isAddParticipantsPopup;
        private bool _isMoveParticipantsPopupOpen;
        private bool _isExitRoomVisible;

        /// <summary>
        /// Stays null until a caller assigns a collection, so bindings and code reading RoomMates
        /// must allow for null before the first assignment.
        /// </summary>
        private ObservableCollection<BreakoutRoomParticipant> _roomMates;
        private BreakoutRoomParticipant _selectedRoomMate;
        private string _roomID;
        private string _roomKey;
        private string _roomUrl;
        private string _extension;
        private string _dorrivoId;
        private string _roomPIN;
        private string _vpin;
        private string _breakoutRoom;

        /// <summary>
        /// Exposes the shared resource loader instance so XAML can bind to localized text through
        /// this view model.
        /// </summary>
        public DorriVoResourceLoader Resources => DorriVoResourceLoader.Instance;

        /// <summary>
        /// The notification string is "_ID", including the underscore, so any binding must use that
        /// exact path.
        /// </summary>
        public string _ID
        {
            get { return _id; }
            // The name passed to RaisePropertyChanged must match the property name; if the
            // property is renamed and the string is not, bound views stop refreshing.
            set { _id = value; RaisePropertyChanged("_ID"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }


        public bool IsDeleted
        {
            get { return isDeleted; }
            set { isDeleted = value; RaisePropertyChanged("IsDeleted"); }
        }

        public string RoomCount
        {
            get { return roomCount; }
            set { roomCount = value; RaisePropertyChanged("RoomCount"); }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }

        public string HistoryId
        {
            get { return _historyId; }
            set { _historyId = value; RaisePropertyChanged("HistoryId"); }
        }

        public string TenantId
        {
            get { return _tenantId; }
            set { _tenantId = value; RaisePropertyChanged("TenantId"); }
        }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; RaisePropertyChanged("UserId"); }
        }

        /// <summary>
        /// Property to check whether the room is expanded or not
        /// </summary>
        public bool IsRoomExpanded
        {
            get { return _isRoomExpanded; }
            set
            {
                _isRoomExpanded = value;
                RaisePropertyChanged("IsRoomExpanded");
            }
        }

        /// <summary>
        /// Property to check whether the MoveParticipants popup is open or not
        /// </summary>
        public bool IsMoveParticipantsPopup
        {
            get { return _isMoveParticipantsPopup; }
            set
            {
                _isMoveParticipantsPopup = value;
                RaisePropertyChanged("IsMoveParticipantsPopup");
            }
        }

        /// <summary>
        /// Property to check whether the AddParticipants popup is open or not
        /// </summary>
        public bool IsAddParticipantsPopup
        {
            get { return _isAddParticipantsPopup; }
            set
            {
                _isAddParticipantsPopup = value;
                RaisePropertyChanged("IsAddParticipantsPopup");
            }
        }

        public bool IsMoveParticipantsPopupOpen
        {
            get { return _isMoveParticipantsPopupOpen; }
            set { _isMoveParticipantsPopupOpen = value; RaisePropertyChanged("IsMoveParticipantsPopupOpen"); }
        }

        public bool IsExitRoomVisible
        {
            get { return _isExitRoomVisible; }
            set { _isExitRoomVisible = value; RaisePropertyChanged("IsExitRoomVisible"); }
        }
        public bool ShowRoomName
        {
            get { return showRoomName; }
            set { showRoomName = value; RaisePropertyChanged("ShowRoomName"); }
        }

        /// <summary>
        /// Replacing the whole collection raises RoomMates, while adding or removing items is
        /// reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<BreakoutRoomParticipant> RoomMates
        {
            get { return _roomMates; }
            set { _roomMates = value; RaisePropertyChanged("RoomMates"); }
        }

        public BreakoutRoomParticipant SelectedRoomMate
        {
            get { return _selectedRoomMate; }
            set { _selectedRoomMate = value; RaisePropertyChanged("SelectedRoomMate"); }
        }
        public string RoomID
        {
            get { return _roomID; }
            set { _roomID = value; RaisePropertyChanged("RoomID"); }
        }
        public string RoomKey
        {
            get { return _roomKey; }
            set { _roomKey = value; RaisePropertyChanged("RoomKey"); }
        }
        public string RoomUrl
        {
            get { return _roomUrl; }
            set { _roomUrl = value; RaisePropertyChanged("RoomUrl"); }
        }
        public string Extension
        {
            get { return _extension; }
            set { _extension = value; RaisePropertyChanged("Extension"); }
        }
        public string DorrivoId
        {
            get { return _dorrivoId; }
            set { _dorrivoId = value; RaisePropertyChanged("DorrivoId"); }
        }
        public string RoomPIN
        {
            get { return _roomPIN; }
            set { _roomPIN = value; RaisePropertyChanged("RoomPIN"); }
        }
        public string Vpin
        {
            get { return _vpin; }
            set { _vpin = value; RaisePropertyChanged("Vpin"); }
        }
        public bool IsRoomIconsEnable
        {
            get { return _isRoomIconsEnable; }

            set
            {
                _isRoomIconsEnable = value; RaisePropertyChanged("IsRoomIconsEnable");
            }


        }
        /// <summary>
        /// Stored in the field _breakoutRoom but published under the name BreakoutRoomName.
        /// </summary>
        public string BreakoutRoomName
        {
            get { return _breakoutRoom; }
            set { _breakoutRoom = value; RaisePropertyChanged("BreakoutRoomName"); }
        }

        public BreakoutRoomViewModel()
        {

        }
    }

    /// <summary>
    /// One participant row inside a room; it extends ProfilePicInfo and adds connection and device
    /// details plus the flags for the move-participants menu.
    /// </summary>
    public class BreakoutRoomParticipant : ProfilePicInfo
    {
        private string participantUri;
        /// <summary>
        /// Declared with new, it hides any Resources member inherited from ProfilePicInfo, so code
        /// holding the base type sees the base member rather than this one.
        /// </summary>
        public new DorriVoResourceLoader Resources => DorriVoResourceLoader.Instance;

        /// <summary>
        /// Starts true, so the move option shows for a participant unless a caller hides it.
        /// </summary>
        private bool moveParticipantsVisible = true;

        /// <summary>
        /// Nullable so callers can leave the legacy state unknown, but it starts as false rather
        /// than null.
        /// </summary>
        private bool? isLegacy = false;
        private string ipAddress;
        private bool _isMoveParticipantsPopupOpen;
        private string participantId;
        private string deviceId;
        private bool _isMobileUser;

        public string ParticipantUri
        {
            get { return participantUri; }
            set { participantUri = value; RaisePropertyChanged("ParticipantUri"); }
        }

        /// <summary>
        /// Property to check whether the MoveParticipants is visible or not
        /// </summary>
        public bool MoveParticipantsVisible
        {
            get { return moveParticipantsVisible; }
            set
            {
                moveParticipantsVisible = value;
                RaisePropertyChanged("MoveParticipantsVisible");
            }
        }

        public bool? IsLegacy
        {
            get { return isLegacy; }
            set
            {
                isLegacy = value;
                RaisePropertyChanged("IsLegacy");
            }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; RaisePropertyChanged("IpAddress"); }
        }

        /// <summary>
        /// Tracks a move popup for this participant alone, separate from the room-level
        /// IsMoveParticipantsPopupOpen on BreakoutRoomViewModel.
        /// </summary>
        public bool IsMoveParticipantsPopupOpen
        {
            get { return _isMoveParticipantsPopupOpen; }
            set { _isMoveParticipantsPopupOpen = value; RaisePropertyChanged("IsMoveParticipantsPopupOpen"); }
        }

        public string ParticipantId
        {
            get { return participantId; }
            set { participantId = value; RaisePropertyChanged("ParticipantId"); }
        }
        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; RaisePropertyChanged("DeviceId"); }
        }
        public bool IsMobileUser
        {
            get { return _isMobileUser; }
            set { _isMobileUser = value; RaisePropertyChanged("IsMobileUser"); }
        }
    }
}
