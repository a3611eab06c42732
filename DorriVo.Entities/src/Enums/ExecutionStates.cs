/*
 * Bit flags combined with OR; the uint base is needed because ES_CONTINUOUS, 0x80000000, exceeds
 * int.
 */
using System;

namespace DorriVo.Entities.Enums
{
    [Flags]
    public enum ExecutionStates : uint
    {
        ES_AWAYMODE_REQUIRED = 0x00000040,
        ES_CONTINUOUS = 0x80000000,
        ES_DISPLAY_REQUIRED = 0x00000002,
        ES_SYSTEM_REQUIRED = 0x00000001
    }
}
