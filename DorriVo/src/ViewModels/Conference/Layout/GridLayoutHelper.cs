/*
 * Grows a columns-by-rows grid for a fixed pixel area, starting at 1×1. GridLayout calls
 * IncreaseSize until MaxItems reaches the tile count, then reads Columns and Rows; each step adds
 * a column when the current cell is wider than the target ratio and a row otherwise, keeping cells
 * near that aspect.
 */
using System;



namespace NORVITRO.ViewModels.Conference.Layout

{

    internal class GridLayoutHelper

    {

        private readonly uint _w;

        private readonly uint _h;

        private uint _columns = 1;

        private uint _rows = 1;



        internal GridLayoutHelper(uint w, uint h)

        {

            _w = w;

            _h = h;

        }



        internal void IncreaseSize(double ratio, int totalParticipants, bool whiteBoardVisible)

        {

            // A perfect square such as 9 jumps straight to 3×3 when the whiteboard is hidden; 8,
            // or any count with the whiteboard visible, takes the ratio step.
            bool square = Math.Sqrt(totalParticipants) % 1 == 0;

            if (square && !whiteBoardVisible)

            {

                _columns = (uint)Math.Sqrt(totalParticipants);

                _rows = (uint)Math.Sqrt(totalParticipants);

            }

            else

            {

                var virtualTileRatio = (double)_w / (double)_columns / ((double)_h / (double)_rows);



                if (virtualTileRatio > ratio)

                {

                    _columns++;

                }

                else

                {

                    _rows++;

                }

            }

        }



        internal uint MaxItems()

        {

            return _columns * _rows;

        }



        internal double TileWidth()

        {

            return (double)_w / (double)_columns;

        }



        internal double TileHeight()

        {

            return (double)_h / (double)_rows;

        }



        internal uint Columns()

        {

            return _columns;

        }



        internal uint Rows()

        {

            return _rows;

        }

    }

}
