using Connector.Model;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;

namespace NORVITRO.ViewModels.Conference.Customlayout.Assignments
{
    /// <summary>
    /// The own camera tile. Its id is null, like the view model id of the local tile; the camera is
    /// null when the self view is off.
    /// </summary>
    public class LocalCameraAssignment : AssignmentBase
    {
        internal readonly LocalCameraModel _localCamera;

        public LocalCameraAssignment(LocalCameraModel localCamera) : base(null)
        {
            _localCamera = localCamera;
        }

        public override void Accept(IAssignmentVisitor visitor)
        {
            visitor.VisitLocalCamera(this);
        }
    }
}
