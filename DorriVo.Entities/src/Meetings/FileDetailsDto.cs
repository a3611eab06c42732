/*
 * Holds one file's name, size, media id, thread name and webinar id for display. Each is a
 * property that raises PropertyChanged through the MvvmLight base on every assignment, including
 * an assignment of an unchanged value.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// FileDTO to Bind in Meetings List View Model
    /// </summary>
    public class FileDetailsDto : ViewModelBase
    {
        /// <summary>
        /// The first four fields start as empty strings, so bindings show blank text rather than
        /// null. _webinarID has no initialiser and stays null until it is set.
        /// </summary>
        private string _name = string.Empty;
        private string _size = string.Empty;
        private string _mediaId = string.Empty;
        private string _threadName = string.Empty;
        private string _webinarID;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Size
        {
            get => _size;
            set
            {
                _size = value;
                RaisePropertyChanged(nameof(Size));
            }
        }

        public string MediaId
        {
            get => _mediaId;
            set
            {
                _mediaId = value;
                RaisePropertyChanged(nameof(MediaId));
            }
        }

        public string ThreadName
        {
            get => _threadName;
            set
            {
                _threadName = value;
                RaisePropertyChanged(nameof(ThreadName));
            }
        }

        public string WebinarID
        {
            get => _webinarID;
            set
            {
                _webinarID = value;
                RaisePropertyChanged(nameof(WebinarID));
            }
        }
    }
}
