/*
 * Holds the selected participant URI as a single string.
 */
namespace DorriVo.Entities.Messages
{
    public class ResetPin
    {
        public string selectedParticipantURI { get; set; }
    }
}
