/*
 * Dialog answers, with Undefined at 0; JustThis and EntireSeries choose between one item and a
 * whole series.
 */
namespace DorriVo.Entities.Enums
{
    public enum DialogResult
    {
        Undefined,
        Yes,
        No,
        JustThis,
        EntireSeries
    }
}
