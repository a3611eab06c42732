/*
 * Groups a set of chat entries under a date label and a DateTime for a bound chat list. Each
 * setter stores its value and raises a change notification. Replacing MessageInDetailList
 * notifies, while adds and removes inside it rely on the collection's own events. Clone is
 * shallow, so a copy shares the same collection with the original.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace DorriVo.Entities.DTOs.Chat
{
    public class ChatMessageDto : ViewModelBase, ICloneable
    {
        private string messageDateString;
        private DateTime messageDateTime;
        private ObservableCollection<ChatDetailsViewModel> messageInDetailList;
        public string MessageDateString
        {
            get => messageDateString;
            set
            {
                messageDateString = value;
                RaisePropertyChanged("MessageDateString");
            }
        }

        /// <summary>
        /// The string and DateTime forms are set separately; neither setter updates the other.
        /// </summary>
        public DateTime MessageDateTime
        {
            get => messageDateTime;
            set
            {
                messageDateTime = value;
                RaisePropertyChanged("MessageDateTime");
            }
        }
        public ObservableCollection<ChatDetailsViewModel> MessageInDetailList
        {
            get => messageInDetailList;
            set
            {
                messageInDetailList = value;
                RaisePropertyChanged("MessageInDetailList");
            }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
