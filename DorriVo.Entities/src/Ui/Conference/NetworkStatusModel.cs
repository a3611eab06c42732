/*
 * Holds network status values for binding: an icon, display text, receive and send loss rates,
 * latency and a placement value, all as strings. Each setter stores its value and raises
 * PropertyChanged under its own property name. It does so even when the value is unchanged, so
 * bound views refresh on every assignment.
 */
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui.Conference
{
    public class NetworkStatusModel : ViewModelBase
    {
        private string _networkPopupDisplayIcon;
        public string NetworkPopupDisplayIcon
        {
            get
            {
                return _networkPopupDisplayIcon;
            }
            set
            {
                _networkPopupDisplayIcon = value;
                // The string passed must match the property name exactly, or bound views miss the
                // change.
                this.RaisePropertyChanged("NetworkPopupDisplayIcon");
            }
        }

        private string _networkPopupDisplayText;
        public string NetworkPopupDisplayText
        {
            get
            {
                return _networkPopupDisplayText;
            }
            set
            {
                _networkPopupDisplayText = value;
                this.RaisePropertyChanged("NetworkPopupDisplayText");
            }
        }


        /// <summary>
        /// Loss rates and latency are kept as strings; nothing here parses, rounds or validates
        /// them, so callers supply the exact text shown.
        /// </summary>
        private string _receiveLossRate;
        public string ReceiveLossRate
        {
            get
            {
                return _receiveLossRate;
            }
            set
            {
                _receiveLossRate = value;
                this.RaisePropertyChanged("ReceiveLossRate");
            }
        }

        private string _sendLossRate;
        public string SendLossRate
        {
            get
            {
                return _sendLossRate;
            }
            set
            {
                _sendLossRate = value;
                this.RaisePropertyChanged("SendLossRate");
            }
        }

        private string _latency;
        public string Latency
        {
            get
            {
                return _latency;
            }
            set
            {
                _latency = value;
                this.RaisePropertyChanged("Latency");
            }
        }
        /// <summary>
        /// Starts as "Right" rather than null, so a view bound before any assignment still gets a
        /// value.
        /// </summary>
        private string _networkStatusPlacement = "Right";
        public string NetworkStatusPlacement
        {
            get
            {
                return _networkStatusPlacement;
            }
            set
            {
                _networkStatusPlacement = value;
                this.RaisePropertyChanged("NetworkStatusPlacement");
            }
        }
    }
}
