/*
 * Holds one meeting participant as shown in participant lists: identity and reach details,
 * presence, the meeting it belongs to, and flags for selection, errors, host and co-host roles,
 * self, mobile and unregistered users. Each property declared here except IsCoHost writes a
 * private field and then raises a notification named after itself through the inherited
 * RaisePropertyChanged, so bound views refresh. IsCoHost is a plain auto-property.
 */
using DorriVo.Entities.Ui;

namespace DorriVo.Entities.Meetings
{
    public class ParticipantDto : ProfilePicInfo
    {
        private string _id;
        /// <summary>
        /// Status begins as "offline", so a fresh participant reports that presence rather than
        /// null until updated.
        /// </summary>
        private string _status = "offline";
        private string _email;
        private string _phoneNo;
        private bool _isVCRoom;
        /// <summary>
        /// StatusVisible starts true, so status is marked visible until a caller turns it off.
        /// </summary>
        private bool _statusVisible = true;
        private string _meetingId;
        private bool _isMobileUser;
        private bool _isErrorParticipant;
        /// <summary>
        /// RemoveAbleUniqeId is plain text, and nothing here checks that it is unique within any
        /// list.
        /// </summary>
        private string _removeAbleUniqeId;
        private bool _isSelected;
        /// <summary>
        /// HostLabel is text kept apart from IsCoHost and IsSelfUser; nothing here derives the
        /// label from those flags.
        /// </summary>
        private string _hostLabel;
        private bool _isSelfUser;
        private bool _isUnRegisteredUser;

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                base.RaisePropertyChanged("Id");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                // Like every notifying setter here, it raises the notification on each assignment,
                // even when the value is unchanged.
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

        public bool IsVCRoom
        {
            get { return _isVCRoom; }
            set
            {
                _isVCRoom = value;
                base.RaisePropertyChanged("IsVCRoom");
            }
        }

        public bool StatusVisible
        {
            get { return _statusVisible; }
            set
            {
                _statusVisible = value;
                base.RaisePropertyChanged("StatusVisible");
            }
        }

        public string MeetingId
        {
            get { return _meetingId; }
            set
            {
                _meetingId = value;
                base.RaisePropertyChanged("MeetingId");
            }
        }

        public bool IsMobileUser
        {
            get { return _isMobileUser; }
            set
            {
                _isMobileUser = value;
                base.RaisePropertyChanged("IsMobileUser");
            }
        }

        public bool IsErrorParticipant
        {
            get { return _isErrorParticipant; }
            set
            {
                _isErrorParticipant = value;
                base.RaisePropertyChanged("IsErrorParticipant");
            }
        }

        public string RemoveAbleUniqeId
        {
            get { return _removeAbleUniqeId; }
            set
            {
                _removeAbleUniqeId = value;
                base.RaisePropertyChanged("RemoveAbleUniqeId");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                base.RaisePropertyChanged("IsSelected");
            }
        }

        public string HostLabel
        {
            get { return _hostLabel; }
            set
            {
                _hostLabel = value;
                base.RaisePropertyChanged("HostLabel");
            }
        }

        public bool IsSelfUser
        {
            get { return _isSelfUser; }
            set
            {
                _isSelfUser = value;
                base.RaisePropertyChanged("IsSelfUser");
            }
        }

        /// <summary>
        /// IsCoHost raises no notification, so a bound view does not see a change made after it has
        /// read the value.
        /// </summary>
        public bool IsCoHost { get; set; }

        public bool IsUnRegisteredUser
        {
            get { return _isUnRegisteredUser; }
            set
            {
                // IsUnRegisteredUser is independent of IsMobileUser and IsSelfUser; setting it
                // changes no other flag.
                _isUnRegisteredUser = value;
                base.RaisePropertyChanged("IsUnRegisteredUser");
            }
        }
    }
}
