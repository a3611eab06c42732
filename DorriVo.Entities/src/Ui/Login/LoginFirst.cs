/*
 * Declares a class with no members, so its instances carry no state.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class LoginFirst
    {
    }
}
