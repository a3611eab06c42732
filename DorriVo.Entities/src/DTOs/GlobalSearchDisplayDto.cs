/*
 * Holds one global-search result row, which can be a contact, a group with members or a VC room.
 * It also records flags for where a contact comes from, whether it is already in the list, whether
 * an invite is needed, and row selection. Every property writes its private field and then raises
 * a change notification named after itself through the inherited RaisePropertyChanged, so views
 * bound by name pick up changes. Clone makes a shallow copy, so a caller can change the copy's
 * flags and strings without touching the original row.
 */
using System;
using System.Collections.Generic;
using DorriVo.Entities.Ui;

namespace DorriVo.Entities.DTOs
{
    public class GlobalSearchDisplayDto : ProfilePicInfo, ICloneable
    {
        private string _id;
        private string _tenantId;
        private bool _isContactInList;
        /// <summary>
        /// DisplayInvite starts as an empty string rather than null, so string operations on an
        /// untouched row do not meet null.
        /// </summary>
        private string _displayInvite = string.Empty;
        private string _email;
        private string _phoneNo;
        private bool _isContact;
        private bool _isGroup;
        private bool _isVCS;
        private List<CallUserDto> _members;
        /// <summary>
        /// _noOfMembers holds text and backs the NoOfParticipants property; this class has no
        /// property called NoOfMembers.
        /// </summary>
        private string _noOfMembers;
        private string _ipaddress;
        /// <summary>
        /// _isSelected backs IsSelected and _rowSelected backs RowSelected. They are independent
        /// flags, and neither setter touches the other.
        /// </summary>
        private bool _isSelected;
        private bool _isActivated;
        private bool _rowSelected;
        private bool _isDirectoryContact;
        private bool _isPhoneContact;
        private bool _isExternalContact;
        /// <summary>
        /// _userStatus has no starting value, unlike the "offline" default on the other contact
        /// types, so UserStatus is null until set.
        /// </summary>
        private string _userStatus;
        private bool _inviteRequired;


        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.RaisePropertyChanged("Id");
            }
        }

        public string TenantId
        {
            get { return _tenantId; }
            set
            {
                _tenantId = value;
                base.RaisePropertyChanged("TenantId");
            }
        }

        public bool IsContactInList
        {
            get { return _isContactInList; }
            set
            {
                _isContactInList = value;
                base.RaisePropertyChanged("IsContactInList");
            }
        }

        public string DisplayInvite
        {
            get { return _displayInvite; }
            set
            {
                _displayInvite = value;
                base.RaisePropertyChanged("DisplayInvite");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                base.RaisePropertyChanged("Email");
            }
        }

        public string PhoneNo
        {
            get { return _phoneNo; }
            set
            {
                _phoneNo = value;
                base.RaisePropertyChanged("PhoneNo");
            }
        }

        public bool IsContact
        {
            get { return _isContact; }
            set
            {
                _isContact = value;
                base.RaisePropertyChanged("IsContact");
            }
        }

        public bool IsGroup
        {
            get { return _isGroup; }
            set
            {
                _isGroup = value;
                base.RaisePropertyChanged("IsGroup");
            }
        }

        public bool IsVCS
        {
            get { return _isVCS; }
            set
            {
                _isVCS = value;
                base.RaisePropertyChanged("IsVCS");
            }
        }

        public List<CallUserDto> Members
        {
            get { return _members; }
            // Only assigning a new list raises "Members". Changes made inside the list raise
            // nothing, because List<T> has no change events.
            set
            {
                _members = value;
                base.RaisePropertyChanged("Members");
            }
        }

        public string NoOfParticipants
        {
            get { return _noOfMembers; }
            // The value goes into _noOfMembers, but the notification uses "NoOfParticipants", the
            // property name, which is what bindings must match.
            set
            {
                _noOfMembers = value;
                base.RaisePropertyChanged("NoOfParticipants");
            }
        }

        public string IpAddress
        {
            get { return _ipaddress; }
            set
            {
                _ipaddress = value;
                base.RaisePropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// row selected flag of ui
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                base.RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                base.RaisePropertyChanged("IsActivated");
            }
        }
        public bool RowSelected
        {
            get { return _rowSelected; }
            set
            {
                _rowSelected = value;
                base.RaisePropertyChanged("RowSelected");
            }
        }

        /// <summary>
        /// get and sets if contact is a directory contact
        /// </summary>
        public bool IsDirectoryContact
        {
            get { return _isDirectoryContact; }
            set
            {
                // The directory, phone and external contact flags are separate fields, and nothing
                // here makes them exclusive, so more than one can be true at once.
                _isDirectoryContact = value;
                base.RaisePropertyChanged("IsDirectoryContact");
            }
        }

        /// <summary>
        /// get and sets if contact is a phone contact
        /// </summary>
        public bool IsPhoneContact
        {
            get { return _isPhoneContact; }
            set
            {
                _isPhoneContact = value;
                base.RaisePropertyChanged("IsPhoneContact");
            }
        }

        /// <summary>
        /// get and sets if contact is external
        /// </summary>
        public bool IsExternalContact
        {
            get { return _isExternalContact; }
            set
            {
                _isExternalContact = value;
                base.RaisePropertyChanged("IsExternalContact");
            }
        }

        /// <summary>
        /// get and sets user status
        /// </summary>
        public string UserStatus
        {
            get { return _userStatus; }
            set
            {
                _userStatus = value;
                base.RaisePropertyChanged("UserStatus");
            }
        }

        /// <summary>
        /// get and sets invite to dorrivo required
        /// </summary>
        public bool InviteRequired
        {
            get { return _inviteRequired; }
            set
            {
                // InviteRequired and DisplayInvite are set independently; nothing in this class
                // derives one from the other.
                _inviteRequired = value;
                base.RaisePropertyChanged("InviteRequired");
            }
        }

        /// <summary>
        /// MemberwiseClone copies the Members reference, so the copy and the original share one
        /// list. The string and bool fields still behave as independent values, because strings are
        /// immutable and bools are copied.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
