/*
 * Reply carrying two flags: whether a PIN is enabled and whether the user is host.
 */
namespace DorriVo.Entities.ResponseModels
{
    public class PinResponse
    {
        public bool isPinEnabled { get; set; }

        public bool isHost { get; set; }
    }
}
