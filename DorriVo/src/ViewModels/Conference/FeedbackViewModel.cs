/*
 * Collects a post-call star rating, optional reason tags and a free-text comment, and sends them
 * as one feedback record. The view first runs LoadedCommand, which fetches the reason list once
 * into the shared GlobalInstance cache and turns the messages into Reasons. Star clicks then go
 * through SetRating and reason clicks through FeedbackReasonMethod. Those two methods and the
 * Comments and SelectedReason setters each rewrite IsChanged, which is the can-execute of
 * SubmitFeedbackCommand. Submitting runs FormValidation, posts the record through the conference
 * service and closes the overlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight; 
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Conference.DTOs; 
using NORVITRO.Services.Interfaces;
using NORVITRO.Utilities; 
using DorriVo.Entities.RequestModels;
using System.Windows.Controls;
using DorriVo.Common.Properties;

namespace NORVITRO.ViewModels.Conference
{
    public class FeedbackViewModel : RootViewModel
    {
        #region Private Members

        /// <summary>
        /// Identity passed to every Logger error call in this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "FeedbackViewModel" };
        private readonly IConferenceService _conferenceService;
        private readonly IServiceUtility _serviceUtility;
        private string selectedReason;
        private ObservableCollection<ReasonModel> reasons;
        private string feedbackStarColor;
        private string comments;
        private int rating;
        private bool moreDetails;
        private double feedbackHeight;
        private bool _isChanged;
        /// <summary>
        /// Characters left for the comment, counting down from a 500 budget; the Comments setter
        /// recomputes it.
        /// </summary>
        private int commentsLength = 500;
        /// <summary>
        /// Maps reason code to reason message for the reasons the user has ticked; it stays null
        /// until the first reason is selected.
        /// </summary>
        private Dictionary<string, string> selectedReasons;

        #endregion

        #region Public Properties

        public string SelectedReason
        {
            get { return selectedReason; }
            set
            {
                selectedReason = value;
                RaisePropertyChanged(nameof(SelectedReason));
                // Any reason other than the "other issue" entry enables submit on its own, and
                // choosing that entry disables it. Whichever setter or method writes IsChanged
                // last wins.
                IsChanged = selectedReason != Resources.strOtherIssue;

            }
        }

        public ObservableCollection<ReasonModel> Reasons
        {
            get { return reasons; }
            set
            {
                reasons = value;
                RaisePropertyChanged(nameof(Reasons));
            }
        }
        public string FeedbackStarColor
        {
            get { return feedbackStarColor; }
            set
            {
                feedbackStarColor = value;
                RaisePropertyChanged(nameof(FeedbackStarColor));
            }
        }

        public int CommentsLength
        {
            get { return commentsLength; }
            set
            {
                commentsLength = value;
                RaisePropertyChanged(nameof(CommentsLength));
            }
        }

        public string Comments
        {
            get { return comments; }
            set
            {
                comments = value;
                RaisePropertyChanged(nameof(Comments));
                // Counts trimmed text, so surrounding spaces don't use up the budget: "  hello  "
                // gives 500 - 5 = 495.
                CommentsLength = 500 - Comments.Trim().Length;
                // A comment is acceptable when it is empty or when its trimmed length is at least
                // ten; "too short" (9 characters) leaves submit disabled.
                IsChanged = string.IsNullOrEmpty(Comments) || Comments.Trim().Length > 9;
            }
        }

        public int Rating
        {
            get { return rating; }
            set
            {
                rating = value;
                RaisePropertyChanged(nameof(Rating));
            }
        }

        public bool MoreDetails
        {
            get { return moreDetails; }
            set
            {
                moreDetails = value;
                RaisePropertyChanged(nameof(MoreDetails));
            }
        }

        public double FeedBackHeight
        {
            get { return feedbackHeight; }
            set
            {
                feedbackHeight = value;
                RaisePropertyChanged(nameof(FeedBackHeight));
            }
        }

        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                _isChanged = value;
                RaisePropertyChanged(nameof(IsChanged));
            }
        }


        public Dictionary<string, string> SelectedReasons
        {
            get { return selectedReasons; }
            set
            {
                selectedReasons = value;
                RaisePropertyChanged(nameof(SelectedReasons));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The property is expression-bodied, so each read builds a new command; the star control
        /// passes the star number as the parameter.
        /// </summary>
        public ICommand SetRatingCommand => new RelayCommand<int>((obj) =>
        {
            SetRating(obj);
        }
        );

        /// <summary>
        /// Submit can only execute while IsChanged is true.
        /// </summary>
        public ICommand SubmitFeedbackCommand => new ModelClass(
            async (o) =>
            {
                await SubmitFeedback();
            },
            (c) =>
            {
                return IsChanged;
            });

        /// <summary>
        /// The parameter is expected to be the clicked ContentControl whose Content is the reason
        /// message text.
        /// </summary>
        public ICommand FeedbackReasonCommand => new RelayCommand<object>((s) =>
        {
            FeedbackReasonMethod(s);
        });

        public ICommand LoadedCommand => new RelayCommand(async () =>
        {
            await LoadedMethod();
        });

        #endregion

        #region Constructor

        public FeedbackViewModel(IConferenceService conferenceService, IServiceUtility serviceUtility, IDialogService dialogService) : base(dialogService)
        {
            _conferenceService = conferenceService;
            _serviceUtility = serviceUtility;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This method is supposed to call when the user clicks on star for adding the rating.
        /// </summary>
        public void SetRating(int value)
        {
            // Ratings below five show the extra-details area. Submit is enabled for any rating
            // above zero when the comment is empty or longer than nine characters. That length is
            // untrimmed here, unlike in the Comments setter. Five stars enable submit whatever the
            // comment; for example, 3 stars with a 5-character comment leave it disabled.
            Rating = value;
            MoreDetails = Rating < 5;
            IsChanged = Rating > 0 && (string.IsNullOrEmpty(Comments) || Comments.Length > 9 || Rating == 5);
        }
        /// <summary>
        /// This method is supposed to call in loaded, for getting the reasons.
        /// </summary>
        private async Task LoadedMethod()
        {
            // The response is cached on GlobalInstance, so the service is only called while that
            // cache is empty; when the cache is already filled, this method leaves Reasons
            // untouched.
            if (GlobalInstance.FeedbackResponse == null)
            {
                var result = await _conferenceService.GetFeedbackReasons(GAConstants.GA_InsideCall, GAConstants.GA_FeedbackReasons);
                DorriVo.Entities.ResponseModels.FeedbackResponse feedbackResponse = await _serviceUtility.ParseResult(result, DialogService);
                GlobalInstance.FeedbackResponse = feedbackResponse;
                // With a null response the message list becomes null too, and UpdateReasons then
                // leaves Reasons as it is.
                GlobalInstance.FeedbackReasons = feedbackResponse?.reasons.Select(x => x.message).ToList();
                UpdateReasons();

            }
        }
        private void FeedbackReasonMethod(object commandParam)
        {
            try
            {
                // A parameter that is not a ContentControl throws here and is logged by the catch
                // below.
                var reason = ((ContentControl)commandParam).Content;
               
                // The state is read before toggling, so isSelected holds the state from before
                // this click.
                bool isSelected = Reasons.FirstOrDefault((x) => x.Message == (string)reason).IsReasonSelected;
                var  reasondata = Reasons.FirstOrDefault((x) => x.Message == (string)reason);
                reasondata.IsReasonSelected = !isSelected;

                if (isSelected ==false)
                {
                    if(SelectedReasons == null)
                    {
                        SelectedReasons = new Dictionary<string, string>();
                    }
                    
                        // The key is the reason code found by matching message text in the cached
                        // response; Dictionary.Add throws on a repeated code, which is caught and
                        // logged.
                        SelectedReasons.Add(GlobalInstance.FeedbackResponse.reasons.FirstOrDefault(x => x.message == reason.ToString()).code, reason.ToString());

                }
                else 
                {
                    SelectedReasons.Remove(GlobalInstance.FeedbackResponse.reasons.FirstOrDefault(x => x.message == reason.ToString()).code);

                   
                }
                // This only ever sets IsChanged to true; deselecting the last reason leaves it at
                // its previous value.
                if(SelectedReasons.Count > 0)
                {
                    IsChanged = true;
                }              
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback, ex, null, nameof(FeedbackReasonMethod));
            }
        }

        private async Task SubmitFeedback()
        {
            bool isValid = false;
            try
            {
                // When validation fails, the overlay stays open after the message dialog is
                // shown.
                isValid = FormValidation();
                if (isValid)
                {
                    // Shows the loader and hides the feedback prompt before the network call; the
                    // finally block hides the loader again whatever happens.
                    LoaderVisibility = true;
                    GlobalInstance.ShowFeedback = false;
                    Feedback feedBackDetails = new Feedback() { client = "Windows" };
                    // Signed-in users send their profile details; otherwise only a name goes out,
                    // falling back to the guest constant when no display name was entered.
                    if (GlobalInstance.UserProfile != null)
                    {
                        feedBackDetails.emailId = GlobalInstance.UserProfile.email;
                        feedBackDetails.userName = GlobalInstance.UserProfile.FullName;
                        feedBackDetails.phoneNo = GlobalInstance.UserProfile.phoneNo;
                        feedBackDetails.tenant = GlobalInstance.UserProfile.tenantId;
                    }
                    else
                    {
                        feedBackDetails.userName = DorriVoConstant.DisplayName ?? GAConstants.GA_GuestLogin;
                    }
                    feedBackDetails.star = Rating;
                    // An empty selection is sent as null rather than as an empty map.
                    feedBackDetails.reason = SelectedReasons != null && SelectedReasons.Count > 0 ? SelectedReasons : null;
                    feedBackDetails.timestamp = DateTime.Now.ToUniversalTime().ToString();
                    feedBackDetails.description = Comments;
                    await _conferenceService.PostFeedback(feedBackDetails, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback);
                    _serviceUtility.TrackGAEvent(GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback);
                    DorriVoConstant.DisplayName = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Feedback, GAConstants.GA_SubmitFeedback, ex, null, nameof(SubmitFeedback));
            }
            finally
            {
                LoaderVisibility = false;
                // The overlay closes whenever validation passed, even when the post threw and was
                // only logged.
                if (isValid)
                {
                    CloseOverlayViews(false);
                }
            }
        }

        private bool FormValidation()
        {
            // Checks run in order and stop at the first failure, each showing one OK dialog.
            if (Rating <= 0)
            {
                DialogService.ShowOkDialog(Resources.strStarRatings, Resources.strFeedbackReasons);
                return false;
            }

            // Only ratings below five require a reason and check the comment, so a five-star
            // rating passes once it is above zero. This check reads the single SelectedReason
            // property, not the SelectedReasons map.
            if (Rating < 5 && string.IsNullOrEmpty(SelectedReason))
            {
                DialogService.ShowOkDialog(Resources.strPleaseselectreason, Resources.strFeedbackReasons);
                return false;
            }
            if (Rating < 5 && !string.IsNullOrEmpty(Comments))
            {
                // For example, rating 3 with comment "ok" fails here, while ten or more characters
                // that are not all whitespace pass.
                if (Comments.Length < 10 || string.IsNullOrWhiteSpace(Comments))
                {
                    DialogService.ShowOkDialog(Resources.strDescMinCharacters, Resources.strFeedbackReasons);
                    return false;
                }
            }
            return true;
        }

        public void UpdateReasons()
        {
            if (GlobalInstance.FeedbackReasons != null)
            {
                // Builds one ReasonModel per message from GlobalVariables.Instance.FeedbackReasons
                // and replaces the whole collection, so the binding sees a new list.
                Reasons = new ObservableCollection<ReasonModel>((GlobalVariables.Instance.FeedbackReasons.Select(x => new ReasonModel { Message = x })).ToList());
            }
        }

        #endregion
    }
}
