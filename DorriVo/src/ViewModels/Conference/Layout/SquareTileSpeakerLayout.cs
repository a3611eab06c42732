/*
 * Builds the active-speaker layout: one large prime tile on the left, a vertical column of square
 * contact tiles on the right, and previous/next page buttons over that column. GenerateAssignments
 * orders the input: a window share or the first participant's camera comes ahead of the self
 * camera, then the other participants follow, starting at contactsOffset. The private Calculate
 * feeds those assignments to SpeakerCalculator, which splits them into prime, contacts and local,
 * and then reports positions and consumed assignments through two delegates. The public Calculate
 * collects these into PositionData and adds the speaking label and profile view, while
 * CalculateMaxTilesCount reruns the same pass on ten placeholders and counts. NoRemoteTiles and
 * the page-button flags are written during Calculate and read by the helpers it calls later in the
 * same pass.
 */
using DorriVo.Common;
using DorriVo.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VisibilityType = DorriVo.Entities.Enums.LayoutElementType;
namespace NORVITRO.ViewModels.Conference.Layout
{
    using Customlayout;
    using Customlayout.Assignments;
    using Customlayout.AssignmentVisitors;
    using DorriVo.MediaEngine.Conference;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    internal class SquareTileSpeakerLayout : BaseLayout, ILayoutCalculator
    {
        private const uint MAX_PARTICIPANTS_IN_LIST = 9;
        /// <summary>
        /// The contact column has four square slots; each tile is at most the view height divided
        /// by this, and one slot goes to the self camera when it is drawn in the column.
        /// </summary>
        private const int MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW = 4;
        /// <summary>
        /// Upper bound on remote assignments (prime plus contacts) that SpeakerCalculator accepts
        /// per pass; also the number of placeholders.
        /// </summary>
        private const uint MAX_REMOTE_USERS = 10;
        /// <summary>
        /// The contact column may take at most a quarter of the view width, which caps the tile
        /// size.
        /// </summary>
        private const double CONTACTS_WIDTH_PROPORTION = 0.25;
        /// <summary>
        /// Ten placeholder remote cameras built once in the constructor; only
        /// CalculateMaxTilesCount passes them to Calculate.
        /// </summary>
        private readonly IReadOnlyList<IAssignment> _maxRemoteParticipantsInList = null;
        private static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = nameof(SquareTileSpeakerLayout) };

        public bool NoRemoteTiles { get; private set; }
        public bool NextPageButtonVisible { get; set; }
        public bool PrevPageButtonVisible { get; set; }

        public SquareTileSpeakerLayout(ILayoutContext context,
                                         ResourceDictionary resources)
            : base(context, resources)
        {
            // The placeholders have distinct ids and null cameras, and their count equals
            // MAX_REMOTE_USERS, so SpeakerCalculator fills up to its limit.
            var fake = new List<IAssignment>((int)MAX_REMOTE_USERS);
            for (var i = 0; i < MAX_REMOTE_USERS; i++)
            {
                fake.Add(new RemoteCameraAssignment("fake_participant_" + i, null, true, false));
            }

            _maxRemoteParticipantsInList = fake;
        }

