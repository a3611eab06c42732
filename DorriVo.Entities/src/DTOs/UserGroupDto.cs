/*
 * Holds one user group for a bindable list: id, title, avatar, owner details, member list,
 * selection and favourite flags. Every setter stores its value and raises a change notification.
 * The Title and Members setters also set IsChanged to true, and Title additionally copies its
 * value into the inherited Name. IsChanged is never cleared here; it stays true until a caller
 * sets it false. Clone makes a shallow copy.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs
{
    public class UserGroupDto : ProfilePicInfo, ICloneable

    {
        #region private variable
        private string _id;
        private string _title;
        private string _avatar;
        private string _ownerName;
        private string _ownerphoneNo;
        private string _ownerEmailId;
        private string _ownerTenantId;
        private bool _isSelected;
        private List<CallUserDto> _members;
        private CallUserDto _selectedMember;
        private bool _isEditButtonVisible;
        private string _noOfParticipants;
        private int _noOfMembers;
        private bool _isFavourite;
        private bool _isChanged;
        private bool _isOngoingCall;
        #endregion

        #region Public Property
        public string Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        public string Title
        {
            get { return _title; }
            // The value is copied to Name before the Title notification, and IsChanged is set
            // after it. Any assignment counts as a change, even the same title or the first one
            // made while filling the object, so a freshly populated group reads IsChanged as true.
            set { _title = value; Name = _title; RaisePropertyChanged("Title"); IsChanged = true; }
        }

        public string Avatar
        {
            get { return _avatar; }
            set { _avatar = value; RaisePropertyChanged("Avatar"); }
        }

        public string OwnerName
        {
            get { return _ownerName; }
            set { _ownerName = value; RaisePropertyChanged("OwnerName"); }
        }
        public string OwnerPhoneNo
        {
            get { return _ownerphoneNo; }
            set { _ownerphoneNo = value; RaisePropertyChanged("OwnerPhoneNo"); }
        }
        public string OwnerEmailId
        {
            get { return _ownerEmailId; }
            set { _ownerEmailId = value; RaisePropertyChanged("OwnerEmailId"); }
        }
        public string OwnerTenantId
        {
            get { return _ownerTenantId; }
            set { _ownerTenantId = value; RaisePropertyChanged("OwnerTenantId"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
        public List<CallUserDto> Members
        {
            get { return _members; }
            // Only replacing the list marks the group changed; adding to or removing from the
            // existing List raises nothing and leaves IsChanged alone.
            set { _members = value; RaisePropertyChanged("Members"); IsChanged = true; }
        }

        public CallUserDto SelectedMember
        {
            get { return _selectedMember; }
            set { _selectedMember = value; RaisePropertyChanged("SelectedMember"); }
        }

        public bool IsEditButtonVisible
        {
            get { return _isEditButtonVisible; }
            set { _isEditButtonVisible = value; RaisePropertyChanged("IsEditButtonVisible"); }
        }
        /// <summary>
        /// NoOfParticipants is text and NoOfMembers is an int; neither is computed from Members, so
        /// either can differ from Members.Count.
        /// </summary>
        public string NoOfParticipants
        {
            get { return _noOfParticipants; }
            set { _noOfParticipants = value; RaisePropertyChanged("NoOfParticipants"); }
        }

        public int NoOfMembers
        {
            get { return _noOfMembers; }
            set { _noOfMembers = value; RaisePropertyChanged("NoOfMembers"); }
        }
        public bool IsFavourite
        {
            get { return _isFavourite; }
            set { _isFavourite = value; RaisePropertyChanged("IsFavourite"); }
        }
        /// <summary>
        /// Shallow copy: the clone shares the Members list and the SelectedMember object with the
        /// original, so editing members through either one shows in both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        public bool IsChanged
        {
            get { return _isChanged; }
            set { _isChanged = value; RaisePropertyChanged("IsChanged"); }
        }

        public bool IsOngoingCall
        {
            get { return _isOngoingCall; }
            set { _isOngoingCall = value; RaisePropertyChanged("IsOngoingCall"); }
        }
        #endregion
    }
}
