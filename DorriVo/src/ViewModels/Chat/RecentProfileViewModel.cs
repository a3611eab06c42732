/*
 * Backs a profile panel for one contact, from which the user can start a video or audio call, open
 * a chat thread, or add or remove the contact as a favourite. Each action reads the contact's id
 * and name from FavouriteViewModel, closes the overlay views, and then hands off to the messenger
 * or to the direct-calling model. Status broadcasts, registered for in the constructor, are
 * matched against UserId on the UI dispatcher to update UserStatus. The view should set UserId and
 * FavouriteViewModel before the commands or status updates are useful.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.DTOs.Chat;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Chat
{
    public class RecentProfileViewModel: RootViewModel
    {
        #region Props

        public string UserStatus {
            get => _userStatus;
            set {
                _userStatus = value;
                RaisePropertyChanged(() => UserStatus);
            }
        }
        #endregion

        #region Props

        private readonly IDirectCallingModel _directCallingModel;
        private readonly IFavouriteModel _favouriteModel;
        protected IServiceUtility _serviceUtility;
        /// <summary>
        /// Stays at the offline constant until a status message with an entry matching UserId
        /// arrives.
        /// </summary>
        private string _userStatus = Constants.Offline;
        private bool isEmailVisible;
        private string _userId;
        private bool isFromRecentProfile;
        private ScreenNames _screenName;

        public bool IsEmailVisible
        {
            get => isEmailVisible;
            set
            {
                isEmailVisible = value;
                RaisePropertyChanged(() => IsEmailVisible);
            }
        }
        public string UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                RaisePropertyChanged(() => UserId);
            }
        }

        public bool IsFromRecentProfile
        {
            get => isFromRecentProfile;
            set {
                isFromRecentProfile = value;
                RaisePropertyChanged(() => IsFromRecentProfile);
            }
        }

        public FavouriteDto FavouriteViewModel { get; set; }

        public ScreenNames ScreenName
        {
            get => _screenName;
            set
            {
                _screenName = value;
                RaisePropertyChanged(() => ScreenName);
            }
        }

        #endregion

        #region Constructor and commands

        public RecentProfileViewModel(IDirectCallingModel directCallingModel,
            IDialogService dialogService,
            IFavouriteModel favouriteModel,
            IServiceUtility serviceUtility) : base(dialogService)
        {
            // Starts as an empty DTO so the handlers, which read its _Id and Name, have an object
            // before the view assigns one.
            FavouriteViewModel = new FavouriteDto();
            _directCallingModel = directCallingModel;
            _favouriteModel = favouriteModel;
            _serviceUtility = serviceUtility;
            // Every ResponseUserStatusDetail broadcast on this messenger reaches
            // OnlineMessageReceived for as long as this instance is registered.
            MessengerInstance.Register<ResponseUserStatusDetail>(this, OnlineMessageReceived);
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand; this one and
        /// WithoutVideoCallCommand differ only in the isAudio flag passed on.
        /// </summary>
        public ICommand VideoCallCommand => new RelayCommand(async () => await VideoCallFromProfile());
        public ICommand CreateNewChatCommand => new RelayCommand(() => CreateNewChatFromProfile());
        public ICommand RemoveContactFromFavouriteCommand => new RelayCommand(() => RemoveContactFromFavourite());
        public ICommand AddContactToFavouriteCommand => new RelayCommand(() => AddContactToFavourite());
        public ICommand WithoutVideoCallCommand => new RelayCommand(async () => await VideoCallFromProfile(true));
        #endregion

        #region private methods
        private void AddContactToFavourite()
        {
            // CurrentPage must hold the name of a ScreenNames member, or Enum.Parse throws before
            // the message is sent and the overlay stays open.
            MessengerInstance.Send(new AddRemoveFaviouriteContactMessage() 
            { IsAdd = true,UserId=this.FavouriteViewModel._Id,CallingScreen = (ScreenNames)Enum.Parse(typeof(ScreenNames),GlobalInstance.CurrentPage) }
            );
            CloseOverlayViews();
        }

        private void RemoveContactFromFavourite()
        {
            MessengerInstance.Send(new AddRemoveFaviouriteContactMessage() 
            { IsAdd = false,UserId= this.FavouriteViewModel._Id,CallingScreen=(ScreenNames)Enum.Parse(typeof(ScreenNames),GlobalInstance.CurrentPage) }
            );
            CloseOverlayViews();
        }

        private void CreateNewChatFromProfile()
        {
            // When offline, nothing is sent and the overlay stays open.
            if (!IsConnectedToInternet())
            {
                return;
            }

            ChatThreadDto chatThreadDto = new ChatThreadDto();
            chatThreadDto.IsFromRecentProfile = IsFromRecentProfile;
            // Clears any earlier selection so the new chat starts without users carried over from
            // another flow.
            GlobalInstance.UserNodeListSelected = new System.Collections.Generic.List<UserNodeDto>();

            // With no DTO, the thread is still sent, with a default Id and Name.
            if (FavouriteViewModel != null)
            {
                chatThreadDto.Id = FavouriteViewModel._Id;
                chatThreadDto.Name = FavouriteViewModel.Name;
            }                        
            CloseOverlayViews();
            // The RecentsModel message goes out before the chat thread DTO, so its receivers act
            // first.
            Messenger.Default.Send(new RecentsModel(false,false));
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(chatThreadDto);
        }
        private async Task VideoCallFromProfile(bool isAudio = false)
        {
            // While a meeting runs or the connection is down, the method returns before touching
            // the selection or the overlays.
            if (IsMeetingInProgress() || !IsConnectedToInternet())
            {
                return;
            }
            // Replaces the selection with a one-entry list holding this contact, set before the
            // conference is started.
            GlobalInstance.UserNodeListSelected = new System.Collections.Generic.List<UserNodeDto>
            {
                new UserNodeDto
                {
                    Id = FavouriteViewModel._Id, Name = FavouriteViewModel.Name,
                }
            };
            CloseOverlayViews();           
            // isAudio is true only through WithoutVideoCallCommand; the source page is always
            // passed as "Recents".
            await _directCallingModel.StartConferenceMethod(DialogService,isAudio,sourcePage: "Recents");
        }

        /// <summary>
        /// Static, so every instance logs under the same entity name.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(RecentProfileViewModel)
        };

        private void OnlineMessageReceived(ResponseUserStatusDetail usersList)
        {
            // A null message or a null data list is ignored.
            if (usersList?.data == null) return;
            // Invoke blocks until the UI thread has run the update; if there is no current
            // application, nothing happens.
            App.Current?.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // Takes the first entry whose userId equals UserId, e.g. entries for "a" and
                    // "b" with UserId "b" give b's status; with no match, UserStatus keeps its
                    // value.
                    ResponseUserStatus userStatus = usersList.data.FirstOrDefault(x => x.userId == UserId);
                    if (userStatus != null)
                    {
                        this.UserStatus = userStatus.status;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so one bad broadcast does not stop later
                    // ones from being handled.
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "GroupMembersOnlineMessageReceived", ex); 
                }
            }));
        }
        #endregion

    }
}
