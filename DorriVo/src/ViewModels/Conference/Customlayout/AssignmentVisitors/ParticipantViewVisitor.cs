/*
 * Collects the video views of assignments that currently have a media source attached, by being
 * passed through the assignment visitor interface. Each visit method drops an assignment whose
 * camera or window share is null and otherwise appends its VideoView to one list, so a single
 * instance gathers views across every assignment it visits.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using NORVITRO.Views.Conference;
using System.Collections.Generic;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    public class ParticipantViewVisitor : IAssignmentVisitor
    {
        /// <summary>
        /// Filled in visit order and only ever appended to, so the same view appears twice if its
        /// assignment is visited twice.
        /// </summary>
        internal readonly List<ParticipantView> _views = new List<ParticipantView>();
        private void Visit(AssignmentBase assignment)
        {
            _views.Add(assignment.VideoView);
        }
        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            if (localCameraAssignment._localCamera == null)
            {
                return;
            }

            Visit(localCameraAssignment);
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            if (remoteCameraAssignment._remoteCamera == null)
            {
                return;
            }

            Visit(remoteCameraAssignment);
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            if (windowShareAssignment._remoteWindowShare == null)
            {
                return;
            }

            Visit(windowShareAssignment);
        }
    }
}
