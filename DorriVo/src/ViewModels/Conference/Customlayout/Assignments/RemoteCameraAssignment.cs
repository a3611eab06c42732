using DorriVo.MediaEngine.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;

namespace NORVITRO.ViewModels.Conference.Customlayout.Assignments
{
    /// <summary>
    /// A remote participant's tile. The camera is null when the participant gets no video (audio
    /// only, no cameras left, or a placeholder used for counting).
    /// </summary>
    public class RemoteCameraAssignment : AssignmentBase
    {
        internal readonly ITaltalixRemoteCamera _remoteCamera;

        /// <summary>
        /// True for tiles of the grid, list and speaker layouts; false for the single tile of the
        /// PIP and big tile layouts.
        /// </summary>
        internal readonly bool _inGrid;

        /// <summary>
        /// The main (speaker) tile; the layout calculators set it again on each pass.
        /// </summary>
        internal bool _prime;

        public RemoteCameraAssignment(string participantId, ITaltalixRemoteCamera remoteCamera, bool inGrid, bool prime = false)
            : base(participantId)
        {
            _remoteCamera = remoteCamera;
            _inGrid = inGrid;
            _prime = prime;
        }

        public override void Accept(IAssignmentVisitor visitor)
        {
            visitor.VisitRemoteCamera(this);
        }
    }
}
