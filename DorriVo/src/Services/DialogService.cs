/*
 * Builds and shows message pop-ups (yes/no, confirm, OK, success, unmute) plus a feedback overlay,
 * and lets callers await which button was chosen. The public show methods pack their arguments
 * through FillShowDialogParam into a ShowDailogRelatedDetails, and ShowDialog turns that into a
 * MessagePopUpView with a MessagePopUpViewModel, sizes it from the flags and message length,
 * optionally starts an auto-close timer, opens it as an overlay and polls until it is closed. The
 * open-dialog count, the waiting flag, the closed flag and the single timer are shared by every
 * dialog this instance shows. CloseOverlayViews changes that state and the polling loop reads it,
 * so an awaited dialog finishes only after CloseOverlayViews runs. When the runtime type is
 * exactly MeetingDialogService, closing and margins take the meeting path.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Structs;
using NORVITRO.Services.Interfaces;
using NORVITRO.Core;
using NORVITRO.ViewModels.Conference;
using NORVITRO.Views.Conference;

namespace NORVITRO.Services
{
    /// <summary>
    /// Dialog Service
    /// </summary>
    public class DialogService : IDialogService
    {
        #region ---EntityIdentification for Logger

        /// <summary>
        /// Entity name reported with errors logged by ShowFeedbackDialog and ShowDialog.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        { EntityName = "DialogService" };

        #endregion ---EntityIdentification for Logger

        #region --Private Fields
        /// <summary>
        /// One timer for the whole service; starting a new auto-close stops the previous timer, so
        /// only the latest auto-close request is honoured.
        /// </summary>
        private DispatcherTimer _dispatcherTimer ;
        /// <summary>
        /// Cleared when a dialog opens and set by every close; the timer tick checks it so a dialog
        /// already closed by hand is not closed a second time.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// Stays true while at least one dialog is counted open; ShowDialog's wait loop ends as
        /// soon as it turns false.
        /// </summary>
        private bool _waitingForConfirmation;
        /// <summary>
        /// Nesting depth of open pop-ups: each ShowDialog raises it and remembers its own level,
        /// and CloseOverlayViews lowers it by one or resets it to zero.
        /// </summary>
        private int _openDialogCount;

        /// <summary>
        /// Singleton resource lookup; GetImage uses it for the default success image.
        /// </summary>
        public DorriVoResourceLoader Resources
        {
            get
            {
                return DorriVoResourceLoader.Instance;
            }
        }

        #endregion --Private Fields

        #region --Public Constructors

        public DialogService()
        {
            
        }

        #endregion --Public Constructors

        #region --Public Methods  

        /// <summary>
        /// Shows dialog yes/no
        /// </summary>
        /// <param name="message"></param>
        /// <param name="header"></param>
        /// <param name="no"></param>
        /// <param name="yes"></param>
        /// <param name="autoClose"></param>
        /// <returns></returns>
        public async Task<DialogResult> ShowDialogYesNo(string message, string header = "", string no = "No", string yes = "Yes",
            bool autoClose = false, bool showExclamation = false, string image = "")
        {
            // The no text goes into the Button1 slot and yes into Button2, so with the defaults
            // the first button reads "No".
            var showDailogRelatedDetails = FillShowDialogParam(no, yes, message, autoClose, header: header, showExclamation: showExclamation, image: image);

            return await ShowDialog(showDailogRelatedDetails);
        }

        /// <summary>
        /// Shows confirm dialog
        /// </summary>
        /// <param name="message"></param>
        /// <param name="header"></param>
        /// <param name="button1Text"></param>
        /// <param name="button2Text"></param>
        /// <param name="autoClose"></param>
        /// <returns></returns>
        public async Task<DialogResult> ShowConfirmDialog(string message, string header = "", string button1Text = "Yes", string button2Text = "No", bool autoClose = false,
            bool showExclamation = false, bool optionsReverseRequired = false)
        {

            // Unlike ShowDialogYesNo, button1Text (default "Yes") fills Button1; no image is
            // passed, so GetImage falls back to the success resource even though the success image
            // stays hidden.
            var showDailogRelatedDetails = FillShowDialogParam(button1Text, button2Text, message, autoClose, header: header, showExclamation: showExclamation, optionsReverseRequired: optionsReverseRequired);

            return await ShowDialog(showDailogRelatedDetails);

        }

        /// <summary>
        /// fills show dialog params
        /// </summary>
        /// <param name="button1Text"></param>
        /// <param name="button2Text"></param>
        /// <param name="message"></param>
        /// <param name="autoClose"></param>
        /// <param name="isSuccessImgVisible"></param>
        /// <param name="noClose"></param>
        /// <param name="header"></param>
        /// <param name="showExclamation"></param>
        /// <returns></returns>
        protected ShowDailogRelatedDetails FillShowDialogParam(string button1Text, string button2Text, string message, bool autoClose = false, bool isSuccessImgVisible = false,
            bool noClose = false, string header = "", bool showExclamation = false, string image = "", bool optionsReverseRequired = false)
        {
            // Copies the arguments unchanged. ShowDialog later reads the lengths of both button
            // texts, so they must not be null; a null makes ShowDialog log and return Undefined.
            return new ShowDailogRelatedDetails
            {
                Image = image,
                Message = message,
                NoClose = noClose,
                AutoClose = autoClose,
                HeaderMessage = header,
                Button1Text = button1Text,
                Button2Text = button2Text,
                ShowExclamation = showExclamation,
                IsSuccessImgVisible = isSuccessImgVisible,
                OptionsReverseRequired = optionsReverseRequired
            };
        }

        /// <summary>
        /// Shows ok dialog
        /// </summary>
        /// <param name="message"></param>
        /// <param name="autoClose"></param>
        /// <returns></returns>
        public async Task<DialogResult> ShowOkDialog(string message, string header, bool autoClose = true, string button1Text="")
        {
            // Button 1 is always the localized OK label and the caller's button1Text becomes the
            // second button, which only appears when non-empty; autoClose defaults to true, so the
            // 5-second timer runs.
            var showDailogRelatedDetails = FillShowDialogParam(button1Text: DorriVo.Common.Properties.Resources.strPopUpOkLabel, button2Text: button1Text,
                message: message, autoClose: autoClose, header:header);

            return await ShowDialog(showDailogRelatedDetails);
        }

        /// <summary>
        /// Shows ok dialog with success image
        /// </summary>
        /// <param name="message"></param>
        /// <param name="autoClose"></param>
        /// <returns></returns>
        public async Task<DialogResult> ShowOkWithSuccessImgDialog(string message, string header = "", bool autoClose = true, string image = "")
        {
            // Shows the success image with a single OK button; an empty image falls back to the
            // success resource.
            var showDailogRelatedDetails = FillShowDialogParam(button1Text: DorriVo.Common.Properties.Resources.strPopUpOkLabel, button2Text: string.Empty,
                message: message, autoClose: autoClose, isSuccessImgVisible: true, header: header, image: image);

            return await ShowDialog(showDailogRelatedDetails);
        }

        /// <summary>
        /// Show unmute speakers Dialog
        /// </summary>
        /// <returns></returns>
        public async Task<DialogResult> ShowUnmuteDialog()
        {
            // Cancel fills button 1 and Unmute button 2; showExclamation makes the pop-up 460 wide
            // because it does not auto-close.
            var showDailogRelatedDetails = FillShowDialogParam(button1Text: DorriVo.Common.Properties.Resources.strCancelLabel, button2Text: DorriVo.Common.Properties.Resources.lblUnmute, message: DorriVo.Common.Properties.Resources.UnmuteYourSpeakersToHearEveryone,
                            header: DorriVo.Common.Properties.Resources.Yourspeakerismuted, showExclamation:true);

            return await ShowDialog(showDailogRelatedDetails);

        }
        #endregion --Public methods

        /// <summary>
        /// Shows feedback  Dialog
        /// <param name="autoClose"></param>
        /// </summary>
        public void ShowFeedbackDialog(bool autoClose = false)
        {
            try
            {
                // Without a main window there is nowhere to host the overlay, so the call returns
                // silently.
                if (App.Current?.MainWindow == null)
                {
                    return;
                }

                // SimpleIoc hands back its cached instance by default, so the fields below are
                // reset on every opening to drop state left from an earlier one.
                var feedback = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<FeedbackViewModel>();

                var feedbackView = new FeedbackView
                {
                    DataContext = feedback
                };

                feedback.View = feedbackView;
                feedback.Comments = string.Empty;
                feedback.MoreDetails = false;
                feedback.FeedBackHeight = 240;
                feedbackView.Width = 370;
                feedback.SelectedReason = DorriVo.Common.Properties.Resources.strOtherIssue;
                feedback.UpdateReasons();
                feedback.Rating = 0;
                feedback.IsChanged = false;
                feedback.SelectedReasons = new System.Collections.Generic.Dictionary<string, string>();

                // Uses a 60-second interval and replaces any running auto-close timer; nothing
                // happens unless autoClose is true.
                InitAutoClose(interval: 60, autoClose: autoClose);
                feedback.OpenOverlayViews(feedbackView, true);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no sign that the feedback
                // view failed to open.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "ShowFeedbackDialog", ex, null, "ShowFeedbackDialog");
            }
        }

        /// <summary>
        /// To Close the Dialog
        /// </summary>
        public void CloseOverlayViews(bool isClearAll = false)
        {
            // Makes any pending timer tick skip its close.
            _isClosed = true;
            // Example: two dialogs open gives a count of 2; one close gives 1, so the dialog at
            // level 2 stops waiting (1 < 2) while level 1 keeps waiting; isClearAll drops it to 0
            // and both finish. Math.Max keeps extra closes from going negative.
            _openDialogCount = isClearAll ? 0 : Math.Max(0, _openDialogCount - 1);
            // At zero this releases every wait loop at once.
            _waitingForConfirmation = _openDialogCount > 0;
            // Exact type comparison, so only MeetingDialogService itself takes the meeting path,
            // not a class derived from it.
            if (this.GetType() == typeof(MeetingDialogService))
            {
                // The meeting close does not receive isClearAll.
                BaseGlobalVariables.Instance.CloseMeetingOverlayView(false);
            }
            else
            {
                BaseGlobalVariables.Instance.CloseOverlayView(isClearAll, true);
            }
        }

        #region  ---Private Methods

        /// <summary>
        /// Returns the caller's image when given, otherwise the success image from the resource
        /// loader.
        /// </summary>
        private string GetImage(string image)
        {
            if (!string.IsNullOrEmpty(image))
            {
                return image;
            }

            return Resources[ResourceConstants.SUCCESS];
        }

        /// <summary>
        /// Auto-close pop-ups are always 430 wide; otherwise 460 with the exclamation mark and 437
        /// without.
        /// </summary>
        private double GetWidth(MessagePopUpViewModel viewModelInstance, bool autoClose)
        {
            var width = (viewModelInstance.ShowExclamation) ? 460 : 437;
            if (autoClose)
            {
                return 430;
            }

            return width;
        }

        /// <summary>
        /// length is the message length and is null when there is no message; C# comparisons with a
        /// null int? are false, so none of the length thresholds apply then. The helpers overwrite
        /// the ref height, so its starting 0 is never the result.
        /// </summary>
        private double GetHeight(bool autoClose, bool isSuccessImgVisible, int? length)
        {
            double height = 0;
            if (!autoClose)
            {
                height=  GetHeightWithoutAutoClose(isSuccessImgVisible, length, ref height);
            }
            else
            {
                height = GetHeightWithAutoClose(isSuccessImgVisible, length, ref height);
            }

            return height;
        }

        /// <summary>
        /// Each line may override the one before, so later rules win. Example: success image,
        /// length 90 gives 290, then 300 (over 75); no image, length 300 gives 250, then 360 (over
        /// 270); no image, length 30 ends at 213.
        /// </summary>
        private double GetHeightWithAutoClose(bool isSuccessImgVisible, int? length, ref double height)
        {
            height = length > 100 ? 250 : GetHeightForLength100(isSuccessImgVisible);
            // When the over-75 success case does not apply, the height passes through
            // GetHeightForLength75, which can only raise it to 270.
            height = length > 75 && isSuccessImgVisible ? 300 : GetHeightForLength75(isSuccessImgVisible, length, height);
            height = length > 100 && isSuccessImgVisible ? 360 : height;
            height = length < 39 && !isSuccessImgVisible ? 213 : height;
            return (length > 270 && !isSuccessImgVisible) ? 360 : height;
        }

        /// <summary>
        /// Returns 270 for a success image with more than 51 characters, otherwise keeps the height
        /// it was given.
        /// </summary>
        private double GetHeightForLength75(bool isSuccessImgVisible, int? length, double height)
        {
            return (length > 51 && isSuccessImgVisible) ? 270 : height;
        }

        /// <summary>
        /// Base height for messages of at most 100 characters: 290 with the success image, 213
        /// without.
        /// </summary>
        private int GetHeightForLength100(bool isSuccessImgVisible)
        {
            return isSuccessImgVisible ? 290 : 213;
        }



        /// <summary>
        /// Later lines win here too. Example: success image, length 20 gives 248 then 243; length
        /// 120 gives 253 then 313. Without the image the result is 213 unless the length is at
        /// least 100, which gives 248.
        /// </summary>
        private double GetHeightWithoutAutoClose(bool isSuccessImgVisible, int? length, ref double height)
        {
            height = isSuccessImgVisible ? 248 : 213;
            height = (isSuccessImgVisible && length > 80) ? 253 : height;
            height = (isSuccessImgVisible && length > 100) ? 313 : height;
            height = (isSuccessImgVisible && length < 30) ? 243 : height;
            height = (!isSuccessImgVisible && length >= 50) ? 213 : height;
            height = (!isSuccessImgVisible && length < 35) ? 213 : height;
            return (!isSuccessImgVisible && length >= 100) ? 248 : height;
        }

        /// <summary>
        /// Does nothing when autoClose is false, leaving any earlier timer running. Each call
        /// builds a new timer after stopping the old one.
        /// </summary>
        private void InitAutoClose(double interval = 5, bool autoClose = false)
        {
            if (!autoClose)
                return;

            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Interval = TimeSpan.FromSeconds(interval);
            _dispatcherTimer.Tick += OnTimerTick;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// One-shot: the timer stops and unsubscribes on its first tick, then closes one dialog
        /// level unless a close already happened.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                timer.Stop();
                timer.Tick -= OnTimerTick;
            }
            if (!_isClosed)
            {
                this.CloseOverlayViews();
            }
              
        }

        #endregion ---Private Methods

        #region ---Public Methods

        /// <summary>
        /// Shows ok dialog
        /// </summary>
        /// <param name="showDailogRelatedDetails"></param>
        /// <returns></returns>
        public async Task<DialogResult> ShowDialog(ShowDailogRelatedDetails showDailogRelatedDetails)
        {
            try
            {
                // Opening resets the closed flag and the waiting flag; dialogLevel is this
                // dialog's depth, which the wait loop compares against.
                _isClosed = false;
                _waitingForConfirmation = true;
                var dialogLevel = ++_openDialogCount;

                var view = new MessagePopUpView();
                // The view model receives this service instance.
                var messagePopUpViewModel = new MessagePopUpViewModel(this);


                view.DataContext = messagePopUpViewModel;
                messagePopUpViewModel.View = view;
                messagePopUpViewModel.Button2Text = showDailogRelatedDetails.Button2Text;
                messagePopUpViewModel.Button1Text = showDailogRelatedDetails.Button1Text;
                messagePopUpViewModel.HeaderText = showDailogRelatedDetails.HeaderMessage;
                // Labels longer than 8 characters get the wider button, e.g. "Unmute" (6
                // characters) gets "60".
                messagePopUpViewModel.Button2Width = showDailogRelatedDetails.Button2Text.Length > 8 ? "85" : "60";
                // A first-button text containing "video" in any case switches to the
                // join-with-video buttons and hides the yes/no pair.
                messagePopUpViewModel.IsJoinWithVideoButtonsVisible = showDailogRelatedDetails.Button1Text.ToLower().Contains("video");
                messagePopUpViewModel.IsYesNoButtonsVisible = !messagePopUpViewModel.IsJoinWithVideoButtonsVisible;
                messagePopUpViewModel.ShowExclamation = showDailogRelatedDetails.ShowExclamation;
                messagePopUpViewModel.PopupMessage = showDailogRelatedDetails.Message;
                // A null or empty text hides its button, which is how single-button dialogs are
                // made.
                messagePopUpViewModel.IsButton1Visible = !string.IsNullOrEmpty(showDailogRelatedDetails.Button1Text);
                messagePopUpViewModel.IsButton2Visible = !string.IsNullOrEmpty(showDailogRelatedDetails.Button2Text);
                messagePopUpViewModel.IsSuccessImageVisible = showDailogRelatedDetails.IsSuccessImgVisible;
                messagePopUpViewModel.Image = GetImage(showDailogRelatedDetails.Image);
                messagePopUpViewModel.OptionsReverseRequired = showDailogRelatedDetails.OptionsReverseRequired;
                messagePopUpViewModel.InsideMeeting = this.GetType() == typeof(MeetingDialogService);
                // Message?.Length passes null instead of throwing when the message is null.
                view.Height = GetHeight(showDailogRelatedDetails.AutoClose, showDailogRelatedDetails.IsSuccessImgVisible, showDailogRelatedDetails.Message?.Length);
                view.Width = GetWidth(messagePopUpViewModel, showDailogRelatedDetails.AutoClose);
                // Inside a meeting the pop-up is shifted 30 units up.
                view.Margin = messagePopUpViewModel.InsideMeeting ? new System.Windows.Thickness(0, -30, 0, 0) : new System.Windows.Thickness(0);
                // Only auto-close dialogs get the 5-second timer.
                InitAutoClose(interval:5, autoClose: showDailogRelatedDetails.AutoClose);
                messagePopUpViewModel.OpenOverlayViews(view, true);


                // Polls every 50 ms until CloseOverlayViews has closed this dialog; each close
                // releases only the most recently opened dialog that is still waiting.
                while (_waitingForConfirmation && _openDialogCount >= dialogLevel)
                {
                    await Task.Delay(50);
                }

                // Returns whatever result the view model holds once the loop ends, including when
                // the timer closed the dialog.
                return messagePopUpViewModel.UserDialogResult;
            }
            catch(Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "ShowDialog", e, null, "ShowDialog");
            }

            // Reached only after an exception has been logged.
            return DialogResult.Undefined;
        }
        #endregion
    }
}
