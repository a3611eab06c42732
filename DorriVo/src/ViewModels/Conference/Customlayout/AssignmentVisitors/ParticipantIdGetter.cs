/*
 * After Accept, _id holds the id of the last visited assignment and is never null. A remote camera
 * or window share gives its Id, or empty when that Id is null. The own camera always gives empty,
 * so a caller cannot tell the local tile from a remote tile that has no id.
 */
using DorriVo.Common;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Reads the remote participant id of one assignment; the own camera leaves it empty.
    /// </summary>
    public class ParticipantIdGetter : IAssignmentVisitor
    {
        private readonly IEntityIdentification _entityIdentification;

        /// <summary>
        /// Starts empty, so a fresh getter that visits nothing still reports empty.
        /// </summary>
        internal string _id = string.Empty;

        public ParticipantIdGetter(IEntityIdentification entityIdentification)
        {
            _entityIdentification = entityIdentification;
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            _id = string.Empty;
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            _id = remoteCameraAssignment.Id ?? string.Empty;
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            _id = windowShareAssignment.Id ?? string.Empty;
        }
    }
}
