/*
 * Sends analytics hits as form-encoded POSTs to the "collect" path under the configured analytics
 * URL. GoogleAnalytics skips the send when the live connectivity probe or the cached network flag
 * says offline. Otherwise it builds one field dictionary per hit type: event fields come from
 * GetGeneralEventDetails, and screen-view and timing fields are built inline. Every hit carries
 * the tracking id, the hashed device id as client id, app name and version, hashed user id, device
 * type, OS string, a hashed conference id and a Unix timestamp. The network flag is written by the
 * NetworkAvailabilityChanged handler and read on each send, and failures are only logged.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.Services.Interfaces;
using Newtonsoft.Json;
using Polly;
using Polly.Timeout;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class GoogleAnalyticsService : IGoogleAnalyticsService
    {
        /// <summary>
        /// Static identity attached to every log entry this class writes.
        /// </summary>
        static IEntityIdentification entityIdentification = new EntityIdentification { EntityName = "GoogleAnalyticsService" };
        /// <summary>
        /// Cached network availability. It starts true, so sends are allowed until the first
        /// availability event reports otherwise.
        /// </summary>
        bool _networkState = true;

        public GoogleAnalyticsService()
        {
            // Each new instance subscribes to the shared observer so that _networkState follows
            // connectivity changes.
            NetworkEventsObserver.NetworkAvailabilityChanged += NetworkEventsObserver_NetworkAvailabilityChanged;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or observe its errors. Every
        /// exception ends in the catch below and is only logged.
        /// </summary>
        public async void GoogleAnalytics(AnalyticsModel model = null)
        {
            try
            {
                var url = AppConfigSettings.AnalyticsURL;

                // Both checks must pass: the first probes connectivity now, and the second
                // reflects the last availability event received.
                if (!CheckingInternet.IsConnectedToInternet() || !_networkState)
                {
                    Logger.Instance.LogWarningMessage(entityIdentification, $"{url} failed with no internet", nameof(GoogleAnalytics));
                    return;
                }

                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(url);

                // Empty default body. A hit type that matches none of the three branches below is
                // posted with no fields.
                FormUrlEncodedContent content = new FormUrlEncodedContent(new Dictionary<string, string>());

                // Prefers the global DorrivoId, falls back to the room details' dorrivoId, and
                // otherwise uses empty.
                var hcp = !string.IsNullOrEmpty(BaseGlobalVariables.Instance?.DorrivoId ?? string.Empty)
                    ? BaseGlobalVariables.Instance?.DorrivoId ?? string.Empty
                    : BaseGlobalVariables.Instance?.RoomDetails?.dorrivoId ?? string.Empty;

                // The conference id is sent only as its SHA-256 hash, or as empty when neither
                // source held an id.
                var Conferanceid = string.IsNullOrEmpty(hcp) ? string.Empty : ServiceUtility.Sha256Hash(hcp);

                // Whole seconds since the Unix epoch in UTC, truncated by the int cast; an instant
                // 90.7 seconds after the epoch gives 90.
                var getUnixtime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

                // HitType is compared against the GAConstants values, and model must be non-null
                // to get here.
                if (model.HitType == GAConstants.GA_event)
                {
                    content = new FormUrlEncodedContent(GetGeneralEventDetails(model, Conferanceid, getUnixtime));
                }
                else if (model.HitType == GAConstants.GA_screenview)
                {
                    // Screen views carry the screen name in cd and no event or timing fields.
                    var eventParams = new Dictionary<string, string>
                        {
                            { "v", "1" },
                            { "tid", AppConfigSettings.TrackingID },
                            { "cid", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "t","screenview"},
                            {  "cd", model.ScreenName },
                            {  "an", AppConfigSettings.AppName },
                            {  "ds", "Windows App"  },
                            {  "ul", "en-us" },
                            {  "av", BaseGlobalVariables.Instance?.CurrentAppVersion ?? string.Empty },
                            { "cd6", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "cd2", BaseGlobalVariables.Instance?.HashUserId ?? string.Empty },
                            { "cd3", BaseGlobalVariables.Instance?.DeviceType ?? string.Empty },
                            { "cd4", "Windows"+"|"+(BaseGlobalVariables.Instance?.OSVersion ?? string.Empty)},
                            { "cd5",Conferanceid},
                            { "cd7", BaseGlobalVariables.Instance?.HistoryId ?? string.Empty },//cd7 as HistoryId
                            { "cd8", getUnixtime.ToString() }//cd8 as EventTime
                        };

                    content = new FormUrlEncodedContent(eventParams);
                }
                else if (model.HitType == GAConstants.GA_timing)
                {
                    // Timing hits need model.UserTime to be set. utt is its total milliseconds,
                    // rounded with Math.Round's default round-half-to-even rule and written with
                    // invariant digits, so 1234.6 ms gives "1235" and 1234.5 ms gives "1234".
                    var eventParams = new Dictionary<string, string>
                        {
                            { "v", "1" },
                            { "tid", AppConfigSettings.TrackingID },
                            { "cid", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "t", "timing"},
                            { "utc",model.TimingCategory},
                            { "utv",model.TimingVariable},
                            { "utt",Math.Round(model.UserTime.Value.TotalMilliseconds).ToString(System.Globalization.CultureInfo.InvariantCulture)},
                            { "an", AppConfigSettings.AppName },
                            {  "ds", "Windows App"  },
                            {  "ul", "en-us" },
                            {  "av", BaseGlobalVariables.Instance?.CurrentAppVersion ?? string.Empty },
                            { "cd6", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "cd2", BaseGlobalVariables.Instance?.HashUserId ?? string.Empty },
                            { "cd3", BaseGlobalVariables.Instance?.DeviceType ?? string.Empty },
                            { "cd4", "Windows"+"|"+(BaseGlobalVariables.Instance?.OSVersion ?? string.Empty)},
                            { "cd5",Conferanceid},
                            { "cd7", BaseGlobalVariables.Instance?.HistoryId ?? string.Empty },//cd7 as HistoryId
                            { "cd8", getUnixtime.ToString() }//cd8 as EventTime
                        };

                    content = new FormUrlEncodedContent(eventParams);
                }

                // The response is not inspected, so HTTP error statuses pass silently; only thrown
                // exceptions reach the log.
                await client.PostAsync("collect", content).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Logged under the GA_Home category whatever the hit type was.
                Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, nameof(GoogleAnalytics), ex, methodName: nameof(GoogleAnalytics));
            }
        }

        /// <summary>
        /// Builds the event-hit fields. meetingID and Epoch come from the caller, so an event
        /// carries the same hashed conference id and timestamp as the other hit types.
        /// </summary>
        static Dictionary<string, string> GetGeneralEventDetails(AnalyticsModel model, string meetingID, int Epoch)
        {
            var eventParams = new Dictionary<string, string>
                        {
                            { "v", "1" },
                            { "tid", AppConfigSettings.TrackingID },
                            { "cid", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "t", "event"},
                            { "ec", model.Eventcategory },
                            { "ea", model.Eventaction },
                            { "el",model.Eventlabel},
                            { "ev",Convert.ToString(model.Eventvalue)},
                            { "ds", "Windows App" },
                            { "cd",model.ScreenName },
                            { "an", AppConfigSettings.AppName },
                            { "av", BaseGlobalVariables.Instance?.CurrentAppVersion ?? string.Empty },
                            { "ul", "en-us" },
                            { "cd6", BaseGlobalVariables.Instance?.HashDeviceUid ?? string.Empty },
                            { "cd2", BaseGlobalVariables.Instance?.HashUserId ?? string.Empty },
                            { "cd3", BaseGlobalVariables.Instance?.DeviceType ?? string.Empty },
                            { "cd4", "Windows"+"|"+(BaseGlobalVariables.Instance?.OSVersion ?? string.Empty) },
                            { "cd5", meetingID },
                            { "cd7", BaseGlobalVariables.Instance?.HistoryId ?? string.Empty },
                            { "cd8", Epoch.ToString() }
                        };

            // The optional fields cd9, cd10, cd20 and cd21 are added only when the model supplies
            // them, so absent values are left out rather than sent empty. Their keys differ from
            // the base set, so Add never meets a duplicate.
            if (model.IsProfilePic != null)
            {
                eventParams.Add("cd9", model.IsProfilePic.ToString());
            }
            if (!string.IsNullOrEmpty(model.participantCount))
            {
                eventParams.Add("cd10", model.participantCount);
            }

            if (!string.IsNullOrEmpty(model.ScreenShareId))
            {
                eventParams.Add("cd20", model.ScreenShareId);
            }
            if (!string.IsNullOrEmpty(model.CallJoinFailureReason))
            {
                eventParams.Add("cd21", model.CallJoinFailureReason);
            }

            return eventParams;
        }

        /// <summary>
        /// Only overwrites the flag; GoogleAnalytics reads the new value on its next call.
        /// </summary>
        private void NetworkEventsObserver_NetworkAvailabilityChanged(NetworkAvailability networkAvailability)
        {
            _networkState = networkAvailability.IsAvailable;
        }
    }
}
