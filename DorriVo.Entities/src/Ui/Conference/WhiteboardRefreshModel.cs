/*
 * Carries two flags, caller and reconnecting, both false on a new instance.
 */
namespace DorriVo.Entities.Ui.Conference
{
    public class WhiteboardRefreshModel
    {
        public bool IsCaller { get; set; }
        public bool IsReconneting { get; set; }
    }
}
