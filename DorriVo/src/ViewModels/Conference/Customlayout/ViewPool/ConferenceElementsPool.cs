/*
 * Keeps a free list of WPF elements for each layout element type and hands those out before asking
 * a factory for new ones. Get takes the oldest pooled element of the type, or creates one and
 * records its type on it. Release appends an element to its type's list. The listener is told on
 * every Get, whether the element was reused or new, and on each Release that actually pools the
 * element, so attach and detach work happens in pairs.
 */
using DorriVo.Entities.Enums;
using System.Collections.Generic;
using System.Windows;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.ViewPool
{
    public class ConferenceElementsPool : IConferenceElementsPool
    {
        public interface IConferenceElementsPoolListener
        {
            void OnElementCreated(LayoutElementType type, FrameworkElement element, IAssignment assignment);

            void OnElementReleased(LayoutElementType type, FrameworkElement element);
        }

        public interface IConferenceItemFactory
        {
            FrameworkElement Create(LayoutElementType type);
        }

        /// <summary>
        /// Every list in this map holds at least one element: Get drops a list once it empties, and
        /// Release only creates a list together with the element it adds.
        /// </summary>
        private readonly Dictionary<LayoutElementType, LinkedList<FrameworkElement>> _pool =
            new Dictionary<LayoutElementType, LinkedList<FrameworkElement>>();

        private readonly IConferenceElementsPoolListener _listener;
        private readonly IConferenceItemFactory _itemFactory;
        
        public ConferenceElementsPool(IConferenceElementsPoolListener listener, IConferenceItemFactory itemFactory)
        {
            _listener = listener;
            _itemFactory = itemFactory;
        }

        internal static LayoutElementType GetType(FrameworkElement view)
        {
            // The type is kept in the element's Tag; the cast throws if the Tag holds anything
            // other than a LayoutElementType.
            return (LayoutElementType) view.Tag;
        }

        internal static void SetType(FrameworkElement view, LayoutElementType type)
        {
            view.Tag = type;
        }

        internal static void EnsureType(FrameworkElement view, LayoutElementType type)
        {
        }
        
        public FrameworkElement Get(LayoutElementType type, IAssignment assignment)
        {
            FrameworkElement element;

            if (_pool.ContainsKey(type))
            {
                var list = _pool[type];
                // Oldest first: Release appends at the end, so releasing A then B makes the next
                // two Gets of that type return A then B.
                element = list.First.Value;
                list.RemoveFirst();

                if (list.Count == 0)
                {
                    _pool.Remove(type);
                }
            }
            else
            {
                element = _itemFactory.Create(type);
                SetType(element, type);
            }

            _listener?.OnElementCreated(type, element,assignment);

            return element;
        }

        public void Release(FrameworkElement view, LayoutElementType type)
        {
            EnsureType(view, type);

            LinkedList<FrameworkElement> list;
            if (_pool.ContainsKey(type))
            {
                list = _pool[type];
            }
            else
            {
                list = new LinkedList<FrameworkElement>();
                _pool[type] = list;
            }

            // A view released twice stays in the list once and the listener is not told again, so
            // detach logic runs once per pooled stay.
            if (!list.Contains(view))
            {
                list.AddLast(view);
                _listener.OnElementReleased(type, view);
            }
        }
    }
}
