/*
 * Lays out a conference view as one large "prime" tile on the right and a vertical column of
 * contact tiles on the left, with an optional small self-preview and page buttons.
 * GenerateAssignments turns an ordered list of participant ids into assignments: the local camera,
 * then a prime window share or camera, then the remaining page of contacts. Calculate feeds those
 * assignments through a ListCalculator visitor, which sorts them into local, prime and contacts.
 * It then emits PositionData for each tile and overlay and reports which assignments were placed.
 * The page button flags are reset and set again during every Calculate pass, so they reflect only
 * the latest call.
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
using System.Windows.Media;

namespace NORVITRO.ViewModels.Conference.Layout
{
    internal class ContactsListLayout : BaseLayout, ILayoutCalculator
    {
        private const uint MAX_PARTICIPANTS_IN_LIST = 9;

        /// <summary>
        /// Number of contact rows in the left column; MaxParticipantsList returns it.
        /// </summary>
        private const int MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW = 5;

        /// <summary>
        /// Cap on remote assignments (prime plus contacts) that ListCalculator collects before
        /// Calculate stops visiting.
        /// </summary>
        private const uint MAX_REMOTE_USERS = 10u;

        private const double CONTACT_PREVIEW_RATIO = 16.0 / 9;

        private const double MIN_CONTACTS_WIDTH_PROPORTION = 0.15;

        private const double CONTACTS_WIDTH_PROPORTION = 0.25;

        /// <summary>
        /// Divisor, not a fraction: the self-preview is w / 4.5 wide.
        /// </summary>
        private const double SELF_PREVIEW_WIDTH_PROPORTION = 4.5;

        /// <summary>
        /// Ten placeholder remote cameras with no camera object, used only to measure capacity in
        /// CalculateMaxTilesCount.
        /// </summary>
        private readonly IReadOnlyList<IAssignment> _maxRemoteParticipantsInList;

        private static IEntityIdentification entityIdentification = new EntityIdentification()
        {
            EntityName = "ContactsListLayout"
        };

        /// <summary>
        /// True when no prime and no contacts were found. It is not updated when the list holds
        /// nothing to display.
        /// </summary>
        public bool NoRemoteTiles { get; private set; }

        public bool NextPageButtonVisible { get; set; }

        public bool PrevPageButtonVisible { get; set; }

        public ContactsListLayout(ILayoutContext context, ResourceDictionary resources) : base(context, resources)
        {
            var maxRemoteParticipantsInList = new List<IAssignment>(capacity: (int) MAX_REMOTE_USERS);
            for (var i = 0; i < MAX_REMOTE_USERS; ++i)
            {
                maxRemoteParticipantsInList.Add(new RemoteCameraAssignment("fake_participant_" + i, null, true, false));
            }

            _maxRemoteParticipantsInList = maxRemoteParticipantsInList;
        }

        /// <summary>
        /// Collects positions into the returned list and placed assignments into assignmentsOut. It
        /// then always appends the speaking label and profile view after the tiles, even when the
        /// inner pass returned early.
        /// </summary>
        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, List<IAssignment> assignmentsOut)
        {
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodInfo.GetCurrentMethod().Name} >>", false, "Calculate");
            var res = new List<PositionData>();
            Calculate(assignments, contactsOffset, w, h, assignment => assignmentsOut.Add(assignment), (type, assignment, x, y, itemW, itemH, enabled) => res.Add(new PositionData(type, assignment, x: x, y: y, w: itemW, h: itemH, enabled: enabled)), out var yOffsetForFullScreenButtonRequired);

            AddSpeakingLabel(w, h, (type, assignment, x, y, itemW, itemH, enabled) => res.Add(new PositionData(type, assignment, x: x, y: y, w: itemW, h: itemH, enabled: enabled)), yOffsetForFullScreenButtonRequired);
            AddProfileView(w, h, (type, assignment, x, y, itemW, itemH, enabled) => res.Add(new PositionData(type, assignment, x: x, y: y, w: itemW, h: itemH, enabled: enabled)), yOffsetForFullScreenButtonRequired);
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodInfo.GetCurrentMethod().Name} <<", false, "Calculate");
            return res;
        }

        /// <summary>
        /// Order matters here: NoRemoteTiles must be set before AddLocalCameraToLayout reads it,
        /// and the local assignment is reported before any remote one.
        /// </summary>
        private void Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h,
            AssignmentConsumer assignmentConsumer,
            PositionConsumer positionConsumer,
            out bool yOffsetForFullScreenButtonRequired)
        {
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodInfo.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}", false, "Calculate");
            NextPageButtonVisible = false;
            PrevPageButtonVisible = false;
            // The visitor is filled in list order, so the first remote assignment becomes the
            // prime tile.
            var listCalculatorData = new ListCalculator(MAX_REMOTE_USERS);
            foreach (var assignment in assignments)
            {
                assignment.Accept(listCalculatorData);
                if (listCalculatorData.Completed())
                {
                    break;
                }
            }

            // Nothing local or remote was visited, so no tiles are placed and the flags keep their
            // previous values.
            if (listCalculatorData._participantsToDisplay == 0)
            {
                yOffsetForFullScreenButtonRequired = false;
                return;
            }

            NoRemoteTiles = listCalculatorData._contactList.Count == 0 && listCalculatorData._prime == null;
            var localExists = listCalculatorData._local != null;

            if (localExists)
            {
                assignmentConsumer.Invoke(listCalculatorData._local);
                AddLocalCameraToLayout(listCalculatorData, positionConsumer, w, h);
            }

            var onlyPrimeExists = listCalculatorData._contactList.Count == 0 && listCalculatorData._prime != null;
            var primeAndContactsExist = listCalculatorData._contactList.Count != 0 && listCalculatorData._prime != null;

            if (NoRemoteTiles)
            {
                yOffsetForFullScreenButtonRequired = false;
                return;
            }

            yOffsetForFullScreenButtonRequired = true;

            // A lone remote takes the whole view, drawn after any local preview.
            if (onlyPrimeExists)
            {
                positionConsumer(LayoutElementType.Participant, listCalculatorData._prime, 0, 0, w, h, true);
                assignmentConsumer(listCalculatorData._prime);
                return;
            }

            // Any nonzero offset means earlier contacts were skipped, so a back button is offered.
            PrevPageButtonVisible = contactsOffset != 0;
            CalculateHeightWidthAndRemoteParticipants(h, w, listCalculatorData, positionConsumer, assignmentConsumer);

            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodInfo.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}", false, "Calculate");
        }

        private void AddLocalCameraToLayout(ListCalculator layoutData, PositionConsumer positionConsumer, uint w, uint h)
        {
            // && binds tighter than ||, so the local tile is placed when a local camera exists, or
            // when non-video participants are hidden and there are no remote tiles.
            if (layoutData._localCameraExists || _context.HideNonVideoParticipants() && NoRemoteTiles)
            {
                if (NoRemoteTiles)
                {
                    positionConsumer(type: LayoutElementType.Participant, assignment: layoutData._local, x: 0, y: 0, w: w, h: h, enabled: true);
                }
                else
                {
                    // Small top-right preview at 16:9. For w = 1280: w1 = 284.4, h1 = 160, x1 =
                    // 1280 - 284.4 - right margin, and y1 sits below the user label.
                    var w1 = w / SELF_PREVIEW_WIDTH_PROPORTION;
                    var h1 = w1 / CONTACT_PREVIEW_RATIO;
                    var x1 = w - w1 - _self_preview_margin.Right;
                    var y1 = _self_preview_margin.Top + _userLabelHeight;
                    positionConsumer(type: LayoutElementType.Participant, assignment: layoutData._local, x: x1, y: y1, w: w1, h: h1, enabled: true);
                }
            }
        }

        /// <summary>
        /// Reached only when at least one contact exists, because a remote without contacts takes
        /// the only-prime path; the division by the contact count below therefore never divides by
        /// zero.
        /// </summary>
        private void CalculateHeightWidthAndRemoteParticipants(uint h, uint w, ListCalculator listCalculatorData, PositionConsumer positionConsumer, AssignmentConsumer assignmentConsumer)
        {
            var contactsInList = MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW;

            var height = (double)h;
            var contactsW = w * CONTACTS_WIDTH_PROPORTION;
            var contactH = height / contactsInList;

            // The column is wider than 16:9 tiles need, so it is narrowed to the 16:9 width but
            // kept at no less than 15% of w. For w = 1920 and h = 1080: 480 / 216 > 1.78,
            // potentialW = 384 (20% of w), so contactsW becomes 384. For w = 3000 and h = 600:
            // potentialW = 213 (7%), so contactsW becomes 450.
            if ((contactsW / contactH) > CONTACT_PREVIEW_RATIO)
            {
                var potentialW = contactH * CONTACT_PREVIEW_RATIO;
                if (potentialW / w > MIN_CONTACTS_WIDTH_PROPORTION)
                {
                    contactsW = potentialW;
                    contactH = height / contactsInList;
                }
                else
                {
                    var maxPotentialW = MIN_CONTACTS_WIDTH_PROPORTION * w;
                    contactsW = maxPotentialW;
                    contactH = height / contactsInList;
                }
            }

            // More contacts than rows means later contacts are cut off, so a next-page button is
            // shown.
            NextPageButtonVisible = listCalculatorData._contactList.Count > contactsInList;

            // With fewer contacts than rows, the rows stretch to fill the full height and the
            // column returns to 25% of w. For example, 2 contacts with h = 1080 give 540-pixel
            // rows.
            if (contactsInList > listCalculatorData._contactList.Count)
            {
                contactsInList = listCalculatorData._contactList.Count;
                contactsW = w * CONTACTS_WIDTH_PROPORTION;
                contactH = height / contactsInList;
            }

            var layoutParam = new GridLayout.LayoutParam
            {
                ListData = listCalculatorData,
                ContactsW = contactsW,
                Height = h,
                Width = w,
                PositionConsumer = positionConsumer,
                AssignmentConsumer = assignmentConsumer,
                ContactH = contactH,
                ContactsInList = contactsInList
            };

            AssignRemoteParticipants(layoutParam);
            AddNavigationButtons(positionConsumer, contactsW, h);
        }

        private void AddNavigationButtons(PositionConsumer positionConsumer, double contactsW, uint h)
        {
            if (PrevPageButtonVisible)
            {
                // Both buttons sit near the middle of the contact column. The previous button is
                // nudged 4 pixels above the top, and the next button sits _height above the
                // bottom, pushed 4 pixels down.
                positionConsumer(type: LayoutElementType.PreviousPageButton,
                        assignment: null,
                        x: (contactsW / 2) - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4,
                        y: -4,
                        w: _navigationButtonWidth,
                        h: _height,
                        enabled: PrevPageButtonVisible);
            }
            if (NextPageButtonVisible)
            {
                positionConsumer(type: LayoutElementType.NextPageButton,
                    assignment: null,
                    x: (contactsW / 2) - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4,
                    y: h - _height + 4,
                    w: _navigationButtonWidth,
                    h: _height,
                    enabled: NextPageButtonVisible);
            }
        }

        /// <summary>
        /// The prime fills everything right of the column at full height. Contacts are stacked from
        /// y = 0, one ContactH apart. Contacts beyond ContactsInList are neither positioned nor
        /// reported.
        /// </summary>
        private void AssignRemoteParticipants(GridLayout.LayoutParam layoutParam)
        {
            var prmW = (layoutParam.Width - layoutParam.ContactsW);

            layoutParam.PositionConsumer(LayoutElementType.Participant,
                layoutParam.ListData._prime,
                layoutParam.ContactsW,
                0,
                prmW,
                layoutParam.Height,
                true);

            layoutParam.AssignmentConsumer(layoutParam.ListData._prime);
            var offset = 0d;

            for (var i = 0; i < layoutParam.ContactsInList; ++i)
            {
                var contact = layoutParam.ListData._contactList[i];

                layoutParam.PositionConsumer(LayoutElementType.Participant,
                    contact,
                    0d,
                    offset,
                    layoutParam.ContactsW,
                    layoutParam.ContactH,
                    true);

                layoutParam.AssignmentConsumer(contact);

                offset += layoutParam.ContactH;
            }
        }

        public LayoutType GetLayoutType()
        {
            return LayoutType.CONTACT_LIST;
        }

        /// <summary>
        /// Runs a full pass over the ten placeholders with positions discarded and counts placed
        /// assignments. The prime plus 5 contact rows give 6, and removing the prime returns 5.
        /// </summary>
        public uint CalculateMaxTilesCount(uint w, uint h)
        {
            uint counter = 0;
            Calculate(_maxRemoteParticipantsInList, 0, w, h, assignment => counter++, (type, assignment, x, y, itemW, itemH, enabled) => { }, out var _);
            return --counter;
        }

        /// <summary>
        /// Builds the assignment list and may rewrite contactsOffset. For example, with ids [A, B,
        /// C, D], no share and offset 2: A becomes prime, [B, C, D] remain, B and C are skipped and
        /// D is added. An offset of 3 or more is reset to 0.
        /// </summary>
        public List<IAssignment> GenerateAssignments(
            uint viewW,
            uint viewH,
            ILayoutContext context,
            IEnumerable<string> orderedParticipants,
            IParticipantInfoProvider participantInfoProvider,
            ref uint contactsOffset)
        {
            var assignments = new List<IAssignment>();
            var ids = new List<string>(orderedParticipants);

            if (context.HasLocalUser())
            {
                assignments.Add(new LocalCameraAssignment(context.GetSelfViewLocalCamera()));
            }

            string shareParticipantId = null;
            IDorriVoRemoteWindowShare remoteWindowShare = null;
            var remoteFactory = context.CreateRemoteCameraProvider();

            // A window share takes the prime slot at index 0, ahead of the local camera, and every
            // id then stays available as a contact.
            if (context.GetRemoteWindowShare(ref shareParticipantId, ref remoteWindowShare))
            {
                assignments.Insert(0, new WindowShareAssignment(shareParticipantId, remoteWindowShare));
            }
            else if (ids.Count != 0)
            {
                var primaryId = ids[0];
                // The first id is removed even when the filter below rejects it, so it is never
                // shown as a contact on this pass.
                ids.Remove(primaryId);
                if (participantInfoProvider.IsPinned(primaryId) || context.IsVideoOn(primaryId) || !context.HideNonVideoParticipants())
                {
                    var primaryRemote = remoteFactory.GetRemoteCamera(primaryId);
                    assignments.Insert(0, new RemoteCameraAssignment(primaryId, primaryRemote, true, true));
                }
            }

            // An offset that runs past the remaining ids wraps back to the first page, and the
            // caller sees the reset through the ref parameter.
            if (contactsOffset >= ids.Count)
            {
                contactsOffset = 0;
            }

            if (contactsOffset != 0)
            {
                ids.RemoveRange(0, (int) contactsOffset);
            }

            while (ids.Count != 0)
            {
                var id = ids[0];
                ids.Remove(id);

                // A participant is kept when pinned, when their video is on, or when non-video
                // participants are not being hidden.
                if (participantInfoProvider.IsPinned(id) || context.IsVideoOn(id) || !context.HideNonVideoParticipants())
                {
                    var remote = remoteFactory.GetRemoteCamera(id);
                    assignments.Add(new RemoteCameraAssignment(id, remote, true, prime: false));
                }
            }

            return assignments;
        }

        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments, string loudestParticipant)
        {
            return IsRemoteParticipantVisible(participantId: loudestParticipant, assignments: assignments);
        }

        public uint MaxTilesPerPage()
        {
            return 0;
        }

        public void SetMaxTilesPerPage(uint maxTilesPerPage)
        {
            // contact list layout doesn't support pagination at the moment
        }

        public void NavigationButtonRotation(Button button)
        {
            // Buttons in this layout are drawn without rotation.
            button.RenderTransform = new RotateTransform(0.0);
        }

        public int MaxParticipantsList()
        {
            return MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW;
        }
        /// <summary>
        /// Visitor that sorts assignments in visit order: the first remote of either kind becomes
        /// the prime and later remotes become contacts. The local camera counts toward
        /// _participantsToDisplay but not toward Completed.
        /// </summary>
        internal class ListCalculator : IAssignmentVisitor
        {
            internal readonly uint _maxRemoteViews;
            internal readonly List<IAssignment> _contactList = new List<IAssignment>();
            internal uint _participantsToDisplay;
            internal IAssignment _local;
            internal IAssignment _prime;
            internal bool _localCameraExists;

            internal ListCalculator(uint maxRemoteViews)
            {
                _maxRemoteViews = maxRemoteViews;
            }

            /// <summary>
            /// True once the prime plus contacts reach the cap. For a cap of 10, that is the prime
            /// plus 9 contacts.
            /// </summary>
            internal bool Completed()
            {
                int remoteCount = _prime == null ? 0 : 1;
                remoteCount = remoteCount + _contactList.Count;
                return _maxRemoteViews == remoteCount;
            }

            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
            {
                _local = localCameraAssignment;
                // The local assignment can exist without a camera object, and that case only shows
                // a tile under AddLocalCameraToLayout's fallback rule.
                _localCameraExists = localCameraAssignment._localCamera != null;
                _participantsToDisplay++;
            }

            private void AddRemote(IAssignment remote, out bool prime)
            {
                prime = false;
                _participantsToDisplay++;
                if (_prime == null)
                {
                    _prime = remote;
                    prime = true;
                }
                else
                {
                    _contactList.Add(remote);
                }
            }

            public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)
            {
                bool isPrime = false;
                AddRemote(remote: remoteCameraAssignment, prime: out isPrime);
                // Writes the prime flag back onto the camera assignment, so the first remote
                // camera visited is marked prime and the others are marked not prime.
                remoteCameraAssignment._prime = isPrime;
            }

            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
            {
                AddRemote(remote: windowShareAssignment, out var _);
            }
        }
    }
}
