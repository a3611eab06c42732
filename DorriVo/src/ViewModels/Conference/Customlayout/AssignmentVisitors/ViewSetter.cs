/*
 * The caller fills _videoView and _overlayView and then has an assignment Accept this visitor. Set
 * gives every assignment kind the same two views and overwrites whatever it held before.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Binds the video and overlay views placed for a tile to its assignment.
    /// </summary>
    public class ViewSetter : IAssignmentVisitor
    {
        internal ParticipantView _videoView;
        /// <summary>
        /// May be null. Set copies the null too, which clears an overlay left from an earlier pass.
        /// </summary>
        internal ParticipantView _overlayView;

        private void Set(AssignmentBase assignment)
        {
            assignment.VideoView = _videoView;
            assignment.OverlayView = _overlayView;
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            Set(localCameraAssignment);
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            Set(remoteCameraAssignment);
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            Set(windowShareAssignment);
        }
    }
}
