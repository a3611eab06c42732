/*
 * Holds a single IsAudioOnly flag, false until set.
 */
namespace DorriVo.Entities.Messages
{
    public class LocalAudioOnlyMessage
    {
        public bool IsAudioOnly { get; set; }
    }
}
