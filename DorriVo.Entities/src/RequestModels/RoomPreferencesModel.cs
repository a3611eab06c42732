/*
 * Pairs a flag for whether a room PIN is enabled with the PIN string itself.
 */
namespace DorriVo.Entities.RequestModels
{
    public class RoomPreferencesModel
    {
        public bool isPinEnabled { get; set; }
        public string roomPin { get; set; }
    }
}
