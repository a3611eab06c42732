/*
 * Holds one IsCompanyLogin flag, which is false unless a caller sets it.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class SignInModel
    {
        public bool IsCompanyLogin { get; set; }
    }
}
