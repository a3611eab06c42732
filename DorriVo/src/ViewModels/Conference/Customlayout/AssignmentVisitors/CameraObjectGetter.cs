using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Reads the camera or shared window of one assignment, the key under which its video view is
    /// kept between layout passes.
    /// </summary>
    public class CameraObjectGetter : IAssignmentVisitor
    {
        internal object _camera;

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            _camera = localCameraAssignment._localCamera;
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            _camera = remoteCameraAssignment._remoteCamera;
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            _camera = windowShareAssignment._remoteWindowShare;
        }
    }
}
