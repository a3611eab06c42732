/*
 * Lays out a picture-in-picture view with at most one tile, which covers the whole area.
 * GenerateAssignments turns the ordered participant list into at most one assignment: the first
 * participant's remote camera, or else the local camera. Calculate passes the assignments through
 * the nested visitor and places the chosen one at (0,0,w,h). A remote camera wins over the local
 * one, and NoRemoteTiles records which of the two was used. The paging, tile-count and
 * button-rotation members return zero or do nothing.
 */
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VisibilityType = DorriVo.Entities.Enums.LayoutElementType;

namespace NORVITRO.ViewModels.Conference.Layout
{
    using Customlayout;
    using Customlayout.Assignments;
    using Customlayout.AssignmentVisitors;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    internal class PipLayout : BaseLayout, ILayoutCalculator
    {
        /// <summary>
        /// Shared tag naming this layout, passed to the logger.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = nameof(PipLayout) };

        /// <summary>
        /// True after Calculate fell back to the local camera, false after it placed a remote
        /// camera; left unchanged when nothing is placed.
        /// </summary>
        public bool NoRemoteTiles { get; private set; }
        public bool NextPageButtonVisible { get; set; }
        public bool PrevPageButtonVisible { get; set; }

        public PipLayout(ILayoutContext context,
                                         ResourceDictionary resource)
            : base(context, resource)
        {
        }

        /// <summary>
        /// Shows the last remote camera seen, or else the last local camera, as one full-size tile;
        /// window shares are ignored. The same assignment is appended to assignmentsOut so the
        /// positions and consumed assignments stay in step.
        /// </summary>
        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments,
                                            uint contactsOffset,
                                            uint w,
                                            uint h,
                                            List<IAssignment>assignmentsOut)
        {
            Logger.Instance.Info(entityIdentification, "Calculate from " + MethodBase.GetCurrentMethod().Name + " >>", isLogInRelease:true);
            var res = new List<PositionData>();

            // Empty input returns an empty list and leaves NoRemoteTiles unchanged.
            if (assignments.Count == 0)
            {
                return res;
            }

            // The visitor only records, and each visit overwrites the previous one, so with two
            // remote cameras the later one is shown.
            var calc = new LayoutCalculator();
            foreach (var a in assignments)
            {
                a.Accept(calc);
            }

            var exists = calc._loudest != null;
            var local = calc._local != null;

            if (exists)
            {
                // The remote tile covers the whole view, e.g. w=1280, h=720 gives one tile at 0,0
                // sized 1280x720.
                res.Add(new PositionData(VisibilityType.Participant, calc._loudest, 0, 0, w, h));
                assignmentsOut.Add(calc._loudest);
                NoRemoteTiles = false;
            }
            else if (local)
            {
                // With no remote camera, the self view takes the full area instead.
                res.Add(new PositionData(VisibilityType.Participant, calc._local, 0, 0, w, h));
                assignmentsOut.Add(calc._local);
                NoRemoteTiles = true;
            }

            return res;
        }

        public uint CalculateMaxTilesCount(uint w,
                                           uint h)
        {
            return 0;
        }

        /// <summary>
        /// Produces at most one assignment: the first ordered participant's remote camera, else the
        /// local camera when a local user exists, else an empty list; contactsOffset is not
        /// changed.
        /// </summary>
        public List<IAssignment> GenerateAssignments(uint viewW,
                                                     uint viewH,
                                                     ILayoutContext context,
                                                     IEnumerable<string> orderedParticipants,
                                                     IParticipantInfoProvider participantInfoProvider,
                                                     ref uint contactsOffset)
        {
            var result = new List<IAssignment>();
            var participants = new List<string>(orderedParticipants);

            if (participants.Count != 0) // First, a remote user tile or window share tile if required
            {
                var remoteCameraProvider = context.CreateRemoteCameraProvider();

                var participant = participants[0];
                // Only participants[0] is used and the rest of the list is dropped; no window
                // share assignment is produced here.
                result.Add(new RemoteCameraAssignment(participant, remoteCameraProvider.GetRemoteCamera(participant), false, false));
            }
            else if (context.HasLocalUser()) // Remote user tile or window share tile is not exist, then Show local camera tile (not an assignment if it locked)
            {

                result.Add(new LocalCameraAssignment(context.GetSelfViewLocalCamera()));
            }

            return result;
        }

        public LayoutType GetLayoutType()
        {
            return LayoutType.PiPView;
        }

        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments,
                                                            string loudestParticipant)
        {
            return true;
        }

        public uint MaxTilesPerPage()
        {
            return 0;
        }

        public void SetMaxTilesPerPage(uint maxTilesPerPage)
        {
        }

        public void NavigationButtonRotation(Button button)
        {
        }

        public int MaxParticipantsList()
        {
            return 0;
        }

        /// <summary>
        /// Visitor that remembers the last local and the last remote camera assignment passed to it
        /// and ignores window shares.
        /// </summary>
        private class LayoutCalculator : IAssignmentVisitor
        {
            internal LocalCameraAssignment _local;
            internal RemoteCameraAssignment _loudest;

            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
            {
                _local = localCameraAssignment;
            }

            public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
            {
                _loudest = remoteCameraAssignment;
            }

            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
            {
            }
        }
    }
}
