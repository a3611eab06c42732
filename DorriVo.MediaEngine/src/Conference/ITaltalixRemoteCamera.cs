/*
 * Remote camera with id, name and the underlying native object.
 */
namespace DorriVo.MediaEngine.Conference
{
    public interface ITaltalixRemoteCamera
    {
        string GetId();
        string GetName();
        object GetNativeObject();
    }
}
