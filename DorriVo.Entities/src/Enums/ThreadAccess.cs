/*
 * Thread access-right bits, each a distinct power of two, so rights combine with bitwise OR, e.g.
 * TERMINATE | SUSPEND_RESUME gives 0x0003.
 */
namespace DorriVo.Entities.Enums
{
    public enum ThreadAccess
    {
        TERMINATE = 0x0001,
        SUSPEND_RESUME = 0x0002,
        GET_CONTEXT = 0x0008,
        SET_CONTEXT = 0x0010,
        SET_INFORMATION = 0x0020,
        QUERY_INFORMATION = 0x0040,
        SET_THREAD_TOKEN = 0x0080,
        IMPERSONATE = 0x0100,
        DIRECT_IMPERSONATION = 0x0200
    }
}
