/*
 * Shows modal dialogs and returns the user's choice as a DialogResult. Two members are void, so
 * callers get no result from them.
 */
using System.Threading.Tasks;
using DorriVo.Entities.Enums;

namespace NORVITRO.Services.Interfaces
{
    public interface IDialogService
    {
        /// <summary>
        /// Button labels default to "No" and "Yes"; autoClose defaults to false here.
        /// </summary>
        Task<DialogResult> ShowDialogYesNo(string message, string header = "", string no = "No", string yes = "Yes", bool autoClose = false, bool showExclamation = false,string image="");

        /// <summary>
        /// optionsReverseRequired defaults to false.
        /// </summary>
        Task<DialogResult> ShowConfirmDialog(string message, string header = "", string button1Text = "Yes", string button2Text = "No", bool autoClose = false, bool showExclamation = false,bool optionsReverseRequired=false);
        
        /// <summary>
        /// OK-style dialogs close automatically unless autoClose is passed as false.
        /// </summary>
        Task<DialogResult> ShowOkDialog(string message, string header, bool autoClose =true, string button1Text = "");
        
        Task<DialogResult> ShowOkWithSuccessImgDialog(string message, string header = "", bool autoClose = true, string image = "");
        
        Task<DialogResult> ShowUnmuteDialog();

        void ShowFeedbackDialog(bool autoClose = false);

        void CloseOverlayViews(bool isClearAll=false);
    }
}
