/*
 * Local camera with identity, native object and a settable preview label.
 */
namespace DorriVo.MediaEngine.Interfaces
{
    public interface IDorriVoLocalCamera
    {
        string GetName();
        string GetId();
        object GetNativeObject();

        void SetPreviewLabel(string preview);
    }
}
