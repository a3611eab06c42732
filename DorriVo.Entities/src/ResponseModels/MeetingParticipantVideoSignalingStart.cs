/*
 * Models a meeting media summary: Root holds a count, the recording state, overall audio and video
 * flags, and a list of Detail entries, each with a name, entity type, id and media flags.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class Detail
    {
        public string displayName { get; set; }
        public string EntityType { get; set; }
        public string participantID { get; set; }
        public bool audio { get; set; }
        public bool video { get; set; }
    }

    public class Root
    {
        public int count { get; set; }
        public bool currentlyRecording { get; set; }
        public bool audio { get; set; }
        public bool video { get; set; }
        public List<Detail> details { get; set; }
    }
}
