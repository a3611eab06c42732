/*
 * Declares a cloneable tile assignment with an id, settable video and overlay ParticipantViews, a
 * method to clear it, and an entry point that accepts a visitor.
 */
using NORVITRO.Views.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using System;

namespace NORVITRO.ViewModels.Conference.Customlayout.Assignments
{
    public interface IAssignment : ICloneable
    {
        void Accept(IAssignmentVisitor visitor);
        string Id { get; }

        ParticipantView VideoView { set; get;  }

        ParticipantView OverlayView { set; get; }

        void ClearAssigment();


    }
}
