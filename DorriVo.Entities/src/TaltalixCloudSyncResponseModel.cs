/*
 * Describes one stored object's metadata: timestamps, storage and parent keys, object and MIME
 * types, size, flags, dimensions, URLs, duration and hash.
 */
using System;

namespace DorriVo.Entities
{
    public class TaltalixCloudSyncResponseModel
    {
        /// <summary>
        /// These two are DateTime, while lastModifiedDate, lastAccessedDate and fileCreatedDate
        /// below are plain strings that are not parsed.
        /// </summary>
        public DateTime createdDate { get; set; }
        public DateTime lastUpdatedDate { get; set; }
        public string status { get; set; }
        public string storageId { get; set; }
        public string parentObjectKey { get; set; }
        public string parentObjectType { get; set; }
        public string objectKey { get; set; }
        public string objectType { get; set; }
        public string objectName { get; set; }
        public string mimeType { get; set; }
        public string mimeSubType { get; set; }
        /// <summary>
        /// A long, so sizes above int's limit of 2,147,483,647 bytes still fit.
        /// </summary>
        public long sizeInBytes { get; set; }
        /// <summary>
        /// isHidden, isLocked, isReadonly, isFavorite, isBoardFile and isPanoramic are strings, not
        /// bool, so callers must compare text rather than test a boolean.
        /// </summary>
        public string isHidden { get; set; }
        public string isLocked { get; set; }
        public string isReadonly { get; set; }
        /// <summary>
        /// version and sourceId are short, so they hold only values from -32,768 to 32,767.
        /// </summary>
        public short version { get; set; }
        public string isFavorite { get; set; }
        public short sourceId { get; set; }
        public string sourceName { get; set; }
        public string height { get; set; }
        public string width { get; set; }
        public string lastModifiedDate { get; set; }
        public string lastAccessedDate { get; set; }
        public string fileCreatedDate { get; set; }
        public string url { get; set; }
        public string imageTranscodeUrl { get; set; }
        public string playbackUrl { get; set; }
        public string isBoardFile { get; set; }
        public string isPanoramic { get; set; }
        public string displayName { get; set; }
        public string duration { get; set; }
        public string hash { get; set; }
    }
}
