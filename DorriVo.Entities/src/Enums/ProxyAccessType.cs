/*
 * WinHTTP proxy access type codes with explicit values 0, 1, 3 and 4.
 */
namespace DorriVo.Entities.Enums
{
    public enum ProxyAccessType
    {
        WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0,
        WINHTTP_ACCESS_TYPE_NO_PROXY = 1,
        WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3,
        WINHTTP_ACCESS_TYPE_AUTOMATIC_PROXY = 4
    }
}
