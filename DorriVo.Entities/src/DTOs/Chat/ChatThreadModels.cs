/*
 * Holds the data that the chat screens pass around: pages of history, upload results, notification
 * flags, thread and participant state, and two bindable rows for attachments and threads. The
 * plain models are auto-property carriers with no change notification. ChatAttachmentDto and
 * ChatThreadDto raise a property change from each backed setter, so bound views refresh when
 * values change. Some setters also raise properties derived from them, so computed values stay
 * current. The attachment row classifies a file by reading extension lists from app settings each
 * time a flag is read, and the thread row can be shallow-copied.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace DorriVo.Entities.DTOs.Chat
{
    /// <summary>
    /// One page of chat history; IsMoreChatAvailable tells the caller whether another page can be
    /// requested.
    /// </summary>
    public class ChatHistoryModel
    {
        /// <summary>
        /// ChatMessages and AttachmentList are observable collections, so a bound view sees items
        /// being added or removed. MessageList is a plain list and reports no such changes.
        /// </summary>
        public ObservableCollection<ChatMessageDto> ChatMessages { get; set; }
        public ObservableCollection<ChatAttachmentDto> AttachmentList { get; set; }
        public List<Message> MessageList { get; set; }

        /// <summary>
        /// These counts are set apart from the collections above. Nothing here keeps them equal to
        /// the number of items actually held.
        /// </summary>
        public int UnreadMessageCount { get; set; }
        public int TotalMessageCount { get; set; }
        public bool IsMoreChatAvailable { get; set; }
    }
    /// <summary>
    /// Result of one attachment upload; ErrorCode is only meaningful when IsFileUploadSucceed is
    /// false, and stays 0 by default.
    /// </summary>
    public class AttachmentUploadStatusModel
    {
        /// <summary>
        /// The payload and the success flag are separate properties. Nothing here checks that they
        /// agree.
        /// </summary>
        public Attachments Attachments { get; set; }
        public bool IsFileUploadSucceed { get; set; }
        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// All four members are auto-properties with no change notification, so a view bound to this
    /// object will not see later changes.
    /// </summary>
    public class ToastNotificationModel
    {
        public bool ShowChatNotification { get; set; }
        public bool IsDocumentDownloaded { get; set; }
        public bool IsNewMessage { get; set; }
        public string DocumentSavedMessage { get; set; }
    }
    /// <summary>
    /// Every property declared here is an auto-property that never calls RaisePropertyChanged, so
    /// only members inherited from ProfilePicInfo can notify a view.
    /// </summary>
    public class ChatTheadProfileModel : ProfilePicInfo
    {
        /// <summary>
        /// ErrorCode is a string here, while AttachmentUploadStatusModel uses an int. Values cannot
        /// be compared across the two without converting them.
        /// </summary>
        public string ErrorCode { get; set; }

        public string ChatName { get; set; }

        public bool IsGroupChat { get; set; }

        public string DefaultChatToOtherText { get; set; }

        public bool IsChatButtonsend { get; set; }

        /// <summary>
        /// Defaults to "Chat" so a title is shown before a thread name is known.
        /// </summary>
        public string CurrentChatName { get; set; } = "Chat";

        /// <summary>
        /// Until it is assigned, HitStartTime holds DateTime.MinValue, the default for DateTime.
        /// </summary>
        public DateTime HitStartTime { get; set; }

        /// <summary>
        /// ChatsCurrentPage starts at 0 when not set.
        /// </summary>
        public int ChatsCurrentPage { get; set; }

        public bool IsInviteEnabled { get; set; }

        public bool IsSingleChat { get; set; }

        /// <summary>
        /// SearchedchatThread and CurrentThreadId are independent. Setting one does not update the
        /// other.
        /// </summary>
        public ChatThread SearchedchatThread { get; set; }

        public string CurrentThreadId { get; set; }
    }
    /// <summary>
    /// Groups the identity, flags and one loaded page of a private thread. The lowercase chatList
    /// name is the property name as it stands, so anything that refers to it by name must use that
    /// exact spelling.
    /// </summary>
    public class PrivateChatThreadModel
    {
        public string CurrentThreadId { get; set; }
        public string CurrentChatName { get; set; }
        public bool IsGroupChat { get; set; }
        public bool IsMoreChatAvailable { get; set; }
        public ObservableCollection<ChatMessageDto> chatList { get; set; }
        public ObservableCollection<ChatAttachmentDto> AttachmentList { get; set; }
        public ChatThread ChatThread { get; set; }
    }
    /// <summary>
    /// SearchText, ChatParticipantList and FilteredChatParticipantList are independent properties.
    /// Nothing here derives the filtered list from the text or the full list.
    /// </summary>
    public class ParticipantForPrivateChatModel
    {
        public string SearchText { get; set; }
        public string SelectedParticipantName { get; set; }
        public MemberInfo SelectedPrivateParticipant { get; set; }
        public bool IsParticipantFound { get; set; }
        public bool IsPopOutParticipantDropDownOpen { get; set; }
        public bool IsMultipleParticipant { get; set; }
        public bool IsParticipantDropDownOpen { get; set; }
        public ObservableCollection<MemberThreadInfo> ParticipantsChatThreads { get; set; }
        public ObservableCollection<MemberInfo> FilteredChatParticipantList { get; set; }
        public ObservableCollection<MemberInfo> ChatParticipantList { get; set; }
    }
    /// <summary>
    /// Bindable attachment row whose file-kind flags are computed from the extension of FileName.
    /// </summary>
    public class ChatAttachmentDto : ViewModelBase
    {
        /// <summary>
        /// MessageDateTime, MessageDateString and Time are three separate fields. Setting one never
        /// updates the others.
        /// </summary>
        private DateTime messageDateTime;
        public DateTime MessageDateTime
        {
            get => messageDateTime;
            set
            {
                messageDateTime = value;
                RaisePropertyChanged(nameof(MessageDateTime));
            }
        }
        /// <summary>
        /// Each call reads the comma-separated list from app settings and compares the lowercased
        /// extension with its leading dot, e.g. "Photo.JPG" gives ".jpg", so list entries must be
        /// lowercase and include the dot with no spaces. A missing setting key makes Split throw on
        /// a null value.
        /// </summary>
        public bool IsImage
        {
            get
            {
                // Only the last extension counts, so "archive.tar.gz" is checked as ".gz". A name
                // with no dot, such as "README", gives "" and matches only if the list holds an
                // empty entry. An example trace: with the setting ".png,.jpg", the name "a.PNG"
                // gives ".png", so the flag is true.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["ImageFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }
        public bool IsVideo
        {
            get
            {
                // Works like IsImage but reads the VideoFileExtensions key. Each read fetches the
                // setting again and builds a new list.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["VideoFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        public bool IsAudio
        {
            get
            {
                // Works like IsImage, using AudioFileExtensions. If that key is missing, reading
                // the flag throws even for a valid FileName.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["AudioFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        public bool IsDocument
        {
            get
            {
                // Whether ".pdf" or ".xlsx" also counts as a document depends only on its presence
                // in this list. The Excel and PDF lists have no effect here.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["DocumentFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        public bool IsExcel
        {
            get
            {
                // Works like IsImage, using the ExcelFileExtensions key.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["ExcelFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        public bool IsPDF
        {
            get
            {
                // Works like IsImage, using PDFFileExtensions.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["PDFFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        public bool IsZip
        {
            get
            {
                // Works like IsImage, using ZipFileExtensions. This is the last kind tested by
                // IsAnyOtherDocument.
                return !string.IsNullOrEmpty(FileName) ? System.Configuration.ConfigurationManager.AppSettings["ZipFileExtensions"].Split(',').ToList().Contains(Path.GetExtension(FileName).ToLowerInvariant()) : false;
            }
        }

        /// <summary>
        /// True only when FileName is set and no other kind matches, so an empty or null name is
        /// never classed as "other". A file with no extension yields "" and lands here unless a
        /// list holds an empty entry.
        /// </summary>
        public bool IsAnyOtherDocument
        {
            // The && chain stops at the first kind that matches. A ".jpg" name stops after
            // IsImage. An unlisted ".xyz" reads all seven settings keys before returning true.
            get
            {
                // The kinds are not exclusive: an extension listed under two settings sets both
                // flags.
                return !string.IsNullOrEmpty(FileName) ? !IsImage && !IsVideo && !IsAudio && !IsDocument && !IsExcel && !IsPDF && !IsZip : false;
            }
        }

        /// <summary>
        /// MessageDateString is a display string set by the caller. It is not formatted from
        /// MessageDateTime.
        /// </summary>
        private string messageDateString;

        /// <summary>
        /// Gets or sets MessageDateString
        /// </summary>
        public string MessageDateString
        {
            get => messageDateString;
            set
            {
                messageDateString = value;
                RaisePropertyChanged(nameof(MessageDateString));
            }
        }

        private string createdBy;

        /// <summary>
        /// Gets or sets CreatedBy
        /// </summary>
        public string CreatedBy
        {
            get => createdBy;
            set
            {
                createdBy = value;
                RaisePropertyChanged(nameof(CreatedBy));
            }
        }

        /// <summary>
        /// The row's own copy of the thread id. It is not checked against any thread object.
        /// </summary>
        private string threadId;

        /// <summary>
        /// Gets or sets ThreadId
        /// </summary>
        public string ThreadId
        {
            get => threadId;
            set
            {
                threadId = value;
                RaisePropertyChanged(nameof(ThreadId));
            }
        }
        /// <summary>
        /// SenderName and CreatedBy are separate strings. Nothing here copies one into the other.
        /// </summary>
        private string senderName;

        /// <summary>
        /// Gets or sets SenderName
        /// </summary>
        public string SenderName
        {
            get => senderName;
            set
            {
                senderName = value;
                RaisePropertyChanged(nameof(SenderName));
            }
        }
        /// <summary>
        /// Download is enabled unless something turns it off.
        /// </summary>
        private bool isDownloadEnable = true;
        /// <summary>
        /// Because the field starts as true, a new row allows download until something sets
        /// IsDownloadEnable to false.
        /// </summary>
        public bool IsDownloadEnable { get => isDownloadEnable; set { isDownloadEnable = value; RaisePropertyChanged(nameof(IsDownloadEnable)); } }

        private string time;

        /// <summary>
        /// Gets or sets Time
        /// </summary>
        public string Time
        {
            get => time;
            set { time = value; RaisePropertyChanged(nameof(Time)); }
        }

        /// <summary>
        /// Each URL and link property below is independent. Setting FileName fills none of them,
        /// and none is checked for format.
        /// </summary>
        private string imageTrancodedURL;

        /// <summary>
        /// Gets or sets ImageTrancodedURL
        /// </summary>
        public string ImageTrancodedURL
        {
            get => imageTrancodedURL;
            set
            {
                imageTrancodedURL = value;
                RaisePropertyChanged(nameof(ImageTrancodedURL));
            }
        }

        private string downloadURL;

        /// <summary>
        /// Gets or sets DownloadURL
        /// </summary>
        public string DownloadURL
        {
            get => downloadURL;
            set
            {
                downloadURL = value;
                RaisePropertyChanged(nameof(DownloadURL));
            }
        }

        private string streamingURL;

        /// <summary>
        /// Gets or sets StreamingURL
        /// </summary>
        public string StreamingURL
        {
            get => streamingURL;
            set
            {
                streamingURL = value;
                RaisePropertyChanged(nameof(StreamingURL));
            }
        }

        private string documentURL;

        /// <summary>
        /// Gets or sets DocumentURL
        /// </summary>
        public string DocumentURL
        {
            get => documentURL;
            set
            {
                documentURL = value;
                RaisePropertyChanged(nameof(DocumentURL));
            }
        }


        /// <summary>
        /// fileName is the only input to the eight kind flags. FilePath and ToolTipFilename play no
        /// part in classification.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Gets or sets FileName
        /// </summary>
        public string FileName
        {
            get => fileName;
            set
            {
                // The field is assigned before any notification, so a listener that reads a flag
                // while handling the event already sees the new extension.
                fileName = value;
                RaisePropertyChanged(nameof(FileName));
                // Computed kind flags are refreshed only for a non-empty name; clearing FileName
                // leaves bindings showing the previous flags.
                if (!string.IsNullOrEmpty(FileName))
                {
                    // The flags are computed on every read, so the order of these notifications
                    // does not change what listeners see. Each raise lets a bound view fetch the
                    // settings again.
                    RaisePropertyChanged(nameof(IsImage));
                    RaisePropertyChanged(nameof(IsVideo));
                    RaisePropertyChanged(nameof(IsAudio));
                    RaisePropertyChanged(nameof(IsDocument));
                    RaisePropertyChanged(nameof(IsExcel));
                    RaisePropertyChanged(nameof(IsZip));
                    RaisePropertyChanged(nameof(IsPDF));
                    RaisePropertyChanged(nameof(IsAnyOtherDocument));
                }
            }
        }

        /// <summary>
        /// FilePath is not used for classification. A row with FilePath "C:\x\a.png" and an empty
        /// FileName reports every kind flag as false.
        /// </summary>
        private string filePath;

        /// <summary>
        /// Gets or sets FilePath
        /// </summary>
        public string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                RaisePropertyChanged(nameof(FilePath));
            }
        }

        private string imagePreviewLink;

        /// <summary>
        /// Gets or sets ImagePreviewLink
        /// </summary>
        public string ImagePreviewLink
        {
            get => imagePreviewLink;
            set
            {
                imagePreviewLink = value;
                RaisePropertyChanged(nameof(ImagePreviewLink));
            }
        }

        private string imageDownloadLink;

        /// <summary>
        /// Gets or sets ImageDownloadLink
        /// </summary>
        public string ImageDownloadLink
        {
            get => imageDownloadLink;
            set
            {
                imageDownloadLink = value;
                RaisePropertyChanged(nameof(ImageDownloadLink));
            }
        }

        /// <summary>
        /// ObjectKey is stored and raised like the other strings. Nothing in this class reads it.
        /// </summary>
        private string objectKey;

        /// <summary>
        /// Gets or sets ObjectKey
        /// </summary>
        public string ObjectKey
        {
            get => objectKey;
            set
            {
                objectKey = value;
                RaisePropertyChanged(nameof(ObjectKey));
            }
        }

        /// <summary>
        /// The field defaults to false, so a new row cannot be deleted until CanDelete is set.
        /// </summary>
        private bool canDelete;

        /// <summary>
        /// Gets or sets CanDelete
        /// </summary>
        public bool CanDelete
        {
            get => canDelete;
            set
            {
                canDelete = value;
                RaisePropertyChanged(nameof(CanDelete));
            }
        }

        private string messageId;

        /// <summary>
        /// Gets or sets MessageId
        /// </summary>
        public string MessageId
        {
            get => messageId;
            set
            {
                messageId = value;
                RaisePropertyChanged(nameof(MessageId));
            }
        }

        /// <summary>
        /// ToolTipFilename is not derived from FileName. A new FileName leaves the tooltip text
        /// unchanged.
        /// </summary>
        private string toolTipFilename;

        /// <summary>
        /// Gets or sets ToolTipFilename
        /// </summary>
        public string ToolTipFilename
        {
            get => toolTipFilename;
            set
            {
                toolTipFilename = value;
                RaisePropertyChanged(nameof(ToolTipFilename));
            }
        }
    }
    /// <summary>
    /// Chat thread row for list binding; Clone is shallow, so the copy shares ChatMessages, Members
    /// and Admins with the source.
    /// </summary>
    public class ChatThreadDto : ProfilePicInfo, ICloneable
    {
        /// <summary>
        /// ChatMessages is an auto-property holding a plain list. Replacing or changing it raises
        /// no notification, unlike Members.
        /// </summary>
        public List<ChatMessageDto> ChatMessages { get; set; }

        ObservableCollection<CallUserDto> _members;
        /// <summary>
        /// The setter raises Members only when the whole collection is replaced. Adding to it
        /// raises CollectionChanged but does not update MembersCount, GroupMembersCount or
        /// NoOfParticipants.
        /// </summary>
        public ObservableCollection<CallUserDto> Members
        {
            get => _members;
            set
            {
                _members = value;
                RaisePropertyChanged(nameof(Members));
            }
        }
        List<string> _admins;
        /// <summary>
        /// Admins is a plain list, so adding or removing names in place notifies nothing. A view
        /// refreshes only when a new list is assigned.
        /// </summary>
        public List<string> Admins
        {
            get => _admins;
            set
            {
                _admins = value;
                RaisePropertyChanged(nameof(Admins));
            }
        }

        string _status;
        /// <summary>
        /// Status and OnlineStatus are separate strings. Setting Status leaves OnlineStatus at its
        /// previous value, which starts as "offline".
        /// </summary>
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
        /// <summary>
        /// Threads start as "offline" until a status update arrives.
        /// </summary>
        string _onlineStatus = "offline";
        public string OnlineStatus
        {
            get => _onlineStatus;
            set
            {
                _onlineStatus = value;
                RaisePropertyChanged(nameof(OnlineStatus));
            }
        }
        string _id;
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        string _email;
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        string _groupMembersCount;
        /// <summary>
        /// Three member counts exist here: GroupMembersCount and NoOfParticipants are strings,
        /// MembersCount is an int. Each is set on its own.
        /// </summary>
        public string GroupMembersCount
        {
            get => _groupMembersCount;
            set
            {
                _groupMembersCount = value;
                RaisePropertyChanged(nameof(GroupMembersCount));
            }
        }

        string _context;
        public string Context
        {
            get => _context;
            set
            {
                _context = value;
                RaisePropertyChanged(nameof(Context));
            }
        }

        string _createdBy;
        public string CreatedBy
        {
            get => _createdBy;
            set
            {
                _createdBy = value;
                RaisePropertyChanged(nameof(CreatedBy));
            }
        }
        string _tenantId;
        public string TenantId
        {
            get => _tenantId;
            set
            {
                _tenantId = value;
                RaisePropertyChanged(nameof(TenantId));
            }
        }
        /// <summary>
        /// Until MOn is set it holds DateTime.MinValue, and LastChatTime is formatted from that
        /// value.
        /// </summary>
        DateTime _mOn;
        /// <summary>
        /// Changing MOn also raises LastChatTime, which is derived from it, so the displayed
        /// last-chat time stays in step.
        /// </summary>
        public DateTime MOn
        {
            get => _mOn;
            set
            {
                _mOn = value;
                RaisePropertyChanged(nameof(MOn));
                RaisePropertyChanged(nameof(LastChatTime));
            }
        }
        DateTime _cOn;
        /// <summary>
        /// COn raises only itself, because LastChatTime depends on MOn alone.
        /// </summary>
        public DateTime COn
        {
            get => _cOn;
            set
            {
                _cOn = value;
                RaisePropertyChanged(nameof(COn));
            }
        }

        /// <summary>
        /// Read-only; formatted from MOn each time it is read.
        /// </summary>
        public string LastChatTime
        {
            // LastChatTime has no backing field or setter. Bindings learn of a change only through
            // the extra notification raised by the MOn setter.
            get => EntityUtility.GetRequiredDate(MOn);
        }


        int _unreadCount;
        /// <summary>
        /// UnreadCount and UnreadCountVisible are independent. Setting UnreadCount to 0 leaves the
        /// visibility flag as it was, so a caller must clear both to hide a badge.
        /// </summary>
        public int UnreadCount
        {
            get => _unreadCount;
            set
            {
                _unreadCount = value;
                RaisePropertyChanged(nameof(UnreadCount));
            }
        }


        int _totalMsgCount;
        public int TotalMsgCount
        {
            get => _totalMsgCount;
            set
            {
                _totalMsgCount = value;
                RaisePropertyChanged(nameof(TotalMsgCount));
            }
        }


        bool _unreadCountVisible;
        public bool UnreadCountVisible
        {
            get => _unreadCountVisible;
            set
            {
                _unreadCountVisible = value;
                RaisePropertyChanged(nameof(UnreadCountVisible));
            }
        }

        /// <summary>
        /// Backing field for SingleCall, declared apart from its property; defaults to true.
        /// </summary>
        bool _singleCall = true;

        /// <summary>
        /// IsNameUpdated is an auto-property with no change notification, unlike the members around
        /// it.
        /// </summary>
        public bool IsNameUpdated { get; set; }

        bool _isRowSelected;
        /// <summary>
        /// Selection and highlighting are separate flags. A row can be selected without being
        /// highlighted, or highlighted without being selected.
        /// </summary>
        public bool IsRowSelected
        {
            get => _isRowSelected;
            set
            {
                _isRowSelected = value;
                RaisePropertyChanged(nameof(IsRowSelected));
            }
        }


        bool _isSingleChat;
        /// <summary>
        /// IsSingleChat, IsGroupChat, IsOnetoOneChat and IsGuestUserChat are independent booleans.
        /// No setter here clears the others, so more than one can be true at once.
        /// </summary>
        public bool IsSingleChat
        {
            get => _isSingleChat;
            set
            {
                _isSingleChat = value;
                RaisePropertyChanged(nameof(IsSingleChat));
            }
        }


        bool _isGroupChat;
        public bool IsGroupChat
        {
            get => _isGroupChat;
            set
            {
                _isGroupChat = value;
                RaisePropertyChanged(nameof(IsGroupChat));
            }
        }
        bool _isGuestUserChat;
        public bool IsGuestUserChat
        {
            get => _isGuestUserChat;
            set
            {
                _isGuestUserChat = value;
                RaisePropertyChanged(nameof(IsGuestUserChat));
            }
        }

        bool _isNoScheduleMeeting;
        public bool IsNoScheduleMeeting
        {
            get => _isNoScheduleMeeting;
            set
            {
                _isNoScheduleMeeting = value;
                RaisePropertyChanged(nameof(IsNoScheduleMeeting));
            }
        }

        string _noOfParticipants;
        public string NoOfParticipants
        {
            get => _noOfParticipants;
            set
            {
                _noOfParticipants = value;
                RaisePropertyChanged(nameof(NoOfParticipants));
            }
        }
        bool _isRowHighlighted;
        public bool IsRowHighlighted
        {
            get
            {
                return _isRowHighlighted;
            }
            set
            {
                _isRowHighlighted = value;
                RaisePropertyChanged(nameof(IsRowHighlighted));
            }
        }

        /// <summary>
        /// Clone returns object, so callers must cast. After cloning, value fields such as
        /// UnreadCount change separately in the copy, but a call like copy.Members.Add(x) also
        /// changes the source, because both point to the same collection.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies field values only; reference-typed fields in the copy point
            // to the same objects.
            return (ChatThreadDto)this.MemberwiseClone();
        }

        bool _isFromRecentProfile;
        public bool IsFromRecentProfile
        {
            get => _isFromRecentProfile;
            set
            {
                _isFromRecentProfile = value;
                RaisePropertyChanged(nameof(IsFromRecentProfile));
            }
        }

        bool _isFavourite;
        /// <summary>
        /// IsFavourite and IsFavouriteIconVisible are set separately. Marking a thread as a
        /// favourite does not show the icon by itself.
        /// </summary>
        public bool IsFavourite
        {
            get
            {
                return _isFavourite;
            }
            set
            {
                _isFavourite = value;
                RaisePropertyChanged(nameof(IsFavourite));
            }
        }

        bool _isFavouriteIconVisible;
        public bool IsFavouriteIconVisible
        {
            get => _isFavouriteIconVisible;
            set
            {
                _isFavouriteIconVisible = value;
                RaisePropertyChanged(nameof(IsFavouriteIconVisible));
            }
        }

        bool _isChatStarredRequired;
        public bool IsChatStarredRequired
        {
            get => _isChatStarredRequired;
            set
            {
                _isChatStarredRequired = value;
                RaisePropertyChanged(nameof(IsChatStarredRequired));
            }
        }

        int _membersCount;
        public int MembersCount
        {
            get => _membersCount;
            set
            {
                _membersCount = value;
                RaisePropertyChanged(nameof(MembersCount));
            }
        }

        bool _isOnetoOneChat;
        public bool IsOnetoOneChat
        {
            get => _isOnetoOneChat;
            set
            {
                _isOnetoOneChat = value;
                RaisePropertyChanged(nameof(IsOnetoOneChat));
            }
        }
        bool _isOngoingCall;
        public bool IsOngoingCall
        {
            get => _isOngoingCall;
            set
            {
                _isOngoingCall = value;
                RaisePropertyChanged(nameof(IsOngoingCall));
            }
        }

        /// <summary>
        /// The backing field _singleCall is declared further up with the value true. A new thread
        /// therefore reports SingleCall as true until it is set.
        /// </summary>
        public bool SingleCall
        {
            get => _singleCall;
            set
            {
                _singleCall = value;
                RaisePropertyChanged(nameof(SingleCall));
            }
        }
        bool _isRestrictedChat;
        public bool IsRestrictedChat
        {
            get
            {
                return _isRestrictedChat;
            }
            set
            {
                _isRestrictedChat = value;
                RaisePropertyChanged(nameof(IsRestrictedChat));
            }
        }
        string _lastMessageId;
        /// <summary>
        /// LastMessageId is set directly. It is not read from ChatMessages, so it can differ from
        /// the last item held there.
        /// </summary>
        public string LastMessageId
        {
            get
            {
                return _lastMessageId;
            }
            set
            {
                _lastMessageId = value;
                RaisePropertyChanged(nameof(LastMessageId));
            }
        }
    }
}
