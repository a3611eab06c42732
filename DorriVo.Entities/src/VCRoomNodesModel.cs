/*
 * Describes a serializable room node with ID, name, type, IP address, tenant, creation and
 * modification stamps, a selection flag and fabId.
 */
using System;

namespace DorriVo.Entities
{
    [Serializable]
    public class VCRoomNodesModel
    {
        public VCRoomNodesModel () { }
        /// <summary>
        /// Assigns each argument to the property of the same name. fabId is not a parameter and
        /// stays null until set. cOn and mOn are taken as strings, not parsed dates.
        /// </summary>
        public VCRoomNodesModel (string id, string name, string type, string ipaddress, string tenantId, string cOn, string mOn, bool isSelected, int __v)
        {
            this._id = id;
            this.name = name;
            this.type = type;
            this.ipaddress = ipaddress;
            this.tenantId = tenantId;
            this.isSelected = isSelected;
            this.cOn = cOn;
            this.mOn = mOn;
            this.__v = __v;
        }
        public string _id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string ipaddress { get; set; }
        public string tenantId { get; set; }
        public string cOn { get; set; }
        public string mOn { get; set; }
        public int __v { get; set; }
        public bool isSelected { get; set; }
        public string fabId { get; set; }
    }
}
