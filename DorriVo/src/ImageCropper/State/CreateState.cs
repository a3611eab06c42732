/*
 * Turns a press-and-drag into a selection: the press keeps a clamped start point, each move
 * returns the rectangle to the clamped pointer, and the release clears the start so later moves
 * return null.
 */
using System;
using System.Windows;

namespace NORVITRO.ImageCropper.State
{
    /// <summary>
    /// Draws a new selection from the point where the button went down to the pointer, kept
    /// inside the element's bounds.
    /// </summary>
    class CreateState : IToolState
    {
        private readonly Size _bounds;
        private Point? _start;

        public CreateState(Size bounds)
        {
            _bounds = bounds;
        }

        public void OnMouseDown(Point point)
        {
            _start = Clamp(point);
        }

        public Position? OnMouseMove(Point point)
        {
            if (_start == null)
            {
                return null;
            }

            Point start = _start.Value;
            Point end = Clamp(point);
            // Start (50,40) and pointer (10,60) give left 10, top 40, width 40, height 20, so
            // dragging up or left still gives a positive size.
            return new Position(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y),
                Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
        }

        public void OnMouseUp(Point point)
        {
            _start = null;
        }

        private Point Clamp(Point point)
        {
            // With bounds 200 by 100, the point (-5,130) becomes (0,100).
            return new Point(Math.Max(0, Math.Min(point.X, _bounds.Width)), Math.Max(0, Math.Min(point.Y, _bounds.Height)));
        }
    }
}
