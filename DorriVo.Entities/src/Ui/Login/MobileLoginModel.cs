/*
 * Holds one userName string, the same shape as EmailLoginModel.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class MobileLoginModel
    {
        public string userName { get; set; }
    }
}
