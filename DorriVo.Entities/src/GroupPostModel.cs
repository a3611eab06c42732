/*
 * Group payload: its id, avatar, title and member ids as strings.
 */
using System.Collections.Generic;

namespace DorriVo.Entities
{
    public class GroupPostModel
    {
        public string group_id { get; set; }
        public string avatar { get; set; }
        public List<string> members { get; set; }
        public string title { get; set; }
    }
}
