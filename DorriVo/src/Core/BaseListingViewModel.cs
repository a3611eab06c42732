/*
 * Base view model for listing screens. It holds a socket service that can be replaced at runtime
 * through a messenger broadcast, and it raises the internet-required flag when a no-internet
 * message arrives. It also opens or closes popups on the UI thread, but only while the main window
 * is visible or a call is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

using GalaSoft.MvvmLight.Messaging;

using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.ModelLayer.Shared;
using DorriVo.Services.SocketLayer;

using NORVITRO.Services.Interfaces;

namespace NORVITRO.Core
{
    public class BaseListingViewModel : RootViewModel
    {
        public ISocketService SocketService { get; private set; }
        /// <summary>
        /// Names this class as the source in the log entries that TogglePopupState writes.
        /// </summary>
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(BaseListingViewModel) };
        public BaseListingViewModel(IDialogService dialogService, ISocketService socketService) : base(dialogService)
        {
            // Registers this instance with the default messenger, so ResetSocketConnectionModel
            // and NoInternetInfo broadcasts reach it for as long as the registration lasts.
            Messenger.Default.Register<ResetSocketConnectionModel>(this, ResetSocketConnection);
            Messenger.Default.Register<NoInternetInfo>(this, NoInternetInfoMethod);
            SocketService = socketService;
        }

        /// <summary>
        /// The popup is changed only when the main window is active (or isPipWindow is true) and
        /// not minimized, or when a call is on. A minimized window during a call still gets the
        /// change; otherwise the request is silently dropped.
        /// </summary>
        public void TogglePopupState(Popup popup, bool value = true, bool isPipWindow = false)
        {
            // Invoke runs synchronously on the UI thread; if there is no current application,
            // nothing happens.
            App.Current?.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (popup != null && App.Current != null && App.Current.MainWindow != null)
                    {
                        var mainWindow = App.Current.MainWindow;
                        if (((mainWindow.IsActive || isPipWindow) && mainWindow.WindowState != WindowState.Minimized) || GlobalInstance.CallIsOn)
                        {
                            popup.IsOpen = value;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions are logged and swallowed so that the caller never sees them.
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, nameof(TogglePopupState), exception, null, nameof(TogglePopupState));
                }
            });
        }
        /// <summary>
        /// Background work that asks the socket service for the presence of the user ids in the
        /// argument; the answer is broadcast as a ResponseUserStatusDetail message.
        /// </summary>
        protected void UserOnline_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any argument other than a List<string>, or a missing socket service, leaves the work
            // undone.
            if (e.Argument is List<string> userIds && SocketService != null)
            {
                // Blocks the worker thread until the presence request completes.
                SocketService.GetPresenceState(userIds).GetAwaiter().GetResult();
            }
        }

        private void ResetSocketConnection(ResetSocketConnectionModel socketConnectionModel)
        {
            // Every later presence request goes through the replacement service.
            SocketService = socketConnectionModel.NewSocketService;
        }

        protected virtual void NoInternetInfoMethod(NoInternetInfo noInternetInfo)
        {
            IsInternetRequiredCheck = true;
        }
    }
}
