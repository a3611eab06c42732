/*
 * Holds a refresh type with search and new-group flags that default to false; ID is set only by
 * property assignment. ContactSearchRefesh has no members.
 */
namespace DorriVo.Entities.Messages
{
    public class ContactRefresh
    {
        public string Type { get; set; }
        public bool Search { get; set; }
        public string ID { get; set; }
        public bool IsNewGroup { get; set; }

        public ContactRefresh(string type, bool search = false, bool isNewGroup = false)
        {
            Type = type;
            Search = search;
            IsNewGroup = isNewGroup;
        }
    }

    public class ContactSearchRefesh
    {

    }
}
