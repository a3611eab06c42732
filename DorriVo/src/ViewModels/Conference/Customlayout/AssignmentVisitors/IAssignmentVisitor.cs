/*
 * Declares a visitor with one method for each assignment kind: remote window share, remote camera
 * and local camera. IAssignment.Accept takes such a visitor.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    public interface IAssignmentVisitor
    {
        void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment);

        void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment);

        void VisitLocalCamera(LocalCameraAssignment localCameraAssignment);
    }
}
