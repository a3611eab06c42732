/*
 * Offers a choice between scheduling a meeting and creating a webinar. The webinar path opens the
 * configured event-creation URL externally. The meeting path closes the overlay and sends a
 * MeetingsModel through the messenger for another view model to act on.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NORVITRO.Core;
using NORVITRO.Services.Interfaces;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.Meetings;

namespace NORVITRO.ViewModels.Webinar
{
    public class SelectMeetingOptionsViewModel : RootViewModel
    {
        public string PageHeader => Resources.WebinarSelectOptionsPageHeader;

        public string MeetingButtonText => Resources.WebinarSelectOptionsMeeting;

        public string WebinarButtonText => Resources.WebinarSelectOptionsWebinar;

        public ICommand MeetingCommand => new RelayCommand((() =>
        {
            this.MeetingMethod();
        }));

        public ICommand WebinarCommand => new RelayCommand((() =>
        {
            this.WebinarMethod();
        }));

        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(SelectMeetingOptionsViewModel)
        };

        private readonly IServiceUtility _serviceUtility;

        public SelectMeetingOptionsViewModel(
          IDialogService dialogService,
          IServiceUtility serviceUtility)
          : base(dialogService)
        {
            this._serviceUtility = serviceUtility;
        }

        private void WebinarMethod()
        {
            try
            {
                // If starting the URL throws, the overlays stay open because CloseOverlayViews is
                // never reached, and the error is only logged.
                System.Diagnostics.Process.Start(GlobalInstance.AppConfig.EventsUrlInfo.EventCreateUrl);
                this.CloseOverlayViews();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, "WebinarMethod");
            }
        }

        private void MeetingMethod()
        {
            this._serviceUtility.TrackGAScreenView(GAConstants.GA_ScheduleMeet);
            this.CloseOverlayViews();
            // The fallback string comes from DateTime.Now.ToString and is parsed back with
            // DateTime.Parse, both using the current culture. The round trip works but drops
            // fractions of a second. An unparseable DashboardDate throws, since this method has no
            // try block.
            string dateTimeStr = string.IsNullOrEmpty(GlobalInstance.DashboardDate) ? DateTime.Now.ToString() : GlobalInstance.DashboardDate;
            this.MessengerInstance.Send<MeetingsModel>(new MeetingsModel(false, false, null, false, false, false, 0, true, new DateTime?(DateTime.Parse(dateTimeStr))));
        }
    }
}
