/*
 * Drives an update screen: bindable properties report each change through RaisePropertyChanged so
 * the view can show the feature list, the selected feature, the versions and the update state.
 * UpdateNowMethod checks for internet first and shows a dialog if there is none. Otherwise it
 * hides the get-update control, selects the first feature and hands off to the injected model's
 * BeginUpdate. A failure there is logged and the control is shown again. While ForceUpdate is set,
 * every close request, including the later button, is refused. The whiteboard download link opens
 * only when it is an absolute http or https address.
 */
using NORVITRO.Core;
using NORVITRO.ModelLayer.Interfaces;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.Ui.Login;
using System;
using System.Windows;
using System.Windows.Input;
using DorriVo.Entities.ResponseModels;
using System.Collections.ObjectModel;
using System.Linq;
using NORVITRO.Services.Interfaces;
using DorriVo.Common.Properties;
using GalaSoft.MvvmLight.Command;

namespace NORVITRO.ViewModels.DashBoard
{
    public class CheckForUpdatesViewModel : RootViewModel
    {
        /// <summary>
        /// Static identity shared by every instance; it tags this class's log entries.
        /// </summary>
        private static IEntityIdentification _cfuvmEntityIdentification = new EntityIdentification() { EntityName = "CheckForUpdatesViewModel" };
        /// <summary>
        /// Injected update model; the only call made on it is BeginUpdate.
        /// </summary>
        private readonly IVersionUpdateModel _versionUpdateModel;

        private bool _updateStarted;
        private ObservableCollection<WhatsNewFeature> _whatsNewModelList;
        private bool _getUpdateVisibility;
        private WhatsNewFeature _selectedWhatsNew;
        private string _latestVersion;
        private bool _updateAvailable;
        private bool _forceUpdate;
        public ObservableCollection<WhatsNewFeature> WhatsNewModelList
        {
            get
            {
                return _whatsNewModelList;
            }
            set
            {
                _whatsNewModelList = value;
                RaisePropertyChanged("WhatsNewModelList");
            }
        }
        public bool GetUpdateVisibility
        {
            get
            {
                return _getUpdateVisibility;
            }
            set
            {
                _getUpdateVisibility = value;
                RaisePropertyChanged("GetUpdateVisibility");
            }
        }
        public WhatsNewFeature SelectedWhatsNew
        {
            get
            {
                return _selectedWhatsNew;
            }
            set
            {
                _selectedWhatsNew = value;
                RaisePropertyChanged("SelectedWhatsNew");
            }
        }
        public string AppVersion
        {
            get
            {
                // Computed on each read from the resource label and the global current version, so
                // no change notification is raised for it.
                return String.Format(Resources.CurrentVersionLabel, GlobalInstance.CurrentAppVersion);
            }
        }
        public string LatestVersion
        {
            get
            {
                return _latestVersion;
            }
            set
            {
                _latestVersion = value;
                RaisePropertyChanged("LatestVersion");
            }
        }
        public bool UpdateAvailable
        {
            get
            {
                return _updateAvailable;
            }
            set
            {
                _updateAvailable = value;
                RaisePropertyChanged("UpdateAvailable");
            }
        }
        public bool UpdateStarted
        {
            get
            {
                return _updateStarted;
            }
            set
            {
                _updateStarted = value;
                RaisePropertyChanged("UpdateStarted");
            }
        }
        public bool ForceUpdate
        {
            get
            {
                return _forceUpdate;
            }
            set
            {
                _forceUpdate = value;
                RaisePropertyChanged("ForceUpdate");
            }
        }

        public CheckForUpdatesViewModel(IVersionUpdateModel versionUpdateModel, IDialogService dialogService) : base(dialogService)
        {
            _versionUpdateModel = versionUpdateModel;
        }

        #region UpdateCommand
        public ICommand InstallEdgeBrowserCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand that calls
                // InstallEdgeBrowserMethod.
                return new RelayCommand(() => InstallEdgeBrowserMethod());
            }
        }
        private void InstallEdgeBrowserMethod()
        {
            // The null-conditional chain yields null when the global instance or its config is
            // missing, and the check below then skips the launch.
            var downloadLink = GlobalInstance?.AppConfig?.whiteboardDownloadLink;
            if (!string.IsNullOrWhiteSpace(downloadLink) && IsWebLink(downloadLink))
            {
                // Hands the address to the shell, which opens it with the system's default
                // handler.
                System.Diagnostics.Process.Start(downloadLink);
            }
        }
        /// <summary>
        /// A relative path fails TryCreate with UriKind.Absolute, and an absolute file or ftp
        /// address fails the scheme test, so both return false.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        public RelayCommand LoadedCommand => new RelayCommand(() => ViewLoad());
        private void ViewLoad()
        {
            // Queues the selection on the UI dispatcher instead of running it inside the Loaded
            // handler; a null or empty list leaves the selection null.
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SelectedWhatsNew = WhatsNewModelList?.FirstOrDefault();
            }));
        }
        public ICommand UpdateNowCommand
        {
            get
            {
                return new RelayCommand(() => UpdateNowMethod());
            }
        }

        public ICommand UpdateLaterCommand
        {
            get
            {
                return new RelayCommand(() => {
                    CloseOverlayViews();
                });
            }
        }

        /// <summary>
        /// While ForceUpdate is true this returns before the base close runs, so UpdateLaterCommand
        /// and any other caller cannot dismiss the overlay.
        /// </summary>
        public override void CloseOverlayViews(bool isClearAll = false)
        {
            if (ForceUpdate)
            {
                Logger.Instance.LogWarningMessage(_cfuvmEntityIdentification, $"Update window can't be closed forceupdate:{ForceUpdate}",nameof(CloseOverlayViews));
                return;
            }
            base.CloseOverlayViews(isClearAll);
        }

        public void UpdateNowMethod()
        {
            try
            {
                // Returning here leaves every property unchanged, so the screen stays as it was
                // behind the dialog.
                if (!CheckingInternet.IsConnectedToInternet())
                {
                    DialogService.ShowOkDialog(Resources.LoginCheckInternetConnectionMsg, Resources.NoInternet);
                    return;
                }

                /* Update Service */
                UpdateStarted = false;
                // A null or empty list leaves the selection null and the update still starts.
                SelectedWhatsNew = WhatsNewModelList?.FirstOrDefault();
                // Hidden before BeginUpdate runs; the catch block below shows it again if the
                // update throws.
                GetUpdateVisibility = false;
                _versionUpdateModel.BeginUpdate();
                // Reached only when BeginUpdate returns without throwing; a throw leaves
                // UpdateStarted false from the reset above.
                UpdateStarted = true;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_cfuvmEntityIdentification, GAConstants.GA_Updates, GAConstants.GA_TakeVersionUpdate, e, null, nameof(UpdateNowMethod));
                // Shows the get-update control again so the user can retry after a failure.
                GetUpdateVisibility = true;
            }
        }
        #endregion UpdateCommand
    }
}
