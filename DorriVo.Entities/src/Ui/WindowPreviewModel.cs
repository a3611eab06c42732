/*
 * Describes one window offered for preview. Only Image raises a property-change notification, so a
 * thumbnail assigned later updates its binding. Changes to DisplayName, Icon, WindowId or
 * ProcessId are not announced.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;

namespace DorriVo.Entities.Ui
{
    public class WindowPreviewModel : ViewModelBase
    {
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public string WindowId { get; set; }
        /// <summary>
        /// ProcessId is unsigned, so it holds only zero or above.
        /// </summary>
        public uint ProcessId { get; set; }
        
        private BitmapImage _Image;
        public BitmapImage Image
        {
            get
            {
                return _Image;
            }
            set
            {
                _Image = value;
                RaisePropertyChanged(() => Image);
            }
        }

      
    }
}
