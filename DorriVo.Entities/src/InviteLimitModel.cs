/*
 * Reply on invite limits: a success flag and the available amount as a string.
 */
namespace DorriVo.Entities
{
   public class InviteLimitModel
    {
        public bool success { get; set; }
        public string available { get; set; }
    }
}
