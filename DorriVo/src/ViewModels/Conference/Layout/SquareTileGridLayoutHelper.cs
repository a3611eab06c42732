using System;

namespace NORVITRO.ViewModels.Conference.Layout
{
    /// <summary>
    /// The square tile grid layout helper.
    /// </summary>
    internal class SquareTileGridLayoutHelper
    {
        /// <summary>
        /// The w.
        /// </summary>
        private readonly uint _w;

        /// <summary>
        /// The h.
        /// </summary>
        private readonly uint _h;

        /// <summary>
        /// The max columns in row.
        /// </summary>
        private int _maxColumnsInRow;

        /// <summary>
        /// The columns.
        /// </summary>
        private uint _columns = 1;

        /// <summary>
        /// The rows.
        /// </summary>
        private uint _rows = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SquareTileGridLayoutHelper"/> class.
        /// </summary>
        /// <param name="w">The </param>
        /// <param name="h">The </param>
        internal SquareTileGridLayoutHelper(uint w, uint h)
        {
            _w = w;
            _h = h;
        }

        /// <summary>
        /// Increases the size.
        /// </summary>
        /// <param name="totalParticipants">The total participants.</param>
        /// <param name="whiteBoardVisible">The white board visible.</param>
        /// <param name="isParticipantPanelOpen">The is participant panel open.</param>
        internal void IncreaseSize(int totalParticipants, bool whiteBoardVisible, bool isParticipantPanelOpen)
        {
            if (whiteBoardVisible)
            {
                // Whiteboard mode uses one column per participant and keeps a single row.
                _columns = (uint)totalParticipants;
                return;
            }

            // With the panel open, exactly 4 tiles give a fixed 2x2 grid to keep room beside the
            // panel.
            var isPerfectSquare = (Math.Sqrt(totalParticipants) % 1 == 0);

            if (isPerfectSquare && totalParticipants == 4 && isParticipantPanelOpen) //To handle spacing between grid and pane
            {
                _columns = (uint)Math.Sqrt(totalParticipants);
                _rows = (uint)Math.Sqrt(totalParticipants);
            }
            else
            {
                _columns = (uint) GetMaxColumnsInRow(totalParticipants, isParticipantPanelOpen);
                // Rows are rounded up. For example, 7 tiles in 4 columns need 2 rows.
                _rows = (uint) decimal.Ceiling(decimal.Divide(totalParticipants, _columns));
            }
        }

        /// <summary>
        /// Gets the max columns in row.
        /// </summary>
        /// <param name="participants">The participants.</param>
        /// <param name="isParticipantPanelOpen">The is participant panel open.</param>
        /// <returns>An int.</returns>
        private int GetMaxColumnsInRow(int participants, bool isParticipantPanelOpen)
        {
            // Initialize the maximum columns in the row
            _maxColumnsInRow = participants;
            
            // If there are more than 4 participants, calculate the max columns in row
            if (participants > 4)
                _maxColumnsInRow = 3;
            // The thresholds apply in order, so the last one passed wins. For example, 9 tiles
            // give 5 columns.
            if (participants > 6)
                _maxColumnsInRow = 4;
            if (participants > 8)
                _maxColumnsInRow = 5;
            if (participants > 10)
                _maxColumnsInRow = 6;
            // Counts above 12 are overridden here, with up to 8 columns beyond 21.
            GetColumnsInRowGreater(participants);
            if (isParticipantPanelOpen)
            {
                // With the panel open, some counts get narrower or specific grids. For example, 9
                // gives 3x3 and 11 gives 4x3.
                GetMaxColumns(participants);
            }
            return _maxColumnsInRow;
        }

        /// <summary>
        /// Gets the max columns in row greater.
        /// </summary>
        /// <param name="participants">The participants.</param>
        private void GetColumnsInRowGreater(int participants)
        {
            if (participants > 12)
                _maxColumnsInRow = 5;
            if (participants > 15)
                _maxColumnsInRow = 6; 
            if (participants > 18)
                _maxColumnsInRow = 7;
            if (participants > 21)
                _maxColumnsInRow = 8;
        }
        
        /// <summary>
        /// Gets the max columns in row.
        /// </summary>
        /// <param name="participants">The participants.</param>
        private void GetMaxColumns(int participants)
        {
            if (participants == 9)
                _maxColumnsInRow = 3;
            if (participants == 10)
                _maxColumnsInRow = 5;
            if (participants == 11 || participants == 12)
                _maxColumnsInRow = 4;
            if (participants > 21)
                _maxColumnsInRow = 6;
        }

        /// <summary>
        /// Maxes the items.
        /// </summary>
        /// <returns>An uint.</returns>
        internal uint MaxItems()
        {
            // Capacity can exceed the tile count. The surplus is what GetRowsAndColumns uses to
            // shorten columns.
            return _columns * _rows;
        }

        /// <summary>
        /// Columns this instance.
        /// </summary>
        /// <returns>An uint.</returns>
        internal uint Columns()
        {
            return _columns;
        }

        /// <summary>
        /// Rows this instance.
        /// </summary>
        /// <returns>An uint.</returns>
        internal uint Rows()
        {
            return _rows;
        }
    }
}
