/*
 * Runs as the final visitor over the assignments of one layout pass. For each tile that has a
 * placed video view, it fills the reused LayoutParticipantModel of that view and its overlay from
 * ILayoutContext and the layout. It then passes an AssignCamerasModel to the matching
 * AssignViewTo… method on the context. The view, camera object and pixel size in that model all
 * come from the video view. Assignments without a video view are skipped entirely. The loudest
 * list and the assignment count matter only for the loudest border.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DorriVo.Entities.DTOs.Conference;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.Views.Conference;

namespace NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors
{
    /// <summary>
    /// Last step of a layout pass: fills the tile view models of each placed assignment and hands
    /// its camera or shared window to the context, which renders it in the video view. Views taken
    /// here are removed from previouslyAllocatedViews, so only the unused ones are hidden after.
    /// </summary>
    internal class AssignCamerasVisitor : IAssignmentVisitor
    {
        private readonly ConferenceLayout _layout;
        private readonly ILayoutContext _context;
        /// <summary>
        /// The caller's list itself, not a copy. Every AssignViewTo… call gets this same list.
        /// </summary>
        private readonly List<ParticipantView> _previouslyAllocatedViews;
        /// <summary>
        /// Only the first entry is read. With ["b","a"] and two or more assignments, b's tiles are
        /// loudest and a's are not. An empty list gives null, which matches no tile that has an id.
        /// </summary>
        private readonly LinkedList<string> _loudestParticipants;
        /// <summary>
        /// Only Count is read here.
        /// </summary>
        private readonly IReadOnlyList<IAssignment> _assignments;

        internal AssignCamerasVisitor(ConferenceLayout layout, ILayoutContext context, List<ParticipantView> previouslyAllocatedViews,
            LinkedList<string> loudestParticipants, IReadOnlyList<IAssignment> assignments)
        {
            _layout = layout;
            _context = context;
            _previouslyAllocatedViews = previouslyAllocatedViews;
            _loudestParticipants = loudestParticipants;
            _assignments = assignments;
        }

        public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
        {
            // An assignment with no video view was not placed this pass. Returning here also
            // matters because CreateModel reads VideoView.Width and would throw on null.
            if (localCameraAssignment.VideoView == null)
            {
                return;
            }

            foreach (var view in Views(localCameraAssignment))
            {
                // A null id with isLocal true makes GetModel set an empty ReactionSource instead
                // of looking up a reaction.
                var model = GetModel(view, null, true);
                model.Name = _context.GetLocalUserName();
                model.ProfilePicture = _context.GetLocalUserProfilePicture();
                // This depends only on whether the assignment holds a camera object, so with self
                // view off the tile has no video.
                model.HasVideo = localCameraAssignment._localCamera != null;
                // MicStatus true means the microphone is on, so the tile shows muted when it is
                // false.
                model.Muted = !_context.MicStatus;
            }

            _context.AssignViewToLocalCamera(CreateModel(localCameraAssignment, localCameraAssignment._localCamera), _previouslyAllocatedViews);
        }

        public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
        {
            // Same guard as for the local camera.
            if (remoteCameraAssignment.VideoView == null)
            {
                return;
            }

            string id = remoteCameraAssignment.Id;
            foreach (var view in Views(remoteCameraAssignment))
            {
                var model = GetModel(view, id, false);
                model.Name = _context.GetParticipantName(id);
                model.ProfilePicture = _context.GetProfilePicture(id);
                // Both a camera object and the participant's video being on are needed. A
                // placeholder made with a null camera stays without video even when the
                // participant's camera is on.
                model.HasVideo = remoteCameraAssignment._remoteCamera != null && _context.IsVideoOn(id);
                model.Muted = _context.IsMuted(id);
                model.Muteable = _context.IsMuteable(id);
                model.HandRaised = _context.HandRaised(id);
                model.Pinned = _layout.IsPinned(id);
                // The loudest border only tells tiles apart, so a lone tile never gets it.
                model.Loudest = _assignments.Count > 1 && _loudestParticipants.FirstOrDefault() == id;
            }

            // _prime is passed through unchanged, so the context knows which tile is the main one.
            _context.AssignViewToRemoteCamera(CreateModel(remoteCameraAssignment, remoteCameraAssignment._remoteCamera), _previouslyAllocatedViews, remoteCameraAssignment._prime);
        }

        public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
        {
            if (windowShareAssignment.VideoView == null)
            {
                return;
            }

            foreach (var view in Views(windowShareAssignment))
            {
                var model = GetModel(view, windowShareAssignment.Id, false);
                model.Name = _context.GetParticipantName(windowShareAssignment.Id);
                // A shared window always counts as having video. Setting IsNotShareScreen to false
                // must come after GetModel, which has just reset it to true.
                model.HasVideo = true;
                model.IsNotShareScreen = false;
            }

            _context.AssignViewToRemoteWindowShare(CreateModel(windowShareAssignment, windowShareAssignment._remoteWindowShare), _previouslyAllocatedViews);
        }

        /// <summary>
        /// Yields the video view first, then the overlay if there is one. Callers have already
        /// checked that VideoView is not null.
        /// </summary>
        private static IEnumerable<ParticipantView> Views(AssignmentBase assignment)
        {
            yield return assignment.VideoView;
            if (assignment.OverlayView != null)
            {
                yield return assignment.OverlayView;
            }
        }

        /// <summary>
        /// A view keeps its model between passes; a new view gets one here, before it is loaded.
        /// The hosted video or overlay control had its DataContext set when the view was made, so
        /// it gets the model too.
        /// </summary>
        private LayoutParticipantModel GetModel(ParticipantView view, string id, bool isLocal)
        {
            if (!(view.DataContext is LayoutParticipantModel model))
            {
                model = new LayoutParticipantModel();
                view.DataContext = model;
                // The foreach cast requires every placeholder child to be a FrameworkElement. Any
                // other child type throws InvalidCastException.
                foreach (FrameworkElement child in view._uiPlaceHolder.Children)
                {
                    child.DataContext = model;
                }
            }

            // These values are set again on every pass because the model is reused.
            // IsNotShareScreen defaults to true here so that a view that once showed a shared
            // window goes back to being a camera tile.
            model.Id = id;
            model.IsLocal = isLocal;
            model.IsNotShareScreen = true;
            model.LayoutContext = _layout;
            model.IsRecording = _context.IsRecordingOn();
            // The reaction image path is looked up from the participant's current reaction. The
            // local tile always gets an empty source.
            model.ReactionSource = isLocal ? string.Empty : _context.GetReactionImagePath(_context.GetReaction(id));
            return model;
        }

        private static AssignCamerasModel CreateModel(AssignmentBase assignment, object camera)
        {
            return new AssignCamerasModel
            {
                ParticipantView = assignment.VideoView,
                CamerasWindow = camera,
                Width = Size(assignment.VideoView.Width),
                Height = Size(assignment.VideoView.Height)
            };
        }

        /// <summary>
        /// A NaN width or height, which an unset WPF size reports, and any negative value become 0.
        /// Other values are truncated, so 320.7 becomes 320.
        /// </summary>
        private static uint Size(double value)
        {
            return double.IsNaN(value) || value < 0 ? 0 : (uint)value;
        }
    }
}
