using System.Collections.Generic;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities
{
    /// <summary>
    /// User group model
    /// </summary>
    public class UserGroupModel
    {
        /// <summary>
        /// User group model
        /// </summary>
        public UserGroupModel () { }

        /// <summary>
        /// User group model
        /// </summary>
        public UserGroupModel (string id, string userId, string title, string avatar, string ownerName, string ownerphoneNo, string ownerEmailId, string ownerTenantId, List<CallUser> members)
        {
            // The owner phone argument is stored in phoneNo, not ownerPhoneNo, and userId is
            // assigned twice.
            this._id = id;
            this.userId = userId;
            this.title = title;
            this.avatar = avatar;
            this.ownerName = ownerName;
            this.userId = userId;
            this.phoneNo = ownerphoneNo;
            this.ownerEmailId = ownerEmailId;
            this.ownerTenantId = ownerTenantId;
            // The list reference is stored as passed.
            this.members = members;
        }
        /// <summary>
        /// ID
        /// </summary>
        public string _id { get; set; }
        /// <summary>
        /// User ID
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// Avatar
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// Owner name
        /// </summary>
        public string ownerName { get; set; }
        /// <summary>
        /// Owner phone 
        /// </summary>
        public string ownerPhoneNo { get; set; }
        /// <summary>
        /// Owner phone 
        /// </summary>
        public string phoneNo { get; set; }
        /// <summary>
        /// Owner email ID
        /// </summary>
        public string ownerEmailId { get; set; }
        /// <summary>
        /// Tenant ID
        /// </summary>
        public string ownerTenantId { get; set; }
        /// <summary>
        /// Group members
        /// </summary>
        public List<CallUser> members { get; set; }
        /// <summary>
        /// fabId, imageMeta and ownerLName are never set by the constructor.
        /// </summary>
        public string fabId { get; set; }
        public ImageMeta imageMeta { get; set; }
        public string ownerLName { get; set; }
        /// <summary>
        /// Owner name followed by last name when one exists, e.g. "Ana" and "Ruiz" give "Ana Ruiz".
        /// </summary>
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ownerLName))
                {
                    return this.ownerName + " " + this.ownerLName;
                }
                else
                {
                    return this.ownerName;
                }
            }
        }
    }
}
