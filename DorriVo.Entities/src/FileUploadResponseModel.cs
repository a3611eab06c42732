/*
 * Server reply to a file upload step, describing the stored object: transaction id, offset and
 * status, its key, type, name, MIME type and size, hidden, locked, read-only and pinned flags,
 * dates as long values, absolute and relative URLs for the file, its transcoded image and its
 * playback, the storage quota, and meeting URLs. The last five properties are in PascalCase and
 * carry the outcome of the call: Message, HasError, ErrorCode, NewRequestHash and NewTime.
 */
namespace DorriVo.Entities
{
    public class FileUploadResponseModel
    {
        public string transactionId { get; set; }
        public long expiryDate { get; set; }
        /// <summary>
        /// offset is an int while sizeInBytes is a long, the same split as offSet and size in
        /// ChunkedFileRequestModel.
        /// </summary>
        public int offset { get; set; }
        public long createdDate { get; set; }
        public long fileCreatedDate { get; set; }
        public long lastUpdatedDate { get; set; }
        public string status { get; set; }
        public string parentObjectKey { get; set; }
        public string parentObjectType { get; set; }
        public string objectKey { get; set; }
        public string objectType { get; set; }
        public string objectName { get; set; }
        public string mimeType { get; set; }
        public string mimeSubType { get; set; }
        public long sizeInBytes { get; set; }
        public bool isHidden { get; set; }
        public bool isLocked { get; set; }
        public bool isReadonly { get; set; }
        public int version { get; set; }
        public bool isPinned { get; set; }
        public string sourceName { get; set; }
        public bool iLiked { get; set; }
        public long lastModifiedDate { get; set; }
        public long lastAccessedDate { get; set; }
        /// <summary>
        /// Dimensions are strings, not numbers, and heigh is read and written under that exact
        /// name.
        /// </summary>
        public string heigh { get; set; }
        public string width { get; set; }
        public string url { get; set; }
        public string relativeUrl { get; set; }
        public string imageTranscodeUrl { get; set; }
        public string relativeImageTranscodeUrl { get; set; }
        public string playbackUrl { get; set; }
        public string relativePlaybackUrl { get; set; }
        public long allocatedSpace { get; set; }
        public long usedSpace { get; set; }
        public string meetingFileUrl { get; set; }
        public string meetingImageTranscodeUrl { get; set; }
        public string meetingDocumentUrl { get; set; }
        public string meetingPlaybackUrl { get; set; }
        public string Message { get; set; }
        public bool HasError { get; set; }
        public int ErrorCode { get; set; }
        public string NewRequestHash { get; set; }
        public long NewTime { get; set; }
    }
}
