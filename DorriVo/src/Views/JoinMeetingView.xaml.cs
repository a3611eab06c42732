/*
 * Code-behind for the join-meeting form that filters what users can enter and forwards UI events
 * to the JoinMeetingViewModel taken from DataContext. Typed and pasted guest names share one
 * character rule. On each key release the meeting-ID box switches between a 12-character limit and
 * none. Key presses clear the view model's error flags. A five-second timer, restarted on each
 * popup open, hides the popup. The Loaded and Unloaded handlers hand the webcam preview element to
 * the view model as a matching pair.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORVITRO.Core;
using NORVITRO.ViewModels;
using DorriVo.Common;
using DorriVo.Constant;
using System.Text.RegularExpressions;
using MahApps.Metro.Controls;

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for JoinMeetingView.xaml
    /// </summary>
    public partial class JoinMeetingView :  UIBaseControl, IView
    {
        /// <summary>
        /// Re-read from DataContext on each use and null when DataContext isn't a
        /// JoinMeetingViewModel, so handlers without a try block need the view model set before
        /// they fire.
        /// </summary>
        private JoinMeetingViewModel _viewModel => DataContext as JoinMeetingViewModel;
        /// <summary>
        /// One instance is reused so Popup_Opened can restart the same countdown instead of
        /// creating a new timer for each open.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "JoinMeetingView" };

        public JoinMeetingView()
        {
            InitializeComponent();
            _timer.Interval = 5000; // 5 seconds
            _timer.Tick += Timer_Tick;

            // Pasting doesn't raise PreviewTextInput, so pasted text needs this separate handler
            // to get the same character check.
            DataObject.AddPastingHandler(GuestName, OnPasteGuestName);
            SetFocus();
        }

        //On Past Event. Always reterive new CLipboard Data
        private void OnPasteGuestName(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                // Only Unicode text is checked, with conversion from other text formats allowed by
                // the true argument; a paste without text returns here unchecked.
                bool isText = e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true);
                if (!isText) return;

                var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                // Matches any character that isn't an ASCII letter, digit, apostrophe or
                // whitespace; e.g. "O'Neil 2" has no match and pastes, while "Anne-Marie" matches
                // at '-' and is rejected.
                var _myRegEx = new Regex("[^a-zA-Z0-9\'\\s]");
                var match = _myRegEx.Match(text);
                if (match.Success)
                {
                    //User is Pasting Invalid Input. So Clear the Clipboard
                    Clipboard.Clear();
                    // Cancelling drops the whole paste, so none of the text is inserted, not just
                    // the bad characters.
                    e.CancelCommand(); //Cancles the Event
                }
            }
            catch (Exception ex)
            {
                // If an exception is thrown before CancelCommand runs, it is logged and the paste
                // goes ahead.
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private void SetFocus()
        {
            try
            {
                // Focus is requested on the meeting-ID box first and then on the PIN box, so when
                // both calls succeed the PIN box holds keyboard focus.
                txtIDLink.Focus();
                txtPin.Focus();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex.Message, ex);
            }
        }

        private void GuestName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {           
            // Same rule as the paste handler, applied to each typed composition; marking the event
            // handled keeps the character out of the box.
            var _myRegEx = new Regex("[^a-zA-Z0-9\'\\s]");
            var match = _myRegEx.Match(e.Text);
            if (match.Success)
            {
                e.Handled = true;
            }            
        }

        private void BtnQuestionMark_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_viewModel.IsPwdInfoPopupOpen)
            {
                _viewModel.IsPwdInfoPopupOpen = true;
            }
        }

        private void BtnQuestionMark_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_viewModel.IsPwdInfoPopupOpen)
            {
                _viewModel.IsPwdInfoPopupOpen = false;
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // Stopping before starting resets the countdown, so the popup hides 5 seconds after
            // the latest open rather than the first.
            _timer.Stop();
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each countdown fire once until the popup opens again.
            _viewModel.IsShowPopUp = false;
            _timer.Stop();
        }

        private void txtPin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Any key in the PIN box, navigation keys included, hides the password and general
                // error messages.
                _viewModel.ErrorPasswordVisible = false;
                _viewModel.IsErrorVisible = false;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_InsideCall, "txtPin_PreviewKeyDown", ex);
            }
        }

        private void TxtIDLink_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                //10 digit numberic string and 11th,12th position is empty then 
                if (!string.IsNullOrWhiteSpace(txtIDLink.Text) && char.IsNumber(txtIDLink.Text,0))
                {                    
                    // When the text starts with a digit, the 12-character cap applies unless the
                    // whole text is selected, e.g. after select-all, so a replacement can be
                    // longer. A null SelectedText also compares unequal and gets the cap.
                    if (txtIDLink.SelectedText?.Length != txtIDLink.Text.Length)
                    {
                        txtIDLink.MaxLength = 12;
                    }
                    else
                    {
                        txtIDLink.MaxLength = 0; //0 for no restriction
                    }
                }
                else
                {
                    //fot URL or meetingId with space
                    txtIDLink.MaxLength = 0; //0 for no restriction
                }    
                // Every key release in the meeting-ID box clears the meeting-ID, password and
                // general error flags.
                _viewModel.ErrorMeetingIDVisible = false;
                _viewModel.IsErrorVisible = false;
                _viewModel.ErrorPasswordVisible = false;
            }
            catch (Exception ex)
            {
                // On failure the limit is lifted, so an error leaves the box unrestricted rather
                // than capped.
                txtIDLink.MaxLength = 0;
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            txtIDLink.Focus(); //Set Prefocus to Meeting Id
            // Starts unrestricted; TxtIDLink_KeyUp applies the cap once text beginning with a
            // digit is entered.
            txtIDLink.MaxLength = 0;  //0 for no restriction
        }

        private void TxtIDLink_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Auto-repeat from a held key is swallowed, so holding a key enters it once, while a
            // held Backspace keeps deleting.
            if (e.IsRepeat && e.Key != Key.Back)
            {                
                e.Handled = true;                
            }
        }

        /// <summary>
        /// This event handles webcam preview.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gives the view model the WebCamPreview element on load; UserControl_Unloaded
                // passes the same element back, so the two calls pair up on each load cycle.
                _viewModel.WebCamPreviewLoadedMethod(WebCamPreview);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Scrolls by the raw wheel delta, e.g. one upward notch of +120 lowers the offset by
            // 120; Handled keeps the default wheel scrolling from also applying.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.WebCamPreviewUnloadedMethod(WebCamPreview);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

        }

        private void CloseRestrValidationBtn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsBlockedToRestrictedMeeting = false;
        }
    }
}
