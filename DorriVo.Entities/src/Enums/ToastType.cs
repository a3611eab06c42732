/*
 * Toast styles: normal (0), warning, good, dialog and failure (4).
 */
namespace DorriVo.Entities.Enums
{
    public enum ToastType
    {
        Normal,
        Warning,
        Good,
	    Dialog,
	    Failure
    }
}
