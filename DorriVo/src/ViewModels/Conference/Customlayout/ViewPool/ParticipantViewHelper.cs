/*
 * Acts as factory and listener for the video layer of the pool. It creates video ParticipantViews
 * and, while a view is handed out, forwards its host panel's size changes to ConferenceLayout
 * together with the view itself. The handler is attached when the pool hands the view out and
 * detached when the view is released.
 */
using System.Collections.Generic;
using System.Windows;
using DorriVo.Entities.Enums;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
    public class ParticipantViewHelper : ConferenceElementsPool.IConferenceElementsPoolListener,
        ConferenceElementsPool.IConferenceItemFactory
    {
        private readonly ConferenceLayout _conferenceLayout;
        /// <summary>
        /// The handler is a lambda that captures the view, so the exact delegate instance must be
        /// kept in order to unsubscribe it later; this map holds one handler per handed-out view.
        /// </summary>
        private readonly Dictionary<ParticipantView, SizeChangedEventHandler> _sizeChangedHandlers =
            new Dictionary<ParticipantView, SizeChangedEventHandler>();

        public ParticipantViewHelper(ConferenceLayout conferenceLayout)
        {
            _conferenceLayout = conferenceLayout;
        }

        public FrameworkElement Create(LayoutElementType type)
        {
            FrameworkElement element = null;

            // Only Participant produces an element; every other type yields null.
            switch (type)
            {
                case LayoutElementType.Participant:
                    element = ParticipantView.CreateVideo();
                    break;
            }

            return element;
        }

        public void OnElementCreated(LayoutElementType type, FrameworkElement element, IAssignment assignment)
        {
            // A null element is ignored, so nothing is subscribed or recorded.
            if (element == null)
            {
                return;
            }

            switch (type)
            {
                case LayoutElementType.Participant:
                    var view = (ParticipantView) element;
                    SizeChangedEventHandler handler = (sender, agrs) => { _conferenceLayout.ParticipantViewSizeChanged(sender, agrs, view); };
                    view._panelHost.SizeChanged +=handler;
                    _sizeChangedHandlers[view] = handler;
                    break;
            }
        }

        public void OnElementReleased(LayoutElementType type, FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            switch (type)
            {
                case LayoutElementType.Participant:
                    var view = (ParticipantView)element;
                    // A view with no recorded handler, such as one already released, is left
                    // untouched; removing the entry keeps the map from holding released views.
                    if (_sizeChangedHandlers.TryGetValue(view, out var handler))
                    {
                        view._panelHost.SizeChanged-= handler;
                        _sizeChangedHandlers.Remove(view);
                    }
                    break;
            }
        }
    }
}
