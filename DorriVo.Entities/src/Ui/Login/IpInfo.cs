/*
 * Holds only a Country string, which is null until a caller sets it.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class IpInfo
    {
        public string Country { get; set; }
    }
}
