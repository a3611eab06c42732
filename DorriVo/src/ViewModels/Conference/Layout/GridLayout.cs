/*
 * Computes gallery-view positions for conference participants inside a w×h area, with paging and a
 * self view. GenerateAssignments builds the ordered list for one page: the local camera first, the
 * window share only on the first page, then remote participants after the paging offset, filtered
 * by pin and video state. Calculate feeds that list through a LayoutCalculator visitor up to the
 * page capacity, places the self preview and the navigation buttons, then lays out remote tiles.
 * When a page is exactly filled it uses a uniform grid; otherwise GridLayoutHelper grows a grid
 * and GeneratePositions merges the spare cells. Results go out through assignment and position
 * consumer delegates, while the page-button flags, NoRemoteTiles and _maxTilesPerPage are fields
 * that each run updates. CalculateMaxTilesCount reuses Calculate on placeholder participants to
 * measure the capacity.
 */
using DorriVo.Common;

using DorriVo.Entities.Enums;



using NORVITRO.Utilities;


using NORVITRO.ViewModels.Conference.Customlayout;

using NORVITRO.ViewModels.Conference.Customlayout.Assignments;

using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;





using DorriVo.MediaEngine.Conference;



using System;

using System.Collections.Generic;

using System.Linq;

using System.Reflection;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Media;



namespace NORVITRO.ViewModels.Conference.Layout

{

    /// <summary>
    /// Gallery-view layout calculator; _context, _userLabelHeight, the margins and the button sizes
    /// are inherited from BaseLayout.
    /// </summary>
    internal class GridLayout : BaseLayout, ILayoutCalculator

    {

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(GridLayout) };



        /// <summary>
        /// Smallest tile size in pixels used to decide how many columns and rows fit; each row also
        /// reserves _userLabelHeight for the name label.
        /// </summary>
        private const uint MIN_TILE_WIDTH = 160;

        private const uint MIN_TILE_HEIGHT = 90;



        /// <summary>
        /// Recomputed by Calculate once at least one assignment is visited; with an empty
        /// assignment list it keeps its previous value.
        /// </summary>
        public bool NoRemoteTiles { get; private set; }

        /// <summary>
        /// Both page flags are reset to false near the start of Calculate, before any early return,
        /// so they stay hidden unless remote tiles are laid out.
        /// </summary>
        public bool NextPageButtonVisible { get; set; }

        public bool PrevPageButtonVisible { get; set; }

        /// <summary>
        /// uint.MaxValue means no page limit: the next Calculate replaces it with the grid capacity
        /// it computes, and that value then stays until SetMaxTilesPerPage changes it.
        /// </summary>
        private uint _maxTilesPerPage = GlobalVariables.Instance.MaxTilesPerPage;

        public GridLayout(ILayoutContext context, ResourceDictionary resources) : base(context, resources)

        {



        }

        /// <summary>
        /// Receives one cell from GeneratePositions; in GetRowsAndColumns the receiver can swap the
        /// axes back for tall grids.
        /// </summary>
        private delegate void PositionReceiver(double x, double y, double w, double h);



        /// <summary>
        /// Cell rectangle gathered before sorting; inside GridLayout this name hides
        /// System.Windows.Rect.
        /// </summary>
        private struct Rect

        {

            internal double _x;

            internal double _y;

            internal double _w;

            internal double _h;

        }



