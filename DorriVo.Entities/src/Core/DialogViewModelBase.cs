/*
 * Base for dialog view models that keeps the popup message and the result the caller reads, and
 * closes the modal window once that result is stored.
 */
#region Using

using GalaSoft.MvvmLight;
using DorriVo.Entities.Enums;
using System.Windows;

#endregion

namespace DorriVo.Entities.Core
{
    /// <summary>
    ///  DialogViewModelBase
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase
    {
        private string _popupMessage;

        public DialogResult UserDialogResult { get; set; }
        public string PopupMessage
        {
            get
            {
                return _popupMessage;
            }
            set
            {
                _popupMessage = value;
                RaisePropertyChanged("PopupMessage");
            }
        }
        /// <summary>
        /// The enum result is stored before the window's DialogResult is set, so code waiting on
        /// ShowDialog can read it after return. The window itself always gets true, and a null
        /// dialog only records the result.
        /// </summary>
        public void CloseDialogWithResult(Window dialog, DialogResult result)
        {
            UserDialogResult = result;
            if (dialog != null)
                dialog.DialogResult = true;
        }
    }
}
