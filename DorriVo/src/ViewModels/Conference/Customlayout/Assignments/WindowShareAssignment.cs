/*
 * Ties a participant id to a remote shared window as a layout tile. Accept passes the tile to the
 * visitor's remote-window-share case.
 */
using DorriVo.MediaEngine.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;

namespace NORVITRO.ViewModels.Conference.Customlayout.Assignments
{
    /// <summary>
    /// The tile showing a remote participant's shared window.
    /// </summary>
    public class WindowShareAssignment : AssignmentBase
    {
        internal readonly IDorriVoRemoteWindowShare _remoteWindowShare;

        public WindowShareAssignment(string participantId, IDorriVoRemoteWindowShare remoteWindowShare)
            : base(participantId)
        {
            _remoteWindowShare = remoteWindowShare;
        }

        public override void Accept(IAssignmentVisitor visitor)
        {
            // The visitor picks its handling by which method is called here, not by checking the
            // tile's type.
            visitor.VisitRemoteWindowShare(this);
        }
    }
}
