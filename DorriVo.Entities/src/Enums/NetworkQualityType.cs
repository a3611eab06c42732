/*
 * Network quality grades from Unknown (0) through Excellent (1) to Down (6).
 */
namespace DorriVo.Entities.Enums
{
    public enum NetworkQualityType
    {
        Unknown,
        Excellent,
        Good,
        Poor,
        Bad,
        VeryBad,
        Down
    }
}
