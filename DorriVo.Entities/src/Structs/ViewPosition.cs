/*
 * Value type holding a view's integer X and Y coordinates.
 */
namespace DorriVo.Entities.Structs
{
    public struct ViewPosition
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
