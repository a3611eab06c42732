/*
 * Runs a guest feedback screen. The view sets a star rating through SetRating. SubmitFeedback
 * posts the rating with the display name, or a guest fallback, and marks it submitted after a
 * one-second pause. The sign-up and back commands reset the feedback state before they send a
 * navigation message. The thank-you image address is read from the app config once, when the view
 * model is created.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui;
using NORVITRO.Services.Interfaces;
using NORVITRO.Core;
using NORVITRO.Services;
using NORVITRO.Services.Models;
using RestSharp;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Login
{
    public class SignUpGuestViewModel : RootViewModel
    {
        #region "Data Members"

        private readonly IConferenceService _conferenceService;
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// This is a field initialiser, so the address is captured at construction. Later
        /// app-config changes reach the view only if ThankUsingDorriVoURL is set again.
        /// </summary>
        private string _thankUsingDorriVoURL = BaseGlobalVariables.Instance.AppConfig.ThankYouImageURL;
        private string _feedbackStarColor;
        private int _rating;
        private bool _feedbackSubmitted;
        private bool _isChanged;
        /// <summary>
        /// Starts true, the same value ResetFeedback restores.
        /// </summary>
        private bool _canToggleButton = true;
       
        #endregion

        #region "Constructor"
        public SignUpGuestViewModel(IDialogService dialogService, IConferenceService conferenceService, IServiceUtility serviceUtility) : base(dialogService)
        {
            _conferenceService = conferenceService;
            _serviceUtility = serviceUtility;
        }
        #endregion

        #region"Commands"
        /// <summary>
        /// Command to Invoke on SignUp Press
        /// </summary>
        public ICommand SignUpComamnd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SignUpMethod();
                });
            }
        }
        public ICommand BackToPreLoginCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BackToPreLogin();
                });
            }
        }
        #endregion

        #region->Properities

        public string FeedbackStarColor
        {
            get => _feedbackStarColor;
            set
            {
                _feedbackStarColor = value;
                RaisePropertyChanged(nameof(FeedbackStarColor));
            }
        }

        public int Rating
        {
            get => _rating;
            set
            {
                _rating = value;
                RaisePropertyChanged("Rating");
            }
        }

        public bool CanToggleButton
        {
            get => _canToggleButton;
            set
            {
                _canToggleButton = value;
                RaisePropertyChanged(nameof(CanToggleButton));
            }
        }

        public bool FeedbackSubmitted
        {
            get => _feedbackSubmitted;
            set
            {
                _feedbackSubmitted = value;
                RaisePropertyChanged(nameof(FeedbackSubmitted));
            }
        }

        public bool IsChanged
        {
            get => _isChanged;
            set
            {
                _isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }

        public string ThankUsingDorriVoURL
        {
            get => _thankUsingDorriVoURL;
            set
            {
                _thankUsingDorriVoURL = value;
                RaisePropertyChanged("ThankUsingDorriVoURL");
            }
        }

        private void SignUpMethod()
        {
            ResetFeedback();
            // Sends through the default messenger directly, while BackToPreLogin sends through
            // MessengerInstance.
            Messenger.Default.Send(new SignUpModel());
        }

        /// <summary>
        /// Public entry point for the view. It only stores the value, with no range check, so any
        /// integer becomes the rating.
        /// </summary>
        public void SetRating(int value)
        {
            Rating = value;
        }

        public async Task SubmitFeedback()
        {
            var obj = new Feedback { client = "Windows" };
            // Falls back to the GA_GuestLogin constant when no display name is set.
            obj.userName = DorriVoConstant.DisplayName ?? GAConstants.GA_GuestLogin;
            obj.star = Rating;
            // Converted to UTC, then formatted with the current culture's default date and time
            // pattern.
            obj.timestamp = DateTime.Now.ToUniversalTime().ToString();

            await _conferenceService.PostFeedback(obj, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback);

            _serviceUtility.TrackGAEvent(GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback);
            // Cleared after submitting, so a later feedback with no new name uses the guest
            // fallback.
            DorriVoConstant.DisplayName = null;
            // The one-second pause delays the switch of FeedbackSubmitted, so the view changes
            // only after it.
            await Task.Delay(1000);
            FeedbackSubmitted = true;
        }
        private void ResetFeedback()
        {
            FeedbackSubmitted = false;
            CanToggleButton = true;
            Rating = 0;
            IsChanged = false;
            // Restores the starting rating state: no stars, not submitted, toggling allowed and a
            // grey star colour.
            FeedbackStarColor = "Gray";
        }
        private void BackToPreLogin()
        {
            // The token reset runs first, before the feedback state is reset and the pre-login
            // message is sent.
            GlobalInstance.ResetToken();
            var preLoginModel = new PreLoginModel();
            ResetFeedback();
            MessengerInstance.Send(preLoginModel);
        }
        #endregion
    }
}
