/*
 * Live stream destinations, with None last at value 3.
 */
using DorriVo.Constant;

namespace DorriVo.Entities.Enums
{
    public enum LiveStreamOption
    {
        Youtube,
        Facebook,
        Custom,
        None
    }
}
