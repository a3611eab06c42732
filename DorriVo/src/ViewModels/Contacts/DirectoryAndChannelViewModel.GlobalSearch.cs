/*
 * Routes the picked search result by its kind. Groups and VC rooms are found by id in the loaded
 * lists, and any other result goes to the contact lookup.
 */
using System.Linq;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class DirectoryAndChannelViewModel
    {
        /// <summary>
        /// Shows the item picked in global search: its group, its VC room or its contact.
        /// </summary>
        private void SelectedItemMethod()
        {
            var node = GlobalSearchSelectedNode;
            if (node == null)
            {
                return;
            }

            if (node.IsGroup)
            {
                // A group id that is not in the groups list keeps the group already shown.
                DisplayGroupModel = UserGroupsList?.FirstOrDefault(x => x.Id == node.Id) ?? DisplayGroupModel;
            }
            else if (node.IsVCS)
            {
                // If the room is not in the shown list, it is looked up in all VC rooms. If
                // neither list has it, the selection becomes null.
                SelectedVCRoomNode = VCRoomNodesList?.FirstOrDefault(x => x.Id == node.Id)
                    ?? GlobalInstance.AllVCsList?.FirstOrDefault(x => x.Id == node.Id);
            }
            else
            {
                GlobalSearchSelectedNodeFromContact(node.Id);
            }
        }
    }
}
