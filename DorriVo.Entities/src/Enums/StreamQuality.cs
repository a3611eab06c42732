/*
 * Stream quality levels: High is 0, the default, and Low is 1.
 */
namespace DorriVo.Entities.Enums
{
    public enum StreamQuality
    {
        High,
        Low
    }
}
