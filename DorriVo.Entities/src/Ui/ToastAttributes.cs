/*
 * Holds a toast's title, description and ToastType, without change notification.
 */
using DorriVo.Entities.Enums;

namespace DorriVo.Entities.Ui
{
    public class ToastAttributes
    {
        public string ToastTitle { get; set; }
        public string ToastDescription { get; set; }
        public ToastType ToastType { get; set; }
    }
}
