/*
 * Command kinds: launch, call, schedule, call initiated and start, numbered from 0.
 */
namespace DorriVo.Entities.Enums
{
    public enum DorriVoCommandType
    {
        Launch,
        Call,
        Schedule,
        CallInitiated,
        Start
    }
}