        /// <summary>
        /// Records every assignment that gets a tile in assignmentsOut and returns all positions;
        /// the speaking label and profile view are appended after the tiles and are told whether
        /// remote tiles exist.
        /// </summary>
        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, List<IAssignment> assignmentsOut)

        {



            Logger.Instance.Info(_entityIdentification, $"Calculate from {System.Reflection.MethodBase.GetCurrentMethod().Name} >>");

            List<PositionData> res = new List<PositionData>();



            Calculate(assignments, contactsOffset, w, h, assignment => { assignmentsOut.Add(assignment); },
                  (type, assignment, x, y, itemW, itemH, enabled) => { res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)); },
                  out bool yOffsetForFullScreenButtonRequired);

            AddSpeakingLabel(w, h, (type, assignment, x, y, itemW, itemH, enabled) => { res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)); }, yOffsetForFullScreenButtonRequired);

            AddProfileView(w, h, (type, assignment, x, y, itemW, itemH, enabled) => { res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)); }, yOffsetForFullScreenButtonRequired);



            Logger.Instance.Info(_entityIdentification, $"Calculate from {System.Reflection.MethodBase.GetCurrentMethod().Name} <<");

            return res;

        }



        /// <summary>
        /// Example with w 1280, h 720 and a label height of 30: 1280/160 gives 8 columns, 720/120
        /// gives 6 rows, so 48 users fit; any width below 160 gives zero columns and zero capacity.
        /// </summary>
        private void CalculateMaxUsersInGrid(uint w, uint h, out uint maxColumns, out uint maxRows, out uint maxUsersInGrid)

        {

            maxColumns = w / MIN_TILE_WIDTH;

            maxRows = h / (MIN_TILE_HEIGHT + (uint)_userLabelHeight);

            maxUsersInGrid = maxColumns * maxRows;

            Logger.Instance.Info(_entityIdentification,

                $"CalculateMaxUsersInGrid: columns {maxColumns}, rows {maxRows} , width {w}", true);

        }

        /// <summary>
        /// Lays out one page and reports positions and used assignments through the two consumers;
        /// the out flag is true only when remote tiles exist.
        /// </summary>
        private void Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, AssignmentConsumer assignmentConsumer, PositionConsumer positionConsumer, out bool yOffsetForFullScreenButtonRequired)

        {

            Logger.Instance.Info(_entityIdentification, $"Calculate from {System.Reflection.MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}, w = {w}, h = {h}");



            CalculateMaxUsersInGrid(w, h, out uint maxColumns, out uint maxRows, out uint maxUsersInGrid);



            // The area cannot hold even one minimum tile, so the page limit is used as the
            // capacity instead.
            if (maxUsersInGrid == 0)

            {

                maxUsersInGrid = _maxTilesPerPage;

            }



            // The page limit is stored, so later calls keep this capacity even if the area grows.
            if (_maxTilesPerPage == uint.MaxValue)

            {

                _maxTilesPerPage = maxUsersInGrid;

            }



            PrevPageButtonVisible = false;



            NextPageButtonVisible = false;



            // Only remote assignments count against this capacity; the local self view is tracked
            // separately.
            LayoutCalculator layoutData = new LayoutCalculator(Math.Min(_maxTilesPerPage, maxUsersInGrid));



            // IsFullGrid also fills layoutData, so this call must come before any layoutData field
            // is read.
            bool fullGrid = IsFullGrid(assignments, layoutData, maxUsersInGrid);



            // Nothing was visited as local or remote, as with an empty list, so no positions are
            // emitted.
            if (layoutData._participantsToDisplay == 0)

            {

                yOffsetForFullScreenButtonRequired = false;

                return;

            }



            NoRemoteTiles = layoutData._participants.Count == 0;



            yOffsetForFullScreenButtonRequired = !NoRemoteTiles;



            var noLocalUser = layoutData._local == null;



            // Runs before the no-remote return so that a user alone in the call still gets a self
            // view.
            AddSelfPreview(layoutData, noLocalUser, positionConsumer, w, h, assignmentConsumer);



            if (NoRemoteTiles)

            {

                return;



            }

            // Any nonzero offset means this is not the first page.
            PrevPageButtonVisible = contactsOffset != 0;



            NextPageButtonVisible = IsNextPageButtonVisible(layoutData, assignments, noLocalUser);



            AddNavigationButtons(positionConsumer, h, w);


            Logger.Instance.Info(_entityIdentification, $"fullGrid:" + fullGrid );
            // With the whiteboard visible and a local camera, the self view moves into the grid,
            // so one extra row and one extra slot are reserved; GetTotalParticipants and
            // InitializeFullGrid test the same condition.
            maxRows = GetMaxRows(layoutData, maxRows);



            maxUsersInGrid = GetMaxUsersInGrid(layoutData, maxUsersInGrid);



            // A full grid means the page holds exactly the number of minimum-size tiles that fit,
            // so uniform cells are used.
            if (fullGrid)

            {

                LayoutParam layoutParam = new LayoutParam() { Width = w, Height = h, LayoutData = layoutData, MaxColumns = maxColumns, MaxRows = maxRows, MaxUsers = maxUsersInGrid, AssignmentConsumer = assignmentConsumer, PositionConsumer = positionConsumer };

                InitializeFullGrid(layoutParam);

                return;

            }

            else

            {

                GridLayoutHelper helper = new GridLayoutHelper(w, h);



                var totalParticipants = GetTotalParticipants(layoutData);



                // Target width-to-height ratio of a tile including its label, which
                // GridLayoutHelper uses to decide whether to add a column or a row.
                var ratio = MIN_TILE_WIDTH / (MIN_TILE_HEIGHT + _userLabelHeight);





                // Example with 5 tiles in 1280×720 and a ratio of about 1.33: the 1×1 cell (ratio
                // 1.78) is too wide, so a column is added; 2×1 gives 0.89, so a row is added; 2×2
                // gives 1.78, so a column is added; 3×2 holds 6, which is at least 5, and the loop
                // stops.
                while (helper.MaxItems() < totalParticipants)

                {

                    helper.IncreaseSize(ratio, totalParticipants, _context.IsWhiteBoardViewVisible());

                }



                Logger.Instance.Info(_entityIdentification,

                                     $"IncreaseSize: columns {helper.Columns()}, rows {helper.Rows()}, totalParticipants{totalParticipants}");



                // The helper may have more cells than tiles; the spare cells are merged so that
                // exactly totalParticipants rectangles come back.
                var items = GetRowsAndColumns(w, h, helper, totalParticipants);



                AssignParticipants(items, layoutData, positionConsumer, assignmentConsumer);

            }

            Logger.Instance.Info(_entityIdentification, $"Calculate from {System.Reflection.MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}");



        }



        /// <summary>
        /// The local assignment is excluded from the count; for example, 10 assignments including
        /// local with capacity 6 compare 6 against 9, so the next page is offered.
        /// </summary>
        private bool IsNextPageButtonVisible(LayoutCalculator layoutData, IReadOnlyList<IAssignment> assignments, bool noLocalUser)

        {

            return layoutData._participants.Count < (assignments.Count - (noLocalUser ? 0 : 1));

        }



        /// <summary>
        /// Adds one grid slot for the self view under the whiteboard condition, because the corner
        /// preview is not drawn then.
        /// </summary>
        private int GetTotalParticipants(LayoutCalculator layoutData)

        {

            if (!_context.IsWhiteBoardViewVisible() || !layoutData._localCameraExists || layoutData._local == null)

            {

                return layoutData._participants.Count;

            }

            else

            {

                return layoutData._participants.Count + 1;

            }

        }



        private uint GetMaxUsersInGrid(LayoutCalculator layoutData, uint maxUsersInGrid)

        {

            if (!_context.IsWhiteBoardViewVisible() || !layoutData._localCameraExists || layoutData._local == null)

            {

                return maxUsersInGrid;

            }

            else

            {

                return maxUsersInGrid + 1;

            }

        }



        private uint GetMaxRows(LayoutCalculator layoutData, uint maxRows)

        {

            if (!_context.IsWhiteBoardViewVisible() || !layoutData._localCameraExists || layoutData._local == null)

            {

                return maxRows;

            }

            else

            {

                return maxRows + 1;

            }

        }



        /// <summary>
        /// The local assignment is always reported as used when present; it is drawn full-size when
        /// there are no remote tiles, in the top-right corner when the whiteboard is hidden, and
        /// otherwise left to the grid code.
        /// </summary>
        private void AddSelfPreview(LayoutCalculator layoutData, bool noLocalUser, PositionConsumer positionConsumer, uint w, uint h, AssignmentConsumer assignmentConsumer)

        {

            if (!noLocalUser)

            {

                assignmentConsumer(layoutData._local);

                // Without a camera, the self view is drawn only when non-video participants are
                // hidden and no remote tiles remain.
                if (layoutData._localCameraExists || (_context.HideNonVideoParticipants() && NoRemoteTiles))

                {

                    if (NoRemoteTiles)

                    {

                        positionConsumer(LayoutElementType.Participant, layoutData._local, 0, 0, w, h, true);

                    }

                    else

                    {

                        if (!_context.IsWhiteBoardViewVisible())

                        {

                            double self_preview_width = 160;

                            double self_preview_height = 90;

                            // Aligns the fixed 160×90 preview to the right edge, pushed in by the
                            // margin and down by one label height.
                            double self_preview_pos_x = w - self_preview_width - _self_preview_margin.Right;

                            double self_preview_pos_y = _self_preview_margin.Top + _userLabelHeight;

                            positionConsumer(LayoutElementType.Participant, layoutData._local, self_preview_pos_x, self_preview_pos_y,

                                            self_preview_width, self_preview_height, true);

                        }

                    }

                }

            }

        }

        /// <summary>
        /// With the whiteboard hidden, the buttons sit at the left and right edges, vertically
        /// centered; otherwise, including a null context, both are centered horizontally, with
        /// previous at the top and next at the bottom.
        /// </summary>
        private void AddNavigationButtons(PositionConsumer positionConsumer, uint h, uint w)

        {

            if (PrevPageButtonVisible)

            {

                var x = _context?.IsWhiteBoardViewVisible() == false ? 0 - _navigationButtonMargin.Left : w / 2 - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4;

                var y = _context?.IsWhiteBoardViewVisible() == false ? h / 2 - 4 : -4d;

                positionConsumer(LayoutElementType.PreviousPageButton, null, x, y, _navigationButtonWidth, _height, PrevPageButtonVisible);

            }



            if (NextPageButtonVisible)

            {

                var x = _context?.IsWhiteBoardViewVisible() == false ? w - _navigationButtonWidth + _navigationButtonMargin.Right + _navigationButtonMargin.Left + 4 : w / 2 - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4;

                var y = _context?.IsWhiteBoardViewVisible() == false ? h / 2 - 4 : h - _height + 4;

                positionConsumer(LayoutElementType.NextPageButton, null, x, y, _navigationButtonWidth, _height, NextPageButtonVisible);

            }

        }



        /// <summary>
        /// Builds exactly totalParticipants cells: columnsToMerge is the number of spare cells, and
        /// GeneratePositions removes one cell from that many columns.
        /// </summary>
        private List<Rect> GetRowsAndColumns(uint w, uint h, GridLayoutHelper helper, int totalParticipants)

        {

            var columnsToMerge = helper.MaxItems() - totalParticipants;



            var items = new List<Rect>();



            var w_item = w;

            var h_item = h;



            // GeneratePositions always shortens columns, so for grids with no more columns than
            // rows the axes are swapped going in and swapped back in the receiver; this shortens
            // rows instead and widens their tiles.
            if (helper.Columns() <= helper.Rows())

            {

                // rows and columns are changed to render video in mirrored way

                w_item = h;

                h_item = w;



                GeneratePositions(w_item, h_item, helper.Rows(), helper.Columns(), (uint)columnsToMerge, (double itemX, double itemY, double itemW, double itemH) =>

                {

                    items.Add(new Rect { _x = itemY, _y = itemX, _w = itemH, _h = itemW });

                });

            }

            else

            {

                GeneratePositions(w_item, h_item, helper.Columns(), helper.Rows(), (uint)columnsToMerge, (double itemX, double itemY, double itemW, double itemH) =>

                {

                    items.Add(new Rect { _x = itemX, _y = itemY, _w = itemW, _h = itemH });

                });

            }



            return items;

        }



        /// <summary>
        /// Gives cells in reading order to remote participants in list order; a cell left over
        /// after them (the in-grid self-view slot) goes to the local assignment without calling the
        /// assignment consumer again.
        /// </summary>
        private void AssignParticipants(List<Rect> items, LayoutCalculator layoutData,

                                        PositionConsumer positionConsumer, AssignmentConsumer assignmentConsumer)

        {

            // Sorts by y and then by x; differences are truncated to int, so cells less than one
            // pixel apart compare as equal.
            items.Sort((Rect a, Rect b) =>

            {

                var diff = a._y - b._y;

                if (0 != diff)

                    return (int)diff;

                return (int)(a._x - b._x);

            });



            int participants_cnt = 0;



            foreach (Rect item in items)

            {

                if (participants_cnt < layoutData._participants.Count)

                {

                    Logger.Instance.Info(_entityIdentification, $"participant pos {item._x} {item._y} {item._w} {item._h}");



                    var assignment = layoutData._participants[participants_cnt];

                    positionConsumer(LayoutElementType.Participant, assignment, item._x, item._y, item._w, item._h, true);

                    assignmentConsumer(assignment);



                    participants_cnt++;

                }

                else

                {

                    Logger.Instance.Info(_entityIdentification, $"selfview pos {item._x} {item._y} {item._w} {item._h}");



                    positionConsumer(LayoutElementType.Participant, layoutData._local, item._x, item._y, item._w, item._h, true);

                }

            }

        }



        /// <summary>
        /// Feeds assignments to the visitor until the remote capacity is reached; the result is
        /// true only if that happens and the count equals the minimum-size grid capacity, not a
        /// smaller page limit.
        /// </summary>
        private bool IsFullGrid(IReadOnlyList<IAssignment> assignments, LayoutCalculator layoutData, uint maxUsersInGrid)

        {

            bool fullGrid = false;

            foreach (IAssignment assignment in assignments)

            {

                assignment.Accept(layoutData);

                if (layoutData.Completed())

                {

                    fullGrid = layoutData._participants.Count == maxUsersInGrid;

                    break;

                }

            }

            return fullGrid;

        }



        /// <summary>
        /// Example: 5 tiles in 3 columns and 2 rows at 1280×720 give a merge count of 1 and
        /// rows_in_columns {1,2,2}; column 0 gets one 426.7×720 tile, and columns 1 and 2 get two
        /// 426.7×360 tiles each.
        /// </summary>
        private void GeneratePositions(double w, double h, uint columnsCount, uint rowsCount, uint columnsToMerge, PositionReceiver receiver)

        {

            List<uint> rows_in_columns = new List<uint>();



            for (int i = 0; i < columnsCount; i++)

            {

                // The first columnsToMerge columns lose one cell.
                uint rows_to_chk = rowsCount - (uint)(i < (int)columnsToMerge ? 1 : 0);

                rows_in_columns.Add(rows_to_chk);

            }



            var column = 0;



            var itemW = w / columnsCount;



            foreach (var rowsInColumn in rows_in_columns)

            {

                double itemH = 0.0;

                itemH = GeneratePositionsCustomLayout(w, h, rowsCount, rowsInColumn);



                for (var i = 0; i < rowsInColumn; i++)

                {

                    // This can only happen in a two-row grid; in a portrait area a column reduced
                    // to one cell gets a half-height tile centered vertically, so with h 720 and w
                    // 400 the tile is 360 high at y 180.
                    if (rowsCount > rowsInColumn && rowsInColumn == 1 && h > w)

                    {

                        receiver(column * itemW, (itemH / 2), itemW, itemH);

                    }

                    else

                    {

                        receiver(column * itemW, i * itemH, itemW, itemH);

                    }

                }

                column++;

            }



        }



        private double GeneratePositionsCustomLayout(double w, double h, uint rowsCount, uint rowsInColumn)

        {

            if ((rowsCount > rowsInColumn && rowsInColumn == 1 && h > w))

            {

                return h / 2;

            }

            else

            {

                return h / rowsInColumn;

            }

        }



        /// <summary>
        /// Fills cells row by row, left to right, with uniform cells of Width/MaxColumns by
        /// Height/MaxRows; j is the column and i is the row.
        /// </summary>
        private void InitializeFullGrid(LayoutParam layoutParam)

        {

            uint j = 0;

            uint i = 0;

            // Fill rectangle with tiles

            var itemW = (double)layoutParam.Width / layoutParam.MaxColumns;

            var itemH = (double)layoutParam.Height / layoutParam.MaxRows;



            for (var participant = 0; participant < layoutParam.MaxUsers; participant++)

            {

                IAssignment assignment = null;

                LayoutElementType layoutElementType = LayoutElementType.Participant;

                bool isWhiteboardPluginEnabled = _context.IsWhiteBoardViewVisible() && layoutParam.LayoutData._localCameraExists && layoutParam.LayoutData._local != null;

                // Without the whiteboard slot, MaxUsers equals the participant count; with it,
                // MaxUsers is one higher, so the final slot goes to the local self view. With 8×6
                // raised to 7 rows, that slot is column 0 of row 6.
                if (!isWhiteboardPluginEnabled || participant < (layoutParam.MaxUsers - 1))

                {

                    assignment = layoutParam.LayoutData._participants[participant];

                    // The local assignment is not reported here because AddSelfPreview already did
                    // that.
                    layoutParam.AssignmentConsumer(assignment);

                }

                else

                {

                    assignment = layoutParam.LayoutData._local;

                    layoutElementType = LayoutElementType.Participant;

                }



                layoutParam.PositionConsumer(layoutElementType, assignment, j * itemW, i * itemH, itemW, itemH, true);



                j++;

                if (j == layoutParam.MaxColumns)

                {

                    j = 0;

                    i++;

                }

            }



        }



        public LayoutType GetLayoutType()

        {

            return LayoutType.GalleryView;

        }



        /// <summary>
        /// Measures page capacity by laying out maxUsersInGrid placeholder remote participants and
        /// counting assignment callbacks, which gives the smaller of the page limit and the grid
        /// capacity, or 0 for an area below one tile; it also updates the page flags, NoRemoteTiles
        /// and possibly _maxTilesPerPage.
        /// </summary>
        public uint CalculateMaxTilesCount(uint w, uint h)

        {

            CalculateMaxUsersInGrid(w, h, out uint maxColumns, out uint maxRows, out uint maxUsersInGrid);

            List<IAssignment> fakeParticipants = new List<IAssignment>((int)maxUsersInGrid);



            for (uint i = 0; i < maxUsersInGrid; i++)

            {

                fakeParticipants.Add(new RemoteCameraAssignment("fake_participant_" + i, null, true, false));

            }



            uint counter = 0;



            Calculate(fakeParticipants, 0, w, h, (IAssignment assignment) => { counter++; }, (type, assignment, x, y, itemW, itemH, enabled) => { }, out _);



            return counter;

        }



        public List<IAssignment> GenerateAssignments(uint viewW, uint viewH, ILayoutContext context, IEnumerable<string> orderedParticipants, IParticipantInfoProvider participantInfoProvider, ref uint contactsOffset)

        {

            var res = new List<IAssignment>();



            // Works on a copy because the offset trimming and the filter below remove entries.
            var orderedParticipantsTmp = new List<string>(orderedParticipants);



            // Local preview is always in the first position.

            if (context.HasLocalUser())

            {

                res.Add(new LocalCameraAssignment(context.GetSelfViewLocalCamera()));

            }



            //Window share remote source

            string windowShareRemoteUser = null;

            IDorriVoRemoteWindowShare remoteWindowShare = null;

            var windowShareImplemented = context.GetRemoteWindowShare(ref windowShareRemoteUser, ref remoteWindowShare);



            // An offset past the end goes back to the first page; contactsOffset is a ref
            // parameter, so the caller sees the reset.
            if (contactsOffset >= orderedParticipantsTmp.Count)

            {

                contactsOffset = 0;

            }



            // Window share is always on the first remote position if required.

            if (contactsOffset == 0 && windowShareImplemented)

            {

                res.Add(new WindowShareAssignment(windowShareRemoteUser, remoteWindowShare));

            }



            // reduce participants list according to the offset

            if (contactsOffset != 0)

            {

                // The offset counts the window share as one remote slot, so an offset of 6 with a
                // share drops only the first 5 names.
                var contactsOffsetInt = (int)contactsOffset;

                if (windowShareImplemented)

                {

                    contactsOffsetInt--;

                }



                orderedParticipantsTmp.RemoveRange(0, contactsOffsetInt);

            }



            var remoteCameraProvider = context.CreateRemoteCameraProvider();

            GenerateAssignmentsVideoHidePinned(orderedParticipantsTmp, participantInfoProvider, res, remoteCameraProvider, context);



            return res;

        }

        /// <summary>
        /// Consumes the list from the front and keeps the order; a participant gets a tile if
        /// pinned, if its video is on, or if non-video participants are not hidden.
        /// </summary>
        private void GenerateAssignmentsVideoHidePinned(List<string> orderedParticipantsTmp, IParticipantInfoProvider participantInfoProvider, List<IAssignment> res, IRemoteCameraProvider remoteCameraProvider, ILayoutContext context)

        {

            while (orderedParticipantsTmp.Count != 0)

            {

                var orderedParticipant = orderedParticipantsTmp[0];

                orderedParticipantsTmp.Remove(orderedParticipant);

                if (participantInfoProvider.IsPinned(orderedParticipant) || context.IsVideoOn(orderedParticipant) || (!context.HideNonVideoParticipants()))

                {

                    var remoteCamera = remoteCameraProvider.GetRemoteCamera(orderedParticipant);

                    res.Add(new RemoteCameraAssignment(orderedParticipant, remoteCamera, true, false));

                }

            }



        }



        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments, string loudestParticipant)

        {

            return IsRemoteParticipantVisible(loudestParticipant, assignments);

        }



        public uint MaxTilesPerPage()

        {

            return _maxTilesPerPage;

        }



        /// <summary>
        /// Passing uint.MaxValue makes the next Calculate derive the limit from the grid size.
        /// </summary>
        public void SetMaxTilesPerPage(uint maxTilesPerPage)

        {

            _maxTilesPerPage = maxTilesPerPage;

        }



        /// <summary>
        /// Side buttons are rotated 270 degrees when the whiteboard is hidden; they are left
        /// unrotated when it is visible or the context is null.
        /// </summary>
        public void NavigationButtonRotation(Button button)

        {

            button.RenderTransform = _context?.IsWhiteBoardViewVisible() == false ? new RotateTransform(270) : new RotateTransform(0);

        }



        public int MaxParticipantsList()

        {

            return (int)_maxTilesPerPage;

        }



        /// <summary>
        /// Visitor that records the local assignment separately and collects remote camera and
        /// window-share assignments; IsFullGrid stops feeding it once _maxRemoteViews is reached.
        /// </summary>
        internal class LayoutCalculator : IAssignmentVisitor

        {

            internal readonly uint _maxRemoteViews;

            /// <summary>
            /// Counts every local and remote visit, including duplicates, and is used only to
            /// detect that nothing was visited.
            /// </summary>
            internal uint _participantsToDisplay;

            internal IAssignment _local;

            internal bool _localCameraExists;

            internal readonly List<IAssignment> _participants = new List<IAssignment>();



            internal LayoutCalculator(uint maxRemoteViews)

            {

                _maxRemoteViews = maxRemoteViews;

            }



            /// <summary>
            /// An equality test is enough because IsFullGrid stops at the first true result, so the
            /// list never grows past the cap.
            /// </summary>
            internal bool Completed()

            {

                return _maxRemoteViews == _participants.Count;

            }



            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)

            {

                _local = localCameraAssignment;

                // False when the local assignment carries no camera, which keeps the self view out
                // of the grid and the corner.
                _localCameraExists = (localCameraAssignment._localCamera != null);

                _participantsToDisplay++;

            }



            private void AddRemote(IAssignment remote)

            {

                _participantsToDisplay++;

                // A repeated remote assignment (by Equals) is counted but listed once, so it does
                // not take a second tile.
                if (!_participants.Contains(remote))

                    _participants.Add(remote);

            }



            public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment)

            {

                AddRemote(remoteCameraAssignment);

            }



            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment)

            {

                AddRemote(windowShareAssignment);

            }

        }



        /// <summary>
        /// Groups the inputs InitializeFullGrid needs for one full-grid layout.
        /// </summary>
        public class LayoutParam

        {

            public uint Width { get; set; }

            public uint Height { get; set; }

            public LayoutCalculator LayoutData { get; set; }

            public ContactsListLayout.ListCalculator ListData { get; set; }

            public uint MaxColumns { get; set; }

            public uint MaxRows { get; set; }

            public uint MaxUsers { get; set; }

            public AssignmentConsumer AssignmentConsumer { get; set; }

            public PositionConsumer PositionConsumer { get; set; }

            public double ContactsW { get; set; }

            public double ContactH { get; set; }

            public int ContactsInList { get; set; }

        }

    }

}
