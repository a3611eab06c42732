/*
 * View model for a message popup. Its text, image and visibility settings each raise change
 * notification for binding. Two commands record the user's choice in UserDialogResult and then
 * close the overlay. OptionsReverseRequired swaps which button means Yes, so a caller can read
 * UserDialogResult after the popup closes to learn the answer.
 */
namespace NORVITRO.Core
{
    using System.Windows;
    using System.Windows.Input;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    using DorriVo.Entities.Enums;
    using NORVITRO.Services.Interfaces;

    public class MessagePopUpViewModel : RootViewModel
    {
        #region Private Variables

        private string _popupMessage;
        private string _button1Text;
        private string _headerText;
        /// <summary>
        /// The defaults give a 60-wide second button labelled with the localized OK text, with the
        /// yes/no buttons and the exclamation shown. Callers only need to set what differs.
        /// </summary>
        private string _button2Text = DorriVo.Common.Properties.Resources.strPopUpOkLabel;
        private string _image;
        private string _button2Width = "60";
        private bool _isJoinWithVideoButtonsVisible;
        private bool _isYesNoButtonsVisible = true;
        private bool _optionsReverseRequired;
        private bool _showExclamation = true;
        /// <summary>
        /// Holds the default DialogResult value until one of the two commands runs.
        /// </summary>
        private DialogResult _userDialogResult;
        private bool _isButton1Visible;
        private bool _isSuccessImageVisible;
        private bool _isButton2Visible;

        #endregion

        #region Properties
        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged, so bound views
        /// refresh on every assignment.
        /// </summary>
        public string PopupMessage
        {
            get => _popupMessage;
            set
            {
                _popupMessage = value;
                RaisePropertyChanged(nameof(PopupMessage));
            }
        }

        public string Button1Text
        {
            get => _button1Text;
            set
            {
                _button1Text = value;
                RaisePropertyChanged(nameof(Button1Text));
            }
        }

        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                RaisePropertyChanged(nameof(HeaderText));
            }
        }

        public string Button2Text
        {
            get => _button2Text;
            set
            {
                _button2Text = value;
                RaisePropertyChanged(nameof(Button2Text));
            }
        }

        public string Button2Width
        {
            get => _button2Width;
            set
            {
                _button2Width = value;
                RaisePropertyChanged(nameof(Button2Width));
            }
        }

        public string Image
        {
            get => _image;
            set
            {
                _image = value;
                RaisePropertyChanged(nameof(Image));
            }
        }

        public bool IsJoinWithVideoButtonsVisible
        {
            get => _isJoinWithVideoButtonsVisible;
            set
            {
                _isJoinWithVideoButtonsVisible = value;
                RaisePropertyChanged(nameof(IsJoinWithVideoButtonsVisible));
            }
        }
        public bool IsYesNoButtonsVisible
        {

            get => _isYesNoButtonsVisible;
            set
            {
                _isYesNoButtonsVisible = value;
                RaisePropertyChanged(nameof(IsYesNoButtonsVisible));
            }
        }


        public bool ShowExclamation
        {
            get => _showExclamation;
            set
            {
                _showExclamation = value;
                RaisePropertyChanged(nameof(ShowExclamation));
            }
        }

        /// <summary>
        /// When false, Close yields No and Button2 yields Yes. When true, Close yields Yes and
        /// Button2 yields No.
        /// </summary>
        public bool OptionsReverseRequired
        {
            get => _optionsReverseRequired;
            set
            {
                _optionsReverseRequired = value;
                RaisePropertyChanged(nameof(OptionsReverseRequired));
            }
        }

        public DialogResult UserDialogResult
        {
            get => _userDialogResult;
            set
            {
                _userDialogResult = value;
                RaisePropertyChanged(nameof(UserDialogResult));
            }
        }

        public bool IsButton1Visible
        {
            get => _isButton1Visible;
            set
            {
                _isButton1Visible = value;
                RaisePropertyChanged(nameof(IsButton1Visible));
            }
        }

        public bool IsSuccessImageVisible
        {
            get => _isSuccessImageVisible;
            set
            {
                _isSuccessImageVisible = value;
                RaisePropertyChanged(nameof(IsSuccessImageVisible));
            }
        }

        public bool IsButton2Visible
        {
            get => _isButton2Visible;
            set
            {
                _isButton2Visible = value;
                RaisePropertyChanged(nameof(IsButton2Visible));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Every read of these properties builds a new RelayCommand instance.
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(CloseMethod);
        public ICommand Button2Command => new RelayCommand(Button2Method);
        #endregion

        public MessagePopUpViewModel(IDialogService dialogService) : base(dialogService)
        {
        }

        /// <summary>
        /// This method is public, so code other than the close button can dismiss the popup with
        /// the same result logic. The result is set before CloseOverlayViews runs, so it is already
        /// in place when the overlay closes.
        /// </summary>
        public void CloseMethod()
        {
            UserDialogResult = OptionsReverseRequired ? DialogResult.Yes : DialogResult.No;
            CloseOverlayViews(false);
        }

        private void Button2Method()
        {
            // Mirror of CloseMethod: the same flag chooses the opposite result, then the overlay
            // is closed in the same way.
            UserDialogResult = OptionsReverseRequired ? DialogResult.No : DialogResult.Yes;
            CloseOverlayViews(false);
        }

    }

}
