using System.Windows;

namespace NORVITRO.ImageCropper
{
    /// <summary>
    /// The selected part of the cropped element, in the element's own coordinates.
    /// </summary>
    public class CropArea
    {
        public CropArea(Rect croppedRectAbsolute)
        {
            CroppedRectAbsolute = croppedRectAbsolute;
        }

        public Rect CroppedRectAbsolute { get; }
    }
}
