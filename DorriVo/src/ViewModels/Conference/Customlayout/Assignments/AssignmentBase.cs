using NORVITRO.Views.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;

namespace NORVITRO.ViewModels.Conference.Customlayout.Assignments
{
    /// <summary>
    /// One tile of a layout pass: the participant id and the video and overlay views placed for it.
    /// </summary>
    public abstract class AssignmentBase : IAssignment
    {
        protected AssignmentBase(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public ParticipantView VideoView { get; set; }

        public ParticipantView OverlayView { get; set; }

        public abstract void Accept(IAssignmentVisitor visitor);

        public void ClearAssigment()
        {
            VideoView = null;
            OverlayView = null;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
