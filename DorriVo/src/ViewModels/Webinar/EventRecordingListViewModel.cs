/*
 * Extends the webinar listing view model with a page title and a selected recording whose download
 * link can be opened. The download command passes DownloadUrlSelectedItem to
 * RecordingDownloadUriMethod, which hands the item's Downloadurl to the operating system shell.
 * The close command dismisses the overlay. Both bindable properties raise change notifications
 * under their own names.
 */
using GalaSoft.MvvmLight.Command;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Entities.Ui.Meetings;
using System;
using System.Windows.Input;

namespace NORVITRO.ViewModels.Webinar
{
    public class EventRecordingListViewModel : ListingWebinarViewModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(EventRecordingListViewModel)
        };
        private DisplayRecodingItem _downloadUrlSelectedItem;
        private string pageTitle = string.Empty;
       
        public EventRecordingListViewModel(
          IScheduleService iScheduleService,
          IConferenceService videoHelperService,
          IProfileService profileService,
          IScheduleModel scheduleModel,
          IDialogService dialogService,
          ISocketService socketService,
          IJoinMeetingModel joinMeetingModel,
          IServiceUtility serviceUtility,
          IFavouriteModel favouriteModel)
          : base(iScheduleService, videoHelperService, profileService, scheduleModel, dialogService, socketService, joinMeetingModel, serviceUtility, favouriteModel)
        {
           
        }

        public string PageTitle
        {
            get => this.pageTitle;
            set
            {
                this.pageTitle = value;
                this.RaisePropertyChanged("PageTitle");
            }
        }
        public DisplayRecodingItem DownloadUrlSelectedItem
        {
            get => this._downloadUrlSelectedItem;
            set
            {
                this._downloadUrlSelectedItem = value;
                this.RaisePropertyChanged("DownloadUrlSelectedItem");
            }
        }

        public ICommand CloseEventRecodingDowloadPopupCommand => new RelayCommand((() =>
        {
            GlobalInstance.CloseOverlayView(false, true);
        }));

        /// <summary>
        /// The selection is read when the command runs, so the item bound most recently before the
        /// click is the one opened.
        /// </summary>
        public ICommand RecordingDownloadUriCommand => new RelayCommand((() =>
        {
            this.RecordingDownloadUriMethod(this.DownloadUrlSelectedItem);
        }));

        /// <summary>
        /// Process.Start with a URL asks the shell to open it with the default handler. Any
        /// exception, including one raised when model or its URL is null, is logged and not
        /// rethrown, so the user sees no error.
        /// </summary>
        public void RecordingDownloadUriMethod(DisplayRecodingItem model)
        {
            try
            {
                this.LoaderVisibility = true;
                this.LoaderVisibility = false;
                System.Diagnostics.Process.Start(model.Downloadurl);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "RecordingDownloadUriMethod");
            }
        }
    }
}
