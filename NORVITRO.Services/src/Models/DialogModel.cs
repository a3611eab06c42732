/*
 * Carries a title for a dialog, referenced by ServiceResult.DialogModel.
 */
namespace NORVITRO.Services.Models
{
    public class DialogModel
    {
        public string Title { get; set; }
    }
}
