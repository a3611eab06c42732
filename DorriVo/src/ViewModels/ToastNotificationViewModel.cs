/*
 * Shows and hides a single in-window toast. DisplayToastMessage moves onto the application
 * dispatcher and drops the request if the main window is not active. Otherwise it hides the
 * current toast and sets the message, the info or warning visibility, the icon, the title and the
 * header-row height in one pass. A WinForms timer closes the toast when it ticks. Showing a toast
 * does not start that timer; callers start or restart it through RestartTimer.
 */
using System;
using GalaSoft.MvvmLight.Command;
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using Timer = System.Windows.Forms.Timer;

namespace NORVITRO.ViewModels
{
    public class ToastNotificationViewModel : BaseViewModel
    {
        private readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "ToastNotificationViewModel"
        };

        private readonly Timer _notifyTimer;
        private bool _isNotificationToastsVisible;
        private bool _isWarningToastsVisible;
        private bool _isWarningIconVisible;
        /// <summary>
        /// DisplayToastMessage resets this to 15, while DisplayToastMessageWithTitle sets 20.
        /// </summary>
        private int _notificationVerticalOffset = 15;
        private string _notificationToastsMessage = string.Empty;
        private string _notificationToastsTitle;
        private bool _isNoHeaderToastsVisible;
        /// <summary>
        /// Holds "0" when there is no title and "Auto" otherwise, as set in DisplayToastMessage.
        /// </summary>
        private string _notificationRowHeight;
        public bool IsNotificationToastsVisible
        {
            get => _isNotificationToastsVisible;
            set
            {
                _isNotificationToastsVisible = value;
                RaisePropertyChanged("IsNotificationToastsVisible");
            }
        }

        public bool IsWarningToastsVisible
        {
            get => _isWarningToastsVisible;

            set
            {
                _isWarningToastsVisible = value;
                RaisePropertyChanged("IsWarningToastsVisible");
            }
        }

        public bool IsWarningIconVisible
        {
            get => _isWarningIconVisible;

            set
            {
                _isWarningIconVisible = value;
                RaisePropertyChanged("IsWarningIconVisible");
            }
        }

        public int NotificationVerticalOffset
        {
            get => _notificationVerticalOffset;
            set
            {
                _notificationVerticalOffset = value;
                RaisePropertyChanged("NotificationVerticalOffset");
            }
        }

        public string NotificationToastsMessage
        {
            get => _notificationToastsMessage;

            set
            {
                _notificationToastsMessage = value;
                RaisePropertyChanged("NotificationToastsMessage");
            }
        }

        public string NotificationToastsTitle
        {
            get => _notificationToastsTitle;

            set
            {
                _notificationToastsTitle = value;
                RaisePropertyChanged("NotificationToastsTitle");
            }
        }

        public bool IsNoHeaderToastsVisible
        {
            get => _isNoHeaderToastsVisible;

            set
            {
                _isNoHeaderToastsVisible = value;
                RaisePropertyChanged("IsNoHeaderToastsVisible");
            }
        }

        public string NotificationRowHeight
        {
            get => _notificationRowHeight;

            set
            {
                _notificationRowHeight = value;
                RaisePropertyChanged("NotificationRowHeight");
            }
        }

        public ToastNotificationViewModel(IDialogService dialogService) : base(dialogService)
        {
            // Tick runs on the UI thread. Interval is in milliseconds, taken from
            // DorriVoConstant.NotifyTimer.
            _notifyTimer = new Timer
            {
                Interval = DorriVoConstant.NotifyTimer
            };
            _notifyTimer.Tick += OnNotifyTimerTick;
        }

        /// <summary>
        /// Each read wraps the same close method in a new RelayCommand.
        /// </summary>
        public System.Windows.Input.ICommand CloseNotificationToastsCommand =>
            new RelayCommand(CloseNotificationToastsMethod);

        /// <summary>
        /// Closes the toast and then stops the timer, so it fires once per RestartTimer rather than
        /// repeatedly.
        /// </summary>
        private void OnNotifyTimerTick(object sender, EventArgs e)
        {
            CloseNotificationToastsMethod();
            _notifyTimer?.Stop();
        }

        /// <summary>
        /// Stopping before starting restarts the countdown from the full interval, even if the
        /// timer was already running.
        /// </summary>
        public void RestartTimer()
        {
            _notifyTimer?.Stop();
            _notifyTimer?.Start();
        }

        /// <summary>
        /// Hides both toast kinds. The message and title are left as they were.
        /// </summary>
        public void CloseNotificationToastsMethod()
        {
            IsWarningToastsVisible = false;
            IsNotificationToastsVisible = false;
        }


        /// <summary>
        /// isInfo chooses between the info toast and the warning toast; isWarning only controls the
        /// icon. For example, (msg, false, true) shows the warning toast with its icon.
        /// </summary>
        public void DisplayToastMessage(string message, bool isInfo = true, bool isWarning = false, string title = null)
        {
            App.Current?.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // Requests that arrive while the main window is inactive are dropped, not
                    // queued.
                    if (!GlobalInstance.IsMainWindowActive())
                    {
                        return;
                    }

                    // Hides any toast already showing before the new values are set.
                    CloseNotificationToastsMethod();
                    NotificationVerticalOffset = 15;
                    NotificationToastsMessage = message;
                    IsNotificationToastsVisible = isInfo;
                    IsWarningToastsVisible = !isInfo;
                    IsWarningIconVisible = isWarning;
                    NotificationToastsTitle = title;
                    // A null or empty title switches to the no-header layout and collapses the
                    // header row to "0".
                    IsNoHeaderToastsVisible = string.IsNullOrEmpty(title);
                    NotificationRowHeight = IsNoHeaderToastsVisible ? "0" : "Auto";
                }
                catch (Exception exception)
                {
                    // Errors are logged rather than thrown, because this lambda runs later on the
                    // dispatcher, where the caller cannot catch them.
                    Logger.Instance.Error(_entityIdentification,
                        GAConstants.GA_ParticipantPanel, "NotifyPopup", exception, null, "DisplayToastMessage");
                }
            }));
        }

        /// <summary>
        /// Runs on the caller's thread without the active-window check. It leaves
        /// IsWarningToastsVisible, the warning icon, IsNoHeaderToastsVisible and
        /// NotificationRowHeight unchanged.
        /// </summary>
        public void DisplayToastMessageWithTitle(string title, string message, bool isInfo = true)
        {
            NotificationVerticalOffset = 20;
            NotificationToastsTitle = title;
            NotificationToastsMessage = message;
            IsNotificationToastsVisible = isInfo;
        }
    }

}
