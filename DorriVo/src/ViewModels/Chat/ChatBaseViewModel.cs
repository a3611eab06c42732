/*
 * Base view model for chat panels: it sends messages, shows sent and incoming ones, pages older
 * history in on upward scrolls, and uploads, downloads and previews attachments. A send runs
 * SendChat, then ValidateChatMessage, which fills a ChatMessagePostModel, then PostChatMessage,
 * which posts through IChatService and shows the returned message through DisplayMessage and
 * IChatModel. Uploads, previews and downloads run on background workers. An upload leaves its
 * result in _attachments for the next post, while previews and downloads read
 * SelectedChatAttachment and set _filePreviewAndDownloadAccess. Many properties read and write
 * GlobalInstance, so other view models share those values, and the constructor subscribes to
 * messenger messages.
 */
using AutoMapper;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.ModelLayer.Chat.Interfaces;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Models;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.ViewModels.Webinar;
using NORVITRO.Views.Webinar;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NORVITRO.ViewModels.Chat
{
    public class ChatBaseViewModel : RootViewModel
    {
        #region Private Fields
        /// <summary>
        /// Root folder for attachment files: the machine-wide application data folder plus a fixed
        /// subpath. It is passed to the chat model when messages are displayed, and to preview and
        /// history requests. FileDownloadBackgroundWorker downloads into two further subfolders
        /// under it.
        /// </summary>
        protected string _localFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO\\MediaFiles\\Downloads";

        /// <summary>
        /// Set while SendChat is running a send. It is cleared in SendChat's finally block,
        /// including when the send fails or validation stops it.
        /// </summary>
        protected bool _isMessageInProgress;
        /// <summary>
        /// History page counter. LoadScrollMessageAsync increments it before each request, so
        /// starting from 0 the first scroll-triggered request asks for page 1.
        /// </summary>
        protected int _historyCurrentPage;
        /// <summary>
        /// False until the first scroll event has been handled. While it is false, IsFreshChat
        /// returns true and the view is scrolled to the end.
        /// </summary>
        protected bool _isChatHistoryLoaded;
        /// <summary>
        /// Ids gathered from loaded history pages through GetMessageIdsListForMarkRead. The
        /// previous list goes in, the returned list replaces it, and that list is sent to
        /// MarkAsRead after each page.
        /// </summary>
        protected List<string> _messageIds;
        /// <summary>
        /// When true, picking a participant in UpdateToPanleList leaves the participant drop-down
        /// open. When false, the drop-down is closed.
        /// </summary>
        protected bool _isPopupStaysOpen;
        /// <summary>
        /// Attachments waiting to go out with the next message. UpdateUploadResult replaces the
        /// contents with the one uploaded file, and ValidateAttachments hands this list to the post
        /// model. PostChatMessage and CancelUploading swap in a new empty list.
        /// </summary>
        protected List<DorriVo.Entities.RequestModels.Attachments> _attachments = new List<DorriVo.Entities.RequestModels.Attachments>();
        /// <summary>
        /// Worker for the current preview. StartPreviewWorker cancels and replaces it, and
        /// Preview_DoWork reads its cancellation token.
        /// </summary>
        private DorriVoBackgroundWorker _taltalixFilePreviewWorker;
        /// <summary>
        /// Worker for the current upload. A new upload or CancelUploading cancels it, and
        /// Upload_DoWork reads its cancellation token from whichever worker this field holds when
        /// the read happens.
        /// </summary>
        private DorriVoBackgroundWorker _taltalixFileUploadWorker;
        /// <summary>
        /// ScrollViewer taken from the latest scroll event. It is null until one arrives, so before
        /// then the ScrollToEnd call after a post is skipped.
        /// </summary>
        private ScrollViewer _scroll;
        /// <summary>
        /// Per-message file permission, computed by the chat model or from the matched message. It
        /// starts true and must be true, together with PreviewAndDownloadAccess, before a preview
        /// or download goes ahead.
        /// </summary>
        private bool _filePreviewAndDownloadAccess = true;
        protected readonly IChatService _chatService;
        protected readonly IJoinMeetingModel _joinMeetingModel;
        protected readonly IAttachmentModel _attachmentModel;
        protected readonly IConferenceService _conferenceService;
        /// <summary>
        /// Admits one PrepareBodyForUpload at a time. A second call waits until the first has
        /// finished its dialogs and started its worker, or has returned early.
        /// </summary>
        private readonly SemaphoreSlim _readLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Shared by both download entry points, so only one download is set up at a time. It is
        /// released once the worker has been started, not when the file has arrived.
        /// </summary>
        private readonly SemaphoreSlim _readLockDownload = new SemaphoreSlim(1, 1);
        protected readonly IDirectCallingModel _directCallingModel;
        protected readonly ITaltalixCloudLoginModel _taltalixCloudLoginModel;
        protected IServiceUtility _serviceUtility;
        protected readonly IChatModel _chatModel;
        /// <summary>
        /// Thread used in three cases: when a send carries a dorriVoId, by the context-menu actions
        /// when the runtime type is InCallChatViewModel, and as the fallback thread for history
        /// paging.
        /// </summary>
        protected ChatThreadDto _currentChatThread;
        /// <summary>
        /// Identity passed with every log entry written by this class.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "ChatBaseViewModel" };
        #endregion

        #region Backing fields
        private ChatThreadDto _selectedChatThread;
        private ChatThreadDto _previousSelectedChatThread;
        private string _defaultChatText = string.Empty;
        private string _defaultChatToOtherText = string.Empty;
        private string _messageText = string.Empty;
        private ObservableCollection<ChatMessageDto> _chatList;
        private ObservableCollection<ChatAttachmentDto> _attachmentList;
        private bool _isThereNoFileAttachments;
        private int _totalFilesAttachment;
        private int _totalMessageCount;
        private bool _isGroupChat;
        private bool _isMoreParticipantsRemain;
        private bool _isChatFilesVisible;
        private bool _isChatInfoVisible;
        private bool _isMemberExpander;
        private bool _isChatHistoryFound;
        private bool _noChatHistoryFound;
        private bool _isChatTextEnable;
        private string _hiMessage;
        private int _membersCount;
        private int _remainMembersCount;
        private DorriVoTextFormatterViewModel _dorriVoTextFormatterViewModel;
        private UserNodeDto _selectedRequestModel;
        private string _searchText = string.Empty;
        private bool _isPopuOpen;
        private string _popupMessage;
        private List<Member> _memberList;
        private bool _isMultipleParticipant;
        private ObservableCollection<MemberInfo> _chatParticipantList;
        private bool _isParticipantFound;
        private ObservableCollection<MemberThreadInfo> _participantsChatThreads;
        private bool _isParticipantDropDownOpen;
        private string _selectedParticipantName = DorriVo.Common.Properties.Resources.StrAll;
        private string _groupChatName = string.Empty;
        private MemberInfo _selectedPrivateParticipant;
        private bool _chatLoaderVisibility;
        private bool _isThreadForChatcalled;
        private bool _isInCall;
        private bool _isGuest;
        private bool _isMoreChatAvailable;
        private bool _isChatsVisible;
        private bool _isNewMessage;
        private bool _isEnableGlobalSearch = true;
        private bool _isChatPanelEnable = true;
        private bool _isToPanelDropDown;
        private bool _isClassRoomMode;
        private bool _canDelete;
        private bool _isDownloadEnable;
        private string _selectedMessageId;
        private string _selectedObjectKey;
        private string _selectedFileUrl;
        private string _selectedFileName;
        private string _previewDetail;
        private byte[] _previewImage;
        private bool _isUploading;
        private bool _isDocumentDownloaded;
        private string _documentSavedMessage;
        private bool _isFileUploading;
        private string _uploadingFileLength;
        private ChatAttachmentDto _selectedChatAttachment;
        private bool _isDocument;
        private bool _isImage;
        private bool _isVideo;
        private bool _isAudioFile;
        private bool _isExcel;
        private bool _isPDF;
        private bool _isZip;
        private string _uploadingFileName;
        private bool isDownloadVisiblity;
        private double inCallChatViewHeight = Constants.Height;
        private bool isAttachmentUploadBtnVisible;
        private bool _isChatPanelVisible;
        #endregion

        #region Public Properties
        public ChatThreadDto SelectedChatThread
        {
            get
            {
                return _selectedChatThread;
            }
            set
            {
                // While offline, the new value is ignored and no change is raised, so this
                // property keeps returning the previous thread.
                if (!IsConnectedToInternet())
                {
                    return;
                }

                _selectedChatThread = value;
                RaisePropertyChanged();
            }
        }

        public ChatThreadDto PreviousSelectedChatThread
        {
            get
            {
                return _previousSelectedChatThread;
            }
            set
            {
                _previousSelectedChatThread = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ChatMessageDto> ChatList
        {
            get
            {
                return _chatList;
            }

            set
            {
                _chatList = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ChatAttachmentDto> AttachmentList
        {
            get
            {
                return _attachmentList;
            }

            set
            {
                _attachmentList = value;
                RaisePropertyChanged();
                RaisePropertyChanged("_isThereNoFileAttachments");
            }
        }

        public string DefaultChatText
        {
            get
            {
                return _defaultChatText;
            }

            set
            {
                _defaultChatText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Backed by GlobalInstance, so setting it here changes the flag for every view model that
        /// reads it. PrepareBodyForUpload, StartTheWorker and RefreshAttachmentVisible all
        /// overwrite it.
        /// </summary>
        public bool IsChatAttachmentEnable
        {
            get
            {
                return GlobalInstance.IsChatAttachmentEnable;
            }

            set
            {
                GlobalInstance.IsChatAttachmentEnable = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Global preview-and-download switch. A file can be opened or downloaded only when this
        /// and the per-message _filePreviewAndDownloadAccess are both true.
        /// </summary>
        public bool PreviewAndDownloadAccess
        {
            get
            {
                return GlobalInstance.PreviewAndDownloadAccess;
            }

            set
            {
                GlobalInstance.PreviewAndDownloadAccess = value;
                RaisePropertyChanged();
            }
        }   

        public bool IsThereNoFileAttachments
        {
            get
            {
                return _isThereNoFileAttachments;
            }

            set
            {
                _isThereNoFileAttachments = value;
                RaisePropertyChanged();
            }
        }

        public int TotalFileAttachmentCount
        {
            get
            {
                return _totalFilesAttachment;
            }

            set
            {
                _totalFilesAttachment = value;
                RaisePropertyChanged();
            }
        }

        public int TotalMessageCount
        {
            get
            {
                return _totalMessageCount;
            }

            set
            {
                _totalMessageCount = value;
                RaisePropertyChanged();
            }
        }

        public bool IsGroupChat
        {
            get
            {
                return _isGroupChat;
            }

            set
            {
                _isGroupChat = value;
                RaisePropertyChanged();
            }
        }

        public bool IsMoreParticipantsRemain
        {
            get
            {
                return _isMoreParticipantsRemain;
            }

            set
            {
                _isMoreParticipantsRemain = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shared through GlobalInstance and copied into every preview and file-info view model as
        /// its ChatName.
        /// </summary>
        public string ChatName
        {
            get
            {
                return GlobalInstance.ChatName;
            }

            set
            {
                GlobalInstance.ChatName = value;
                RaisePropertyChanged();
            }
        }

        public string DefaultChatToOtherText
        {
            get
            {
                return _defaultChatToOtherText;
            }

            set
            {
                _defaultChatToOtherText = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatFilesVisible
        {
            get
            {
                return _isChatFilesVisible;
            }

            set
            {
                _isChatFilesVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatInfoVisible
        {
            get
            {
                return _isChatInfoVisible;
            }

            set
            {
                _isChatInfoVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsMemberExpander
        {
            get
            {
                return _isMemberExpander;
            }

            set
            {
                _isMemberExpander = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatHistoryFound
        {
            get
            {
                return _isChatHistoryFound;
            }

            set
            {
                _isChatHistoryFound = value;
                RaisePropertyChanged();
            }
        }

        public bool NoChatHistoryFound
        {
            get
            {
                return _noChatHistoryFound;
            }

            set
            {
                _noChatHistoryFound = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatTextEnable
        {
            get
            {
                return _isChatTextEnable;
            }

            set
            {
                _isChatTextEnable = value;
                RaisePropertyChanged();
            }
        }

        public string HiMessage
        {
            get
            {
                return _hiMessage;
            }

            set
            {
                _hiMessage = value;
                RaisePropertyChanged();
            }
        }

        public string MessageText
        {
            get
            {
                return _messageText;
            }

            set
            {
                _messageText = value;
                RaisePropertyChanged();
            }
        }

        public int MembersCount
        {
            get
            {
                return _membersCount;
            }

            set
            {
                _membersCount = value;
                RaisePropertyChanged();
            }
        }

        public int RemainMembersCount
        {
            get
            {
                return _remainMembersCount;
            }

            set
            {
                _remainMembersCount = value;
                RaisePropertyChanged();
            }
        }

        public DorriVoTextFormatterViewModel DorriVoTextFormatterViewModel
        {
            get
            {
                return _dorriVoTextFormatterViewModel;

            }
            set
            {
                _dorriVoTextFormatterViewModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The grid-selection, personal-info and contact-request properties below read and write
        /// GlobalInstance, so changes made here are seen by other views that use the same instance.
        /// </summary>
        public bool IsStarredGridSelected
        {
            get
            {
                return GlobalInstance.IsStarredGridSelected;
            }

            set
            {
                GlobalInstance.IsStarredGridSelected = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPersonalInfoVisible
        {
            get
            {
                return GlobalInstance.IsPersonalInfoVisible;
            }

            set
            {
                GlobalInstance.IsPersonalInfoVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsRecentGridSelected
        {
            get
            {
                return GlobalInstance.IsRecentGridSelected;
            }

            set
            {
                GlobalInstance.IsRecentGridSelected = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<UserNodeDto> ExternalContactsRequests
        {
            get
            {
                return GlobalInstance.ExternalContactsRequests;
            }

            set
            {
                GlobalInstance.ExternalContactsRequests = value;
                RaisePropertyChanged();
            }
        }

        public bool IsShowContactRequestsVisible
        {
            get
            {
                return GlobalInstance.IsShowContactRequestsVisible;
            }

            set
            {
                GlobalInstance.IsShowContactRequestsVisible = value;
                RaisePropertyChanged();
            }
        }

        public UserNodeDto SelectedRequestModel
        {
            get
            {
                return _selectedRequestModel;
            }

            set
            {
                _selectedRequestModel = value;
                RaisePropertyChanged();
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                _searchText = value;
                // Every assignment sends a PrivateChat message of type Filter before the change is
                // raised, even when the text is unchanged.
                MessengerInstance.Send(new PrivateChat() { Type = "Filter" });

                RaisePropertyChanged();
            }
        }

        public bool IsInviteEnabled
        {
            get
            {
                return GlobalInstance.IsInviteEnabled;
            }

            set
            {
                GlobalInstance.IsInviteEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPopuOpen
        {
            get
            {
                return _isPopuOpen;
            }

            set
            {
                // The stored value is the requested one only while the main window is active. A
                // request to open the popup while the window is inactive stores false.
                _isPopuOpen = value && Application.Current.MainWindow.IsActive;
                RaisePropertyChanged();
            }
        }

        public string PopupMessage
        {
            get
            {
                return _popupMessage;
            }

            set
            {
                _popupMessage = value;
                RaisePropertyChanged();
            }
        }

        public List<Member> MemberList
        {

            get
            {
                return _memberList;
            }

            set
            {
                _memberList = value;
                RaisePropertyChanged();
            }
        }

        public string GroupThreadId
        {
            get
            {
                return GlobalInstance.GroupThreadId;
            }

            set
            {
                GlobalInstance.GroupThreadId = value;
                RaisePropertyChanged();
            }
        }

        public bool IsMultipleParticipant
        {
            get
            {
                return _isMultipleParticipant;
            }

            set
            {
                _isMultipleParticipant = value;
                RaisePropertyChanged();

                // Turning multiple participants off moves the To selection back to the entry named
                // all, through UpdateSelectedPrivateParticipant.
                if (!_isMultipleParticipant)
                {
                    UpdateSelectedPrivateParticipant();
                }
            }
        }

        public ObservableCollection<MemberInfo> ChatParticipantList
        {
            get
            {
                return _chatParticipantList;
            }

            set
            {
                _chatParticipantList = value;
                RaisePropertyChanged();
            }
        }

        public bool IsParticipantFound
        {
            get
            {
                return _isParticipantFound;
            }

            set
            {
                _isParticipantFound = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<MemberThreadInfo> ParticipantsChatThreads
        {
            get
            {
                return _participantsChatThreads;
            }

            set
            {
                _participantsChatThreads = value;
                RaisePropertyChanged();
            }
        }

        public bool IsParticipantDropDownOpen
        {
            get
            {
                return _isParticipantDropDownOpen;
            }

            set
            {
                _isParticipantDropDownOpen = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedParticipantName
        {
            get
            {
                return _selectedParticipantName;
            }

            set
            {
                _selectedParticipantName = value;
                RaisePropertyChanged();
            }
        }

        public string GroupChatName
        {
            get
            {
                return _groupChatName;
            }

            set
            {
                _groupChatName = value;
                RaisePropertyChanged();
            }
        }

        public string CurrentChatName
        {
            get
            {
                return GlobalInstance.CurrentChatName;
            }

            set
            {
                GlobalInstance.CurrentChatName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Setting a participant ticks that entry, updates SelectedParticipantName and sends a
        /// PrivateChat ParticipantList message. A null value leaves the stored participant
        /// unchanged and sends nothing, but the change is still raised. The loader is switched on
        /// and off around this synchronous work.
        /// </summary>
        public MemberInfo SelectedPrivateParticipant
        {
            get
            {
                return _selectedPrivateParticipant;
            }

            set
            {
                LoaderVisibility = true;

                if (value != null)
                {
                    UpdateToPanleList(value);
                    _selectedPrivateParticipant = value;
                }

                SendPrivateChatNotification(value);

                LoaderVisibility = false;

                RaisePropertyChanged();
            }
        }

        public bool ChatLoaderVisibility
        {
            get
            {
                return _chatLoaderVisibility;
            }

            set
            {
                _chatLoaderVisibility = value;
                RaisePropertyChanged();
            }
        }

        public bool IsThreadForChatCalled
        {

            get
            {
                return _isThreadForChatcalled;
            }
            set
            {
                _isThreadForChatcalled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsInCall
        {
            get
            {
                // Each read copies BaseGlobalVariables.Instance.CallIsOn into the field without
                // raising a change. Reads therefore return the global call state, whatever was
                // last set here.
                if (_isInCall != BaseGlobalVariables.Instance.CallIsOn)
                {
                    _isInCall = BaseGlobalVariables.Instance.CallIsOn;
                }

                return _isInCall;
            }

            set
            {
                _isInCall = value;
                RaisePropertyChanged();
            }
        }

        public bool IsGuest
        {
            get
            {
                return _isGuest;
            }

            set
            {
                _isGuest = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Updated from each loaded history page. While it is false, scrolling up loads nothing
        /// more.
        /// </summary>
        public bool IsMoreChatAvailable
        {
            get
            {
                return _isMoreChatAvailable;
            }

            set
            {
                _isMoreChatAvailable = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatsVisible
        {
            get
            {
                return _isChatsVisible;
            }

            set
            {
                _isChatsVisible = value;
                RaisePropertyChanged(nameof(IsChatsVisible));
            }
        }

        public bool IsNewMessage
        {
            get
            {
                return _isNewMessage;
            }

            set
            {
                _isNewMessage = value;
                RaisePropertyChanged(nameof(IsNewMessage));
            }
        }

        public bool IsEnableGlobalSearch
        {
            get
            {
                return _isEnableGlobalSearch;
            }
            set
            {
                _isEnableGlobalSearch = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatPanelEnable
        {
            get
            {
                return _isChatPanelEnable;
            }
            set
            {
                _isChatPanelEnable = value;
                RaisePropertyChanged();
            }
        }

        public bool IsToPanelDropDown
        {
            get
            {
                return _isToPanelDropDown;
            }
            set
            {
                _isToPanelDropDown = value;
                RaisePropertyChanged();
            }
        }

        public bool IsClassRoomMode
        {
            get
            {
                return _isClassRoomMode;
            }
            set
            {
                _isClassRoomMode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Result of the latest preview request. OpenPreviewMethod clears it, Preview_DoWork fills
        /// it on the worker thread, and Attachment_RunWorkerCompleted opens it when it is set.
        /// </summary>
        public FilePreviewModel FilePreview { get; set; }

        public bool IsAttachmentButtonVisible
        {
            get
            {
                return GlobalInstance.IsAttachmentButtonVisible;
            }
            set
            {
                GlobalInstance.IsAttachmentButtonVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }
            set
            {
                _canDelete = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDownloadEnable
        {
            get
            {
                return _isDownloadEnable;
            }
            set
            {
                _isDownloadEnable = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedMessageId
        {
            get
            {
                return _selectedMessageId;
            }
            set
            {
                _selectedMessageId = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedObjectKey
        {
            get
            {
                return _selectedObjectKey;
            }
            set
            {
                _selectedObjectKey = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedFileUrl
        {
            get
            {
                return _selectedFileUrl;
            }
            set
            {
                _selectedFileUrl = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedFileName
        {
            get
            {
                return _selectedFileName;
            }
            set
            {
                _selectedFileName = value;
                RaisePropertyChanged();
            }
        }

        public string PreviewDetail
        {
            get
            {
                return _previewDetail;
            }
            set
            {
                _previewDetail = value;
                RaisePropertyChanged();
            }
        }

        public byte[] PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                _previewImage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Covers the whole upload-and-send cycle. It is set when a file is picked and cleared in
        /// three cases: after the message carrying the attachment is posted, on cancel, or on
        /// upload failure.
        /// </summary>
        public bool IsUploading
        {
            get
            {
                return _isUploading;
            }
            set
            {
                _isUploading = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Together with DocumentSavedMessage, this drives the status banner. Besides downloads, it
        /// reports upload failures, formatting problems, deleted messages and the not-part-of-group
        /// error.
        /// </summary>
        public bool IsDocumentDownloaded
        {
            get
            {
                return _isDocumentDownloaded;
            }
            set
            {
                _isDocumentDownloaded = value;
                RaisePropertyChanged();
            }
        }

        public string DocumentSavedMessage
        {
            get
            {
                return _documentSavedMessage;
            }
            set
            {
                _documentSavedMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Covers only the transfer itself. It is cleared when the upload succeeds or fails, and
        /// also when a message is displayed while it is set.
        /// </summary>
        public bool IsFileUploading
        {
            get
            {
                return _isFileUploading;
            }
            set
            {
                _isFileUploading = value;
                RaisePropertyChanged();
            }
        }

        public string UploadingFileLength
        {
            get
            {
                return _uploadingFileLength;
            }
            set
            {
                _uploadingFileLength = value;
                RaisePropertyChanged();
            }
        }

        public ChatAttachmentDto SelectedChatAttachment
        {
            get
            {
                return _selectedChatAttachment;
            }
            set
            {
                _selectedChatAttachment = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each read recomputes the flag from UploadingFileName and stores it, so a value set
        /// through the setter lasts only until the next read. The other file-type properties below
        /// work the same way.
        /// </summary>
        public bool IsDocument
        {
            get => _isDocument = IsDocumentMethod;
            set
            {
                _isDocument = value;
                RaisePropertyChanged();
            }
        }

        public bool IsImage
        {
            get => _isImage = IsImageMethod;
            set
            {
                _isImage = value;
                RaisePropertyChanged();
            }
        }

        public bool IsVideo
        {
            get => _isVideo = IsVideoMethod;
            set
            {
                _isVideo = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAudioFile
        {
            get => _isAudioFile = IsAudioFileMethod;
            set
            {
                _isAudioFile = value;
                RaisePropertyChanged();
            }
        }

        public bool IsExcel
        {
            get => _isExcel = IsExcelMethod;
            set
            {
                _isExcel = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPDF
        {
            get => _isPDF = IsPDFMethod;
            set
            {
                _isPDF = value;
                RaisePropertyChanged();
            }
        }

        public bool IsZip
        {
            get => _isZip = IsZipMethod;
            set
            {
                _isZip = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True when the uploading file matches none of the seven extension lists, including when
        /// UploadingFileName is null.
        /// </summary>
        public bool IsAnyOtherDocument
        {
            get
            {
                return !IsImage && !IsVideo && !IsAudioFile && !IsDocument && !IsExcel && !IsPDF && !IsZip;
            }
        }

        public string UploadingFileName
        {
            get
            {
                return _uploadingFileName;
            }
            // Setting the name raises changes for every file-type flag, because their getters
            // derive from it.
            set
            {
                _uploadingFileName = value;
                RaisePropertyChanged("UploadingFileName");
                RaisePropertyChanged("IsDocument");
                RaisePropertyChanged("IsImage");
                RaisePropertyChanged("IsVideo");
                RaisePropertyChanged("IsAudioFile");
                RaisePropertyChanged("IsExcel");
                RaisePropertyChanged("IsPDF");
                RaisePropertyChanged("IsZip");
                RaisePropertyChanged("IsAnyOtherDocument");
            }
        }

        /// <summary>
        /// LoadScrollMessageAsync clears this before loading an older page. While it is true,
        /// IsFreshChat can snap the view back to the end and IsStillChatAvailable stays false.
        /// </summary>
        public bool IsFreshChatLoaded { get; set; }

        public bool IsDownloadVisiblity
        {
            get
            {
                return isDownloadVisiblity;
            }
            set
            {
                isDownloadVisiblity = value;
                RaisePropertyChanged();
            }
        }

        public double InCallChatViewHeight
        {
            get
            {
                return inCallChatViewHeight;
            }

            set
            {
                inCallChatViewHeight = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAttachmentUploadBtnVisible
        {
            get
            {
                return isAttachmentUploadBtnVisible;
            }

            set
            {
                isAttachmentUploadBtnVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsChatPanelVisible
        {
            get
            {
                return _isChatPanelVisible;
            }
            set
            {
                _isChatPanelVisible = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the services, starts with an empty ChatList and creates a text formatter marked
        /// as not coming from the call window. It then subscribes to NotificationMessageForChat,
        /// whose handler refreshes attachment visibility, and to ClosePreviewPanel, whose handler
        /// ends the preview-in-progress state.
        /// </summary>
        public ChatBaseViewModel(IChatModel chatModel, IAttachmentModel attachmentModel, IDialogService dialogService, IJoinMeetingModel joinMeetingModel, IServiceUtility serviceUtility, IDirectCallingModel directCallingModel, ITaltalixCloudLoginModel taltalixCloudLoginModel, IChatService chatService, IConferenceService conferenceService) : base(dialogService)
        {
            _chatModel = chatModel;
            _chatService = chatService;
            _serviceUtility = serviceUtility;
            _attachmentModel = attachmentModel;
            _joinMeetingModel = joinMeetingModel;
            _directCallingModel = directCallingModel;
            _taltalixCloudLoginModel = taltalixCloudLoginModel;
            _conferenceService = conferenceService;
            ChatList = new ObservableCollection<ChatMessageDto>();

            DorriVoTextFormatterViewModel = new DorriVoTextFormatterViewModel(DialogService);
            if (DorriVoTextFormatterViewModel != null)
            {
                DorriVoTextFormatterViewModel.IsFromCallWindow = false;
            }

            DefaultChatText = DorriVo.Common.Properties.Resources.Str_WhatsOnYourMind;
            MessengerInstance.Register<NotificationMessageForChat>(this, new Action<NotificationMessageForChat>(ChatNotification));
            MessengerInstance.Register<ClosePreviewPanel>(this, new Action<ClosePreviewPanel>(ClosePreviewPanel));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each flag takes the lowercased extension of UploadingFileName, dot included, and looks
        /// it up in a comma-separated app setting. For Report.PDF the extension becomes .pdf, which
        /// matches a PDFFileExtensions entry written exactly as .pdf. Entries are not trimmed, so a
        /// space after a comma becomes part of the next entry. Each setting key must exist, because
        /// Split is called on the value read.
        /// </summary>
        private bool IsZipMethod => UploadingFileName != null && ConfigurationManager.AppSettings["ZipFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());
        private bool IsPDFMethod => UploadingFileName != null && ConfigurationManager.AppSettings["PDFFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());

        private bool IsExcelMethod => UploadingFileName != null && ConfigurationManager.AppSettings["ExcelFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());

        private bool IsAudioFileMethod => UploadingFileName != null && ConfigurationManager.AppSettings["AudioFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());

        private bool IsVideoMethod => UploadingFileName != null && ConfigurationManager.AppSettings["VideoFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());
        private bool IsImageMethod => UploadingFileName != null && ConfigurationManager.AppSettings["ImageFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());

        private bool IsDocumentMethod => UploadingFileName != null && ConfigurationManager.AppSettings["DocumentFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(UploadingFileName).ToLowerInvariant());
        #endregion

        #region Chat Method
        /// <summary>
        /// Runs synchronously on the UI dispatcher. A non-null participant sends PrivateChat with
        /// type ParticipantList, and exceptions raised during the send are logged rather than
        /// passed back to the setter.
        /// </summary>
        private void SendPrivateChatNotification(MemberInfo value)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (value != null)
                    {
                        MessengerInstance.Send(new PrivateChat { Type = "ParticipantList" });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, "SendPrivateChatNotification");
                }

            });
        }


        /// <summary>
        /// Refreshes every participant's display name and moves the tick to the entry whose _id
        /// matches value; all other entries lose their tick. The matched entry's new-message flag
        /// is cleared, and its name becomes SelectedParticipantName, with the all entry shown as
        /// the resource text.
        /// </summary>
        private void UpdateToPanleList(MemberInfo value)
        {
            if (!_isPopupStaysOpen)
            {
                IsParticipantDropDownOpen = false;
            }

            foreach (var memberInfo in ChatParticipantList)
            {
                if (memberInfo != null)
                {
                    // First and last name are joined by a space. TrimEnd drops the trailing space
                    // when the last name is empty or null, so name X with no last name gives X.
                    memberInfo.participantName = (memberInfo.name + " " + memberInfo.lname).TrimEnd();

                    if (memberInfo._id == value?._id)
                    {
                        memberInfo.IsTick = true;
                        memberInfo.IsNewMessage = false;
                        SelectedParticipantName = memberInfo.name == DorriVo.Common.Properties.Resources.StrAll ? DorriVo.Common.Properties.Resources.StrAll : memberInfo?.participantName;

                    }
                    else
                    {
                        memberInfo.IsTick = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds and posts a message from the text formatter plus any pending attachments. The
        /// work runs inside a dispatcher lambda whose awaits are not awaited here, so SendChat
        /// returns before the post has finished. Passing true as commandParam sends the greeting
        /// instead of the typed text.
        /// </summary>
        protected void SendChat(object commandParam, string currentThreadId, bool isGroup = false, string dorriVoId = null)
        {
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                Logger.Instance.Info(_entityIdentification, $"Send chat start >>", true, nameof(SendChat));

                try
                {
                    _isMessageInProgress = true;

                    IsParticipantDropDownOpen = false;

                    var isSignalHi = false;

                    // A boolean true replaces the editor text with a line break followed by the
                    // greeting. isSignalHi then makes ValidateChatMessage skip the
                    // HTML-to-Markdown conversion.
                    if (commandParam is bool isShown && isShown)
                    {
                        DorriVoTextFormatterViewModel.MessageText = $"\n\r{DorriVo.Common.Properties.Resources.strHi}";
                        isSignalHi = true;
                    }

                    // Cleared first, so that an empty editor leaves MessageText empty rather than
                    // holding the previous message.
                    MessageText = string.Empty;

                    if (!string.IsNullOrWhiteSpace(DorriVoTextFormatterViewModel.MessageText))
                    {
                        MessageText = DorriVoTextFormatterViewModel.MessageText;
                    }

                    // Nothing is posted when there is neither text nor a pending attachment.
                    if (!string.IsNullOrWhiteSpace(MessageText) || _attachments.Any())
                    {
                        // ValidateChatMessage returns true when the message must not be sent.
                        if (ValidateChatMessage(isSignalHi, out ChatMessagePostModel chatPostModel))
                        {
                            return;
                        }

                        await PostChatMessage(chatPostModel, currentThreadId, dorriVoId, isGroup);
                    }

                    Logger.Instance.Info(_entityIdentification, $"Send chat completed >>", true, nameof(SendChat));
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, ex, nameof(SendChat));
                }
                finally
                {
                    // Runs on success, on a validation stop and on an exception alike, so the
                    // loader shown by ValidateAttachments is hidden in every case.
                    _isMessageInProgress = false;
                    LoaderVisibility = false;
                }
            });
        }

        /// <summary>
        /// Returns true to stop the send, or false to go on with chatPostModel filled. Typed text
        /// is first converted from the editor's HTML to Markdown. The send stops in three cases:
        /// the formatter rejects the trimmed text, the text is empty while attachments are
        /// disabled, or HTML tags survive the conversion, which shows the formatting-issue message
        /// in the status banner.
        /// </summary>
        protected virtual bool ValidateChatMessage(bool signalHi, out ChatMessagePostModel chatPostModel)
        {
            chatPostModel = new ChatMessagePostModel();

            var convertedMessage = signalHi ? MessageText : DorriVo.Converters.HtmlConverter.HtmlToMarkdownConverter.Convert(MessageText);

            if (!DorriVoTextFormatterViewModel.Validate(convertedMessage.Trim())
                || (string.IsNullOrEmpty(convertedMessage.Trim()) && !IsChatAttachmentEnable))
            {
                return true;
            }

            if (CustomValidation.IsTextContainHtmlTag(convertedMessage))
            {
                IsDocumentDownloaded = true;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.strFormattingIssue;
                return true;
            }

            ValidateAttachments(chatPostModel, convertedMessage);
            return false;
        }

        /// <summary>
        /// Puts the trimmed text into the message component and, when attachments are pending, the
        /// _attachments list object itself. The loader is switched on only when there is text or an
        /// attachment to send.
        /// </summary>
        private void ValidateAttachments(ChatMessagePostModel chatPostModel, string convertedMessage)
        {
            chatPostModel.messageComponent = new MessageComponent { text = convertedMessage.Trim(), };

            if (string.IsNullOrEmpty(chatPostModel.messageComponent.text) && !_attachments.Any())
            {
                return;
            }

            LoaderVisibility = true;

            if (_attachments.Any())
            {
                chatPostModel.messageComponent.attachments = _attachments;
            }
        }

        /// <summary>
        /// Parses the post result and shows it unless a message with the same _id is already in
        /// ChatList, so a message already present is not added twice. Only when it is shown are the
        /// thread's time and last message id updated.
        /// </summary>
        private async Task DisplaySentChatMessage(ServiceResult<Message> serviceResult, ChatThreadDto chatThread)
        {
            var result = await _serviceUtility.ParseResult(serviceResult, DialogService, false);

            var isChatAvailable = ChatList.Any(chat => chat.MessageInDetailList.Any(x => x.MessageId == result._id));

            if (!isChatAvailable)
            {
                UpdateChatThreadCollection(chatThread?.Id, result.mOn, result._id);
                await DisplayMessage(result, chatThread);
            }
        }

        /// <summary>
        /// Posts the message. On success it refreshes thread state, shows the returned message,
        /// resets upload and editor state, and scrolls to the end. A null result or one with
        /// HasError goes to DisplayPostError and hides the loader; in that case pending attachments
        /// and the editor text are kept.
        /// </summary>
        protected async Task PostChatMessage(ChatMessagePostModel chatPostModel, string currentThreadId, string dorriVoId, bool isGroup = false)
        {
            chatPostModel.dorrivoId = dorriVoId;
            var serviceResult = await _chatService.PostMessage(chatPostModel, currentThreadId, GAConstants.GA_Chat, GAConstants.GA_ChatMessage, true, isGroup);

            if (serviceResult != null && !serviceResult.HasError)
            {
                // Runs before the message is shown, so ChatList exists and a reload of the thread
                // list is requested if the thread is new.
                RefreshChatThread(currentThreadId, dorriVoId);

                // A dorriVoId marks a send from outside the selected-thread flow. In that case
                // the current thread is used rather than the selected one.
                var currChatThread = string.IsNullOrEmpty(dorriVoId) ? SelectedChatThread : _currentChatThread;

                await DisplaySentChatMessage(serviceResult, currChatThread);
                // IsUploading stays true from file selection until the message carrying the upload
                // is posted; this is where that cycle ends.
                if (_attachments.Any())
                {
                    IsUploading = false;
                }

                // A new list rather than Clear, so the list already placed in chatPostModel keeps
                // its items.
                _attachments = new List<DorriVo.Entities.RequestModels.Attachments>();

                NoChatHistoryFound = !ChatList.Any();
                IsChatHistoryFound = !NoChatHistoryFound;

                MessageText = string.Empty;
                ResetMessageText();
                _scroll?.ScrollToEnd();
            }
            else
            {
                DisplayPostError(serviceResult);
                LoaderVisibility = false;
            }
        }

        private void DisplayPostError(ServiceResult<Message> serviceResult)
        {
            // Only the server message Thread not found is shown to the user, as the
            // not-part-of-group banner. Other post errors are not displayed here.
            if (serviceResult?.Message == "Thread not found")
            {
                IsDocumentDownloaded = true;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.NotPartOfGroup;
            }
        }

        /// <summary>
        /// Makes sure ChatList exists and clears the no-history flag before the new message is
        /// shown.
        /// </summary>
        private void RefreshChatThread(string currentThreadId, string dorriVoId)
        {
            NoChatHistoryFound = false;
            ChatList = ChatList ?? new ObservableCollection<ChatMessageDto>();
            var isAvailableThread = GlobalInstance.ChatThreadCollection?.Any(x => x.Id == currentThreadId) == true;

            // An unknown thread after a normal send was newly created on the server, so the thread
            // list is asked to reload. Sends with a dorriVoId skip this.
            if (!isAvailableThread && dorriVoId == null)
            {
                MessengerInstance.Send(new RefreshChatThreadsMessage());
            }
        }

        /// <summary>
        /// Shows an incoming message unless it is empty or already listed. A message with a message
        /// component but no text, no system message and no attachments is skipped. A message
        /// without a message component goes ahead.
        /// </summary>
        protected async Task DisplayChatMessage(Message chatMsgComponent, ChatThreadDto chatThread = null)
        {
            try
            {
                var messageText = chatMsgComponent.messageComponent?.text;

                if (chatMsgComponent.messageComponent != null)
                {
                    if (string.IsNullOrEmpty(chatMsgComponent.systemComponent?.message)
                        && string.IsNullOrEmpty(messageText)
                        && !chatMsgComponent.messageComponent.attachments.Any())
                    {
                        return;
                    }
                }

                ChatList = ChatList ?? new ObservableCollection<ChatMessageDto>();

                var isChatAvailable = ChatList.Any(chat => chat.MessageInDetailList.Any(x => x.MessageId == chatMsgComponent._id));

                if (!isChatAvailable)
                {
                    await DisplayMessage(chatMsgComponent, chatThread);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DisplayChatMessage));
            }
        }

        /// <summary>
        /// Computes the file permission for this message against the thread's members, then lets
        /// the chat model rebuild ChatList with the message added. The attachment list and count
        /// are taken back from the request object only when the message carries attachments.
        /// Afterwards the message is marked read, and the history flags are set from whether
        /// ChatList has items.
        /// </summary>
        protected virtual async Task DisplayMessage(Message chatMsgComponent, ChatThreadDto chatThread)
        {
            try
            {
                ObservableCollection<MemberInfo> memberInfoes = GetMemberInfo(chatThread);
                _filePreviewAndDownloadAccess = _chatModel.FilePermission(PreviewAndDownloadAccess, memberInfoes, chatMsgComponent);
                var messageObj = new DisplayChatMessages
                {
                    currentThreadId = chatThread?.Id,
                    chatList = ChatList,
                    attachmentList = AttachmentList,
                    messageDetail = chatMsgComponent,
                    scroll = _scroll,
                    isChatAttachmentEnable = IsChatAttachmentEnable,
                    previewAndDownloadAccess = _filePreviewAndDownloadAccess,
                    localFolder = _localFolder,
                    chatSendButton = false
                };
                ChatList = _chatModel.DisplayMessagesToChatWindow(messageObj);
                 
                if (chatMsgComponent.messageComponent?.attachments?.Count > 0)
                {
                    AttachmentList = messageObj.attachmentList;
                    TotalFileAttachmentCount = AttachmentList?.Count ?? 0;
                }

                // During a call, while the chat is hidden, the new-message indicator is raised.
                if (BaseGlobalVariables.Instance.CallIsOn && !IsChatsVisible)
                {
                    IsNewMessage = true;
                }

                // A message shown while an upload is in progress ends the upload state and clears
                // the editor.
                if (IsFileUploading)
                {
                    LoaderVisibility = false;
                    IsFileUploading = false;

                    ResetMessageText();
                }

                // Only this message's id is marked read, using the chat model's page counter
                // rather than _historyCurrentPage.
                var messageIds = new List<string>() { chatMsgComponent._id };
                await _chatModel.MarkAsRead(DialogService, chatThread?.Id, messageIds, _chatModel.HistoryCurrentPage, chatThread);

                NoChatHistoryFound = !ChatList.Any();
                IsChatHistoryFound = !NoChatHistoryFound;

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, nameof(DisplayMessage), ex);
            }
        }

        protected void ResetMessageText()
        {
            if (DorriVoTextFormatterViewModel != null)
            {
                DorriVoTextFormatterViewModel.MessageText = string.Empty;
            }
        }

        /// <summary>
        /// A null thread gives an empty collection. Thread members are mapped to MemberInfo through
        /// the static AutoMapper Mapper.
        /// </summary>
        private ObservableCollection<MemberInfo> GetMemberInfo(ChatThreadDto chatThread)
        {
            ObservableCollection<MemberInfo> memberInfos = new ObservableCollection<MemberInfo>();
            if (chatThread == null)
            {
                return memberInfos;
            }
            // Before any message is shown, and in a chat with no To panel (outside a call), permission
            // is checked against the thread's own members. Otherwise it is checked against the
            // participant list of the To panel.
            if (chatThread.Members != null && (!ChatList.Any() || ChatParticipantList == null))
            {
                memberInfos = new ObservableCollection<MemberInfo>(chatThread.Members.Select(memberResult => Mapper.Map<MemberInfo>(memberResult)).ToList());
            }
            else
            {
                memberInfos = ChatParticipantList;
            }

            return memberInfos;
        }

        /// <summary>
        /// Stamps the matching entry of GlobalInstance.AllChatMessagesModelList with this message's
        /// id and time. A missing thread id, message or list entry leaves everything unchanged.
        /// </summary>
        protected void UpdateLastMessageId(Message chatMsgComponent, string currentThreadId)
        {
            if (string.IsNullOrEmpty(currentThreadId) || chatMsgComponent == null)
            {
                return;
            }

            var lastChatMessage = GlobalInstance.AllChatMessagesModelList?.FirstOrDefault(x => x.Id == currentThreadId);
            if (lastChatMessage != null)
            {
                lastChatMessage.LastMessageId = chatMsgComponent._id;
                lastChatMessage.MOn = chatMsgComponent.mOn;
            }
        }

        /// <summary>
        /// Handles each scroll change of the message list. It keeps the newest messages in view on
        /// first load, moves the view off the top when more history exists, and loads an older page
        /// when the user scrolls up past the threshold. The event's ScrollViewer is kept for later
        /// ScrollToEnd calls after a post.
        /// </summary>
        protected async Task ScrollMessageCommandMethodAsync(ScrollChangedEventArgs e, ChatThreadDto chatThread = null)
        {
            try
            {
                ChatList = ChatList ?? new ObservableCollection<ChatMessageDto>();

                _scroll = (ScrollViewer)e.OriginalSource;

                // Checked before _isChatHistoryLoaded is set, so the first event after
                // construction always scrolls to the end.
                if (IsFreshChat(e.VerticalChange))
                {
                    _scroll.ScrollToEnd();
                }

                _isChatHistoryLoaded = true;

                // When the event reports no movement and more history exists outside a fresh load,
                // the offset is set to one viewport height plus 50 units, which moves the view
                // down from the top.
                if (IsStillChatAvailable(e.VerticalChange))
                {
                    _scroll.ScrollToVerticalOffset(e.ViewportHeight + 50);
                }

                if (e.VerticalChange < 0)
                {
                    // Share of the scrollable range above the viewport, capped at 100, then turned
                    // into distance from the bottom. With VerticalOffset 100, ExtentHeight 1100
                    // and ViewportHeight 500, 100*100/600 is about 16.7, cast to 16, so percent is
                    // 84 and a page is loaded.
                    var percent = (int)Math.Min((100 * e.VerticalOffset) / (e.ExtentHeight - e.ViewportHeight), 100);
                    percent = 100 - percent; // this will calculate how much we have scrolled

                    await LoadScrollMessageAsync(percent, chatThread);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "ScrollMessageCommandMethod", ex);
            }
            finally
            {
                if (!IsDocument)
                {
                    LoaderVisibility = false;
                }
            }
        }

        /// <summary>
        /// True before the first scroll event. After a fresh load, it is also true when the event
        /// did not move or moved down more than 150 units. For example, a change of 200 after a
        /// fresh load scrolls to the end, while a change of 40 does not.
        /// </summary>
        private bool IsFreshChat(double verticalChange) => !_isChatHistoryLoaded || (IsFreshChatLoaded && (verticalChange == 0 || verticalChange > 150));

        /// <summary>
        /// True only when the event carries no movement, more history exists and the chat was not
        /// just freshly loaded.
        /// </summary>
        private bool IsStillChatAvailable(double verticalChange) => verticalChange == 0 && IsMoreChatAvailable && !IsFreshChatLoaded;

        /// <summary>
        /// Loads the next older page once the user is at least 75 percent of the way up, more
        /// history exists, ChatList has items and no load is running. LoaderVisibility acts as the
        /// busy flag: it is set before the request, so scroll events during the request skip the
        /// load. IsFreshChatLoaded is cleared so that later events do not jump back to the end.
        /// </summary>
        private async Task LoadScrollMessageAsync(int percent, ChatThreadDto chatThread)
        {
            if (percent >= 75 && !LoaderVisibility && IsMoreChatAvailable && ChatList.Any())
            {
                LoaderVisibility = true;
                IsFreshChatLoaded = false;
                _historyCurrentPage += 1;

                DorriVo.Entities.RequestModels.ScrollMessageCommand scrollModel = GetScrollModel(chatThread);
                var chatHistoryModel = await _chatModel.ScrollMessageCommandMethod(DialogService, scrollModel);
                var updatedChatMessages = chatHistoryModel.MessageList;
                UpdateChatResult(chatHistoryModel, chatThread);
                _messageIds = _chatModel.GetMessageIdsListForMarkRead(updatedChatMessages, _messageIds);
                IsMoreChatAvailable = chatHistoryModel.IsMoreChatAvailable;
                await _chatModel.MarkAsRead(DialogService, chatThread?.Id, _messageIds, _chatModel.HistoryCurrentPage, chatThread);
            }
        }

        /// <summary>
        /// Uses the given thread's id, falling back to _currentChatThread when the thread or its id
        /// is missing; in that case _currentChatThread must be set. The request also carries the
        /// current page number and the member list used for file permissions.
        /// </summary>
        private DorriVo.Entities.RequestModels.ScrollMessageCommand GetScrollModel(ChatThreadDto chatThread)
        {
            var currThreadId = !string.IsNullOrEmpty(chatThread?.Id) ? chatThread?.Id : _currentChatThread.Id;

            return new DorriVo.Entities.RequestModels.ScrollMessageCommand
            {
                currThreadId = currThreadId,
                chatList = ChatList,
                isChatAttachmentEnable = IsChatAttachmentEnable,
                previewAndDownloadAccess = PreviewAndDownloadAccess,
                localFolder = _localFolder,
                historyCurrentPage = _historyCurrentPage,
                isScrolledToTop = true,
                memberInfo = GetMemberInfo(chatThread)
            };
        }

        /// <summary>
        /// Takes the new ChatList only when the model returned one, and updates the thread's unread
        /// badge. History is marked as found when the total is positive; a total of zero leaves the
        /// history flags as they were.
        /// </summary>
        private void UpdateChatResult(ChatHistoryModel chatHistoryModel, ChatThreadDto chatThread)
        {
            if (chatHistoryModel.ChatMessages != null)
            {
                ChatList = chatHistoryModel.ChatMessages;
            }

            if (chatThread != null)
            {
                chatThread.UnreadCount = chatHistoryModel.UnreadMessageCount;
                chatThread.UnreadCountVisible = chatThread.UnreadCount > 0;
            }

            if (chatHistoryModel.TotalMessageCount > 0)
            {
                NoChatHistoryFound = false;
                IsChatHistoryFound = true;
            }
        }
        #endregion

        #region Attachment Methods
        /// <summary>
        /// Acts only while IsUploading is true. It cancels the upload worker and its token, and
        /// drops any pending attachments.
        /// </summary>
        public void CancelUploading()
        {
            if (IsUploading)
            {
                if (_taltalixFileUploadWorker != null)
                {
                    _taltalixFileUploadWorker.CancelAsync();
                    _taltalixFileUploadWorker.CancellationToken.Cancel();
                }

                _attachments = new List<DorriVo.Entities.RequestModels.Attachments>();
                IsUploading = false;
            }
        }

        public void CloseUploadingMethod()
        {
            CancelUploading();
        }

        /// <summary>
        /// Worker handler for downloads. The argument list holds the folder, file name, URL and
        /// thread id in that order, as built by FileDownloadBackgroundWorker. Being async void, it
        /// hands control back to the worker at its first await, so the worker reports completion
        /// before the download ends. The download is refused with a dialog unless both the global
        /// and the per-message access flags are true.
        /// </summary>
        protected async void Download_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<string> result = e.Argument as List<string>;
                string localFolderPath = result?[0];
                string fileName = result?[1];
                string fileUrl = result?[2];
                string currentThreadId = result?[3];

                if (!PreviewAndDownloadAccess || !_filePreviewAndDownloadAccess)
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.AttachmentAccessNotAllow, DorriVo.Common.Properties.Resources.DorriVoTitle, true, "");
                    return;
                }

                await FileDownload(localFolderPath, fileName, fileUrl, currentThreadId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(Download_DoWork));
            }
        }

        /// <summary>
        /// Shows the download-started banner and downloads through the attachment model. It then
        /// shows success or failure and records a TrackGAEvent. On success, a non-null target
        /// folder is opened with Process.Start, which hands the path to the shell.
        /// </summary>
        protected virtual async Task FileDownload(string localFolder, string fileName, string fileUrl, string chatThreadId)
        {
            IsDocumentDownloaded = true;
            DocumentSavedMessage = DorriVo.Common.Properties.Resources.DownloadStarted;

            if (await _attachmentModel.DownloadFile(localFolder, fileName, fileUrl, chatThreadId))
            {
                IsDocumentDownloaded = true;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.AttachmentDownloaded;
                if (localFolder != null)
                {
                    Process.Start(localFolder);
                }

                _serviceUtility.TrackGAEvent(GAConstants.GA_OutsideCallChatAttachment, GAConstants.GA_DownloadFileSuccessfully, GAConstants.GA_OutsideCallChatAttachment);
            }
            else
            {
                IsDocumentDownloaded = false;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.AttachmentDownloadFailed;
                _serviceUtility.TrackGAEvent(GAConstants.GA_OutsideCallChatAttachment, GAConstants.GA_DownloadFileFailed, GAConstants.GA_OutsideCallChatAttachment);
            }
        }

        /// <summary>
        /// Opens the media preview for a non-null URL. The view and its view model come from
        /// ViewModelLocator; the title is set and the URL is sent as a PlayMedia message before the
        /// overlay opens. If the view's DataContext is not a VideoPreViewModel, nothing opens.
        /// </summary>
        private void PlayVideo(string videoUrl, string previewWindowTitle)
        {
            try
            {
                if (videoUrl != null)
                {
                    var videoPreView = ViewModelLocator.GetView<VideoPreViewModel>(false) as VideoPreview;
                    if (!(videoPreView?.DataContext is VideoPreViewModel latestViewModel))
                    {
                        return;
                    }

                    latestViewModel.DialogService = DialogService;
                    latestViewModel.PreviewWindowTitle = previewWindowTitle;
                    MessengerInstance.Send(new PlayMedia { Uri = videoUrl });
                    OpenPlayVideoPreview(videoPreView, latestViewModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(PlayVideo));
            }
        }

        /// <summary>
        /// Sizes the preview to the main window minus 20 units in each direction; an 800 by 600
        /// window gives 780 by 580.
        /// </summary>
        protected virtual void OpenPlayVideoPreview(VideoPreview videoPreView, VideoPreViewModel latestViewModel)
        {
            videoPreView.Height = App.Current.MainWindow.ActualHeight - 20;
            videoPreView.Width = App.Current.MainWindow.ActualWidth - 20;
            latestViewModel.OpenOverlayViews(videoPreView);
        }

        /// <summary>
        /// Starts a new upload worker for one file after cancelling any previous one. The argument
        /// list holds the full path, the bare file name and the thread id, and Upload_DoWork reads
        /// them in that order. The thread name is the current time as a file-time number. Offline,
        /// no worker starts.
        /// </summary>
        private void StartTheWorker(string fileName, string safeName, string chatThreadId)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }

            if (_taltalixFileUploadWorker != null)
            {
                _taltalixFileUploadWorker.CancelAsync();
                _taltalixFileUploadWorker.CancellationToken.Cancel();
            }

            var cancellationToken = new CancellationTokenSource();

            _taltalixFileUploadWorker = new DorriVoBackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true,
                ThreadName = DateTime.Now.ToFileTime().ToString(),
                CancellationToken = cancellationToken
            };

            _taltalixFileUploadWorker.DoWork += new DoWorkEventHandler(Upload_DoWork);

            var argList = new List<string> { fileName, safeName, chatThreadId };
            _taltalixFileUploadWorker.RunWorkerAsync(argList);
        }

        /// <summary>
        /// Lets the user pick one file and starts its upload; it runs under _readLock, so
        /// overlapping calls wait. Attachments are enabled only with a cloud login: a missing
        /// session or authorization token triggers a login first, and if the login flag is still
        /// false a failure dialog ends the call. The file is refused when the dialog returns no
        /// name, when its extension is exactly .exe, or when it exceeds AppConfigSettings.FileSize
        /// megabytes.
        /// </summary>
        public async Task PrepareBodyForUpload(string id, Window owner)
        {
            try
            {
                await _readLock.WaitAsync();

                IsParticipantDropDownOpen = false;
                IsChatAttachmentEnable = GlobalInstance.IsTaltalixCloudLoggedIn;

                if (string.IsNullOrEmpty(GlobalInstance.SessoinToken) || string.IsNullOrEmpty(GlobalInstance.AuthorizationToken))
                {
                    IsChatAttachmentEnable = await _taltalixCloudLoginModel.TaltalixCloudLoging();
                }

                if (!GlobalInstance.IsTaltalixCloudLoggedIn)
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.TaltalixCloudLogInFaliure, DorriVo.Common.Properties.Resources.DorriVoTitle, true, "");
                    return;
                }

                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.ShowDialog(owner);

                if (string.IsNullOrEmpty(openDialog.FileName))
                {
                    return;
                }

                if (System.IO.Path.GetExtension(openDialog.SafeFileName) == ".exe")
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.ExeFileUploadError, DorriVo.Common.Properties.Resources.FileUpload, true, "");
                    return;
                }

                long fileSize = new System.IO.FileInfo(openDialog.FileName).Length;
                // Converts bytes to megabytes. A file of 15,728,640 bytes is 15, so with a limit
                // of 10 it is refused. A file of exactly 10 MB passes, because the test is
                // strictly greater than.
                if (fileSize / 1024f / 1024f > Convert.ToInt32(AppConfigSettings.FileSize))
                {
                    await DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.FileSizeUploadError, DorriVo.Common.Properties.Resources.FileUpload, true, "");
                    return;
                }

                // Awaits the overload that takes the dialog; the string overload it calls does the
                // actual worker start.
                await StartTheWorker(openDialog, id);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, DorriVo.Common.Properties.Resources.AttachmentLoadingFail, "RecentViewProfileMethod", ex);
            }
            finally
            {
                _readLock.Release();
            }
        }

        /// <summary>
        /// Sets the file name, which drives the file-type flags, and marks the upload as running
        /// before any worker starts. Without a session token a cloud login is tried first; the
        /// worker is started either way.
        /// </summary>
        private async Task StartTheWorker(OpenFileDialog openDialog, string id)
        {
            if (!IsConnectedToInternet())
            {
                return;
            }

            UploadingFileName = openDialog.SafeFileName;
            IsFileUploading = true;
            IsUploading = true;

            if (!string.IsNullOrEmpty(GlobalInstance.SessoinToken))
            {
                StartTheWorker(openDialog.FileName, openDialog.SafeFileName, id);
            }
            else
            {
                IsChatAttachmentEnable = await _taltalixCloudLoginModel.TaltalixCloudLoging();
                StartTheWorker(openDialog.FileName, openDialog.SafeFileName, id);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Offline, it clears the upload flags and returns. The size is
        /// shown in kilobytes with two decimals, so 2048 bytes gives 2.00 KB. Any exception resets
        /// the upload flags, shows the upload-failed banner and records a TrackGAEvent.
        /// </summary>
        private async void Upload_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    IsFileUploading = false;
                    IsUploading = false;
                    return;
                }

                List<string> result = e.Argument as List<string>;
                string filePath = result?[0];
                string FileName = result?[1];
                string chatThreadId = result?[2];

                if (filePath != null)
                {
                    var length = new System.IO.FileInfo(filePath).Length;
                    UploadingFileLength = string.Format("{0:0.00}", length / 1024f) + " KB";
                }

                var token = _taltalixFileUploadWorker.CancellationToken.Token;
                var uploadResult = await _attachmentModel.UploadAttachedFiles(chatThreadId, filePath, FileName, token);
                UpdateUploadResult(uploadResult);
            }
            catch (Exception ex)
            {
                _serviceUtility.TrackGAEvent(GAConstants.GA_OutsideCallChatAttachment, GAConstants.GA_UploadFileFailed);
                IsFileUploading = false;
                IsUploading = false;
                IsDocumentDownloaded = true;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.UploadFailed;
                Logger.Instance.Error(_entityIdentification, ex, nameof(Upload_DoWork));
            }
        }

        /// <summary>
        /// On failure, both upload flags are cleared and the failed banner is shown. On success,
        /// only the new attachment is kept in _attachments, since the list is cleared first.
        /// IsFileUploading ends, while IsUploading stays true until PostChatMessage sends the
        /// attachment.
        /// </summary>
        private void UpdateUploadResult(AttachmentUploadStatusModel uploadResult)
        {
            if (!uploadResult.IsFileUploadSucceed)
            {
                IsFileUploading = false;
                IsUploading = false;

                IsDocumentDownloaded = true;
                DocumentSavedMessage = DorriVo.Common.Properties.Resources.UploadFailed;
            }

            if (uploadResult.IsFileUploadSucceed)
            {
                _attachments.Clear();
                _attachments.Add(uploadResult.Attachments);
                IsFileUploading = false;
                _serviceUtility.TrackGAEvent(GAConstants.GA_OutsideCallChatAttachment, GAConstants.GA_UploadFileSuccessfully);
            }
        }

        /// <summary>
        /// Keeps the shared thread list in step with the latest message's time and id. An unknown
        /// or null thread id changes nothing.
        /// </summary>
        private void UpdateChatThreadCollection(string currentThreadId, DateTime mOn, string lastMessageId)
        {
            var chatThread = GlobalInstance.ChatThreadCollection?.FirstOrDefault(x => x.Id == currentThreadId);
            if (chatThread != null)
            {
                chatThread.MOn = mOn;
                chatThread.LastMessageId = lastMessageId;
            }
        }

        /// <summary>
        /// Handles download from the attachment command. It refuses offline or without a cloud
        /// login, otherwise it picks the file details and starts the download worker with the given
        /// thread id.
        /// </summary>
        protected async Task DownloadFileMethodAsync(ChatAttachmentDto commandParam, string id)
        {
            try
            {
                await _readLockDownload.WaitAsync();

                if (!IsConnectedToInternet() || ShowTaltalixCloudLogInFailureMessage())
                {
                    return;
                }

                ValidateCommonParamToGetSelectedFile(commandParam);
                FileDownloadBackgroundWorker(id);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DownloadFileMethodAsync));
            }
            finally
            {
                _readLockDownload.Release();
            }
        }

        /// <summary>
        /// Copies the URL and name from the command parameter when one is given.
        /// GetSelectedFileInfo then sets both again from SelectedChatAttachment, so
        /// SelectedChatAttachment must be non-null here, and its values are the ones used.
        /// </summary>
        protected void ValidateCommonParamToGetSelectedFile(ChatAttachmentDto commandParam)
        {
            if (commandParam != null)
            {
                SelectedFileUrl = commandParam.DownloadURL;
                SelectedFileName = commandParam.FileName;
            }

            GetSelectedFileInfo();
        }

        /// <summary>
        /// The URL is the text after the first # in ImageDownloadLink, up to any second #; for a#b
        /// it is b. Access is looked up among ChatList entries with the same message id and
        /// IsSender set. With no such entry access is granted; otherwise the entry's
        /// IsPreviewAndDownloadAccess decides.
        /// </summary>
        private void GetSelectedFileInfo()
        {
            SelectedFileUrl = SelectedChatAttachment.ImageDownloadLink.Split('#')[1];
            SelectedFileName = SelectedChatAttachment.FileName;
            var currentChat = ChatList.Select(chat => chat.MessageInDetailList.FirstOrDefault(x => x.MessageId == SelectedChatAttachment.MessageId && x.IsSender))
                                      .FirstOrDefault(x => x != null);
            _filePreviewAndDownloadAccess = currentChat == null || currentChat.IsPreviewAndDownloadAccess;
        }

        /// <summary>
        /// Returns true and shows the login-failure dialog when the cloud login flag is false. The
        /// dialog is not awaited, so the caller continues at once.
        /// </summary>
        private bool ShowTaltalixCloudLogInFailureMessage()
        {
            if (!GlobalInstance.IsTaltalixCloudLoggedIn)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.TaltalixCloudLogInFaliure, DorriVo.Common.Properties.Resources.DorriVoTitle, true, "");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Routes a preview result by its PreviewType. Image and document previews share
        /// PreviewWindow, file info opens the details page, and video previews play the URL.
        /// Unknown types are ignored.
        /// </summary>
        public void OpenWindowReceived(FilePreviewModel filePreviewModel)
        {
            try
            {
                switch (filePreviewModel.PreviewType)
                {
                    case "OpenImagePreview":
                        PreviewWindow(filePreviewModel);
                        break;
                    case "OpenDocumentPreview":
                        PreviewWindow(filePreviewModel);
                        break;
                    case "ShowAttachmentFileInfoDetails":
                        OpenAttachedFileInfoDetailsPage(filePreviewModel);
                        break;
                    case "OpenVideoPreview":
                        // The title says video when the extension is in VideoFileExtensions and
                        // audio otherwise, so any media file outside that list gets the audio
                        // title.
                        string previewWindowTitle = ConfigurationManager.AppSettings["VideoFileExtensions"].Split(',').ToList().Contains(System.IO.Path.GetExtension(filePreviewModel.FileName).ToLowerInvariant()) ? DorriVo.Common.Properties.Resources.StrVideoPreview : DorriVo.Common.Properties.Resources.StrAudioPreview;
                        PlayVideo(filePreviewModel.Url, previewWindowTitle);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenWindowReceived));
            }
        }

        /// <summary>
        /// Only the Image and Document file types have a view. For any other type the view model is
        /// built, but nothing opens.
        /// </summary>
        public void PreviewWindow(FilePreviewModel filePreviewModel)
        {
            IView view = null;
            switch (filePreviewModel.FileType)
            {
                case DorriVo.Entities.Enums.FileType.Image:
                    view = new Views.Chat.PreviewWindow();
                    break;
                case DorriVo.Entities.Enums.FileType.Document:
                    view = new Views.Chat.DocumentPreviewWindow();
                    break;
            }

            var previewViewModel = new FilePreviewViewModel(DialogService)
            {
                ChatName = ChatName,
                PreviewUrls = filePreviewModel.Url,
                PDFDocument = filePreviewModel.PdfDocument,
                IsImageGif = filePreviewModel.IsGiff,
                IsPreviewImage = filePreviewModel.IsPreviewImage,
                IsLargeImage = filePreviewModel.IsLargeImage,

            };

            if (view != null)
            {
                view.DataContext = previewViewModel;
                OpenOverlayViews(view, true);
            }
        }


        /// <summary>
        /// Closes the open overlay first, using the meeting variant when the dialog service is an
        /// IMeetingDialogService. It then opens the file details overlay with the file's size,
        /// name, extension, sharer, recorder and meeting details.
        /// </summary>
        private void OpenAttachedFileInfoDetailsPage(FilePreviewModel fileInfoModel)
        {
            IView attachedFileDetailsView = new Views.Chat.AttachmentFileInfoView
            {
                DataContext = new FilePreviewViewModel(DialogService)
                {
                    ChatName = ChatName,
                    FileSize = fileInfoModel.FileSize,
                    FileName = fileInfoModel.FileName,
                    FileExtension = fileInfoModel.FileExtension,
                    FileSharedBy = fileInfoModel.FileSharedBy,
                    RecordedBy = fileInfoModel.RecordedBy,
                    MeetingDetails = fileInfoModel.MeetingDetails
                }
            };

            if (DialogService is IMeetingDialogService)
            {
                GlobalInstance.CloseMeetingOverlayView(false);
            }
            else
            {
                GlobalInstance.CloseOverlayView(false, true);
            }

            OpenOverlayViews(attachedFileDetailsView, true);
        }

        /// <summary>
        /// Starts a preview of the attachment named by commandParam or, without a parameter, of
        /// SelectedChatAttachment. A guest user, a missing cloud login or denied access each end
        /// the call with a dialog.
        /// </summary>
        protected void OpenPreviewMethod(object commandParam, string threadId)
        {
            try
            {
                // InProgress blocks a second preview until the preview panel sends
                // ClosePreviewPanel. Early returns after this point clear it.
                if (!CanExecuteCommand())
                {
                    return;
                }

                InProgress = true;

                string messageId = null;
                // Cleared so the completion handler can tell whether this request produced a
                // preview.
                FilePreview = null;

                if (GuestFilePermission() || ShowTaltalixCloudLogInFailureMessage())
                {
                    InProgress = false;
                    return;
                }

                messageId = GetPreviewFile(commandParam);

                if (!IsFilePreviewAllowed(messageId))
                {
                    InProgress = false;
                    return;
                }

                StartPreviewWorker(threadId);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(OpenPreviewMethod));
            }
        }

        /// <summary>
        /// Commands run only while no preview is in progress.
        /// </summary>
        protected override bool CanExecuteCommand()
        {
            if (InProgress)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Messenger handler that ends the preview state, so the next preview can start.
        /// </summary>
        private void ClosePreviewPanel(ClosePreviewPanel close)
        {
            InProgress = false;
        }

        /// <summary>
        /// commandParam must be a WrapPanel, whose TextBlock children fill a new
        /// SelectedChatAttachment. Without a parameter, the message id of the existing
        /// SelectedChatAttachment is used.
        /// </summary>
        private string GetPreviewFile(object commandParam)
        {
            string messageId = string.Empty;

            if (commandParam != null)
            {
                WrapPanel wrapPanel = (WrapPanel)commandParam;
                var allElements = wrapPanel.Children.Cast<UIElement>().ToList();
                SelectedChatAttachment = new ChatAttachmentDto();

                // This loop visits every child. A TextBlock whose name is not "MessageId" returns
                // an empty string, which does not replace the id already read from the id child.
                foreach (var element in allElements.Select(t => t as TextBlock))
                {
                    var elementMessageId = GetSelectedAttachmentInfo(element);
                    if (!string.IsNullOrEmpty(elementMessageId))
                    {
                        messageId = elementMessageId;
                    }
                }
            }
            else if (SelectedChatAttachment != null)
            {
                messageId = SelectedChatAttachment.MessageId;
            }

            return messageId;
        }

        /// <summary>
        /// Copies one known child's text into SelectedChatAttachment according to its Name. Only
        /// the MessageId child returns its text; every other child, including a null from a
        /// non-TextBlock, returns an empty string.
        /// </summary>
        private string GetSelectedAttachmentInfo(TextBlock element)
        {
            string messageId = string.Empty;

            if (element != null)
            {
                switch (element.Name)
                {
                    case "MessageId":
                        messageId = SelectedChatAttachment.MessageId = element.Text;
                        break;
                    case "txtDownloadLink":
                        SelectedChatAttachment.ImageDownloadLink = element.Text;
                        break;
                    case "DownloadFileName":
                        SelectedChatAttachment.FileName = element.Text;
                        break;
                    case "previewLink":
                        SelectedChatAttachment.ImagePreviewLink = element.Text;
                        break;
                }
            }

            return messageId;
        }

        /// <summary>
        /// Guests cannot open files: this shows a dialog, without awaiting it, and returns true.
        /// </summary>
        private bool GuestFilePermission()
        {
            if (IsGuest)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.GuestFilePermission, DorriVo.Common.Properties.Resources.DorriVoTitle, true, "");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputes per-message access when a message id is given; an id with no matching
        /// IsSender entry grants access. The global switch and the per-message flag must both be
        /// true, otherwise a dialog is shown and false is returned.
        /// </summary>
        private bool IsFilePreviewAllowed(string messageId)
        {
            if (messageId != null)
            {
                var currentChat = ChatList.Select(chat => chat.MessageInDetailList.FirstOrDefault(x => x.MessageId == messageId && x.IsSender))
                                          .FirstOrDefault(x => x != null);
                _filePreviewAndDownloadAccess = currentChat == null || currentChat.IsPreviewAndDownloadAccess;
            }

            if (!PreviewAndDownloadAccess || !_filePreviewAndDownloadAccess)
            {
                DialogService.ShowOkDialog(DorriVo.Common.Properties.Resources.AttachmentAccessNotAllow, DorriVo.Common.Properties.Resources.DorriVoTitle, true, "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancels and discards any running preview worker, then starts a new one with the thread
        /// id as its argument.
        /// </summary>
        private void StartPreviewWorker(string threadId)
        {
            if (_taltalixFilePreviewWorker != null)
            {
                _taltalixFilePreviewWorker.CancelAsync();
                _taltalixFilePreviewWorker.CancellationToken.Cancel();
                _taltalixFilePreviewWorker = null;
            }

            var cancellationToken = new CancellationTokenSource();

            _taltalixFilePreviewWorker = new DorriVoBackgroundWorker
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true,
                ThreadName = DateTime.Now.ToFileTime().ToString(),
                CancellationToken = cancellationToken
            };

            _taltalixFilePreviewWorker.DoWork += new DoWorkEventHandler(Preview_DoWork);
            _taltalixFilePreviewWorker.RunWorkerAsync(threadId);
            _taltalixFilePreviewWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Attachment_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the worker thread and blocks on the attachment model's task through Result. The
        /// preview it returns is stored in FilePreview.
        /// </summary>
        private void Preview_DoWork(object sender, DoWorkEventArgs e)
        {
            var threadId = e.Argument as string;
            var token = _taltalixFilePreviewWorker.CancellationToken.Token;

            FilePreview = _attachmentModel.OpenPreviewMethod(SelectedChatAttachment, _localFolder, threadId, token).Result;
        }

        /// <summary>
        /// Opens the stored preview. A null FilePreview, as left by OpenPreviewMethod when the
        /// worker produced nothing, opens nothing.
        /// </summary>
        private void Attachment_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (FilePreview != null)
            {
                OpenWindowReceived(FilePreview);
            }
        }

        /// <summary>
        /// Opens the recording URL from the TextBlock named recordingStreamingURL, but only when
        /// the text parses as an absolute http or https URI. Other text is ignored.
        /// </summary>
        protected void PlayRecordingMethod(object commandParam)
        {
            if (commandParam == null)
            {
                return;
            }

            var allElements = CommonWrapPanelElement(commandParam);

            foreach (var element in allElements.Select(t => t as TextBlock))
            {
                if (element.Name == "recordingStreamingURL" && !string.IsNullOrEmpty(element.Text) && IsWebUrl(element.Text))
                {
                    Process.Start(element.Text);
                }
            }
        }

        /// <summary>
        /// An absolute URI with the http or https scheme passes. A relative path or a file-scheme
        /// URI fails.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Copies the recordingStreamingURL text to the clipboard and shows a toast. Unlike
        /// PlayRecordingMethod, the text is not checked as a web URL.
        /// </summary>
        protected void CopyRecordingMethod(object commandParam)
        {
            if (commandParam == null)
            {
                return;
            }

            var allElements = CommonWrapPanelElement(commandParam);

            foreach (var element in allElements.Select(t => t as TextBlock))
            {
                if (element.Name == "recordingStreamingURL" && !string.IsNullOrEmpty(element.Text))
                {
                    Clipboard.SetText(element.Text);
                    ToastNotificationViewModel.DisplayToastMessageWithTitle(DorriVo.Common.Properties.Resources.strCopied, DorriVo.Common.Properties.Resources.RecordMeetingcopiedMsg);
                }
            }
        }

        /// <summary>
        /// Casts the parameter to WrapPanel, so any other type throws InvalidCastException, and
        /// returns a snapshot list of the panel's children.
        /// </summary>
        private List<UIElement> CommonWrapPanelElement(object commandParam)
        {
            WrapPanel wrapPanel = (WrapPanel)commandParam;
            return wrapPanel.Children.Cast<UIElement>().ToList();
        }

        /// <summary>
        /// Reads the recording title and download URL from the panel children in their order. The
        /// title must come before the URL child, because the download starts as soon as the URL
        /// child is reached and uses the title read so far, which is otherwise empty. Each URL
        /// child starts its own awaited download.
        /// </summary>
        protected async Task DownloadRecordingMethod(object commandParam)
        {
            var recordingtitle = string.Empty;
            var allElements = CommonWrapPanelElement(commandParam);

            foreach (var element in allElements.Select(t => t as TextBlock))
            {
                if (element.Name == "recordingTitle" && !string.IsNullOrEmpty(element.Text))
                {
                    recordingtitle = element.Text;
                }

                if (element.Name == "recordingDownloadURL" && !string.IsNullOrEmpty(element.Text))
                {
                    IsNotificationPopup = false;
                    await RecordingdownlodMethod(new Recording { url = element.Text, customName = recordingtitle });
                }
            }
        }
        /// <summary>
        /// Only messages of type RefreshAttachmentVisible are handled.
        /// </summary>
        private void ChatNotification(NotificationMessageForChat msg)
        {
            if (msg.Type == "RefreshAttachmentVisible")
            {
                RefreshAttachmentVisible();
            }
        }

        /// <summary>
        /// A guest is a user with no profile. The upload button shows only when the user is not a
        /// guest, the app config enables attachments and IsAttachmentButtonVisible is true. For a
        /// guest the button flag keeps its previous global value, but the result is still false.
        /// </summary>
        public void RefreshAttachmentVisible()
        {
            IsGuest = (GlobalInstance.UserProfile == null);
            IsChatAttachmentEnable = GlobalInstance.AppConfig.isfileAttachmentEnabled;

            if (GlobalInstance.UserProfile != null)
            {
                GlobalInstance.UserProfile.isDomainSystem = CommonUtility.IsDomain;
                IsAttachmentButtonVisible = CommonUtility.IsTaltalixCloudEnabled();
            }

            IsAttachmentUploadBtnVisible = !IsGuest && IsChatAttachmentEnable && IsAttachmentButtonVisible;
        }

        /// <summary>
        /// Parses commands of the form Name:value; for example, ChatFileDelete: abc gives the name
        /// ChatFileDelete and the id abc. Unknown names do nothing. A known name without a colon
        /// throws IndexOutOfRangeException, which is logged.
        /// </summary>
        public override async Task ContextMenuMethod(string name)
        {
            try
            {
                string[] words = name.Split(':');

                switch (words[0].Trim())
                {
                    case "ChatFileInfo":
                        ContextMenuFileInfoMethod(words[1].Trim());
                        return;

                    case "ChatFileDelete":
                        await ContextMenuDeleteChatMethodAsync(words[1].Trim());
                        return;

                    case "ChatFileDownload":
                        await ContextMenuDownloadFileMethodAsync(words[1].Trim());
                        return;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "ContextMenuMethod", ex);
            }
        }

        /// <summary>
        /// Builds the info model for the message from ChatList and opens the details view when a
        /// model comes back.
        /// </summary>
        protected void ContextMenuFileInfoMethod(string commandParam)
        {
            try
            {
                SelectedMessageId = commandParam;
                var fileInfoModel = _attachmentModel.GetFileInfo(ChatList, ChatName, SelectedMessageId);
                if (fileInfoModel != null)
                {
                    OpenWindowReceived(fileInfoModel);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Chat, "ContextMenuFileInfoMethod", ex);
            }
        }

        /// <summary>
        /// Finds the attachment by message id in AttachmentList and downloads it. The thread id
        /// comes from _currentChatThread only when the runtime type is exactly InCallChatViewModel;
        /// a subclass of it uses SelectedChatThread.
        /// </summary>
        protected async Task ContextMenuDownloadFileMethodAsync(string commandParam)
        {
            try
            {
                await _readLockDownload.WaitAsync();

                if (!IsConnectedToInternet() || ShowTaltalixCloudLogInFailureMessage())
                {
                    return;
                }

                SelectedChatAttachment = AttachmentList.FirstOrDefault(x => x.MessageId == commandParam);

                if (SelectedChatAttachment == null)
                {
                    return;
                }

                GetSelectedFileInfo();
                string currentThreadId = GetType() == typeof(InCallChatViewModel) ? _currentChatThread?.Id : SelectedChatThread?.Id;
                FileDownloadBackgroundWorker(currentThreadId);
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ContextMenuDownloadFileMethodAsync));
            }
            finally
            {
                _readLockDownload.Release();
            }
        }


        /// <summary>
        /// Deletes a message and its attachment through the chat model, which receives the lists
        /// and flags it updates. The thread is chosen the same way as for downloads, and a true
        /// result shows the message-deleted banner.
        /// </summary>
        protected async Task ContextMenuDeleteChatMethodAsync(string commandParam)
        {
            try
            {
                if (!IsConnectedToInternet())
                {
                    return;
                }

                SelectedMessageId = commandParam;
                // The cloud file to delete is the message's attachment.
                SelectedObjectKey = AttachmentList?.FirstOrDefault(x => x.MessageId == commandParam)?.ObjectKey;
                string currentThreadId = GetType() == typeof(InCallChatViewModel) ? _currentChatThread?.Id : SelectedChatThread?.Id;

                DeleteChat deleteObj = new DeleteChat
                {
                    currentThreadId = currentThreadId,
                    selectedMessageId = SelectedMessageId,
                    chatList = ChatList,
                    attachmentList = AttachmentList,
                    totalFileAttachmentCount = TotalFileAttachmentCount,
                    isDocumentDownloaded = IsDocumentDownloaded,
                    documentSavedMessage = DocumentSavedMessage,
                    selectedObjectKey = SelectedObjectKey,
                    commandParam = commandParam

                };

                if (await _chatModel.DeleteChat(DialogService, deleteObj))
                {
                    IsDocumentDownloaded = true;
                    DocumentSavedMessage = DorriVo.Common.Properties.Resources.strMessagedeleted;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(ContextMenuDeleteChatMethodAsync));
            }
        }

        /// <summary>
        /// Selects the participant named all, compared in lowercase. Assigning it runs the
        /// SelectedPrivateParticipant setter, with its tick update and notification. Nothing
        /// happens when that entry is already selected or missing, and exceptions are logged.
        /// </summary>
        private void UpdateSelectedPrivateParticipant()
        {
            try
            {
                var memberInfo = ChatParticipantList?.FirstOrDefault(x => x.name.ToLower() == "all");

                if (memberInfo != null && memberInfo._id != SelectedPrivateParticipant._id)
                {
                    SelectedPrivateParticipant = memberInfo;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(UpdateSelectedPrivateParticipant));
            }
        }
        #endregion

        /// <summary>
        /// Starts a plain BackgroundWorker for the selected file. The worker is not stored, so
        /// CancelUploading does not reach it. The target folder is the media folder combined with
        /// GAConstants.GA_ChatMedia and Downloads, and the argument order matches what
        /// Download_DoWork reads.
        /// </summary>
        private void FileDownloadBackgroundWorker(string id)
        {
            BackgroundWorker bgWorker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };

            bgWorker.DoWork += new DoWorkEventHandler(Download_DoWork);
            List<string> argList = new List<string> { System.IO.Path.Combine(_localFolder, GAConstants.GA_ChatMedia, "Downloads"), SelectedFileName, SelectedFileUrl, id };
            bgWorker.RunWorkerAsync(argList);
        }
    }
}
