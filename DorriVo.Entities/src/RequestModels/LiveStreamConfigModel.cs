/*
 * Holds one live stream's settings as a bindable MVVM Light object. Each property setter stores
 * its value and then raises PropertyChanged with the property's name, so bound UI refreshes on
 * every assignment, even when the new value equals the old one. Every string starts empty rather
 * than null and both flags start false. Clone returns a shallow copy, and RefreshLiveStreaming
 * carries no data.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.RequestModels
{
    public class LiveStreamConfigurationModel : ViewModelBase
    {
        #region Instance Variable
        /// <summary>
        /// Starting at string.Empty lets a binding show blank text, and string operations on an
        /// untouched field don't meet null.
        /// </summary>
        private string _id = string.Empty;
        private string _streamName = string.Empty;
        private string _streamPlatform = string.Empty;
        private string _streamKey = string.Empty;
        private string _streamingUrl = string.Empty;
        private string _dorrivoId = string.Empty;
        private bool _isChecked = false;
        private bool _islivestreaminginprogress = false;
        #endregion

        #region Properties
        /// <summary>
        /// Used for Id 
        /// </summary>
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The name passed must match the property name exactly, or bound views won't
                // refresh. The same holds for every setter below, including the "DorriVoId" and
                // "Islivestreaminginprogress" spellings.
                RaisePropertyChanged("Id");
            }
        }
        /// <summary>
        /// Used for Stream Name 
        /// </summary>
        public string StreamName
        {
            get { return _streamName; }
            set
            {
                _streamName = value;
                RaisePropertyChanged("StreamName");
            }
        }

        /// <summary>
        /// Used for Stream Platform 
        /// </summary>
        public string StreamPlatform
        {
            get { return _streamPlatform; }
            set
            {
                _streamPlatform = value;
                RaisePropertyChanged("StreamPlatform");
            }
        }
        /// <summary>
        /// Used for Stream Key 
        /// </summary>
        public string StreamKey
        {
            get { return _streamKey; }
            set
            {
                _streamKey = value;
                RaisePropertyChanged("StreamKey");
            }
        }

        /// <summary>
        /// Used for StreamingUrl 
        /// </summary>
        public string StreamingUrl
        {
            get { return _streamingUrl; }
            set
            {
                _streamingUrl = value;
                RaisePropertyChanged("StreamingUrl");
            }
        }
        /// <summary>
        /// Used for DorriVoId 
        /// </summary>
        public string DorriVoId
        {
            get { return _dorrivoId; }
            set
            {
                _dorrivoId = value;
                RaisePropertyChanged("DorriVoId");
            }
        }
        /// <summary>
        /// Used for IsChecked 
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }


        /// <summary>
        /// Used to know whether live streaming in progress
        /// </summary>
        public bool Islivestreaminginprogress
        {
            get { return _islivestreaminginprogress; }
            set
            {
                _islivestreaminginprogress = value;
                RaisePropertyChanged("Islivestreaminginprogress");
            }
        }
        #endregion

        /// <summary>
        /// Clone the bindable object
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone is shallow: each field, inherited ones included, is copied by value.
            // The clone starts with the same strings and flags, and later assignments to one
            // object don't reach the other.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Has no members, so an instance signals only by its type.
    /// </summary>
    public class RefreshLiveStreaming
    {

    }
}
