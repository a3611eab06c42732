/*
 * Declares an empty class; an instance conveys nothing beyond its type.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class NotifyConfigUpdate
    {
	}
}
