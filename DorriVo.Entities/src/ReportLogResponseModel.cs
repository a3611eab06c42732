/*
 * Holds an id string and a success flag, with no logic.
 */
namespace DorriVo.Entities
{
    public class ReportLogResponseModel
    {
        public string id { get; set; }
        public bool success { get; set; }
    }
}
