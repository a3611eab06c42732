/*
 * Defines two serializable records: CallUser, which holds contact, tenant and room details and
 * builds a display name, and CallVc, which pairs a room ID with a name.
 */
using System;
using DorriVo.Entities.ResponseModels;

namespace DorriVo.Entities
{
    [Serializable]
    public class CallUser
    {
        public string name { get; set; }
        public string email { get; set; }
        public string phoneNo { get; set; }
        public string userId { get; set; }
        public ImageMeta imageMeta { get; set; }
        public string tenantId { get; set; }
        public string type { get; set; }
        public string vcId { get; set; }
        public string ipaddress { get; set; }
        public bool? keep { get; set; }
        /// <summary>
        /// Explicitly defaults to false, so a new CallUser starts without host rights.
        /// </summary>
        public bool isHostRight { get; set; } = false;
        public string FullName
        {
            get
            {
                // Appends lname only when it is non-empty and not already inside name. For
                // example, name "Ana Ruiz" with lname "Ruiz" returns "Ana Ruiz", not "Ana Ruiz
                // Ruiz". The check is case-sensitive, and name must be non-null whenever lname is
                // non-empty, because Contains is called on it.
                if(!string.IsNullOrEmpty(lname) && !name.Contains(lname))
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
        public string profilePicture { get; set; }
    }

    [Serializable]
    public class CallVc
    {
        public string vcId { get; set; }
        public string name { get; set; }
    }
}
