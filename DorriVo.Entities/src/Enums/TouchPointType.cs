/*
 * Whether a touch point lies outside (0) or inside (1) a rectangle.
 */
namespace DorriVo.Entities.Enums
{
    public enum TouchPointType
    {
        OutsideRectangle,
        InsideRectangle
    }
}
