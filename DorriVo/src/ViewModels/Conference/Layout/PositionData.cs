/*
 * Immutable record of one placed layout element: its kind, the assignment it shows (null for
 * overlays) and its rectangle in view pixels. The six-argument constructor leaves Enabled true,
 * and the seven-argument one chains to it and then overwrites Enabled.
 */
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using DorriVo.Entities.Enums;

namespace NORVITRO.ViewModels.Conference.Layout
{
    public class PositionData
    {
        internal readonly LayoutElementType Type;
        internal readonly IAssignment Assignment;
        internal readonly double X;
        internal readonly double Y;
        internal readonly double W;
        internal readonly double H;
        internal readonly bool Enabled;

        internal PositionData(LayoutElementType type, IAssignment assignment, double x, double y, double w, double h, bool enabled) : this(type, assignment, x, y, w, h)
        {
            Enabled = enabled;
        }

        internal PositionData(LayoutElementType type, IAssignment assignment, double x, double y, double w, double h)
        {
            Type = type;
            Assignment = assignment;
            Enabled = true;
            X = x;
            Y = y;
            W = w;
            H = h;
        }
    }
}
