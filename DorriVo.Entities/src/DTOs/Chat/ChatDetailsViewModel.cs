/*
 * Holds one chat entry's display state for data binding: text, sender, time, read and sent
 * markers, attached image, file, video and recording details, and access flags. Each setter stores
 * its value and then raises a change notification under the property's own name through the
 * inherited RaisePropertyChanged. Setting ChatMessage also recalculates ChatMessageWidth from the
 * message length, so the width follows the text without the caller setting it. Clone returns a
 * shallow copy, so reference members stay shared between copies.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.ResponseModels;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities.DTOs.Chat
{
    /// <summary>
    /// Derives from Ui.ProfilePicInfo, which supplies RaisePropertyChanged, and meets ICloneable
    /// through the shallow Clone near the end.
    /// </summary>
    public class ChatDetailsViewModel : Ui.ProfilePicInfo, ICloneable
    {
        private bool canDelete;
        /// <summary>
        /// The list is held by reference; neither the setter nor Clone copies it, so every holder
        /// of the same list sees the same recipients.
        /// </summary>
        private List<Recipient> recipients;
        private string chatMessage;
        private string participantJoinMessage;
        private bool isNewParticipantJoined;
        private int chatmessageFormatType;
        /// <summary>
        /// Starts at the same 80 that GetChaFormatType uses as its floor, so an entry whose
        /// ChatMessage is never set, or is set to empty, keeps this width.
        /// </summary>
        private string chatmessageWidth = "80";
        /// <summary>
        /// Stored apart from ChatMessageWidth; GetChaFormatType never writes it, though it uses the
        /// same '70*' text for long messages.
        /// </summary>
        private string chatmessageMaxWidth = "70*";
        private string link;
        private string senderName;
        private bool isSender;
        /// <summary>
        /// Cards start visible and entries start unread (below), so a new entry shows as an unread
        /// card until a caller changes these flags.
        /// </summary>
        private bool isChatCardVisible = true;
        private string time;
        private bool isOrigin;
        private bool isChatMemberIconVisible;
        private bool unRead = true;
        private string textColor;
        private bool isMessageSentVisible;
        private bool isMessageReadVisible;
        private bool isThumbImageVisible;
        private bool isDownloading;
        private bool isAnyMedia;
        private bool isOnlyMedia;
        private bool isRecordingDetail;
        private string recordingTitle;
        private string recordingFileSize;
        private string recordingdownloadURL;
        private string recordingStreamingURL;
        private string recordingDuration;
        private bool isChatIncludeText;
        private bool isDownloadDisable;
        /// <summary>
        /// Thumbnail bytes are kept by reference; the setter and Clone keep the same array rather
        /// than copying it.
        /// </summary>
        private byte[] imagethumb;
        private string imagePath;
        private string imagePreviewLink;
        private string imageDownloadLink;
        private string fileSize;
        private string date;
        private string fileName;
        private string videoUrl;
        private bool isVideoVisible;
        private string objectKey;
        private string messageId;
        private string stringDate;
        /// <summary>
        /// SingleCall and IsPreviewAndDownloadAccess both start true and change only through their
        /// setters.
        /// </summary>
        private bool singleCall = true;
        private bool isPreviewAndDownloadAccess = true;

        public bool CanDelete
        {
            get { return canDelete; }
            set { canDelete = value; RaisePropertyChanged("CanDelete"); }
        }
        public List<Recipient> Recipients
        {
            get { return recipients; }
            set { recipients = value; RaisePropertyChanged("Recipients"); }
        }
        public string ChatMessage
        {
            get { return chatMessage; }
            // The ChatMessage notification goes out before the width is recomputed, so a handler
            // reacting to ChatMessage still reads the old ChatMessageWidth; a separate
            // ChatMessageWidth notification follows only when the new text is non-empty.
            set { chatMessage = value; RaisePropertyChanged("ChatMessage"); GetChaFormatType(); }
        }

        public string ParticipantJoinMessage
        {
            get { return participantJoinMessage; }
            set { participantJoinMessage = value; RaisePropertyChanged("ParticipantJoinMessage"); }
        }

        public bool IsNewParticipantJoined
        {
            get { return isNewParticipantJoined; }
            set { isNewParticipantJoined = value; RaisePropertyChanged("IsNewParticipantJoined"); }
        }

        /// <summary>
        /// Nothing in this class derives this value; the width calculation below writes only
        /// ChatMessageWidth.
        /// </summary>
        public int ChatmessageFormatType
        {
            get { return chatmessageFormatType; }
            set { chatmessageFormatType = value; RaisePropertyChanged("ChatmessageFormatType"); }
        }
        public string ChatMessageWidth
        {
            get { return chatmessageWidth; }
            set { chatmessageWidth = value; RaisePropertyChanged("ChatMessageWidth"); }
        }
        public string ChatMessageMaxWidth
        {
            get { return chatmessageMaxWidth; }
            set { chatmessageMaxWidth = value; RaisePropertyChanged("ChatMessageMaxWidth"); }
        }
        public string Link
        {
            get { return link; }
            set { link = value; RaisePropertyChanged("Link"); }
        }
        public string SenderName
        {
            get { return senderName; }
            set { senderName = value; RaisePropertyChanged("SenderName"); }
        }

        public bool IsSender
        {
            get { return isSender; }
            set { isSender = value; RaisePropertyChanged("IsSender"); }
        }
        public bool IsChatCardVisible { get => isChatCardVisible; set { isChatCardVisible = value; RaisePropertyChanged("IsChatCardVisible"); } }

        public string Time
        {
            get { return time; }
            set { time = value; RaisePropertyChanged("Time"); }
        }

        public bool IsOrigin
        {
            get { return isOrigin; }
            set { isOrigin = value; RaisePropertyChanged("IsOrigin"); }
        }

        public bool IsChatMemberIconVisible
        {
            get { return isChatMemberIconVisible; }
            set { isChatMemberIconVisible = value; RaisePropertyChanged("IsChatMemberIconVisible"); }
        }
        public bool UnRead
        {
            get { return unRead; }
            set { unRead = value; RaisePropertyChanged("UnRead"); }
        }
        public string TextColor
        {
            get { return textColor; }
            set { textColor = value; RaisePropertyChanged("TextColor"); }
        }

        public bool IsMessageSentVisible
        {
            get { return isMessageSentVisible; }
            set { isMessageSentVisible = value; RaisePropertyChanged("IsMessageSentVisible"); }
        }
        public bool IsMessageReadVisible
        {
            get { return isMessageReadVisible; }
            set { isMessageReadVisible = value; RaisePropertyChanged("IsMessageReadVisible"); }
        }
        public bool IsThumbImageVisible
        {
            get { return isThumbImageVisible; }
            set { isThumbImageVisible = value; RaisePropertyChanged("IsThumbImageVisible"); }
        }

        public bool IsDownloading
        {
            get { return isDownloading; }
            set { isDownloading = value; RaisePropertyChanged("IsDownloading"); }
        }
        public bool IsAnyMedia
        {
            get { return isAnyMedia; }
            set { isAnyMedia = value; RaisePropertyChanged("IsAnyMedia"); }
        }
        public bool IsOnlyMedia
        {
            get { return isOnlyMedia; }
            set { isOnlyMedia = value; RaisePropertyChanged("IsOnlyMedia"); }
        }
        public bool IsRecordingDetail
        {
            get { return isRecordingDetail; }
            set { isRecordingDetail = value; RaisePropertyChanged("IsRecordingDetail"); }
        }
        public string RecordingTitle
        {
            get { return recordingTitle; }
            set { recordingTitle = value; RaisePropertyChanged("RecordingTitle"); }
        }
        public string RecordingFileSize
        {
            get { return recordingFileSize; }
            set { recordingFileSize = value; RaisePropertyChanged("RecordingFileSize"); }
        }
        public string RecordingDownloadURL
        {
            get { return recordingdownloadURL; }
            set { recordingdownloadURL = value; RaisePropertyChanged("RecordingDownloadURL"); }
        }
        public string RecordingStreamingURL
        {
            get { return recordingStreamingURL; }
            set { recordingStreamingURL = value; RaisePropertyChanged("RecordingStreamingURL"); }
        }
        public string RecordingDuration
        {
            get { return recordingDuration; }
            set { recordingDuration = value; RaisePropertyChanged("RecordingDuration"); }
        }

        public bool IsChatIncludeText
        {
            get { return isChatIncludeText; }
            set { isChatIncludeText = value; RaisePropertyChanged("IsChatIncludeText"); }
        }
        public bool IsDownloadDisable
        {
            get { return isDownloadDisable; }
            set { isDownloadDisable = value; RaisePropertyChanged("IsDownloadDisable"); }
        }

        public byte[] ImageThumb
        {
            get { return imagethumb; }
            set { imagethumb = value; RaisePropertyChanged("ImageThumb"); }
        }
        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; RaisePropertyChanged("ImagePath"); }
        }
        public string ImagePreviewLink
        {
            get { return imagePreviewLink; }
            set { imagePreviewLink = value; RaisePropertyChanged("ImagePreviewLink"); }
        }
        public string ImageDownloadLink
        {
            get { return imageDownloadLink; }
            set { imageDownloadLink = value; RaisePropertyChanged("ImageDownloadLink"); }
        }

        public string FileSize
        {
            get { return fileSize; }
            set { fileSize = value; RaisePropertyChanged("FileSize"); }
        }

        public string Date
        {
            get { return date; }
            set { date = value; RaisePropertyChanged("Date"); }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; RaisePropertyChanged("FileName"); }
        }
        public string VideoUrl
        {
            get { return videoUrl; }
            set { videoUrl = value; RaisePropertyChanged("VideoUrl"); }
        }

        public bool IsVideoVisible
        {
            get { return isVideoVisible; }
            set { isVideoVisible = value; RaisePropertyChanged("IsVideoVisible"); }
        }

        public string ObjectKey
        {
            get { return objectKey; }
            set { objectKey = value; RaisePropertyChanged("ObjectKey"); }
        }

        public string MessageId
        {
            get { return messageId; }
            set { messageId = value; RaisePropertyChanged("MessageId"); }
        }
        public string StringDate
        {
            get { return stringDate; }
            set { stringDate = value; RaisePropertyChanged("StringDate"); }
        }

        public bool SingleCall
        {
            get { return singleCall; }
            set { singleCall = value; RaisePropertyChanged("SingleCall"); }
        }

        public bool IsPreviewAndDownloadAccess { get => isPreviewAndDownloadAccess; set { isPreviewAndDownloadAccess = value; RaisePropertyChanged("IsPreviewAndDownloadAccess"); } }

        /// <summary>
        /// MemberwiseClone copies every field by value, so strings and flags are independent
        /// afterwards, but the clone and the original share the same Recipients list and ImageThumb
        /// array, and changes to either show in both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Maps message length to a display width of 5 per character, with a floor of 80; anything
        /// over 500 becomes the '70*' text instead of a number.
        /// </summary>
        private void GetChaFormatType()
        {
            // Null or empty text skips the calculation entirely, leaving ChatMessageWidth at
            // whatever the previous message set.
            if (!string.IsNullOrEmpty(ChatMessage))
            {
                // Length counts UTF-16 code units, so a character outside the basic plane counts
                // twice. The product is a whole number, so ToString gives plain digits: 40
                // characters give 40 * 5 = 200 and the text '200'.
                double width = ChatMessage.Length * 5;

                // Messages under 16 characters land here: 10 characters give 50, which is raised
                // to the 80 floor.
                if (width < 80)
                {
                    ChatMessageWidth = "80";
                }
                else if (width > 500)
                {
                    // More than 100 characters land here: 101 give 505, which is above the cap, so
                    // the width becomes '70*'. Exactly 100 give 500, which is not greater than 500
                    // and so falls to the else branch as '500'.
                    ChatMessageWidth = "70*";
                }
                else
                    ChatMessageWidth = width.ToString();
            }
        }
    }
}
