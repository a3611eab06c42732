/*
 * Holds an OnConnect flag that only the constructor can set.
 */
namespace DorriVo.Entities.Messages
{
    public class SelectedSpeakerMuted
    {
        public SelectedSpeakerMuted(bool onConnect)
        {
            OnConnect = onConnect;
        }

        public bool OnConnect { get; }
    }
}