        /// <summary>
        /// Runs the delegate-based pass, turning each position into a PositionData and each
        /// consumed assignment into an assignmentsOut entry. It then appends the speaking label and
        /// the profile view, using the flag the pass reported.
        /// </summary>
        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments,
                                            uint contactsOffset,
                                            uint w,
                                            uint h,
                                            List<IAssignment> assignmentsOut)
        {
            Logger.Instance.Info(entityIdentification, "Calculate from " + MethodBase.GetCurrentMethod().Name + " >>");
            var res = new List<PositionData>();
            Calculate(assignments,
                      contactsOffset,
                      w,
                      h,
                      assignment => { assignmentsOut.Add(assignment); },
                      (type, assignment, x, y, itemW, itemH, enabled) =>
                      {
                          res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled));
                      },
                      out bool yOffsetForFullScreenButtonRequired);

            // The flag is false whenever the pass laid out no remote tile, and both overlay calls
            // receive it.
            AddSpeakingLabel(w, h,
                               (type, assignment, x, y, itemW, itemH, enabled) =>
                                    res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)),
                               yOffsetForFullScreenButtonRequired);

            AddProfileView(w, h,
                (type, assignment, x, y, itemW, itemH, enabled) =>
                    res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)),
                yOffsetForFullScreenButtonRequired);
            Logger.Instance.Info(entityIdentification, "Calculate from " + MethodBase.GetCurrentMethod().Name + " <<");
            return res;
        }

        /// <summary>
        /// Core layout pass shared by the public Calculate and CalculateMaxTilesCount. It writes
        /// results only through the two delegates, so each caller decides whether to build
        /// positions or just count.
        /// </summary>
        private void Calculate(IReadOnlyList<IAssignment> assignments,
                            uint contactsOffset,
                            uint w,
                            uint h,
                            AssignmentConsumer assignmentConsumer,
                            PositionConsumer positionConsumer,
                            out bool yOffsetForFullScreenButtonRequired)
        {
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}");
            // The page flags are reset first, so an early return does not keep buttons from the
            // previous pass.
            NextPageButtonVisible = false;
            PrevPageButtonVisible = false;

            var speakerCalculator = new SpeakerCalculator(MAX_REMOTE_USERS);

            // Feeding stops once the prime plus contacts reach MAX_REMOTE_USERS; later assignments
            // are not visited.
            foreach (var assignment in assignments)
            {
                assignment.Accept(speakerCalculator);
                if (speakerCalculator.Completed())
                {
                    break;
                }
            }

            // Nothing was visited: no positions are produced, and NoRemoteTiles keeps its previous
            // value.
            if (speakerCalculator._participantsToDisplay == 0)
            {
                yOffsetForFullScreenButtonRequired = false;
                return;
            }

            var emptyContactList = speakerCalculator._contactList.Count == 0;
            var emptySpeaker = speakerCalculator._prime == null;
            // Set before AddLocalCameraToLayout and the column code, because both read it.
            NoRemoteTiles = emptyContactList && emptySpeaker;

            var localCameraExists = speakerCalculator._local != null;
            if (localCameraExists)
            {
                // The self camera is reported as consumed whenever it is present, even on paths
                // that give it no position.
                assignmentConsumer.Invoke(speakerCalculator._local);
                AddLocalCameraToLayout(speakerCalculator, positionConsumer, w, h);
            }

            bool shouldAddSpeaker = speakerCalculator._contactList.Count == 0 && speakerCalculator._prime != null;
            bool shouldAddSpeakerAndContacts = speakerCalculator._contactList.Count != 0 && speakerCalculator._prime != null;

            // With no remote tiles, only the self camera (if placed above) is in the layout, and
            // the flag is false.
            if (NoRemoteTiles)
            {
                yOffsetForFullScreenButtonRequired = false;
                return;
            }
            yOffsetForFullScreenButtonRequired = true;

            // A lone prime with no contacts fills the whole area, unless the self camera carries a
            // camera object. In that case the column path runs with zero contacts, so the self
            // tile gets a column slot.
            if (shouldAddSpeaker && !speakerCalculator._localCameraExists)
            {
                positionConsumer.Invoke(VisibilityType.Participant, speakerCalculator._prime, 0, 0, w, h, true);
                assignmentConsumer.Invoke(speakerCalculator._prime);
                return;
            }

            // Previous-page shows whenever the caller is past the first page, e.g.
            // contactsOffset=4.
            PrevPageButtonVisible = contactsOffset != 0;

            // The same SpeakerCalculator instance is passed for both calculator parameters.
            CalculateHeightWidthAndRemoteParticipants(h,
                                                        w,
                                                        speakerCalculator,
                                                        positionConsumer,
                                                        assignmentConsumer,
                                                        speakerCalculator);
            Logger.Instance.Info(entityIdentification, $"Calculate from {MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}");
        }

        /// <summary>
        /// Places the self camera full-screen only when there are no remote tiles and either it
        /// carries a camera object or non-video participants are hidden. Otherwise it adds nothing
        /// here, and the column code may place it.
        /// </summary>
        private void AddLocalCameraToLayout(SpeakerCalculator layoutData,
                                            PositionConsumer positionConsumer,
                                            uint w,
                                            uint h)
        {
            if (layoutData._localCameraExists || (_context.HideNonVideoParticipants() && NoRemoteTiles))
            {
                if (NoRemoteTiles)
                {
                    positionConsumer.Invoke(VisibilityType.Participant,
                                            layoutData._local,
                                            0,
                                            0,
                                            w,
                                            h,
                                            true);
                }
            }
        }

        private void CalculateHeightWidthAndRemoteParticipants(uint h,
                                                               uint w,
                                                               SpeakerCalculator speakerCalculatorData,
                                                               PositionConsumer positionConsumer,
                                                               AssignmentConsumer assignmentConsumer,
                                                               SpeakerCalculator layoutData)
        {
            // One of the four slots is kept for the self camera when it has a camera object, or
            // when non-video participants are hidden and there are no remote tiles, leaving 3 for
            // contacts; otherwise all 4 hold contacts.
            var maximumParticipantsInList = layoutData._localCameraExists ||
                                            (_context.HideNonVideoParticipants() && NoRemoteTiles)
                                                ? MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW - 1
                                                : MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW;

            var heightTile = GetHeightTile(w * CONTACTS_WIDTH_PROPORTION, h);
            // Next-page shows when more contacts were collected than fit, e.g. 6 contacts with a
            // self camera: 6 > 3, so the button shows and 3 contacts are drawn.
            NextPageButtonVisible = speakerCalculatorData._contactList.Count > maximumParticipantsInList;

            // Clamped to the contacts available, so the drawing loop never indexes past the list,
            // e.g. 2 contacts with 4 slots draws 2.
            if (maximumParticipantsInList > speakerCalculatorData._contactList.Count)
            {
                maximumParticipantsInList = speakerCalculatorData._contactList.Count;
            }

            // Contact tiles are square: their width and height both use heightTile.
            var layoutInput = new SquareTileGridLayout.SquareLayoutParam
            {
                SpeakerData = speakerCalculatorData,
                ContactsW = heightTile,
                Height = h,
                Width = w,
                PositionConsumer = positionConsumer,
                AssignmentConsumer = assignmentConsumer,
                ContactH = heightTile,
                ContactsInList = maximumParticipantsInList
            };

            AssignRemoteParticipants(layoutInput, layoutData);

            // The buttons are added after the tiles, so they come after them in the position list.
            AddNavigationButtons(positionConsumer, layoutInput, h);
        }

        /// <summary>
        /// Both buttons use one x: the contact column's centre line (Width minus half a tile) minus
        /// both horizontal margins and 4. Previous sits at y=-4 at the top, and next sits at
        /// h-_height+4 at the bottom.
        /// </summary>
        private void AddNavigationButtons(PositionConsumer positionConsumer, SquareTileGridLayout.SquareLayoutParam layoutParam, uint h)
        {
            if (PrevPageButtonVisible)
            {
                positionConsumer.Invoke(VisibilityType.PreviousPageButton,
                    null,
                    layoutParam.Width - (layoutParam.ContactsW / 2) - _navigationButtonMargin.Right -
                    _navigationButtonMargin.Left - 4,
                    -4,
                    _navigationButtonWidth,
                    _height,
                    PrevPageButtonVisible);
            }


            if (NextPageButtonVisible)
            {
                positionConsumer.Invoke(VisibilityType.NextPageButton,
                    null,
                    layoutParam.Width - (layoutParam.ContactsW / 2) - _navigationButtonMargin.Right -
                    _navigationButtonMargin.Left - 4, h - _height + 4, _navigationButtonWidth, _height, NextPageButtonVisible);
            }
        }

        /// <summary>
        /// Draws the prime tile, the contact column and, when the condition holds, the self tile.
        /// The self tile is not passed to AssignmentConsumer here, because Calculate already
        /// reported it.
        /// </summary>
        private void AssignRemoteParticipants(SquareTileGridLayout.SquareLayoutParam layoutParam,
                                              SpeakerCalculator layoutData)
        {
            var yOffset = 0d;
            //calculate position for big tile.
            double heightForPrimeTile = layoutParam.Width - layoutParam.ContactsW;
            layoutParam.PositionConsumer.Invoke(VisibilityType.Participant, layoutParam.SpeakerData._prime, 0, 0,
                heightForPrimeTile, layoutParam.Height, true);
            layoutParam.AssignmentConsumer.Invoke(layoutParam.SpeakerData._prime);

            // Counts the self tile as one more column slot when it will be drawn, so the vertical
            // centring below includes it.
            var tilesContactListCount = layoutData._localCameraExists ||
                                        (_context.HideNonVideoParticipants() && NoRemoteTiles)
                                            ? layoutParam.ContactsInList + 1
                                            : layoutParam.ContactsInList;

            // Centres the column vertically, e.g. h=900 and tile 225 with 3 contacts plus self
            // gives (900-900)/2=0, and 2 contacts alone give (900-450)/2=225.
            yOffset = (layoutParam.Height - layoutParam.ContactsW * tilesContactListCount) / 2;
            Logger.Instance.Info(entityIdentification,
                String.Format("Big Tile h:{0} w:{1}, Layout h:{2} w:{3}", heightForPrimeTile, layoutParam.Height, layoutParam.Height, layoutParam.Width), isLogInRelease: true);

            //calculate position for contact list.
            for (var i = 0; i < layoutParam.ContactsInList; i++)
            {
                // Contacts are taken in visit order, each placed one tile height below the
                // previous one.
                var assignment = layoutParam.SpeakerData._contactList[i];
                layoutParam.PositionConsumer.Invoke(VisibilityType.Participant, assignment,
                    heightForPrimeTile, yOffset, layoutParam.ContactsW, layoutParam.ContactH, true);
                layoutParam.AssignmentConsumer.Invoke(assignment);
                yOffset += layoutParam.ContactH;

                Logger.Instance.Info(entityIdentification,
                String.Format("Small Tile h:{0} w:{1}", layoutParam.ContactsW, layoutParam.ContactH), isLogInRelease: true);
            }
            //calculate position for self camera contact.
            if (layoutData._localCameraExists ||
                (_context.HideNonVideoParticipants() && NoRemoteTiles))
            {
                // The self tile uses the same column x and tile size as the contacts.
                layoutParam.PositionConsumer.Invoke(VisibilityType.Participant,
                    layoutData._local,
                    heightForPrimeTile,
                    yOffset + layoutParam.ContactsInList - 1,
                    layoutParam.ContactsW,
                    layoutParam.ContactH,
                    true);
            }
        }

        public LayoutType GetLayoutType()
        {
            return LayoutType.ActiveSpeakerView;
        }

        /// <summary>
        /// Counts the assignments the pass consumes on the ten placeholders: the prime plus 4
        /// contacts gives 5. It returns 4, or 3 when the self view can stream video, and w and h
        /// change only tile sizes, not this count. The pass also overwrites NoRemoteTiles and the
        /// page-button flags.
        /// </summary>
        public uint CalculateMaxTilesCount(uint w, uint h)
        {
            uint counter = 0;
            Calculate(_maxRemoteParticipantsInList,
                      0,
                      w,
                      h,
                      assignment => { counter++; },
                      (type, assignment, x, y, itemW, itemH, enabled) => { },
                      out bool temp);

            if (_context.GetSelfViewLocalCamera()?.CanStreamVideo ?? false)
            {
                return counter - 1 - 1;
            }
            else
            {
                return counter - 1;
            }
        }

        /// <summary>
        /// Builds the ordered assignment list: the prime first, then the self camera, then the
        /// other participants starting at contactsOffset. contactsOffset is written back and reset
        /// to 0 when it reaches past the list of other participants.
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

            if (context.HasLocalUser()) // First the self camera if needed
            {
                result.Add(new LocalCameraAssignment(context.GetSelfViewLocalCamera()));
            }

            string sharingUser = null;
            IDorriVoRemoteWindowShare share = null;
            var remoteCameraProvider = context.CreateRemoteCameraProvider();
            // A share is skipped in manual audio-only mode. When a share is used, the first
            // participant stays in the list and can appear as a contact.
            if (context.GetRemoteWindowShare(ref sharingUser, ref share) &&
                !_context.IsManualAudioOnlyMode()) // Then a window share or loudest remote user
            {
                // Inserting at index 0 puts the prime ahead of the self camera added above.
                result.Insert(0, new WindowShareAssignment(sharingUser, share));
            }
            else if (participants.Count != 0)
            {
                var firstParticipant = participants[0];
                // Removed even when it gets no camera assignment, so it never reappears as a
                // contact.
                participants.Remove(firstParticipant);

                if (IsCameraAssignmentRequired(firstParticipant, context, participantInfoProvider))
                {
                    var camera = remoteCameraProvider.GetRemoteCamera(firstParticipant);
                    result.Insert(0, new RemoteCameraAssignment(firstParticipant, camera, true, true));
                }
            }

            // An offset at or beyond the remaining count goes back to the first page, e.g. 4
            // remaining with offset 4 gives 0.
            if (contactsOffset >= participants.Count)
            {
                contactsOffset = 0;
            }

            if (contactsOffset != 0)
            {
                // Skips the contacts of earlier pages.
                participants.RemoveRange(0, (int)contactsOffset);
            }


            while (participants.Count != 0)
            {
                var firstParticipant = participants[0];
                participants.Remove(firstParticipant);

                // When the config flag is set, participants for which GetParticipant returns false
                // are dropped.
                if (BaseGlobalVariables.Instance.AppConfig?.ExcludeNoNameParticipant == true)
                {
                    bool nameAvailable = _context.GetParticipant(firstParticipant);
                    if (!nameAvailable)
                    {
                        continue;
                    }
                }

                if (IsCameraAssignmentRequired(firstParticipant, context, participantInfoProvider))
                {
                    var camera = remoteCameraProvider.GetRemoteCamera(firstParticipant);
                    result.Add(new RemoteCameraAssignment(firstParticipant, camera, true, false));
                }
            }

            return result;
        }

        /// <summary>
        /// With non-video participants not hidden, every participant gets a camera assignment;
        /// otherwise only pinned participants or those with video on do.
        /// </summary>
        private bool IsCameraAssignmentRequired(string participantId,
                                                ILayoutContext context,
                                                IParticipantInfoProvider participantInfoProvider)
        {
            return participantInfoProvider.IsPinned(participantId) ||
                   context.IsVideoOn(participantId) ||
                   !context.HideNonVideoParticipants();
        }

        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments,
                                                            string loudestParticipant)
        {
            return IsRemoteParticipantVisible(loudestParticipant, assignments);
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
            // Resets the rotation to zero, so the page buttons are drawn unrotated in this layout.
            button.RenderTransform = new RotateTransform(0);
        }

        public int MaxParticipantsList()
        {
            return MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW;
        }

        /// <summary>
        /// Tile size is the smaller of the column width passed in and a quarter of the height, e.g.
        /// 1600x900 gives min(400, 225)=225 and 800x900 gives min(200, 225)=200.
        /// </summary>
        private double GetHeightTile(double w, double h)
        {
            var heightTile = h / MAX_PARTICIPANTS_IN_LIST_WITH_ADDITION_WINDOW;
            if (heightTile > w)
            {
                heightTile = w;
            }
            return heightTile;
        }

        #region SpeakerCalculator
        /// <summary>
        /// Visitor that sorts one pass's assignments: the first remote (camera or share) becomes
        /// _prime, later remotes go to _contactList, and the self camera goes to _local.
        /// </summary>
        internal class SpeakerCalculator : IAssignmentVisitor
        {
            internal readonly uint _maxRemoteViews;
            /// <summary>
            /// Counts every visit, the self camera included; zero means the pass has nothing to
            /// draw.
            /// </summary>
            internal uint _participantsToDisplay;
            internal IAssignment _local;
            internal IAssignment _prime;
            /// <summary>
            /// True only when the self camera assignment carries a non-null camera object; _local
            /// can be set while this stays false.
            /// </summary>
            internal bool _localCameraExists;
            internal readonly List<IAssignment> _contactList = new List<IAssignment>();

            internal SpeakerCalculator(uint maxRemoteViews)
            {
                _maxRemoteViews = maxRemoteViews;
            }

            internal bool Completed()
            {
                // The self camera is not counted, so with a limit of 10 the feeding stops at the
                // prime plus 9 contacts.
                var total = ((_prime == null) ? 0 : 1) + _contactList.Count;
                return (_maxRemoteViews == total);
            }

            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
            {
                _local = localCameraAssignment;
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
                AddRemote(remoteCameraAssignment, out var prime);
                // Writes back whether this camera took the prime slot; window shares get no such
                // flag.
                remoteCameraAssignment._prime = prime;
            }

            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)
            {
                AddRemote(windowShareAssignment, out var prime);
            }
        }
        #endregion
    }
}
