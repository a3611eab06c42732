/*
 * Backs a DTMF keypad view. Each key press plays a tone through the call wrapper for the selected
 * microphone and participant URI, then updates the PIN shown through Pin. "#" clears the PIN
 * rather than appending, and "CLOSE" clears it, sends a DtmfClose message and closes the meeting
 * overlay. A ResetPin message clears the PIN and sets which participant later tones are aimed at.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Messages;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Threading;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    public class DtmfViewModel : BaseViewModel
    {
        /// <summary>
        /// Serialises playing a tone with updating the PIN, so overlapping presses cannot
        /// interleave their Pin edits.
        /// </summary>
        private readonly Mutex _mutex = new Mutex();
        private string? _selectedParticipantURI = null;
        private string? _pin;

        public string Pin
        {
            get { return _pin; }
            set
            {
                _pin = value;
                RaisePropertyChanged("Pin");
            }
        }

        public DtmfViewModel(IMeetingDialogService dialogService) : base(dialogService)
        {
            // Registered for ResetPin only, not for messages derived from it.
            Messenger.Default.Register<ResetPin>(this, ResetPinMethod, false);

        }

        public ICommand DtmfKeyInputCommand
        {
            get
            {
                return new RelayCommand<string>(DtmfKeyInputMethod, false);
            }

        }
        private void PlayDtmfToneByChar(char dtmfInput)
        {
            _mutex.WaitOne();

            TaltalixCallWrapper.GetInstance().PlayDtmfTone(SelectedMicroPhone, dtmfInput, _selectedParticipantURI);
            // Pressing 1, 2, 3 builds "123"; pressing "#" then plays its tone and resets Pin to an
            // empty string.
            if (!string.Equals(dtmfInput.ToString(), "#"))
            {
                Pin += dtmfInput.ToString();
            }
            else if (string.Equals(dtmfInput.ToString(), "#"))
            {
                Pin = string.Empty;
            }

            _mutex.ReleaseMutex();
        }
        private void DtmfKeyInputMethod(string? keyInput)
        {
            if (keyInput == "CLOSE")
            {
                Pin = string.Empty;
                MessengerInstance.Send<DtmfClose>(new DtmfClose());
                GlobalInstance.CloseMeetingOverlayView(false);
                return;
            }
            // Only the first character is used, so each command parameter stands for a single key
            // such as "5" or "*".
            PlayDtmfToneByChar(keyInput[0]);
        }

        private void ResetPinMethod(ResetPin resetPin)
        {
            Pin = string.Empty;
            _selectedParticipantURI = resetPin.selectedParticipantURI;
        }
    }
}
