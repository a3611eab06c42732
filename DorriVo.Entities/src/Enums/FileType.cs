/*
 * Broad file categories: image, document, audio and video.
 */
namespace DorriVo.Entities.Enums
{
    public enum FileType
    {
        Image,
        Document,
        Audio,
        Video
    }
}
