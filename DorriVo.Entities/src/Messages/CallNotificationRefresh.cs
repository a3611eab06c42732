/*
 * Wraps a single Windows Forms timer reference, null until a caller assigns one.
 */
namespace DorriVo.Entities.Messages
{
    public class CallNotificationRefresh
    {
        public System.Windows.Forms.Timer Timer { get; set; }
    }
}
