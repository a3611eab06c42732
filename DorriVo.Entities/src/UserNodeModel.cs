/*
 * Describes a serializable user entry with identity, tenant, role, online and activation state,
 * and builds a display name from the first and last name fields.
 */
using System;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities
{
    [Serializable]
    public class UserNodeModel
    {
        /// <summary>
        /// Leaves strings null, flags false and cOn at DateTime.MinValue.
        /// </summary>
        public UserNodeModel () { }
        public bool accountVerificationStatus { get; set; }
        public bool subscription_status { get; set; }
        public string _id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }
        public string userId { get; set; }
        public string tenantId { get; set; }
        public bool isSelected { get; set; }
        public bool isAdmin { get; set; }
        public bool isOnline { get; set; }
        public string status { get; set; }
        public string userRole { get; set; }
        public string fabId { get; set; }
        public string profilePic { get; set; }

        public string FullName
        {
            get
            {
                // Appends lname whenever it is non-empty, with no duplicate check, unlike
                // CallUser.FullName. For example, name "Ana" and lname "Ruiz" give "Ana Ruiz". A
                // null or empty lname returns name unchanged, which may itself be null.
                if (!string.IsNullOrEmpty(this.lname))
                {
                    return this.name + " " + this.lname;
                }
                else
                {
                    return this.name;
                }
            }
        }

        public string lname { get; set; }
        public DateTime cOn { get; set; }
        public bool isActivated { get; set; }
        public bool acceptedBySelf { get; set; }
        public ImageMeta imageMeta { get; set; }
    }
}
