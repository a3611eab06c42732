/*
 * Local window available for sharing, with identity, image, process id and native object.
 */
namespace DorriVo.MediaEngine.Interfaces
{
    public interface IDorriVoLocalWindow
    {
        string GetId();

        string GetName();

        string GetImage();

        object GetNativeObject();

        uint GetProcessId();
    }
}
