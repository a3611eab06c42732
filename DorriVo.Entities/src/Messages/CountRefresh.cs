/*
 * Holds a single type string supplied through the constructor.
 */
namespace DorriVo.Entities.Messages
{
    public class CountRefresh
    {
        public string Type { get; set; }

        public CountRefresh(string type)
        {
            Type = type;
        }
    }
}
