/*
 * Remote window share with id, name and the underlying native object.
 */
namespace DorriVo.MediaEngine.Conference
{
    public interface IDorriVoRemoteWindowShare
    {
        string GetId();
        string GetName();
        object GetNativeObject();
    }
}
