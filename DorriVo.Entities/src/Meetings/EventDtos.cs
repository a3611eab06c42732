using DorriVo.Constant;
using Newtonsoft.Json;
using DorriVo.Entities.Ui;

namespace DorriVo.Entities.Meetings
{
    /// <summary>
    /// Pip window event data container
    /// </summary>
    public class PipWindowData
    {
        public bool IsReset { get; set; }
    }

    /// <summary>
    /// VM Loudest Data container
    /// </summary>
    public class LoudestData
    {
        public bool IsReset { get; set; }
    }

    /// <summary>
    /// Close notificaton toast event
    /// </summary>
    public class CloseNotificationToast
    {

    }

    /// <summary>
    ///  Hover event data container
    /// </summary>
    public class HoverData
    {
        /// <summary>
        /// Set only by the constructor, so the id a hover event refers to can't change after it is
        /// raised.
        /// </summary>
        public string Id { get; private set; }
        public bool IsHover { get; set; }

        public HoverData(string id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Window moved event notification
    /// </summary>
    public class WindowMoveNotification
    {

    }
}
