/*
 * Holds a toast's text and settings: title, message, host name, two action labels paired with two
 * ToastAction values, and auto-close and option-reverse flags.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui.Conference
{
    public class CameraToastModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string HostName { get; set; }
        public string ActionText1 { get; set; }
        public string ActionText2 { get; set; }

        public bool AutoClose { get; set; }
        public bool OptionsReverseRequired { get; set; }
        public ToastAction ToastAction1 { get; set; }
        public ToastAction ToastAction2 { get; set; }
    }
}
