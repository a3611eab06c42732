using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NORVITRO.ImageCropper.State;

namespace NORVITRO.ImageCropper
{
    /// <summary>
    /// Lets the user drag a selection over the adorned element. Button presses are raised on it by
    /// the view; it captures the mouse between press and release to follow the moves.
    /// </summary>
    public class CropAdorner : Adorner
    {
        private static readonly Brush MaskBrush = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0));
        private static readonly Pen BorderPen = new Pen(Brushes.White, 1);

        private IToolState _toolState;

        public CropAdorner(UIElement adornedElement) : base(adornedElement)
        {
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseMove += OnMouseMove;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        /// <summary>
        /// Empty until the user drags a selection.
        /// </summary>
        public Rect Selection { get; private set; } = Rect.Empty;

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _toolState = new CreateState(AdornedElement.RenderSize);
            _toolState.OnMouseDown(e.GetPosition(AdornedElement));
            CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Position? position = _toolState?.OnMouseMove(e.GetPosition(AdornedElement));
            if (position.HasValue)
            {
                Selection = new Rect(position.Value.Left, position.Value.Top, position.Value.Width, position.Value.Height);
                InvalidateVisual();
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _toolState?.OnMouseUp(e.GetPosition(AdornedElement));
            _toolState = null;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// Darkens the element outside the selection and outlines the selection.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Selection.IsEmpty)
            {
                return;
            }

            var whole = new RectangleGeometry(new Rect(AdornedElement.RenderSize));
            var mask = new CombinedGeometry(GeometryCombineMode.Exclude, whole, new RectangleGeometry(Selection));
            drawingContext.DrawGeometry(MaskBrush, null, mask);
            drawingContext.DrawRectangle(null, BorderPen, Selection);
        }
    }
}
