/*
 * Bulk presence event: an event name with a list of per-user entries, each an id, online flag and
 * status; @event escapes the keyword.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class ResponseUserStatusDetail
    {
        public string @event { get; set; }

        public List<ResponseUserStatus> data { get; set; }
    }

    public class ResponseUserStatus
    {
        public string userId { get; set; }
        public bool isonline { get; set; }
        public string status { get; set; }
    }
}
