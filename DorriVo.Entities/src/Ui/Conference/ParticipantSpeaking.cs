/*
 * Holds speaking text plus enable and muted flags, both false initially.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class ParticipantSpeaking
    {
        public string Text { get; set; }
        public bool Enable { get; set; }
        public bool IsMuted { get; set; }
    }
}
