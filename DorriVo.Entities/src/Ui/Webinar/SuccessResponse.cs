/*
 * Holds a lowercase success flag and a type string.
 */
namespace DorriVo.Entities.Ui.Webinar
{
    public class SuccessResponse
    {
        public bool success { get; set; }

        public string type { get; set; }
    }
}
