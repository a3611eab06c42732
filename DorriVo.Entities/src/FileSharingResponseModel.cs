/*
 * Result of a file-sharing call: meeting URLs for the file and its image, playback and document
 * views, an error flag and message, and the downloaded bytes.
 */
namespace DorriVo.Entities
{
    public class FileSharingResponseModel
    {
        public string meetingFileUrl { get; set; }
        public string meetingImageTranscodeUrl { get; set; }
        public string meetingPlaybackUrl { get; set; }
        public string meetingDocumentUrl { get; set; }
        public bool HasError { get; set; }
        public string Message { get; set; }
        public byte[] downloadedFile { get; set; }
    }
}
