using System.Collections.Generic;

namespace DorriVo.Entities
{
    /// <summary>
    /// User list model
    /// </summary>
    public class UserListModel
    {
        /// <summary>
        /// List of IDs
        /// </summary>
        public List<string> userIds { get; set; }
        /// <summary>
        /// Token
        /// </summary>
        public string token { get; set; }
    }
}
