/*
 * Describes one chunk of a file upload: the file's name, path, total size and hash, this chunk's
 * offset and length, the chat thread, transaction id and request hash sent with it, and catalog
 * metadata such as folder, description, keywords and location.
 */
using System;

namespace DorriVo.Entities
{
    public class ChunkedFileRequestModel
    {      
        public string name { get; set; }
        public string filePath { get; set; }
        public long size { get; set; }
        public string hash { get; set; }
        public string ChatThreadId { get; set; }
        public int offSet { get; set; }
        public int chunkSize { get; set; }
        public string fileCategory { get; set; }
        public string transactionId { get; set; }
        public string requestHash { get; set; }
        public string description { get; set; }
        public string folderKey { get; set; }
        public string sourceFolder { get; set; }
        public long fileCreatedDate { get; set; }
        public String[] keywords { get; set; }
        public LocationModel location { get; set; }
    }
}
