/*
 * Holds a load flag and an optional type string that defaults to null.
 */
namespace DorriVo.Entities.Messages
{
    public class HistoryRefresh
    {
        public bool Load { get; set; }
        public string Type { get; set; }

        public HistoryRefresh(bool load, string type = null)
        {
            Load = load;
            Type = type;
        }
    }
}
