/*
 * Looks up an ITaltalixRemoteCamera by participant id. ILayoutContext.CreateRemoteCameraProvider
 * returns instances of this type.
 */
using DorriVo.MediaEngine.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout
{
    public interface IRemoteCameraProvider
    {
        ITaltalixRemoteCamera GetRemoteCamera(string participantId);
    }
}
