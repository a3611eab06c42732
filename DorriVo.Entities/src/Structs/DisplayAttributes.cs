/*
 * Value type holding two display flags: cropping and zoom permission.
 */
namespace DorriVo.Entities.Structs
{
    public struct DisplayAttributes
    {
        public bool DisplayCropped { get; set; }

        public bool AllowZoom { get; set; }
    }
}
