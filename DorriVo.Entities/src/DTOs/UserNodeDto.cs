/*
 * Holds one user or contact entry for bindable lists: id, email and phone, tenant and meeting
 * data, role, presence, contact request state and selection flags. Each setter stores its value
 * and raises a change notification without touching any other property. IsRequestAccepted is the
 * one computed member: it reads the inherited Name rather than a stored flag. Clone returns a
 * shallow copy.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.Ui;
using System;

namespace DorriVo.Entities.DTOs
{

    public class UserNodeDto : ProfilePicInfo, ICloneable
    {
        #region private variable
        private string _id;
        private string _email;
        private string _phoneNo;
        private bool _isPhoneLabel;
        private bool _isEmailLabel;
        private string _tenantId;
        private string _meetingId;
        private string _pin;
        private bool _isSelected;
        private bool _isActivated;
        private bool _isAdmin;
        private bool _isOnline;
        /// <summary>
        /// Status starts as 'offline' while _isOnline starts false; the two are stored separately,
        /// and neither setter updates the other.
        /// </summary>
        private string _status = "offline";
        private string _requestStatus;
        private string _userRole;
        private bool _isFavourite;
        private string _requestTime;
        private string _contactType;
        private bool _isContact;
        private bool _isContactRequest;
        private bool _rowSelected;
        private bool _acceptedBySelf;
        #endregion

        #region Public Property
        public string Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        public string Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChanged("Email"); }
        }
        public string PhoneNo
        {
            get { return _phoneNo; }
            set { _phoneNo = value; RaisePropertyChanged("PhoneNo"); }
        }
        /// <summary>
        /// IsPhoneLabel and IsEmailLabel are independent flags; nothing here keeps them exclusive
        /// or ties them to whether PhoneNo or Email is set.
        /// </summary>
        public bool IsPhoneLabel
        {
            get { return _isPhoneLabel; }
            set { _isPhoneLabel = value; RaisePropertyChanged("IsPhoneLabel"); }
        }
        public bool IsEmailLabel
        {
            get { return _isEmailLabel; }
            set { _isEmailLabel = value; RaisePropertyChanged("IsEmailLabel"); }
        }
        public string TenantId
        {
            get { return _tenantId; }
            set { _tenantId = value; RaisePropertyChanged("TenantId"); }
        }
        public string MeetingId
        {
            get { return _meetingId; }
            set { _meetingId = value; RaisePropertyChanged("MeetingId"); }
        }
        public string Pin
        {
            get { return _pin; }
            set { _pin = value; RaisePropertyChanged("Pin"); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set { _isActivated = value; RaisePropertyChanged("IsActivated"); }
        }

        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { _isAdmin = value; RaisePropertyChanged("IsAdmin"); }
        }
        public bool IsOnline
        {
            get { return _isOnline; }
            set { _isOnline = value; RaisePropertyChanged("IsOnline"); }
        }
        public string Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        public string RequestStatus
        {
            get { return _requestStatus; }
            set { _requestStatus = value; RaisePropertyChanged("RequestStatus"); }
        }
        public string UserRole
        {
            get { return _userRole; }
            set { _userRole = value; RaisePropertyChanged("UserRole"); }
        }
        public bool IsFavourite
        {
            get { return _isFavourite; }
            set { _isFavourite = value; RaisePropertyChanged("IsFavourite"); }
        }
        /// <summary>
        /// True only for a non-blank Name that does not end with '(pending)'. For example, 'Sam
        /// (pending)' gives false, 'Sam' gives true, and null or spaces give false. The EndsWith
        /// check is case-sensitive, so '(Pending)' counts as accepted. This class raises no
        /// notification under this name, so a change to Name is not announced as a change here.
        /// </summary>
        public bool IsRequestAccepted
        {
            get { return !string.IsNullOrWhiteSpace(Name) && !Name.EndsWith("(pending)"); }
        }
        public string RequestTime
        {
            get { return _requestTime; }
            set { _requestTime = value; RaisePropertyChanged("RequestTime"); }
        }
        public string ContactType
        {
            get { return _contactType; }
            set { _contactType = value; RaisePropertyChanged("ContactType"); }
        }
        public bool IsContact
        {
            get { return _isContact; }
            set { _isContact = value; RaisePropertyChanged("IsContact"); }
        }
        public bool IsContactRequest
        {
            get { return _isContactRequest; }
            set { _isContactRequest = value; RaisePropertyChanged("IsContactRequest"); }
        }
        /// <summary>
        /// RowSelected is separate from IsSelected; setting one leaves the other unchanged.
        /// </summary>
        public bool RowSelected
        {
            get { return _rowSelected; }
            set { _rowSelected = value; RaisePropertyChanged("RowSelected"); }
        }
        public bool AcceptedBySelf
        {
            get { return _acceptedBySelf; }
            set { _acceptedBySelf = value; RaisePropertyChanged("AcceptedBySelf"); }
        }
        /// <summary>
        /// This class's own fields are strings and bools, so after the shallow copy, setting a
        /// property on the clone does not alter the original's value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

    }
}
