/*
 * Holds a network toast's bindable content: title, message, action title, icon, width, a separate
 * action title for PIP, and an ActionToastType. Every property except ActionToastType stores its
 * value and raises PropertyChanged by its name, even when the value does not change.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Conference
{
    public class NetworkToastModel : ViewModelBase
    {
        private string _networkToastTitle;
        public string NetworkToastTitle
        {
            get
            {
                return _networkToastTitle;
            }
            set
            {
                _networkToastTitle = value;
                // Name strings must match the property names exactly; a mismatch leaves bindings
                // stale with no error.
                this.RaisePropertyChanged("NetworkToastTitle");
            }
        }

        private string _networkToastMessage;
        public string NetworkToastMessage
        {
            get
            {
                return _networkToastMessage;
            }
            set
            {
                _networkToastMessage = value;
                this.RaisePropertyChanged("NetworkToastMessage");
            }
        }

        private string _networkToastActionTitle;
        public string NetworkToastActionTitle
        {
            get
            {
                return _networkToastActionTitle;
            }
            set
            {
                _networkToastActionTitle = value;
                this.RaisePropertyChanged("NetworkToastActionTitle");
            }
        }

        private string _networkToastIcon;
        public string NetworkToastIcon
        {
            get
            {
                return _networkToastIcon;
            }
            set
            {
                _networkToastIcon = value;
                this.RaisePropertyChanged("NetworkToastIcon");
            }
        }

        /// <summary>
        /// Defaults to 250, while the string properties start null.
        /// </summary>
        private int _networkToastWidth = 250;
        public int NetworkToastWidth
        {
            get
            {
                return _networkToastWidth;
            }
            set
            {
                _networkToastWidth = value;
                this.RaisePropertyChanged("NetworkToastWidth");
            }
        }

        /// <summary>
        /// Kept apart from NetworkToastActionTitle, so the two texts can differ; setting one leaves
        /// the other unchanged.
        /// </summary>
        private string _networkToastActionTitleInPIP;
        public string NetworkToastActionTitleInPIP
        {
            get
            {
                return _networkToastActionTitleInPIP;
            }
            set
            {
                _networkToastActionTitleInPIP = value;
                this.RaisePropertyChanged("NetworkToastActionTitleInPIP");
            }
        }
        /// <summary>
        /// This plain auto-property raises no change notification, so a view bound to it reads it
        /// once and does not see later changes.
        /// </summary>
        public ActionToastType ActionToastType { get; set; }
    }
}
