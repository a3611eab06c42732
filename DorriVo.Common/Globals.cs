/*
 * Product and publisher name constants; as const values they are compiled into each caller.
 */
namespace DorriVo.Common
{
    public static class Globals
    {
        public const string ProductName = "DorriVo";
        public const string PublisherName = "DorriVo";
    }
}
