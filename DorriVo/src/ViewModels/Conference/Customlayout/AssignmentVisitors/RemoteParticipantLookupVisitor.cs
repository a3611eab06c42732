/*
 * After a run over the assignments, _counter holds how many remote camera and window share tiles
 * carry the given id. One participant can count twice, with a camera and a shared window. The own
 * camera is never counted.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Counts the remote camera and window share assignments of one participant.
    /// </summary>
    public class RemoteParticipantLookupVisitor : IAssignmentVisitor
    {
        private readonly string _participantId;

        /// <summary>
        /// Never reset, so each lookup needs a new visitor, which starts at 0.
        /// </summary>
        internal int _counter;

        public RemoteParticipantLookupVisitor(string participantId)
        {
            _participantId = participantId;
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            // String == compares ordinally and is case-sensitive. A null participantId matches
            // only assignments whose Id is also null.
            if (remoteCameraAssignment.Id == _participantId)
            {
                _counter++;
            }
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            if (windowShareAssignment.Id == _participantId)
            {
                _counter++;
            }
        }
    }
}
