/*
 * Scheme codes with explicit, non-sequential values: FTP 1, HTTP 3, HTTPS 4, SOCKS 8.
 */
namespace DorriVo.Entities.Enums
{
    public enum InternetScheme
    {
        INTERNET_SCHEME_HTTP = 3,
        INTERNET_SCHEME_HTTPS = 4,
        INTERNET_SCHEME_FTP = 1,
        INTERNET_SCHEME_SOCKS = 8
    }
}
