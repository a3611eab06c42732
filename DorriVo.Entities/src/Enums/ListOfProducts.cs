/*
 * Product groups starting at 1; Webinars follows Others, so its value is 4.
 */
namespace DorriVo.Entities.Enums
{
    public enum ListOfProducts
    {
        Meeting = 1,
        Chat = 2,
        Others = 3,
        Webinars
    }
}
