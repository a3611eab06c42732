/*
 * Handles the invite-code step of sign-up. Editing `InviteCode` sets `IsChanged` to whether any
 * code is present. Submitting accepts only an 8-digit trimmed code, asks `ISignUpService` whether
 * it is valid, and on success closes overlays and sends a `SignUpViewModel` prefilled with the
 * code and empty fields, then records analytics. Any other outcome shows a dialog.
 */
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System.Linq;
using NORVITRO.Utilities;
using System.Threading.Tasks;
using System.Windows.Input;
using DorriVo.Constant;
using DorriVo.Common.Properties;

namespace NORVITRO.ViewModels.Login
{
    public class SignUpWithInviteCodeViewModel : RootViewModel
    {
        private readonly ISignUpService _signUpService;
        private readonly IServiceUtility _serviceUtility;
        private string inviteCode;
        private bool isChanged;

        public SignUpWithInviteCodeViewModel(ISignUpService signUpService, IDialogService dialogService,IServiceUtility serviceUtility) : base(dialogService)
        {
            _signUpService = signUpService;
            _serviceUtility = serviceUtility;
        }

        public string InviteCode
        {
            get { return inviteCode; }
            set
            {
                inviteCode = value;
                // Set before the code's own change notification; an empty or null code gives
                // false.
                IsChanged = !string.IsNullOrEmpty(inviteCode);
                RaisePropertyChanged(nameof(InviteCode));
            }
        }

        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public ICommand SignUpCommand
        {
            get
            {
                return new RelayCommand(async () => await SignUpMethod());
            }
        }

        private async Task SignUpMethod()
        {
            // "12345678" passes, while "1234567" or "1234a678" goes straight to the
            // `SignValidinvitecode` dialog without a service call.
            if (InviteCode.Trim().All(char.IsDigit) && InviteCode.Trim().Length == 8)
            {
                var result = await _signUpService.IsValidInviteCode(InviteCode.Trim());
                if (result.Data)
                {
                    CloseOverlayViews();
                    // Built with the dialog-only constructor as a carrier for field values. The
                    // invite code is passed untrimmed, and the name and contact fields are reset
                    // to empty strings.
                    MessengerInstance.Send(new SignUpViewModel(DialogService)
                    {
                        InviteCode = InviteCode,
                        FirstName = string.Empty,
                        LastName = string.Empty,
                        EmailOrPhone = string.Empty
                    });
                    _serviceUtility.TrackGAEvent(GAConstants.GA_SignUp, GAConstants.GA_CodeEntered);
                }
                else
                    await DialogService.ShowOkDialog(Resources.SignupInvitationnotvalid, Resources.strSignUp, true);
            }
            else
                await DialogService.ShowOkDialog(Resources.SignValidinvitecode, Resources.strSignUp, true);
        }
    }
}
