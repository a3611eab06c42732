/*
 * Mouse-event contract for a cropper tool state; moves may yield a Position.
 */
using System.Windows;

namespace NORVITRO.ImageCropper.State
{
    interface IToolState
    {
        void OnMouseDown(Point point);

        Position? OnMouseMove(Point point);

        void OnMouseUp(Point point);
    }
}
