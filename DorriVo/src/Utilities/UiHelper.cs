using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DorriVo.Common
{
    public static class UiHelper
    {
        /// <summary>
        /// The first ScrollViewer inside the element's visual tree (the element itself counts), or
        /// null when the element has none or is not rendered yet.
        /// </summary>
        public static ScrollViewer GetScrollViewer(DependencyObject element)
        {
            if (element is ScrollViewer scrollViewer)
            {
                return scrollViewer;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var found = GetScrollViewer(VisualTreeHelper.GetChild(element, i));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
