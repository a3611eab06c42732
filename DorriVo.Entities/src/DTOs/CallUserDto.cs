/*
 * Describes a contact as shown in call lists: presence, email and phone, tenant, IP address and
 * display flags. Each value sits in a backing field whose setter raises a change notification
 * through the inherited RaisePropertyChanged. CallUserViewModelComparer lets hash-based
 * collections and LINQ set operations such as Distinct treat two instances as one contact when
 * their UserId, Name and Email match, whatever their object identity.
 */
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs
{
    public class CallUserDto : ProfilePicInfo
    {

        /// <summary>
        /// Status starts as "offline", so reading it before any assignment returns that string
        /// rather than null.
        /// </summary>
        private string _status = "offline";

        private string _email;
        private string _phoneNo;
        private string _vcId;
        private string _ipaddress;
        private bool _isDataProtection;
        private string _tenantId;
        private bool _isOTT;
        /// <summary>
        /// TextFontSize starts at 16 until a caller assigns another size.
        /// </summary>
        private int _textFontSize = 16;
        private bool _isCloseVisible;
        private bool _isAdminVisible;
        private string _id;
        private bool _isLoginUser;

        /// <summary>
        /// Status of Contact
        /// </summary>
        public string Status
        {
            get { return _status; }
            // Like every setter in this class, this one raises the notification on each
            // assignment, even when the new value equals the old one.
            set
            {
                _status = value;
                base.RaisePropertyChanged("Status");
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

        /// <summary>
        /// type is an auto-property and, unlike its neighbours, raises no notification when it
        /// changes.
        /// </summary>
        public string type { get; set; }
        public string vcId
        {
            get { return _vcId; }
            set
            {
                _vcId = value;
                // The notification name "vcId" keeps the property's lower-case spelling, and a
                // binding has to use that exact name.
                base.RaisePropertyChanged("vcId");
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

        public bool IsDataProtection
        {
            get { return _isDataProtection; }
            set
            {
                _isDataProtection = value;
                base.RaisePropertyChanged("IsDataProtection");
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

        public bool IsOTT
        {
            get { return _isOTT; }
            set
            {
                _isOTT = value;
                base.RaisePropertyChanged("IsOTT");
            }
        }

        /// <summary>
        /// gets and sets font size fot textblock
        /// </summary>
        public int TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                _textFontSize = value;
                base.RaisePropertyChanged("TextFontSize");
            }
        }

        public bool IsCloseVisible
        {
            get { return _isCloseVisible; }
            set
            {
                _isCloseVisible = value;
                base.RaisePropertyChanged("IsCloseVisible");
            }
        }

        public bool IsAdminVisible
        {
            get { return _isAdminVisible; }
            set
            {
                _isAdminVisible = value;
                base.RaisePropertyChanged("IsAdminVisible");
            }
        }

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.RaisePropertyChanged("Id");
            }
        }

        public bool IsLoginUser
        {
            get { return _isLoginUser; }
            set
            {
                _isLoginUser = value;
                base.RaisePropertyChanged("IsLoginUser");
            }
        }
    }

    /// <summary>
    /// Equality comparer over CallUserDto for hash-based collections and distinct filtering. Equal
    /// instances must hash equally, and they do here, because the hash uses only fields that Equals
    /// also compares.
    /// </summary>
    public class CallUserViewModelComparer : IEqualityComparer<CallUserDto>
    {
        #region Public Method(s)

        /// <summary>
        /// The same reference, or two nulls, counts as equal, and one null alone does not.
        /// Otherwise UserId, Name and Email must all match under ordinal string equality, so "A@x"
        /// and "a@x" differ.
        /// </summary>
        public bool Equals(CallUserDto x, CallUserDto y)
        {
            //Check whether the compared objects reference the same data.   
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.   
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether the items' properties are equal.   
            return x.UserId == y.UserId && x.Name == y.Name && x.Email == y.Email;
        }

        /// <summary>
        /// The hash leaves UserId out and combines only Name and Email. It stays consistent with
        /// Equals, since equal items share those two fields, and items that differ only by UserId
        /// land in the same bucket and are told apart by Equals.
        /// </summary>
        public int GetHashCode(CallUserDto obj)
        {
            if (Object.ReferenceEquals(obj, null)) return 0;

            // A null Name or Email counts as 0, so an instance with both null hashes to 0, the
            // same value a null instance gets.
            int hashItemName = obj.Name == null ? 0 : obj.Name.GetHashCode();

            // XOR cancels equal values, so a contact whose Name and Email are the same string
            // hashes to 0. For example, both "ann" gives h ^ h = 0.
            int hashItemEmail = obj.Email == null ? 0 : obj.Email.GetHashCode();

            //Calculate the hash code for the item.   
            return hashItemName ^ hashItemEmail;
        }

        #endregion
    }
}
