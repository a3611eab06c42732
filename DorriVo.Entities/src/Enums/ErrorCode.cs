/*
 * Result codes with HTTP-like numbers, marked serializable; declaration order differs from numeric
 * order.
 */
using System;

namespace DorriVo.Entities.Enums
{
    [Serializable]
    public enum ErrorCode
    {
        OK = 200,
        No_Results_Found = 404,
        Multiple_Results_Found = 300,
        Connection_Lost = 400,
        Genral_Error = 204
    }
}
