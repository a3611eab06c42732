/*
 * Sort orders: alphabetical either way, or by camera or mic.
 */
namespace DorriVo.Entities.Enums
{
    public enum SortBy
    {
        AToZ,
        ZToA,
        Camera,
        Mic
    }
}
