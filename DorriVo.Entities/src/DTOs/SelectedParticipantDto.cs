/*
 * Represents one participant picked into a selection, which may be a contact, a VC room or a group
 * with members. It also holds background and border colour strings and flags for removal, error
 * and mobile state. Every property except Members raises a change notification through the
 * inherited RaisePropertyChanged when set, and Clone returns a shallow copy.
 */
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs
{
    public class SelectedParticipantDto : ProfilePicInfo, ICloneable
    {
        private string _id;
        private string _email;
        private string _phoneNo;
        private string _tenantId;
        private bool _isContact;
        private bool _isVCRoom;
        private bool _isGroup;
        /// <summary>
        /// RemoveParticipants starts true and stays so until a caller clears it.
        /// </summary>
        private bool _removeParticipants = true;
        private bool _isErrorParticipant;
        /// <summary>
        /// BgColor reads and writes _borderColor, while BorderBrush reads and writes _borderBrush.
        /// Both are colour strings with preset starting values, and nothing here validates their
        /// format.
        /// </summary>
        private string _borderColor = "#F3F3F3";
        private string _borderBrush = "#EDEDED";
        private bool _isMobileUser; 

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.RaisePropertyChanged("Id");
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

        public string TenantId
        {
            get { return _tenantId; }
            set
            {
                _tenantId = value;
                base.RaisePropertyChanged("TenantId");
            }
        }

        /// <summary>
        /// Members is an auto-property, so assigning it raises no notification, and the list it
        /// holds is shared with any clone.
        /// </summary>
        public List<CallUserDto> Members { get; set; }


        public bool IsContact
        {
            get { return _isContact; }
            set
            {
                _isContact = value;
                base.RaisePropertyChanged("IsContact");
            }
        }

        public bool IsVCRoom
        {
            get { return _isVCRoom; }
            set
            {
                _isVCRoom = value;
                base.RaisePropertyChanged("IsVCRoom");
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

        /// <summary>
        /// MemberwiseClone copies the Members reference, so the copy and the original share one
        /// list, while the bool and string fields act as separate values.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }

        public bool RemoveParticipants
        {
            get { return _removeParticipants; }
            set
            {
                _removeParticipants = value;
                base.RaisePropertyChanged("RemoveParticipants");
            }
        }

        public string BgColor
        {
            get { return _borderColor; }
            set
            {
                // The notification name is "BgColor", matching the property rather than the
                // backing field's name.
                _borderColor = value;
                base.RaisePropertyChanged("BgColor");
            }
        }

        public string BorderBrush
        {
            get { return _borderBrush; }
            set
            {
                _borderBrush = value;
                base.RaisePropertyChanged("BorderBrush");
            }
        }
        
        /// <summary>
        /// IsErrorParticipant is a plain flag. Setting it does not change BgColor or BorderBrush;
        /// any colour change has to be assigned separately.
        /// </summary>
        public bool IsErrorParticipant
        {
            get { return _isErrorParticipant; }
            set
            {
                _isErrorParticipant = value;
                base.RaisePropertyChanged("IsErrorParticipant");
            }
        }
        
        /// <summary>
        /// Gets and Sets user is mobile or not
        /// </summary>
        public bool IsMobileUser
        {
            get { return _isMobileUser; }
            set
            {
                _isMobileUser = value;
                base.RaisePropertyChanged("IsMobileUser");
            }
        }
    }
}
