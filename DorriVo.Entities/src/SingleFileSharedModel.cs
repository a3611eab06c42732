/*
 * Describes one file to share: name, local path, size and hash, starting offset, category and
 * description, target folder key and source folder, creation time as a long, keywords and
 * location. It has the same metadata as ChunkedFileRequestModel without the chunk size, chat
 * thread, transaction id and request hash.
 */
using System;

namespace DorriVo.Entities
{
    public class SingleFileSharedModel
    {

        public string name { get; set; }
        public string filePath { get; set; }
        public long size { get; set; }
        public string hash { get; set; }
        public int offSet { get; set; }
        public string fileCategory { get; set; }
        public string description { get; set; }
        public string folderKey { get; set; }
        public string sourceFolder { get; set; }
        public long fileCreatedDate { get; set; }
        public String[] keywords { get; set; }
        public LocationModel location { get; set; }
    }
}
