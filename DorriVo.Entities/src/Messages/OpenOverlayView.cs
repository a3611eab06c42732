/*
 * Defines requests to open or close overlays. The open variants take the view as an object and
 * default transparency allowance to true. The close variants carry clear-all flags, and
 * OpenOverlayDialog holds message, header and auto-close values.
 */
namespace DorriVo.Entities.Messages
{
    public class OpenOverlayView
    {
        public bool IsAllowsTransparency { get; set; } = true;
        public object View { get; set; }
        public OpenOverlayView(object view)
        {
            View = view;
        }
    }

    public class CloseOverlayView
    {
        public bool IsClearAll { get; set; }
        public bool IsBringAppToForeGround { get; set; }
    }

    public class OpenMeetingOverlayView
    {
        public bool IsAllowsTransparency { get; set; } = true;
        public object View { get; set; }
        /// <summary>
        /// Separate from IsAllowsTransparency; this one defaults to false.
        /// </summary>
        public bool IsTransparent { get; set; }
        public OpenMeetingOverlayView(object view)
        {
            View = view;
        }
    }

    public class CloseMeetingOverlayView
    {
        public bool IsClearAll { get; set; }
    }

    public class OpenOverlayDialog
    {
        public string Message { get; set; }
        public string Header { get; set; }
        public bool AutoClose { get; set; }
        /// <summary>
        /// All three arguments are required; none has a default.
        /// </summary>
        public OpenOverlayDialog(string message,string header,bool autoClose)
        {
            Message = message;
            Header = header;
            AutoClose = autoClose;
        }
    }
}
