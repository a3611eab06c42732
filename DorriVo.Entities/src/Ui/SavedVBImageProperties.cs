/*
 * Holds a saved image's local file path, its file name and an IsPreview flag.
 */
namespace DorriVo.Entities.Ui
{
    public class SavedVBImageProperties
    {
        public string LocalFilePath { get; set; }
        public string Filename { get; set; }
        public bool IsPreview { get; set; }
    }
}
