/*
 * Value type bundling a dialog's button labels, message, header, image and behaviour flags;
 * assignment copies it, so changing a copy leaves the original settings untouched.
 */
namespace DorriVo.Entities.Structs
{
    public struct ShowDailogRelatedDetails
    {
        public string Button1Text { get; set; }
        public string Button2Text { get; set; }
        public string Message { get; set; }
        public bool AutoClose { get; set; }
        public bool IsSuccessImgVisible { get; set; }
        public bool NoClose { get; set; }
        public string HeaderMessage { get; set; }
        public bool ShowExclamation { get; set; }
        public string Image { get; set; }
        public bool OptionsReverseRequired { get; set; }
    }
}
