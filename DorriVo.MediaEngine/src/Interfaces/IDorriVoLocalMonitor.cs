/*
 * Local monitor available for sharing, with identity, image, a preview request bounded by maximum
 * size, and native object.
 */
namespace DorriVo.MediaEngine.Interfaces
{
    public interface IDorriVoLocalMonitor
    {
        string GetId();

        string GetName();

        string GetImage();

        void GetMonitorPreview(ulong maxWidth, ulong maxHeight);

        object GetNativeObject();
    }
}
