/*
 * Holds a profile picture as a WPF bitmap together with its modification stamp kept as text.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;

namespace DorriVo.ModelLayer.Core
{
    public class ProfilePicModel
    {
        public string ModifiedOn { get; set; }
        public BitmapImage ImageBitmap { get; set; }
    }
}
