/*
 * Four arrow directions, Up at 0 through Right at 3.
 */
namespace DorriVo.Entities.Enums
{
    public enum PlacementOfArrowDirections
    {
        Up,
        Down,
        Left,
        Right
    }
}
