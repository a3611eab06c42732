using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Counts the participants a layout pass shows: the own camera and each remote camera; a shared
    /// window is not a participant.
    /// </summary>
    public class AssignmentsStats : IAssignmentVisitor
    {
        internal int _totalParticipants;

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            _totalParticipants++;
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            _totalParticipants++;
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
        }
    }
}
