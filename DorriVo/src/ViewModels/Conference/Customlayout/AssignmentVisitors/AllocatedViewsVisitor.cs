/*
 * Collects, for every assignment that accepts it, the assignment's overlay view, its video view
 * and the assignment itself. A caller can run it over local-camera, remote-camera and window-share
 * assignments and then read back every view they hold, since all three visit methods share one
 * helper.
 */
using System.Collections.Generic;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    public class AllocatedViewsVisitor : IAssignmentVisitor
    {
        internal readonly List<ParticipantView> _videoViews = new List<ParticipantView>();
        internal readonly List<ParticipantView> _overlayViews = new List<ParticipantView>();
        internal readonly List<AssignmentBase> _assignments = new List<AssignmentBase>();

        /// <summary>
        /// Appends to all three lists together, so index i in each list refers to the same
        /// assignment.
        /// </summary>
        private void AddView(AssignmentBase assignmentBase)
        {
            _overlayViews.Add(assignmentBase.OverlayView);
            _videoViews.Add(assignmentBase.VideoView);
            _assignments.Add(assignmentBase);
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            AddView( localCameraAssignment);
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            AddView( remoteCameraAssignment);
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            AddView(windowShareAssignment);
        }
    }
}
