/*
 * Represents one favourites entry, which can be a single contact, a VC room or a group call with
 * its member list. Alongside the contact details it carries flags for the chat option, favourite
 * state, row selection and highlight. Each property stores into a private field and then raises a
 * change notification named after itself through the inherited RaisePropertyChanged. Clone gives a
 * shallow copy, for callers that need a separate row object.
 */
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs
{
    public class FavouriteDto : ProfilePicInfo, ICloneable
    {
        private string _id;
        private string _email;
        private string _phoneNo;
        private string _ipaddress;
        private bool _singleCall;
        private bool _isVCRoom;
        /// <summary>
        /// _isShowChatBtn backs IsShowChatOption and starts true, so the option reads as on until a
        /// caller clears it.
        /// </summary>
        private bool _isShowChatBtn = true;
        private bool _isGroupCall;
        private List<CallUserDto> _members;
        private bool _isFavourite;
        /// <summary>
        /// Status begins as "offline", so it is not null before its first assignment.
        /// </summary>
        private string _status = "offline";
        private bool _isSelected;
        /// <summary>
        /// NoOfParticipants is text while NoOfMembers is an int. They are stored separately, and
        /// nothing here keeps them in step with each other or with Members.Count.
        /// </summary>
        private string _noOfParticipants;
        private int _noOfMembers;
        private bool _isRowSelected;
        private bool _isRowHighlighted;
        private string _chatThreadId;

        /// <summary>
        /// _Id is the public property over _id, and its notification name "_Id" includes the
        /// underscore, so bindings must use that name.
        /// </summary>
        public string _Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("_Id");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        public string PhoneNo
        {
            get { return _phoneNo; }
            set
            {
                _phoneNo = value;
                RaisePropertyChanged("PhoneNo");
            }
        }

        public string Ipaddress
        {
            get { return _ipaddress; }
            set
            {
                _ipaddress = value;
                RaisePropertyChanged("Ipaddress");
            }
        }

        public bool SingleCall
        {
            get { return _singleCall; }
            set
            {
                _singleCall = value;
                RaisePropertyChanged("SingleCall");
            }
        }

        public bool IsVCRoom
        {
            get { return _isVCRoom; }
            set
            {
                _isVCRoom = value;
                RaisePropertyChanged("IsVCRoom");
            }
        }


        public bool IsShowChatOption
        {
            get { return _isShowChatBtn; }
            set
            {
                _isShowChatBtn = value;
                RaisePropertyChanged("IsShowChatOption");
            }
        }

        public bool IsGroupCall
        {
            get { return _isGroupCall; }
            set
            {
                _isGroupCall = value;
                RaisePropertyChanged("IsGroupCall");
            }
        }

        /// <summary>
        /// Member of publisher(if this instance IsGroup flag is true)
        /// </summary>
        public List<CallUserDto> Members
        {
            get { return _members; }
            // Only replacing the whole list raises "Members". Adding or removing items in the
            // existing List raises nothing, since List<T> has no change events.
            set
            {
                _members = value;
                RaisePropertyChanged("Members");
            }
        }

        public bool IsFavourite
        {
            get { return _isFavourite; }
            set
            {
                _isFavourite = value;
                RaisePropertyChanged("IsFavourite");
            }
        }

        /// <summary>
        /// Status of Contact
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                base.RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// FabId for the group
        /// </summary>
        public string FabId { get; set; }

        /// <summary>
        /// row selected flag of ui
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        public string NoOfParticipants
        {
            get { return _noOfParticipants; }
            set
            {
                _noOfParticipants = value;
                RaisePropertyChanged("NoOfParticipants");
            }
        }

        public int NoOfMembers
        {
            get { return _noOfMembers; }
            set
            {
                _noOfMembers = value;
                RaisePropertyChanged("NoOfMembers");
            }
        }

        /// <summary>
        /// row selected flag of ui
        /// </summary>
        public bool IsRowSelected
        {
            get { return _isRowSelected; }
            set
            {
                // IsRowSelected has its own field apart from IsSelected, and setting one never
                // changes the other.
                _isRowSelected = value;
                RaisePropertyChanged("IsRowSelected");
            }
        }

        public bool IsRowHighlighted
        {
            get { return _isRowHighlighted; }
            set
            {
                _isRowHighlighted = value;
                RaisePropertyChanged("IsRowHighlighted");
            }
        }

        public string ChatThreadId
        {
            get { return _chatThreadId; }
            set
            {
                _chatThreadId = value;
                RaisePropertyChanged("ChatThreadId");
            }
        }

        /// <summary>
        /// The copy shares the original's Members list instance, so adding a member through either
        /// one is seen by both. Assigning a new list to one leaves the other's list in place.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
