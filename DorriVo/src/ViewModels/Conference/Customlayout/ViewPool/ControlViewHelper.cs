/*
 * Builds and wires the overlay-layer elements of the conference layout: participant overlays, next
 * and previous page buttons, the speaking label and the out-call profile view. As the pool's
 * factory it creates an element for a type. As the pool's listener it hooks that element's clicks
 * to ConferenceLayout handlers when the pool hands it out and unhooks them when it goes back, so a
 * reused element does not carry a doubled subscription. The resource dictionary supplies the
 * navigation button style, and the layout context becomes the DataContext of the label and the
 * profile view.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
    public class ControlViewHelper : ConferenceElementsPool.IConferenceElementsPoolListener,
        ConferenceElementsPool.IConferenceItemFactory
    {
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "ControlViewHelper" };
        private readonly ResourceDictionary _resources;
        private readonly ILayoutContext _context;
        private readonly ConferenceLayout _conferenceLayout;
        public ControlViewHelper(
            ConferenceLayout conferenceLayout,
            ResourceDictionary resources,
            ILayoutContext context,
            IEntityIdentification entityIdentification
            )
        {
            _resources = resources;
            _context = context;
            _conferenceLayout = conferenceLayout;
        }

        public FrameworkElement Create(LayoutElementType type)
        {
            // Stays null for any type the switch does not list, or when construction throws; the
            // exception is logged instead of being passed to the pool.
            FrameworkElement element = null;
            try
            {
                switch (type)
                {
                    case LayoutElementType.Participant:
                        element = ParticipantView.CreateOverlay();
                        break;
                    case LayoutElementType.NextPageButton:
                    case LayoutElementType.PreviousPageButton:
                        element = GetButton(type);
                        break;
                    case LayoutElementType.SpeakingLabel:
                        element = new SpeakingLabelView();
                        break;
                    case LayoutElementType.OutCallProfile:
                        element = new NORVITRO.Views.Conference.CustomLayout.OutCallProfileView() ;
                         break;
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification,e, "Create");
            }
            

            return element;
        }
        private Button GetButton(LayoutElementType type)
        {
            // The button image comes from one of two embedded base64 resources:
            // PARTICIPANTLISTDOWNBASE64 for NextPageButton and PARTICIPANTLISTUPBASE64 for any
            // other type.
            var data = type == LayoutElementType.NextPageButton ? ResourceConstants.PARTICIPANTLISTDOWNBASE64 : ResourceConstants.PARTICIPANTLISTUPBASE64;
            var imageBytes = Convert.FromBase64String(data);
            var imageSource = new BitmapImage();
            MemoryStream ms = new MemoryStream(imageBytes);
            imageSource.BeginInit();
            imageSource.StreamSource = ms;
            imageSource.EndInit();
            Button btn = new Button();
            btn.Content = new Image { Source = imageSource };
            btn.Style = (Style)_resources["NavigationButtonsStyle"];

            return btn;
        }
        /// <summary>
        /// Runs on every pool Get, for new and reused elements alike, so per-use state is set again
        /// each time an element is handed out.
        /// </summary>
        public void OnElementCreated(LayoutElementType type, FrameworkElement element, IAssignment assignment)
        {
            switch (type)
            {
                case LayoutElementType.Participant:
                    var overlay=(ParticipantView) element;
                    overlay.ParticipantOverlay().pin.Click +=_conferenceLayout.OnParticipantPinClicked;
                    // The assignment is stored in the Tag of both the pin and mute buttons;
                    // because this runs on each Get, a reused overlay's buttons hold the
                    // assignment of its latest use.
                    overlay.ParticipantOverlay().pin.Tag = assignment;
                    overlay.ParticipantOverlay().mute.Click +=_conferenceLayout.OnParticipantMuteClicked;
                    overlay.ParticipantOverlay().mute.Tag = assignment;
                    break;
                case LayoutElementType.NextPageButton:
                    var nextButton = (Button) element;
                    // Rotation comes from whichever layout is current when the button is handed
                    // out, so a reused button is rotated again for the layout it now serves.
                    _conferenceLayout.GetCurrentLayout().NavigationButtonRotation(nextButton);
                    nextButton.Click +=_conferenceLayout.NextPageButtonClick;
                    break;
                case LayoutElementType.PreviousPageButton:
                    var prevButton = (Button) element;
                    _conferenceLayout.GetCurrentLayout().NavigationButtonRotation(prevButton);
                    prevButton.Click +=_conferenceLayout.PreviousPageButtonClick;
                    break;
                case LayoutElementType.SpeakingLabel:
                    var speakingLabel = (SpeakingLabelView) element;
                    // The label and the out-call profile bind to the shared layout context; the
                    // assignment is not used for them.
                    speakingLabel.DataContext = _context;
                    speakingLabel.button.Click +=_conferenceLayout.SpeakingLabelClicked;
                    break;
                case LayoutElementType.OutCallProfile:
                    var votein = (NORVITRO.Views.Conference.CustomLayout.OutCallProfileView)element;
                    votein.DataContext = _context;
                    break;
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in OnElementCreated with the same handler methods, so a
        /// pooled element raises no layout handlers while idle. Tags and DataContexts are left in
        /// place and are overwritten on the next Get.
        /// </summary>
        public void OnElementReleased(LayoutElementType type, FrameworkElement element)
        {   
            switch (type)
            {
                case LayoutElementType.Participant:
                     var overlay=(ParticipantView) element;
                    overlay.ParticipantOverlay().pin.Click -=_conferenceLayout.OnParticipantPinClicked;
                    overlay.ParticipantOverlay().mute.Click -=_conferenceLayout.OnParticipantMuteClicked;
                    break;
                case LayoutElementType.NextPageButton:
                    var nextButton = (Button) element;
                    nextButton.Click -=_conferenceLayout.NextPageButtonClick;
                    break;
                case LayoutElementType.PreviousPageButton:
                    var prevButton = (Button) element;
                    prevButton.Click -=_conferenceLayout.PreviousPageButtonClick;
                    break;
                case LayoutElementType.SpeakingLabel:
                    var speakingLabel = (SpeakingLabelView) element;
                    speakingLabel.button.Click -=_conferenceLayout.SpeakingLabelClicked;
                    break;
                case LayoutElementType.OutCallProfile:
                    // The out-call profile gets only a DataContext and no subscriptions, so
                    // nothing is detached.
                    break;
            }
        }
    }
}
