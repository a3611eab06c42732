/*
 * ShareSuccess holds a screen-share flag and a numeric user id; the other four classes have no
 * members.
 */
namespace DorriVo.Entities.Messages
{
    public class ShareSuccess
    {
        public bool IsScreenShare { get; set; }
        public int ShareUserId { get; set; }
    }

    public class ShareRejoin
    {

    }
    public class ShareStopped
    {

    }
    public class ShareReStarted { }

    public class StopShare { }
}
