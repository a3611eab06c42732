using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Ui;
using NORVITRO.Utilities;

namespace NORVITRO.ViewModels.Chat
{
    public partial class RecentDetailsViewModel
    {
        /// <summary>
        /// Moves the row highlight from the previously selected thread to the new one.
        /// </summary>
        private void SelectedChatItemMethod()
        {
            if (PreviousSelectedChatThread != null && PreviousSelectedChatThread != SelectedChatThread)
            {
                PreviousSelectedChatThread.IsRowSelected = false;
            }

            SelectedChatThread.IsRowSelected = true;
            PreviousSelectedChatThread = SelectedChatThread;
        }

        /// <summary>
        /// Jump-to search over all chat threads by name; an empty text leaves search mode.
        /// </summary>
        private void SearchInChat()
        {
            IsJumpToSearchGridVisible = !string.IsNullOrWhiteSpace(JumpToSearchText);
            IsLeftPanelVisible = !IsJumpToSearchGridVisible;
            if (!IsJumpToSearchGridVisible)
            {
                SearchThreadCollection = new ObservableCollection<ChatThreadDto>();
                NoSearchResults = false;
                return;
            }

            string text = JumpToSearchText.Trim();
            var found = GlobalInstance.AllChatMessagesModelList?
                .Where(x => x.Name?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList() ?? new List<ChatThreadDto>();
            SearchThreadCollection = new ObservableCollection<ChatThreadDto>(found);
            NoSearchResults = found.Count == 0;
        }

        /// <summary>
        /// Asks in the background for the presence of the other members of one-to-one chats; the
        /// answer comes back as a ResponseUserStatusDetail message.
        /// </summary>
        private void RunBackGroundWork()
        {
            var userIds = ChatThreadCollection?
                .Where(x => x.IsSingleChat && x.Members != null)
                .SelectMany(x => x.Members)
                .Select(x => x.Id)
                .Where(id => id != GlobalInstance.UserProfile?._id)
                .Distinct()
                .ToList();
            if (userIds?.Any() != true)
            {
                return;
            }

            var worker = new BackgroundWorker();
            worker.DoWork += UserOnline_DoWork;
            worker.RunWorkerAsync(userIds);
        }

        /// <summary>
        /// The other member of a one-to-one chat as a profile; its presence is asked for in the
        /// background.
        /// </summary>
        private UserNodeModel BindUserModelFromChatThread(ChatThreadDto chatThread)
        {
            var member = chatThread?.Members?.FirstOrDefault(x => x.Id != GlobalInstance.UserProfile?._id);
            if (member == null)
            {
                return null;
            }

            var worker = new BackgroundWorker();
            worker.DoWork += UserOnline_DoWork;
            worker.RunWorkerAsync(new List<string> { member.Id });
            return new UserNodeModel
            {
                _id = member.Id,
                name = member.Name,
                status = member.Status,
                email = member.Email,
                phoneNo = UiUtility.GetConvertMobileNo(member.PhoneNo),
                profilePic = member.ProfilePicture ?? Constants.NoProfilePic
            };
        }
    }
}
