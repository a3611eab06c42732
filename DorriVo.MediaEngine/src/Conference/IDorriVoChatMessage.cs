/*
 * Chat message exposing only a settable body string.
 */
namespace DorriVo.MediaEngine.Conference
{
    public interface IDorriVoChatMessage
    {
        string body { get; set; }
    }
}
