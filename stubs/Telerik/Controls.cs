// Stand-in for Telerik UI for WPF (not served by any registry): the drop-down button, date picker and
// PDF viewer controls the client's views hold, and the visual-tree helper its code-behind calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Documents.Fixed;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A button that opens its DropDownContent in a popup below it when clicked; IsOpen tells and sets
    /// whether the popup is open.
    /// </summary>
    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(RadDropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly Popup _popup;

        public RadDropDownButton()
        {
            var presenter = new ContentPresenter();
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DropDownContent)) { Source = this });
            _popup = new Popup
            {
                Child = presenter,
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false
            };
            _popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });
            // A logical child, so the popup's content inherits this button's DataContext and resources.
            AddLogicalChild(_popup);
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            IsOpen = !IsOpen;
        }
    }

    /// <summary>
    /// A date picker: a text box with a drop-down calendar (IsDropDownOpen).
    /// </summary>
    public class RadDatePicker : DatePicker
    {
    }

    /// <summary>
    /// Viewer of a PDF document. This stand-in has no PDF renderer: it holds the document it is
    /// given and draws nothing.
    /// </summary>
    public class RadPdfViewer : Control
    {
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(
            nameof(DocumentSource), typeof(PdfDocumentSource), typeof(RadPdfViewer), new PropertyMetadata(null));

        public PdfDocumentSource DocumentSource
        {
            get { return (PdfDocumentSource)GetValue(DocumentSourceProperty); }
            set { SetValue(DocumentSourceProperty, value); }
        }
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest element of type T above the given one in the visual tree, or null when there is
        /// none.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
