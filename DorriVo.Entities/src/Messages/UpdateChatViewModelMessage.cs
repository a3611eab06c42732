/*
 * Carries a single property-name string under the name PrpertyName.
 */
namespace DorriVo.Entities.Messages
{
   public class UpdateChatViewModelMessage
    {
        public string PrpertyName { get; set; }
    }
}
