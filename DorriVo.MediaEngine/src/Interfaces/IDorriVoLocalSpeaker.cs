/*
 * Local speaker with identity, percent volume and the underlying native object.
 */
namespace DorriVo.MediaEngine.Interfaces
{
    public interface IDorriVoLocalSpeaker
    {
        string GetId();

        string GetName();

        void SetVolume(uint volumePercent);

        object GetNativeObject();
    }
}
