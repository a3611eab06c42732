/*
 * Declares FeedbackNotification, an empty class with no state.
 */
namespace DorriVo.Entities.Ui.Meetings
{
    public class FeedbackNotification
    {
    }
}
