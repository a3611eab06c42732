/*
 * Lists the four sides an arrow can be placed on.
 */
namespace DorriVo.Entities.Enums
{
    public enum ArrowPlacement
    {
        Up,
        Down,
        Left,
        Right,
    }
}
