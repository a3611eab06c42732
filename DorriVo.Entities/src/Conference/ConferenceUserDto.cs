/*
 * Holds one conference participant's address and call-state flags on top of the inherited
 * profile-picture data. Each setter raises a change notification named after its property, so
 * bound views refresh. Clone returns a shallow copy of the whole object.
 */
using DorriVo.Entities.Ui;
using System;

namespace DorriVo.Entities.Conference
{
    public class ConferenceUserDto : ProfilePicInfo, ICloneable
    {
        private string _participantURI;
        private bool _isNotAnswered;
        private bool _isCalling;
        private bool _isVC;

        /// <summary>
        /// Tag is an auto-property, so unlike the other properties here, changing it raises no
        /// notification.
        /// </summary>
        public string Tag { get; set; }

        public string ParticipantURI
        {
            get { return _participantURI; }
            set
            {
                _participantURI = value;
                RaisePropertyChanged("ParticipantURI");
            }
        }

        public bool IsNotAnswered
        {
            get { return _isNotAnswered; }
            set
            {
                _isNotAnswered = value;
                RaisePropertyChanged("IsNotAnswered");
            }
        }

        public bool IsCalling
        {
            get { return _isCalling; }
            set
            {
                _isCalling = value;
                RaisePropertyChanged("IsCalling");
            }
        }

        public bool IsVC
        {
            get { return _isVC; }
            set
            {
                _isVC = value;
                RaisePropertyChanged("IsVC");
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, inherited ones included, so any reference-typed
        /// value ends up shared by the copy and the original.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }

    }
}
