/*
 * Holds one property-name string, null until a caller sets it.
 */
namespace DorriVo.Entities.Messages
{
    public class UpdateRecentsViewModelMessage
    {
        public string PropertyName { get; set; }
    }

}
