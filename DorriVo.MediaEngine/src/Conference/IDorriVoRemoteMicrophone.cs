/*
 * Remote microphone exposing only its id and name.
 */
namespace DorriVo.MediaEngine.Conference
{
    public interface IDorriVoRemoteMicrophone
    {
        string GetId();
        string GetName();
    }
}
