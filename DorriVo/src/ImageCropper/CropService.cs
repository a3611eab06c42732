using System.Windows;
using System.Windows.Documents;

namespace NORVITRO.ImageCropper
{
    /// <summary>
    /// Puts a crop selection over an element (the picture being cropped) and reports what the user
    /// selected.
    /// </summary>
    public class CropService
    {
        private readonly CropAdorner _cropAdorner;

        public CropService(FrameworkElement adornedElement)
        {
            _cropAdorner = new CropAdorner(adornedElement);
            AdornerLayer.GetAdornerLayer(adornedElement)?.Add(_cropAdorner);
        }

        public Adorner Adorner => _cropAdorner;

        /// <summary>
        /// Null while nothing is selected.
        /// </summary>
        public CropArea GetCroppedArea()
        {
            return _cropAdorner.Selection.IsEmpty ? null : new CropArea(_cropAdorner.Selection);
        }
    }
}
