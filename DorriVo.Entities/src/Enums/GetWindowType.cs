/*
 * Window relation codes stored as uint; only GW_HWNDPREV, value 3, is defined.
 */
namespace DorriVo.Entities.Enums
{
    public enum GetWindowType : uint
    {
        GW_HWNDPREV = 3
    }
}
