/*
 * Declares an empty class whose instances carry no values.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class AppConfigRefreshed
    {
    }
}
