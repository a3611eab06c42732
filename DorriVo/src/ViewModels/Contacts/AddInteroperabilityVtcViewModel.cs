/*
 * Validates a conference ID typed for a video-conferencing room and asks the conference service to
 * invite that room into the current call. The ID is bound through VTCConferenceID, which also
 * drives IsInteroperabilityEnabled, and InviteCommand runs the invite. A failure sets
 * InteroperabilityMsgText and opens the message popup, and each outcome is tracked as an analytics
 * event. The overlay is closed only when no message needs to stay on screen.
 */
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Contacts
{
    public class AddInteroperabilityVtcViewModel : RootViewModel
    {
        #region ENUMS
        #region VARIABLES
        private readonly IConferenceService _conferenceService;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Static identity passed to the logger, so errors from every instance carry the same
        /// entity name.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "AddInteroperabilityVtcViewModel" };
        private string _interoperabilityHeader;
        private string _interoperabilityMsgText;
        private string _btnContent;
        private bool _isInteroperabilityMsgPopOpened;
        private string _vtcConferenceID;
        #endregion
        #region PROPERTIES
        public string InteroperabilityHeader
        {
            get { return _interoperabilityHeader; }
            set { _interoperabilityHeader = value; RaisePropertyChanged(); }
        }
        public string InteroperabilityMsgText
        {
            get
            {
                return _interoperabilityMsgText;
            }
            set
            {
                _interoperabilityMsgText = value;
                RaisePropertyChanged();
            }
        } 
        public string BtnContent
        {
            get { return _btnContent; }
            set
            {
                _btnContent = value; RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Derived from VTCConferenceID rather than stored, so it is true once the ID holds any
        /// non-whitespace character; it has no setter and relies on the ID setter to announce its
        /// change.
        /// </summary>
        public bool IsInteroperabilityEnabled
        {
            get
            {
                return !string.IsNullOrWhiteSpace(VTCConferenceID);
            }
        }
        public bool IsInteroperabilityMsgPopOpened
        {
            get
            {
                return _isInteroperabilityMsgPopOpened;
            }
            set
            {
                _isInteroperabilityMsgPopOpened = value;
                RaisePropertyChanged();
            }
        }

        public string VTCConferenceID
        {
            get
            {
                return _vtcConferenceID;
            }
            set
            {
                _vtcConferenceID = value;
                RaisePropertyChanged();
                // Without this second notification a bound invite button would keep its old
                // enabled state, because IsInteroperabilityEnabled never raises its own change.
                RaisePropertyChanged(nameof(IsInteroperabilityEnabled));
            }
        }
        #endregion
        #endregion
        #region CONSTRUCTOR

        public AddInteroperabilityVtcViewModel(IConferenceService conferenceService, IDialogService dialogService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _conferenceService = conferenceService;
            _serviceUtility = serviceUtility;
        }
        #endregion

        #region Commands
        /// <summary>
        /// A fresh RelayCommand is built on every read of the property; the lambda awaits the
        /// method, so the loader flag is still reset in that method's finally block.
        /// </summary>
        public ICommand InviteCommand => new RelayCommand(async () => await InviteCommandExecutionAsnyc());
        #endregion

        #region CommandExecution

        private async Task InviteCommandExecutionAsnyc()
        {
            try
            {
                LoaderVisibility = true;
                // The pattern anchors only the first character: after trimming, "  4821 " and
                // "4abc" both pass, while "abc" fails.
                var regex = new Regex(@"^[0-9]");
                if (!regex.IsMatch(VTCConferenceID.Trim())) 
                {
                    IsInteroperabilityMsgPopOpened = true;
                    InteroperabilityMsgText = Resources.strInvalidConferenceID;
                    return;
                }
                // The untrimmed ID is sent; the trimmed text is used only for the check above.
                var result = await _conferenceService.InsideCallInviteVC(VTCConferenceID);
                // A result flagged with HasError shows the GeneralErrorMessage resource, while the
                // status branch below falls back to GeneralErrorMsg, so the two failure paths can
                // show different text.
                if (result != null && result.HasError)
                {
                    IsInteroperabilityMsgPopOpened = true;
                    InteroperabilityMsgText = Resources.GeneralErrorMessage;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteVTC, GAConstants.GA_Failure);
                    return;
                }
                // A null result or a non-OK status both land here; with a null result no body is
                // read, so errorMsg stays null and the generic message is used.
                if (result == null || (result.Data != null && result.Data.StatusCode != HttpStatusCode.OK))
                {
                    var responseString = result == null ? null : await result.Data.Content.ReadAsStringAsync();
                    // When GetMailContent-style extraction by CommonUtility.GetErrorMessage yields
                    // null, the generic resource text is shown instead.
                    var errorMsg = responseString == null ? null : CommonUtility.GetErrorMessage(responseString);
                    InteroperabilityMsgText = errorMsg ?? Resources.GeneralErrorMsg;
                    IsInteroperabilityMsgPopOpened = true;
                    _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteVTC, GAConstants.GA_Failure);

                    return;
                }
                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteVTC, GAConstants.GA_Success);
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_ParticipantPanel, GAConstants.GA_InviteVTC, GAConstants.GA_Failure);
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, GAConstants.GA_InviteVTC, ex);
            }
            finally
            {
                LoaderVisibility = false;
            }
            // Reached only after the try completes or an exception is caught; each early return
            // above skips it and leaves the overlay open so the popup message stays visible. An
            // exception closes the overlay without showing any message.
            CloseOverlayViews();
        }
        #endregion
    }
}
