/*
 * Starts a voice or video call from the selected recent-call entry. After the connectivity and
 * meeting-in-progress checks, it fills the global selected-user list from the entry's members. It
 * then starts a group call when the group id contains "g-", and otherwise a conference named after
 * the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Contacts;
using NORVITRO.Core;
using NORVITRO.Services;

namespace NORVITRO.ViewModels.Contacts
{
    public partial class ContactsTabViewModel : BaseListingViewModel
    {
        private async Task CallFromRecents(bool isVideo = false)
        {
            if (SelectedRecentCallHistory == null)
            {
                return;
            }

            if (!IsConnectedToInternet(true))
            {
                return;
            }

            if (IsMeetingInProgress())
            {
                return;
            }

            // The selection is rebuilt on every call. The current user and ids containing "gu-"
            // are left out. If CallMembers is null, nobody is added.
            GlobalInstance.UserNodeListSelected = new List<UserNodeDto>();
            foreach (var item in SelectedRecentCallHistory.CallMembers?.Where(x => x.userId != GlobalInstance.UserProfile?._id && !x.userId.Contains("gu-")).ToList() ?? new List<CallMembers>())
            {
                // First and last name are joined with a space, so a null last name leaves a
                // trailing space.
                GlobalInstance.UserNodeListSelected.Add(new UserNodeDto
                {
                    Id = item.userId,
                    Name = item.name + " " + item.lname,
                    ProfilePicture = ServiceUtility.GetProfilePictureFromImageMeta(item.imageMeta)
                });

            }

            if (SelectedRecentCallHistory?.GroupID?.Contains("g-") == true)
            {
                // The group lookup gives null when the group list is null or no id matches, and
                // that null is still passed to InitiateGroupCallAsync.
                var groupData = GlobalInstance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == SelectedRecentCallHistory.GroupID);
                await _directCallingModel.InitiateGroupCallAsync(DialogService, groupData, !isVideo, "Recents");
                return;
            }
            await _directCallingModel.StartConferenceMethod(DialogService, !isVideo, "Recents", SelectedRecentCallHistory.Name);
        }
    }
}
