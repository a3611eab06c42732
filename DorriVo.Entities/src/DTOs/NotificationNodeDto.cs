/*
 * Holds the data for one notification entry, flagged as a meeting alert or a missed-call alert,
 * with the host's display details and presence. It derives straight from MvvmLight's
 * ViewModelBase, so it carries its own initials, fill brush, user id and status instead of
 * inheriting profile data. Each setter raises a change notification through RaisePropertyChanged.
 * Clone returns a shallow copy.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace DorriVo.Entities.DTOs
{
    public class NotificationNodeDto : ViewModelBase, ICloneable
    {
        private string _id;
        private string _topic;
        /// <summary>
        /// Start and end time, date and month are kept as text. Nothing here parses or checks them,
        /// so their format is whatever the caller stores.
        /// </summary>
        private string _startTime;
        private string _endTime;
        private string _date;
        private string _month;
        private string _host;
        private string _displayName;
        /// <summary>
        /// IsMeetingAlert and IsMissedCallAlert are separate flags, and no rule here makes them
        /// exclusive, so both or neither can be true.
        /// </summary>
        private bool _isMeetingAlert;
        private bool _isMissedCallAlert;
        /// <summary>
        /// The brush is held by reference. If it is not frozen, it can be changed in place, and
        /// such a change does not pass through this setter or raise "FillBrush".
        /// </summary>
        private Brush _fillBrush;
        private string _initials;
        private string _userId;
        /// <summary>
        /// Status starts as "offline", so reading it before any update returns that string rather
        /// than null.
        /// </summary>
        private string _status = "offline";
 
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The string passed to RaisePropertyChanged must match the property name exactly,
                // or bindings on that property miss the update.
                RaisePropertyChanged("Id");
            }
        }

        public string Topic
        {
            get { return _topic; }
            set
            {
                _topic = value;
                RaisePropertyChanged("Topic");
            }
        }

        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        public string EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public string Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged("Date");
            }
        }

        public string Month
        {
            get { return _month; }
            set
            {
                _month = value;
                RaisePropertyChanged("Month");
            }
        }

        public string Host
        {
            get { return _host; }
            set
            {
                _host = value;
                RaisePropertyChanged("Host");
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// determine if user has a meeting alert
        /// </summary>
        public bool IsMeetingAlert
        {
            get { return _isMeetingAlert; }
            set
            {
                _isMeetingAlert = value;
                RaisePropertyChanged("IsMeetingAlert");
            }
        }

        public bool IsMissedCallAlert
        {
            get { return _isMissedCallAlert; }
            set
            {
                _isMissedCallAlert = value;
                RaisePropertyChanged("IsMissedCallAlert");
            }
        }

        // Fill brush for host icon
        public Brush FillBrush
        {
            get { return _fillBrush; }
            set
            {
                _fillBrush = value;
                RaisePropertyChanged("FillBrush");
            }
        }

        public string Initials
        {
            get { return _initials; }
            set
            {
                _initials = value;
                RaisePropertyChanged("Initials");
            }
        }

        public string UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// The shallow copy points at the same Brush instance as the original, so a later in-place
        /// change to that brush shows in both. Assigning a new FillBrush on one leaves the other
        /// unchanged.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
