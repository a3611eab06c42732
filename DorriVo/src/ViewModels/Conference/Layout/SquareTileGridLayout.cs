using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorriVo.Common;
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using NORVITRO.ViewModels.Conference.Customlayout;
using NORVITRO.ViewModels.Conference.Customlayout.Assignments;
using NORVITRO.ViewModels.Conference.Customlayout.AssignmentVisitors;

namespace NORVITRO.ViewModels.Conference.Layout
{
    /// <summary>
    /// The square tile grid layout.
    /// </summary>
    internal class SquareTileGridLayout :  BaseLayout, ILayoutCalculator
    {
        /// <summary>
        /// The maximum number of participants in whiteboard.
        /// </summary>
        private const int MAX_PARTICIPANTS_IN_WHITEBOAD = 4;

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(SquareTileGridLayout)
        };

        /// <summary>
        /// Gets a value indicating whether no remote tiles.
        /// </summary>
        public bool NoRemoteTiles { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether next page button visible.
        /// </summary>
        public bool NextPageButtonVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether prev page button visible.
        /// </summary>
        public bool PrevPageButtonVisible { get; set; }

        /// <summary>
        /// Page size is 15 tiles when the login flag is set, otherwise 8. SetMaxTilesPerPage can
        /// replace it later.
        /// </summary>
        private uint _maxTilesPerPage = BaseGlobalVariables.Instance.NORVITROLogin ? (uint)15 : (uint)8;
        
        public SquareTileGridLayout(ILayoutContext context, ResourceDictionary resources) : base(context, resources)
        {
        }

        public List<PositionData> Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, List<IAssignment> assignmentsOut)
        {
            // The public entry point collects every positioned element into one list. The grid
            // comes first, then the speaking label and profile view, which depend on whether
            // remote tiles were laid out.
            Logger.Instance.Info(_entityIdentification, $"Calculate from {MethodBase.GetCurrentMethod().Name} >>");
            var res = new List<PositionData>();
            Calculate(assignments, contactsOffset, w, h, assignment => assignmentsOut.Add(assignment), (type, assignment, x, y, itemW, itemH, enabled) => { res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled));  }, out var yOffsetForFullScreenButtonRequired);
            AddSpeakingLabel(w, h, (type, assignment, x, y, itemW, itemH, enabled) => {
                res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled)); }, yOffsetForFullScreenButtonRequired);
            AddProfileView(w, h, (type, assignment, x, y, itemW, itemH, enabled) =>
            {
                res.Add(new PositionData(type, assignment, x, y, itemW, itemH, enabled));
            }, yOffsetForFullScreenButtonRequired);

            Logger.Instance.Info(_entityIdentification, $"Calculate from {MethodBase.GetCurrentMethod().Name} <<");
            return res;
        }

        /// <summary>
        /// Gets the max users in grid.
        /// </summary>
        /// <returns>A uint.</returns>
        private uint GetMaxUsersInGrid()
        {
            if (_context.IsWhiteBoardViewVisible())
            {
                // Whiteboard mode shows a compact strip, so it caps the grid at four tiles
                // whatever the page size is.
                return MAX_PARTICIPANTS_IN_WHITEBOAD;
            }

           
            return _maxTilesPerPage;
           
        }

        private void Calculate(IReadOnlyList<IAssignment> assignments, uint contactsOffset, uint w, uint h, AssignmentConsumer assignmentConsumer, PositionConsumer positionConsumer,
            out bool yOffsetForFullScreenButtonRequired)
        {
            Logger.Instance.Info(_entityIdentification,
                $"Calculate from {MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}, w = {w}, h = {h}");
            // Both page flags are reset first, so an early return below leaves them hidden.
            PrevPageButtonVisible = false;
            NextPageButtonVisible = false;
            var maxUsersInGrid = GetMaxUsersInGrid();
            // The calculator holds the smaller of page size and grid cap. For example, page size
            // 15 in whiteboard mode gives 4.
            var layoutData = new LayoutCalculator(Math.Min(_maxTilesPerPage, maxUsersInGrid));
            // This call also fills layoutData by visiting the assignments. It must run before
            // _participantsToDisplay, _participants or _local are read below.
            var fullGrid = IsFullGrid(assignments, layoutData, maxUsersInGrid);
            
            // The count is zero only when no assignment was visited, for example on an empty list.
            // Nothing is positioned and both page buttons stay hidden.
            if (layoutData._participantsToDisplay == 0)
            {
                yOffsetForFullScreenButtonRequired = false;
                return;
            }
            
            NoRemoteTiles = layoutData._participants.Count == 0;
            // The full screen button needs a vertical offset only when remote tiles are shown.
            yOffsetForFullScreenButtonRequired = !NoRemoteTiles;
            bool noLocalUser = layoutData._local == null;
            // The self preview is placed before the NoRemoteTiles return, so a lone local user
            // still gets a tile.
            AddSelfPreview(layoutData, noLocalUser, positionConsumer, w, h, assignmentConsumer);
            
            if (NoRemoteTiles)
            {
                return;
            }
            
            // Any nonzero offset means earlier pages exist.
            PrevPageButtonVisible = contactsOffset != 0;
            NextPageButtonVisible = IsNextPageButtonVisible(layoutData, assignments, noLocalUser);
            AddNavigationButtons(positionConsumer, h, w);
            
            Logger.Instance.Info(_entityIdentification, $"fullGrid:{fullGrid}");
            
            // The helper picks the columns and rows for the tile count. GetRowsAndColumns then
            // turns them into rectangles.
            var helper = new SquareTileGridLayoutHelper(w, h);
            var totalParticipants = GetTotalParticipants(layoutData);
            helper.IncreaseSize(totalParticipants, _context.IsWhiteBoardViewVisible(), _context.IsParticipantPanelOpen());
            Logger.Instance.Info(_entityIdentification, $"IncreaseSize: columns {helper.Columns()}, rows {helper.Rows()}, totalParticipants{totalParticipants}");

            var items = GetRowsAndColumns(w, h, helper, totalParticipants);

            AssignParticipants(items, layoutData, positionConsumer, assignmentConsumer);
            Logger.Instance.Info(_entityIdentification, $"Calculate from {MethodBase.GetCurrentMethod().Name}, contactsOffset = {contactsOffset}");
        }

        /// <summary>
        /// Determines whether next page button visible.
        /// </summary>
        /// <param name="layoutData">The layout data.</param>
        /// <param name="assignments">The assignments.</param>
        /// <param name="noLocalUser">The no local user.</param>
        /// <returns>A bool.</returns>
        private bool IsNextPageButtonVisible(LayoutCalculator layoutData, IReadOnlyList<IAssignment> assignments, bool noLocalUser)
        {
            // Next is shown when the remote tiles collected are fewer than the assignments
            // excluding the local one. For example, 12 assignments with a local one and 7
            // collected gives 7 < 11, so there is another page.
            return layoutData._participants.Count < assignments.Count - (noLocalUser ? 0 : 1);
        }

        /// <summary>
        /// Gets the total participants.
        /// </summary>
        /// <param name="layoutData">The layout data.</param>
        /// <returns>An int.</returns>
        private int GetTotalParticipants(LayoutCalculator layoutData)
        {
            // The local user takes a grid cell only when a local camera exists. Without one, only
            // remote tiles are counted.
            return layoutData._localCameraExists && layoutData._local != null ? layoutData._participants.Count + 1 : layoutData._participants.Count;
        }

        /// <summary>
        /// Adds the self preview.
        /// </summary>
        /// <param name="layoutData">The layout data.</param>
        /// <param name="noLocalUser">The no local user.</param>
        /// <param name="positionConsumer">The position consumer.</param>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        /// <param name="assignmentConsumer">The assignment consumer.</param>
        private void AddSelfPreview(LayoutCalculator layoutData, bool noLocalUser, PositionConsumer positionConsumer, uint w, uint h, AssignmentConsumer assignmentConsumer)
        {
            // During a breakout room switch, or in a direct call without a local camera, the self
            // preview is neither assigned nor positioned here.
            if (AddSelfPreviewConferenceLayout(layoutData))
            {
                return;
            }

            if (!noLocalUser)
            {
                assignmentConsumer(layoutData._local);
                // If non-video participants are shown and remotes exist, the local tile gets its
                // cell from AssignParticipants instead of a dedicated position here.
                if (!_context.HideNonVideoParticipants() && !NoRemoteTiles)
                {
                    return;
                }
                if (NoRemoteTiles)
                {
                    // A lone local user fills the area inset by 25 horizontally and 8 vertically.
                    double itemPos_x = 25;
                    double itemPos_y = 8;
                    double itemPos_w = w - 50;
                    double itemPos_h = h - 16;
                    if (_context.IsWhiteBoardViewVisible())
                    {
                        // In whiteboard mode the lone tile is a square, centred in the area and
                        // sized by GetWhiteboardHeightTile.
                        var whiteboardTileSize = GetWhiteboardHeightTile(w, h, 2);
                        itemPos_x = (w - whiteboardTileSize) / 2;
                        itemPos_y = (h - whiteboardTileSize) / 2;
                        itemPos_w = whiteboardTileSize;
                        itemPos_h = whiteboardTileSize;
                    }
                    positionConsumer(LayoutElementType.Participant, layoutData._local, itemPos_x, itemPos_y, itemPos_w, itemPos_h, true);
                }
            }
        }

        /// <summary>
        /// Adds the self preview conference layout.
        /// </summary>
        /// <param name="layoutData">The layout data.</param>
        /// <returns>A bool.</returns>
        private  bool AddSelfPreviewConferenceLayout(LayoutCalculator layoutData)
        {
            return _context.IsBreakoutRoomSwitch() ||(!layoutData._localCameraExists && _context.IsDirectCall());
        }

        /// <summary>
        /// Adds the navigation buttons.
        /// </summary>
        /// <param name="positionConsumer">The position consumer.</param>
        /// <param name="h">The </param>
        /// <param name="w">The </param>
        private void AddNavigationButtons(PositionConsumer positionConsumer, uint h, uint w)
        {
            if (PrevPageButtonVisible)
            {
                // In normal mode the buttons sit at mid height on the left and right edges. In
                // whiteboard mode they sit horizontally centred, at the top and bottom.
                double x = _context?.IsWhiteBoardViewVisible() == false ? -_navigationButtonMargin.Left : w / 2 - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4d; 
                double y = _context?.IsWhiteBoardViewVisible() == false ? h / 2 - 4 : -4d; 
                positionConsumer(LayoutElementType.PreviousPageButton, null, x, y, _navigationButtonWidth, _height, PrevPageButtonVisible);
            }

            if (NextPageButtonVisible)
            {
                double x = _context?.IsWhiteBoardViewVisible() == false ? w - _navigationButtonWidth + _navigationButtonMargin.Right + _navigationButtonMargin.Left + 4d : w / 2 - _navigationButtonMargin.Right - _navigationButtonMargin.Left - 4d;
                double y = _context?.IsWhiteBoardViewVisible() == false ? h / 2 - 4 : h - _height + 4d;
                positionConsumer(LayoutElementType.NextPageButton, null, x, y, _navigationButtonWidth, _height, NextPageButtonVisible);
            }
        }

        /// <summary>
        /// Gets the rows and columns.
        /// </summary>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        /// <param name="helper">The helper.</param>
        /// <param name="totalParticipants">The total participants.</param>
        /// <returns>A list of rects.</returns>
        private List<Rect> GetRowsAndColumns(uint w, uint h, SquareTileGridLayoutHelper helper, int totalParticipants)
        {
            // Unused cells are the grid capacity minus the tiles. That many columns lose one slot.
            // For example, a 3x3 grid with 7 tiles makes 2 columns one slot shorter.
            var columnsToMerge = helper.MaxItems() - (uint)totalParticipants; //Max gap should be less than column placed in highest count of columns
            var items = new List<Rect>();
            double width = w, height = h;
            // When the grid is taller than wide, positions are generated with width and height
            // swapped, and the lambda swaps x/y and w/h back. This way the shortened lines always
            // run along the generated columns.
            if (helper.Columns() <= helper.Rows())
            {
                width = h;
                height = w;
                // In the transposed case, rows are passed as the column count and columns as the
                // row count.
                GeneratePositions(width, height, helper.Rows(), helper.Columns(), columnsToMerge, totalParticipants,
                    (itemX, itemY, itemW, itemH) =>
                    {
                        items.Add(new Rect
                        {
                            _x = itemY,
                            _y = itemX,
                            _w = itemH,
                            _h = itemW
                        });
                    }); //Reverse width and height
            }
            else
            {
                GeneratePositions(width, height, helper.Columns(), helper.Rows(), columnsToMerge, totalParticipants,
                    (itemX, itemY, itemW, itemH) =>
                    {
                        items.Add(new Rect
                        {
                            _x = itemX,
                            _y = itemY,
                            _w = itemW,
                            _h = itemH
                        });
                    });
            }

            return items;
        }

        /// <summary>
        /// Assign participates.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="layoutData">The layout data.</param>
        /// <param name="positionConsumer">The position consumer.</param>
        /// <param name="assignmentConsumer">The assignment consumer.</param>
        private void AssignParticipants(List<Rect> items, LayoutCalculator layoutData, PositionConsumer positionConsumer, AssignmentConsumer assignmentConsumer)
        {
            // Sorting by y, then x, makes participants fill the grid top to bottom and left to
            // right. The casts to int truncate, so offsets under one unit compare as equal.
            items.Sort((a, b) =>
            {
                double res = a._y - b._y; //Y ordering
                if (0 != res)
                {
                    return (int)res;
                }

                return (int)(a._x - b._x);
            });
            int index = 0;
            foreach (var item in items)
            {
                // Cells beyond the remote count go to the local assignment. After sorting, these
                // are the last cells.
                if (index < layoutData._participants.Count)
                {
                    Logger.Instance.Info(_entityIdentification, $"participant pos {item._x} {item._y} {item._w} {item._h}");
                    var assignment = layoutData._participants[index];
                    positionConsumer(LayoutElementType.Participant, assignment, item._x, item._y, item._w, item._h, true);
                    assignmentConsumer(assignment);
                    ++index;
                }
                else
                {
                    Logger.Instance.Info(_entityIdentification, $"selfview pos {item._x} {item._y} {item._w} {item._h}");
                    positionConsumer(LayoutElementType.Participant, layoutData._local, item._x, item._y, item._w, item._h, true);
                }
            }
        }

        /// <summary>
        /// Determines whether full grid.
        /// </summary>
        /// <param name="assignments">The assignments.</param>
        /// <param name="layoutData">The layout data.</param>
        /// <param name="maxUsersInGrid">The max users in grid.</param>
        /// <returns>A bool.</returns>
        private bool IsFullGrid(IReadOnlyList<IAssignment> assignments, LayoutCalculator layoutData, uint maxUsersInGrid)
        {
            bool fullGrid = false;
            foreach (var assignment in assignments)
            {
                // Visiting stops once the page is full. Later assignments never reach layoutData,
                // which is what leaves NextPageButtonVisible true.
                assignment.Accept(layoutData);
                if (layoutData.Completed(layoutData._localCameraExists))
                {
                    // The grid counts as full only when the remotes collected equal the cap
                    // itself.
                    fullGrid = layoutData._participants.Count == maxUsersInGrid;
                    break;
                }
            }
            
            return fullGrid;
        }

        /// <summary>
        /// Generates the positions.
        /// </summary>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        /// <param name="columnsCount">The columns count.</param>
        /// <param name="rowsCount">The rows count.</param>
        /// <param name="columnsToMerge">The columns to merge.</param>
        /// <param name="totalParticipants">The total participants.</param>
        /// <param name="receiver">The receiver.</param>
        private void GeneratePositions(double w, double h, uint columnsCount, uint rowsCount, uint columnsToMerge, int totalParticipants, PositionReceiver receiver)
        {
            if (_context.IsWhiteBoardViewVisible())
            {
                // Whiteboard mode uses its own single-strip placement in place of the centred
                // grid.
                GenerateWhiteBoardPositions(w, h, columnsCount, rowsCount, columnsToMerge, totalParticipants, receiver);
                return;
            }

            var columns = new List<uint>();
            for (var i = 0; i < columnsCount; ++i)
            {
                // The first columnsToMerge columns get one fewer cell. For example, 3 rows with 2
                // merged gives 2,2,3.
                var count = rowsCount - (uint)(i < columnsToMerge ? 1 : 0);
                columns.Add(count);
            }

            GenerateParticipantPosition(w, h, rowsCount, totalParticipants, receiver, columns);
        }

        /// <summary>
        /// Generates the participant position.
        /// </summary>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        /// <param name="rowsCount">The rows count.</param>
        /// <param name="totalParticipants">The total participants.</param>
        /// <param name="receiver">The receiver.</param>
        /// <param name="columns">The columns.</param>
        private void GenerateParticipantPosition(double w, double h, uint rowsCount, int totalParticipants, PositionReceiver receiver, List<uint> columns)
        {
            // This call sorts columns in place, so the loop below sees the shortest columns first.
            var distinctCol = CalculateDistnctColumnsCount(columns);
            var col = 0;
            // The tile is square, sized to fit both the row count vertically and the column count
            // horizontally.
            double tileSize = GetHeightTile(w, h, rowsCount, columns);
            // These offsets centre the whole grid. For example, w=1000 with 3 columns of 300 gives
            // 50.
            double contactsW = (w - tileSize * columns.Count) / 2;
            double contactsH = (h - tileSize * rowsCount) / 2;
            foreach (var i in columns)
            {
                for (uint j = 0; j < i; ++j)
                {
                    if (totalParticipants > 1)
                    {
                        // When column heights differ, cells in the last row shift left by half a
                        // tile per shortest column. This centres the incomplete line.
                        if (distinctCol.Count > 1 && j == rowsCount - 1)
                        {
                            receiver(col * tileSize - distinctCol[columns[0]] * tileSize / 2 + contactsW, j * tileSize + contactsH, tileSize, tileSize);
                        }
                        else
                        {
                            receiver(col * tileSize + contactsW, j * tileSize + contactsH, tileSize, tileSize);
                        }
                    }
                    else
                    {
                        // A single tile fills the area with fixed margins instead of a square
                        // size.
                        receiver(8, 25, w - 16, h - 50);
                    }
                }

                ++col;
            }
        }

        
        /// <summary>
        /// Gets the type of the layout.
        /// </summary>
        /// <returns>A LayoutType.</returns>
        public LayoutType GetLayoutType()
        {
            return LayoutType.GalleryView;
        }

        /// <summary>
        /// Calculate max count of video units that square tile grid layout can contains for given width and height.
        ///
        /// NOTE 1: As layout calculation depends on real layout width/height ratio,
        /// provided parameters should properly reflect this ratio too.
        ///
        /// NOTE 2: W and H params should be assigned relatively to current presentation mode. 
        /// According to observations, the menu button at the bottom of layout has a fixed width,
        /// so in presentation mode, the height value should be decreased.
        /// </summary>
        /// <param name="w">Video units container width</param>
        /// <param name="h">Video units container height</param>
        /// <returns></returns>
        public uint CalculateMaxTilesCount(uint w, uint h)
        {
            var maxUsersInGrid = GetMaxUsersInGrid();
            var assignments = new List<IAssignment>((int) maxUsersInGrid);
            for (var i = 0; i < maxUsersInGrid; ++i)
            {
                // Dummy remotes with no camera fill a whole grid to measure its capacity. Only
                // assignmentConsumer calls are counted, and nothing is positioned.
                assignments.Add(new RemoteCameraAssignment($"fake_participant_{i}", null, true));
            }

            uint counter = 0;
            Calculate(assignments, 0, w, h, assignment => { ++counter; }, (type, assignment, x, y, itemW, itemH, enabled) => {}, out _);
            if (_context.GetSelfViewLocalCamera()?.CanStreamVideo ?? false)
            {
                // The self camera takes a cell but is not a pageable tile, so it is removed from
                // the count.
                --counter; // minus self-camera, because we could never exclude it from current MaxTilesCount.
            }
            return counter;
        }

        public List<IAssignment> GenerateAssignments(uint viewW, uint viewH, ILayoutContext context, IEnumerable<string> orderedParticipants,
            IParticipantInfoProvider participantInfoProvider, ref uint contactsOffset)
        {
            var assignments = new List<IAssignment>();
            var listOfOrderedParticipants = new List<string>(orderedParticipants);
            
            if (context.HasLocalUser())
            {
                assignments.Add(new LocalCameraAssignment(context.GetSelfViewLocalCamera()));
            } 
            
            string windowShareId = null;
            IDorriVoRemoteWindowShare windowShare = null;
            bool hasWindowShare = context.GetRemoteWindowShare(ref windowShareId, ref windowShare);
            // An offset past the end of the list wraps back to the first page.
            if (contactsOffset >= listOfOrderedParticipants.Count)
            {
                contactsOffset = 0;
            }
            
            // The window share is added only on the first page and never in manual audio-only
            // mode.
            if (contactsOffset == 0 && hasWindowShare && !_context.IsManualAudioOnlyMode())
            {
                assignments.Add(new WindowShareAssignment(windowShareId, windowShare));
            }
            
            if (contactsOffset != 0)
            {
                int firstParticipant = (int) contactsOffset;
                if (hasWindowShare)
                {
                    // On the first page the window share used one slot, so one fewer participant
                    // is skipped.
                    --firstParticipant;
                }
                listOfOrderedParticipants.RemoveRange(0, firstParticipant);
            }
            var remoteCameraProvider = context.CreateRemoteCameraProvider();
            while (listOfOrderedParticipants.Count != 0)
            {
                var id = listOfOrderedParticipants[0];
                listOfOrderedParticipants.Remove(id);
                // Participants are skipped when unnamed participants are excluded and this one is
                // unnamed, or when non-video participants are hidden and this one is neither
                // pinned nor has video on.
                if (GenerateAssignmentsNoNameParticipant(id) || !GenerateAssignmentsVideoPinnedHide(participantInfoProvider, id, context))
                {
                    continue;
                }
                var remoteCamera = remoteCameraProvider.GetRemoteCamera(id);
                assignments.Add(new RemoteCameraAssignment(id, remoteCamera, true));
            }

            return assignments;
        }

        private bool GenerateAssignmentsNoNameParticipant(string participantId)
        {
            return (BaseGlobalVariables.Instance.AppConfig?.ExcludeNoNameParticipant ?? false) && !_context.GetParticipant(participantId);
        }

        private bool GenerateAssignmentsVideoPinnedHide(IParticipantInfoProvider participantInfoProvider, string participantId, ILayoutContext context)
        {
            return participantInfoProvider.IsPinned(participantId) || context.IsVideoOn(participantId) || !context.HideNonVideoParticipants();
        }

        private Dictionary<uint, int> CalculateDistnctColumnsCount(List<uint> columns)
        {
            var count = new Dictionary<uint, int>();
            columns.Sort();
           
            for (var i = columns.Count; i > 0; i--)
            {
                if (!count.ContainsKey(columns[i - 1]))
                {
                    count.Add(columns[i - 1], 1);
                }
                else if (count.ContainsKey(columns[i - 1]))
                {
                    count[columns[i - 1]] = count[columns[i - 1]] + 1;
                }
            }
            
            return count;
        }

        private double GetHeightTile(double w, double h, uint rowsCount, List<uint> columns)
        {
            // 10 is reserved as horizontal margin before checking the width fit.
            w -= 10; //10 is margin for contacts grid
            double tileSize = h / rowsCount;
            if (w < tileSize * columns.Count)
            {
                tileSize = w / columns.Count;
            }

            return tileSize;
        }

        private double GetWhiteboardHeightTile(double w, double h, int totalParticipants)
        {
            // The divisor is at least 4, so tiles stay no larger than a quarter of the area. For a
            // single tile the quarter is taken from the width.
            var participants = totalParticipants > 4 ? totalParticipants : 4;
            if (totalParticipants == 1)
            {
                var whiteboardWidth = w / participants;
                return whiteboardWidth;
            }

            var whiteboardHeight = h / participants;
            // The tile is clamped to the width so it never overflows horizontally.
            if (whiteboardHeight > w)
            {
                whiteboardHeight = w;
            }

            return whiteboardHeight;
        }

        private void GenerateWhiteBoardPositions(double w, double h, uint columnsCount, uint rowsCount,
            uint columnsToMerge, int totalParticipants, PositionReceiver receiver)
        {
            double distance = 5;
            // The 5-unit gap is dropped for a zero-size area.
            if (w == 0 || h == 0)
            {
                distance = 0;
            }
            var columns = new List<uint>();
            for (var i = 0; i < columnsCount; ++i)
            {
                var count = rowsCount - (uint)(i < columnsToMerge ? 1 : 0);
                columns.Add(count);
            }

            double tileSize = GetWhiteboardHeightTile(w, h, totalParticipants);
            double contactsW = (w - tileSize) / 2;
            // The stack of tiles is centred vertically. For example, h=800 with 2 tiles of 200
            // gives 200.
            double contactsH = (h - (tileSize * totalParticipants)) / 2;

            var col = 0;
            foreach (var i in columns)
            {
                for (uint j = 0; j < i; ++j)
                {
                    // Each tile shrinks by the gap, which leaves spacing between neighbours
                    // without moving their origins.
                    receiver(j * tileSize + contactsW, col * tileSize + contactsH, tileSize - distance, tileSize - distance);
                }

               ++col;
            }
        }
        
        /// <summary>
        /// Reorder items on loudest participant changed.
        /// </summary>
        /// <param name="assignments">The assignments.</param>
        /// <param name="loudestParticipant">The loudest participant.</param>
        public bool ReorderItemsOnLoudestParticipantChanged(IReadOnlyList<IAssignment> assignments,
            string loudestParticipant)
        {
            return IsRemoteParticipantVisible(loudestParticipant, assignments);
        }
        
        /// <summary>
        /// Gets the max tiles per page.
        /// </summary>
        /// <returns>An uint.</returns>
        public uint MaxTilesPerPage()
        {
            return _maxTilesPerPage;
        }

        /// <summary>
        /// Sets the max tiles per page.
        /// </summary>
        /// <param name="maxTilesPerPage">The max tiles per page.</param>
        public void SetMaxTilesPerPage(uint maxTilesPerPage)
        {
            _maxTilesPerPage = maxTilesPerPage;
        }

        /// <summary>
        /// Navigations the button rotation.
        /// </summary>
        /// <param name="button">The button.</param>
        public void NavigationButtonRotation(Button button)
        {
            button.RenderTransform = _context?.IsWhiteBoardViewVisible() == false ? new RotateTransform(270) : new RotateTransform(0);
        }

        /// <summary>
        /// Max Participants list view
        /// </summary>
        /// <returns></returns>
        public int MaxParticipantsList()
        {
            return (int)_maxTilesPerPage;
        }

        /// <summary>
        /// The layout calculator.
        /// </summary>
        internal class LayoutCalculator : IAssignmentVisitor
        {
            /// <summary>
            /// The max remote views.
            /// </summary>
            internal readonly uint _maxRemoteViews;

            /// <summary>
            /// The participants to display.
            /// </summary>
            internal uint _participantsToDisplay = 0;

            /// <summary>
            /// The local.
            /// </summary>
            internal IAssignment _local = null;

            /// <summary>
            /// The local camera exists.
            /// </summary>
            internal bool _localCameraExists = false;

            /// <summary>
            /// The participants.
            /// </summary>
            internal readonly List<IAssignment> _participants = new List<IAssignment>();

            /// <summary>
            /// Initializes a new instance of the <see cref="LayoutCalculator"/> class.
            /// </summary>
            /// <param name="maxRemoteViews">The max remote views.</param>
            internal LayoutCalculator(uint maxRemoteViews)
            {
                _maxRemoteViews = maxRemoteViews;
            }

            /// <summary>
            /// Completeds the.
            /// </summary>
            /// <param name="_localCameraExists">The local camera exists.</param>
            /// <returns>A bool.</returns>
            internal bool Completed(bool _localCameraExists)
            {
                if (_localCameraExists)
                {
                    // When a local camera exists, one slot is kept for the self view. For example,
                    // a cap of 8 completes at 7 remotes.
                    return _participants.Count == _maxRemoteViews - 1;
                }
                else
                {
                    return _maxRemoteViews == _participants.Count;
                }
            }

            /// <summary>
            /// Visits the local camera.
            /// </summary>
            /// <param name="localCameraAssignment">The local camera assignment.</param>
            public void VisitLocalCamera(LocalCameraAssignment localCameraAssignment)
            {
                _local = localCameraAssignment;
                // A local assignment without a camera still counts as displayed, but it does not
                // reserve a grid cell.
                _localCameraExists = localCameraAssignment._localCamera != null;
                ++_participantsToDisplay;
            }

            /// <summary>
            /// Adds the remote.
            /// </summary>
            /// <param name="remote">The remote.</param>
            private void AddRemote(IAssignment remote)
            {
                // Duplicates raise the display count but are kept only once in _participants.
                ++_participantsToDisplay;
                if (_participants.Contains(remote))
                {
                    return;
                }

                _participants.Add(remote);
            }

            /// <summary>
            /// Visits the remote camera with assigned participant ID.
            /// </summary>
            /// <param name="remoteCameraAssignment">The remote camera assignment.</param>
            public void VisitRemoteCamera(RemoteCameraAssignment remoteCameraAssignment) => AddRemote(remoteCameraAssignment);

            /// <summary>
            /// Visits the remote window share.
            /// </summary>
            /// <param name="windowShareAssignment">The window share assignment.</param>
            public void VisitRemoteWindowShare(WindowShareAssignment windowShareAssignment) => AddRemote(windowShareAssignment);
        }

        public class SquareLayoutParam
        {
            public uint Width { get; set; }

            public uint Height { get; set; }

            public LayoutCalculator LayoutData { get; set; }

            public SquareTileSpeakerLayout.SpeakerCalculator SpeakerData { get; set; }

            public AssignmentConsumer AssignmentConsumer { get; set; }

            public PositionConsumer PositionConsumer { get; set; }

            public double ContactsW { get; set; }

            public double ContactH { get; set; }

            public int ContactsInList { get; set; }
        }

        /// <summary>
        /// The position receiver.
        /// </summary>
        /// <param name="x">The </param>
        /// <param name="y">The </param>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        private delegate void PositionReceiver(double x, double y, double w, double h);

        /// <summary>
        /// The rect.
        /// </summary>
        private struct Rect
        {
            /// <summary>
            /// The x.
            /// </summary>
            internal double _x;

            /// <summary>
            /// The y.
            /// </summary>
            internal double _y;

            /// <summary>
            /// The w.
            /// </summary>
            internal double _w;

            /// <summary>
            /// The h.
            /// </summary>
            internal double _h;
        }
    }
}
