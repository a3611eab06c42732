/*
 * Shared base for conference layout calculators: it reads element sizes and margins from a WPF
 * ResourceDictionary once, in the constructor, and offers helpers that place fixed overlay
 * elements. Subclasses call these helpers after placing participant tiles. Each helper computes a
 * rectangle in view pixels and passes it to a PositionConsumer callback instead of returning it,
 * so the caller decides how positions are collected.
 */
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using DorriVo.Entities.Enums;
using System.Collections.Generic;
using System.Windows;

namespace NORVITRO.ViewModels.Conference.Layout
{
    internal class BaseLayout
    {
        /// <summary>
        /// Receives each assignment that a layout actually places, in the order it is placed.
        /// </summary>
        internal delegate void AssignmentConsumer(IAssignment assignment);

        /// <summary>
        /// Receives one placed element: its kind, the assignment it shows (null for overlays such
        /// as labels and buttons), its rectangle in view pixels and whether it is enabled.
        /// </summary>
        internal delegate void PositionConsumer(
            LayoutElementType type, IAssignment assignment, double x, double y, double w, double h, bool enabled);

        internal readonly ILayoutContext _context;

        protected readonly double _height;
        protected readonly double _navigationButtonHeight;
        protected readonly double _navigationButtonWidth;
        protected readonly Thickness _navigationButtonMargin;

        private readonly double _speakingLabelHeight;
        private readonly double _speakingLabelWidth;
        private readonly Thickness _speakingLabelMargin;

        internal readonly Thickness _self_preview_margin;

        protected readonly double _userLabelHeight;

        private readonly double _dorriVoLogoHeight;
        private readonly double _dorriVoLogoWidth;
        private readonly Thickness _dorriVoLogoMargin;

        private readonly double _waterMarkImageHeight;
        private readonly double _waterMarkImageWidth;

        private readonly double _outCallProfileHeight;
        private readonly double _outCallProfileWidth;

        /// <summary>
        /// ResourceDictionary's indexer returns null for a missing key, and the unboxing casts
        /// below then throw, so construction fails unless every key holds a value of the cast type.
        /// </summary>
        internal BaseLayout(ILayoutContext context, ResourceDictionary resources)
        {
            _context = context;

            _navigationButtonHeight = (double)resources["NavigationButtonHeigth"];
            _navigationButtonWidth = (double)resources["NavigationButtonWidth"];
            _navigationButtonMargin = (Thickness)resources["NavigationButtonThickness"];

            _speakingLabelHeight = (double)resources["SpeakingLabelHeigth"];
            _speakingLabelWidth = (double)resources["SpeakingLabelWidth"];
            _speakingLabelMargin = (Thickness)resources["SpeakingLabelThickness"];

            _self_preview_margin = (Thickness)resources["SelfViewThickness"];

            _userLabelHeight = (double)resources["UserLabelHeight"];

            _dorriVoLogoHeight = (double)resources["DorriVoLogoHeight"];
            _dorriVoLogoWidth = (double)resources["DorriVoLogoWidth"];
            _dorriVoLogoMargin = (Thickness)resources["DorriVoLogoThickness"];

            _waterMarkImageHeight = (double)resources["WaterMarkImageHeight"];
            _waterMarkImageWidth = (double)resources["WaterMarkImageWidth"];

            _outCallProfileHeight = (double)resources["OutCallProfileHeight"];
            _outCallProfileWidth = (double)resources["OutCallProfileWidth"];

            // Total vertical space of one navigation button including its margins. For example,
            // top 4, bottom 4 and height 32 give 40; subclasses use it as the button height and to
            // pull the bottom button up from the view edge.
            _height = _navigationButtonMargin.Top + _navigationButtonMargin.Bottom + _navigationButtonHeight;
        }

        /// <summary>
        /// Pins the label to the top-right corner. With w = 1280, label width 100 and right margin
        /// 10, x = 1170, and y is the top margin. Of the size arguments only w is read.
        /// </summary>
        internal void AddSpeakingLabel(uint w, uint h, PositionConsumer positionConsumer, bool useOffset)
        {
            double y = _speakingLabelMargin.Top;
            double x = w - _speakingLabelWidth - _speakingLabelMargin.Right;

            positionConsumer(type: LayoutElementType.SpeakingLabel, assignment: null, x: x, y: y, w: _speakingLabelWidth, h: _speakingLabelHeight, enabled: true);
        }

        /// <summary>
        /// Runs one lookup visitor over every assignment and reports the participant as visible
        /// when the visitor's counter ends above zero; an empty sequence gives false.
        /// </summary>
        internal bool IsRemoteParticipantVisible(string participantId, IEnumerable<IAssignment> assignments)
        {
            var lookupVisitor = new RemoteParticipantLookupVisitor(participantId);

            foreach (var assignment in assignments)
            {
                assignment.Accept(lookupVisitor);
            }

            return lookupVisitor._counter != 0;
        }

        /// <summary>
        /// Centers the profile view with fixed offsets of 150 and 120 rather than half its resource
        /// size. w / 2 and h / 2 are unsigned integer divisions done before the subtraction, so w =
        /// 1281 gives x = 640 - 150 = 490.
        /// </summary>
        internal void AddProfileView(uint w, uint h, PositionConsumer positionConsumer, bool useOffset)
        {
            var y = h / 2 - 120.0;
            var x = w / 2 - 150.0;

            positionConsumer(type: LayoutElementType.OutCallProfile, assignment: null, x: x, y: y, w: _outCallProfileWidth, h: _outCallProfileHeight, enabled: true);
        }
    }
}
