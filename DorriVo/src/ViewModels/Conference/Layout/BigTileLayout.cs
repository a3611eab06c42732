/*
 * Shows a single full-view tile. GenerateAssignments builds at most one assignment: the remote
 * share when no participant is chosen, otherwise a remote camera for the chosen or first ordered
 * participant. Calculate runs a visitor over whatever assignments it gets and ranks them share,
 * then remote camera, then local camera. It places the winner across the whole view and appends
 * the base class's speaking label and profile card. Paging members return zero or only log, so no
 * list or page buttons are ever produced.
 */
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.ViewModels.Conference.Layout
{
    /// <summary>
    /// Shows one element at full size, preferring a share, then a remote camera, then the local
    /// camera; speaking label and profile card are always added.
    /// </summary>
    internal class BigTileLayout : BaseLayout, ILayoutCalculator
    {
        /// <summary>
        /// Visitor that keeps one assignment of each kind for Calculate to rank; it has no limit
        /// and visits every assignment it is given.
        /// </summary>
        private class LayoutCalculator : IAssignmentVisitor
        {
            internal readonly List<IAssignment> _contactList = new List<IAssignment>();

            /// <summary>
            /// Overwritten on each local camera visit, so with several the last one is kept.
            /// </summary>
            internal LocalCameraAssignment _local;
            /// <summary>
            /// Holds the last remote camera visited, so with several the final one wins.
            /// </summary>
            internal RemoteCameraAssignment _loudest;
            /// <summary>
            /// Overwritten on each share visit, so the last share visited wins, as with remote
            /// cameras.
            /// </summary>
            internal WindowShareAssignment _share;

            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
            {
                _local = localCameraAssignment;
            }

            public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
            {
                Logger.Instance.Info(entityIdentification: entityIdentification, message: $"Select remote camera for big tile", false, "VisitRemoteCamera");
                _loudest = remoteCameraAssignment;
                _contactList.Add(remoteCameraAssignment);
            }

            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
            {
                Logger.Instance.Info(entityIdentification: entityIdentification, message: $"Select remote window share for big tile", false, "VisitRemoteWindowShare");
                _share = windowShareAssignment;
                _contactList.Add(windowShareAssignment);
            }
        }

        /// <summary>
        /// Static and shared by every instance, and also used by the nested visitor's log calls.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification()
        {
            EntityName = "BigTileLayout"
        };

        /// <summary>
        /// When non-empty, GenerateAssignments shows this participant's camera instead of a share
        /// or the first ordered participant; the id is not checked against the ordered list.
        /// </summary>
        public string ParticipantId { get; set; }
        public bool NoRemoteTiles { get; private set; }

        public bool NextPageButtonVisible { get; set; }

        public bool PrevPageButtonVisible { get; set; }

        public BigTileLayout(ILayoutContext context, ResourceDictionary resources) : base(context, resources)
        {
        }

        /// <summary>
        /// Adds to assignmentsOut at most one assignment, the one given the full-view tile.
        /// </summary>
        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, List<IAssignment> assignmentsOut)
        {
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodInfo.GetCurrentMethod().Name} >>", true, "Calculate");

            // Only writes a log line; both zero and one assignment continue below.
            if (assignments.Count == 0 || 1 == assignments.Count)
            {
                Logger.Instance.Info(entityIdentification, $"Assigments count more than 1", false, "Calculate");
            }

            var res = new List<PositionData>();

            // Returns before the speaking label and profile card are added, so an empty list
            // yields no elements at all.
            if (assignments.Count == 0)
            {
                return res;
            }

            // A fresh visitor per call, so a choice from an earlier pass never carries over.
            var layoutCalculator = new LayoutCalculator();
            foreach (var assignment in assignments)
            {
                assignment.Accept(layoutCalculator);
            }

            var loudestExists = layoutCalculator._loudest != null;
            var shareExists = layoutCalculator._share != null;
            var localParticipantExists = layoutCalculator._local != null;

            Logger.Instance.Info(entityIdentification, $"loudestExists = {loudestExists}, shareExists = {shareExists}", false, "Calculate");

            // A share outranks any camera, so a visible share hides the remote and local video.
            if (shareExists)
            {
                // The tile spans the whole view, from (0, 0) with size w by h; on 1920 x 1080 it
                // is 1920 wide and 1080 high.
                res.Add(new PositionData(type: LayoutElementType.Participant, assignment: layoutCalculator._share, x: 0, y: 0, w: w, h: h));
                assignmentsOut.Add(layoutCalculator._share);
            }
            else if (loudestExists)
            {
                res.Add(new PositionData(type: LayoutElementType.Participant, assignment: layoutCalculator._loudest, x: 0, y: 0, w: w, h: h));
                assignmentsOut.Add(layoutCalculator._loudest);
            }
            else if (localParticipantExists)
            {
                res.Add(new PositionData(type: LayoutElementType.Participant, assignment: layoutCalculator._local, x: 0, y: 0, w: w, h: h));
                assignmentsOut.Add(layoutCalculator._local);
            }

            // Appended after the main tile, so res ends with the speaking label and then the
            // profile card, even when no assignment matched any branch above.
            AddSpeakingLabel(w, h, (type, assignment, x, y, itemW, itemH, enabled) => res.Add(new PositionData(type, assignment, x: x, y: y, w: itemW, h: itemH, enabled: enabled)), false);
            AddProfileView(w, h, (type, assignment, x, y, itemW, itemH, enabled) => res.Add(new PositionData(type, assignment, x: x, y: y, w: itemW, h: itemH, enabled: enabled)), false);
            return res;
        }

        /// <summary>
        /// No side list, so no extra tiles are counted.
        /// </summary>
        public uint CalculateMaxTilesCount(uint w, uint h)
        {
            return 0;
        }

        public List<IAssignment> GenerateAssignments(
            uint viewW,
            uint viewH,
            ILayoutContext context,
            IEnumerable<string> orderedParticipants,
            IParticipantInfoProvider participantInfoProvider,
            ref uint contactsOffset)
        {
            var assignments = new List<IAssignment>();
            // Copied so the first participant can be read by index; only ids[0] is ever used.
            var ids = new List<string>(orderedParticipants);

            string shareParticipantId = null;
            IDorriVoRemoteWindowShare remoteWindowShare = null;

            // A chosen ParticipantId overrides any share; the share is only used when no
            // participant is picked.
            if (string.IsNullOrEmpty(ParticipantId) && context.GetRemoteWindowShare(ref shareParticipantId, ref remoteWindowShare))
            {
                Logger.Instance.Info(entityIdentification, $"shareParticipantId = {shareParticipantId}, remoteWindowShare != null: {remoteWindowShare != null}", false, "GenerateAssignments");
                assignments.Add(new WindowShareAssignment(shareParticipantId, remoteWindowShare));
            }
            else if (ids.Count != 0)
            {
                // The camera provider is created only on this branch, when a remote camera is
                // actually needed.
                var remoteFactory = context.CreateRemoteCameraProvider();
                // Example: with ParticipantId empty and the order "a", "b", participant "a" is
                // shown; with ParticipantId "b", "b" is shown.
                var remoteId = string.IsNullOrEmpty(ParticipantId) ? ids[0] : ParticipantId;
                // The last argument is the prime flag, as ContactsListLayout passes it by name;
                // here it is false.
                assignments.Add(new RemoteCameraAssignment(remoteId, remoteFactory.GetRemoteCamera(remoteId), false, false));
            }

            // Empty when there is neither a share nor any participant, and Calculate then returns
            // no elements at all; contactsOffset is left as it was.
            return assignments;
        }

        public LayoutType GetLayoutType() => LayoutType.BigTileView;

        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments, string loudestParticipant)
        {
            // Always asks for a reorder when the loudest speaker changes.
            return true;
        }

        /// <summary>
        /// Zero, since this layout has no paged list.
        /// </summary>
        public uint MaxTilesPerPage()
        {
            return 0;
        }

        /// <summary>
        /// The value is only logged and discarded, so MaxTilesPerPage keeps returning zero.
        /// </summary>
        public void SetMaxTilesPerPage(uint maxTilesPerPage)
        {
            Logger.Instance.Info(entityIdentification, message: "Don't support max tiles per page for big tile", false, "SetMaxTilesPerPage");
        }

        /// <summary>
        /// The button's transform is left untouched, unlike ContactsListLayout, which resets its
        /// rotation to zero.
        /// </summary>
        public void NavigationButtonRotation(Button button)
        {
            Logger.Instance.Info(entityIdentification, message: "Don't support navigation button for big tile", false, "NavigationButtonRotation");
        }

        /// <summary>
        /// Zero, since no attendee list is shown beside the single tile.
        /// </summary>
        public int MaxParticipantsList()
        {
            return 0;
        }
    }
}
