/*
 * Wraps a REST backend for scheduled meetings, webinars, recordings and invitations. Each public
 * method builds an endpoint URI from base and path constants, optionally serializes a model into a
 * JSON body, and sends it through the injected REST client. It then either returns the raw
 * HttpResponseMessage or deserializes the body into a DTO. Several calls return null without
 * sending anything when the shared static access token is empty, and every public method catches
 * all exceptions, logs them and returns null or a default instead of throwing, so callers must
 * always check the result. POST and PUT calls that get exactly a 200 also report an analytics
 * event through the service utility.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class ScheduleService : IScheduleService
    {
        #region Prviate Variable

        /// <summary>
        /// Every request in this class goes through this client; its Get/Post/Put overloads also
        /// take a category and action pair that labels the call.
        /// </summary>
        protected readonly IRestClient client;

        /// <summary>
        /// Static, so all instances share it; it tags every Start, End and Error log entry with the
        /// class name.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification()
        {
            EntityName = nameof(ScheduleService)
        };

        /// <summary>
        /// Read only by ExecuteGooleAnalytics, which runs after successful writes.
        /// </summary>
        private readonly IServiceUtility _serviceUtility;

        #endregion Prviate Variable

        #region Constructor

        /// <summary>
        /// Dependencies are stored without checks, so a null client shows up later as an exception
        /// inside a method's try block, where it is logged and the method returns null.
        /// </summary>
        public ScheduleService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            client = restClient;
            _serviceUtility = serviceUtility;
        }
        #endregion Constructor

        #region IScheduleService Implementation

        /// <summary>
        /// Returns the raw response so the caller can inspect status and body itself; null means
        /// either no token or an exception.
        /// </summary>
        public async Task<HttpResponseMessage> CreateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, string eventCategory, string eventAction)
        {
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "CreateScheduleMeeting");

            try
            {
                // Without an access token nothing is sent and the method falls through to the End
                // log and returns null.
                if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    // NullValueHandling.Ignore drops null properties from the body, so the backend
                    // only receives fields that were set; a model with a null description produces
                    // no description key at all.
                    var payLoad = JObject.FromObject(scheduleMeetingModel, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                    var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint;
                    var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                    // The serialized payload is passed twice, once as HTTP content and once as a
                    // plain string, followed by the analytics category and action.
                    response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
                    // The category is passed again as the screen name; the analytics hit only
                    // fires on a 200 response.
                    ExecuteGooleAnalytics(response, eventCategory, eventAction, payLoad, uri, eventCategory);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "CreateScheduleMeeting");
            return response;
        }
        /// <summary>
        /// Unlike CreateScheduleMeeting, this does not check the access token before sending.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateScheduleMeeting(ScheduleMeetingModel scheduleMeetingModel, string eventCategory, string eventAction)
        {
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "UpdateScheduleMeeting");

            try
            {
                var payLoad = JObject.FromObject(scheduleMeetingModel, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                // The meeting is addressed by the model's _id on the details endpoint; a null _id
                // leaves the URI ending in the slash constant.
                var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingDetailsEndPoint + Constants.Slash + scheduleMeetingModel._id;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PutAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
                ExecuteGooleAnalytics(response, eventCategory, eventAction, payLoad, uri, eventCategory);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "UpdateScheduleMeeting");
            return response;
        }
        /// <summary>
        /// Only limit and webinar shape the request URI.
        /// </summary>
        public async Task<UserMeetingsDto> LoadUpcomingEvents(string from = null, string end = null, string limit = null, bool webinar = false)
        {
            UserMeetingsDto userMeetings = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "LoadUpcomingEvents");

            try
            {
                // Returning here skips the End log, because the return leaves the method before
                // that line runs.
                if (string.IsNullOrEmpty(BaseGlobalVariables.Instance?.UserProfile?._id))
                {
                    return null;
                }

                var dataUri = GetUpcomingEventsUri(limit, webinar);
                var response = await client.GetAsync(dataUri, nameof(LoadUpcomingEvents), nameof(LoadUpcomingEvents));
                // Passing the still-null local as the fallback means any non-200 or blank response
                // yields null.
                userMeetings = await ParseGenricResponseAsync<UserMeetingsDto>(response, userMeetings);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, GAConstants.GA_Meetings, GAConstants.GA_ScheduleMeetData);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "LoadUpcomingEvents");
            return userMeetings;
        }
        /// <summary>
        /// dataUri is declared outside the try so the catch block can include the attempted URI in
        /// its log.
        /// </summary>
        public async Task<MeetingDetailDto> GetMeetingDetails(string meetingId)
        {
            MeetingDetailDto UserMeeting = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetMeetingDetails");
            var dataUri = string.Empty;
            try
            {
                dataUri = Constants.BaseEndPoint + Constants.ScheduleMeetingDetailsEndPoint + Constants.Slash + meetingId;
                var response = await client.GetAsync(dataUri, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting);
                if (IsValidResponse(response))
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The endpoint returns a JSON array and only its first element is kept; an
                    // empty array makes First throw, which is caught below and leaves the result
                    // null.
                    UserMeeting = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<IList<MeetingDetailDto>>(result).First() : null;
                }

            }
            catch (Exception ex)
            {
                LogGenericException(ex, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting, dataUri);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "GetMeetingDetails");
            return UserMeeting;
        }

        /// <summary>
        /// Cancels a meeting by posting to the cancel endpoint; the body is an empty JSON object
        /// unless a recurrence option is given.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteMeeting(string meetingId, string recurDeleteOption, string eventCategory, string eventAction)
        {
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "DeleteMeeting");

            try
            {
                var payLoad = new JObject();
                // With recurDeleteOption "all" the body becomes {"cancel":"all"}; with null or
                // empty it stays {}.
                CheckNullValidation("cancel", recurDeleteOption, payLoad);
                var uri = Constants.BaseEndPoint + Constants.CancelScheduleMeetingDetailsEndPoint + Constants.Slash + meetingId;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "DeleteMeeting");
            return response;
        }
        /// <summary>
        /// Either a hash or a meeting extension and PIN identify the meeting; see
        /// GetPayloadForAddToDorriVoRequest for which one wins.
        /// </summary>
        public async Task<HttpResponseMessage> AddtoDorrivo(string hash, string meetingId, string pin, string eventCategory, string eventAction)
        {
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "AddtoDorrivo");

            try
            {
                var payLoad = GetPayloadForAddToDorriVoRequest(hash, meetingId, pin);
                var uri = Constants.BaseEndPoint + Constants.AddtoDorrivo;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "AddtoDorrivo");
            return response;
        }
        /// <summary>
        /// Returns a ServiceResult, not null: on an exception HasError is set and Message gets the
        /// general error text, so callers should check HasError before reading Data.
        /// </summary>
        public async Task<ServiceResult<DownloadFiles>> DownloadWebinarFiles(string meetingID, string Type, bool isRegistered = false, string date = "")
        {
            var result = new ServiceResult<DownloadFiles>();
            Logger.Instance.Info(entityIdentification, "Start", false, "DownloadWebinarFiles");

            try
            {
                // The URI shape depends on isRegistered; see GetDownloadWebinarFilesUri.
                var url = GetDownloadWebinarFilesUri(isRegistered, date, meetingID, Type);
                var response = await client.GetAsync(url, nameof(DownloadWebinarFiles), nameof(DownloadWebinarFiles));
                result.Data = await ParseGenricResponseAsync<DownloadFiles>(response, result);

            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
                LogGenericException(ex);
            }
            Logger.Instance.Info(entityIdentification, "End", false, "DownloadWebinarFiles");
            return result;

        }
        /// <summary>
        /// Sends instant invitations for an existing meeting; null means no token, an exception, or
        /// a null response from the client.
        /// </summary>
        public async Task<HttpResponseMessage> InviteParticipant(List<string> participantList, string meetingId, string eventCategory, string eventAction)
        {

            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Sending Invite Start", false, "InviteParticipant");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return response;
                }
                // The list becomes a JSON array under "invites", so ["p1","p2"] is sent as
                // {"invites":["p1","p2"]}.
                var payLoad = new JObject(new JProperty("invites", participantList));
                // The path is the meeting endpoint, the meeting id, then the instantinvites
                // segment.
                var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + meetingId + "/instantinvites";
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString(), eventCategory, eventAction);
                ExecuteGooleAnalytics(response, eventCategory, eventAction, payLoad, uri, eventCategory);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction);
            }

            Logger.Instance.Info(entityIdentification, "Sending Invite End", false, "InviteParticipant");
            return response;
        }

        /// <summary>
        /// iswebinar is a string, not a bool, so that a null or empty value can leave the flag out
        /// of the query entirely.
        /// </summary>
        public async Task<DashboardMeetings> GetDashboardMeetings(string date, string iswebinar = "false")
        {
            DashboardMeetings meetings = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetDashboardMeetings");
            var uri = string.Empty;
            try
            {
                // The date is substituted into the DashboardMeetings format string; the webinar
                // flag below is joined with "&", so that format must already carry a query string.
                uri = Constants.BaseEndPoint + string.Format(Constants.DashboardMeetings, date);
                if (!string.IsNullOrEmpty(iswebinar))
                {
                    uri = uri + "&fetchWebinar=" + iswebinar;
                }
                var response = await client.GetAsync(uri, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting);
                meetings = await ParseGenricResponseAsync<DashboardMeetings>(response, meetings);
            }
            catch (HttpRequestException sre)
            {
                Logger.Instance.Error(entityIdentification, sre, nameof(GetDashboardMeetings));
            }
            catch (Exception ex)
            {
                LogGenericException(ex, GAConstants.GA_Meetings, GAConstants.GA_Meetings, uri);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "GetDashboardMeetings");
            return meetings;
        }
        /// <summary>
        /// The category and action arguments only label the error log; the request itself is
        /// labelled with the method name.
        /// </summary>
        public async Task<EventCategoryTypes> GetEventCategoryTypes(string eventCategory, string eventAction)
        {
            EventCategoryTypes EventTypes = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetEventCategoryTypes");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.Eventcategorytypes;
                var response = await client.GetAsync(uri, nameof(GetEventCategoryTypes), nameof(GetEventCategoryTypes));

                EventTypes = await ParseGenricResponseAsync<EventCategoryTypes>(response, EventTypes);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction, uri);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "GetEventCategoryTypes");
            return EventTypes;
        }

        /// <summary>
        /// Same pattern as GetEventCategoryTypes: the arguments are used only when logging a
        /// failure.
        /// </summary>
        public async Task<EventTagsList> GetEventTags(string eventCategory, string eventAction)
        {
            EventTagsList TagTypes = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetEventTags");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.EventTags;
                var response = await client.GetAsync(uri, nameof(GetEventTags), nameof(GetEventTags));

                TagTypes = await ParseGenricResponseAsync<EventTagsList>(response, TagTypes);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, eventCategory, eventAction, uri);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "GetEventTags");
            return TagTypes;
        }

        /// <summary>
        /// The meeting id is formatted into the MeetingRecordings path; any non-200 or blank body
        /// returns null.
        /// </summary>
        public async Task<MeetingRecordings> GetMeetingRecordings(string meetingId)
        {
            MeetingRecordings meetings = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetMeetingRecordings");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + string.Format(Constants.MeetingRecordings, meetingId);
                var response = await client.GetAsync(uri, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting);
                meetings = await ParseGenricResponseAsync<MeetingRecordings>(response, meetings);
            }
            catch (HttpRequestException sre)
            {
                Logger.Instance.Error(entityIdentification, sre, nameof(GetMeetingRecordings));
            }
            catch (Exception ex)
            {
                LogGenericException(ex, GAConstants.GA_Meetings, GAConstants.GA_Meetings, uri);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "GetMeetingRecordings");
            return meetings;
        }


        /// <summary>
        /// Returns the raw recording bytes on a 200, otherwise null; the access token is formatted
        /// into the URI itself rather than sent as a header here.
        /// </summary>
        public async Task<byte[]> GetRecordings(string hashCode)
        {
            Logger.Instance.Info(entityIdentification, "Start", false, "GetRecordings");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + string.Format(Constants.recordings, hashCode, DorriVoConstant.Accesstoken);

                var response = await client.GetAsync(uri, GAConstants.GA_Meetings, GAConstants.GA_StartMeeting);
                if (IsValidResponse(response))
                {
                    // Returning from inside the try skips the End log on success.
                    return await response.Content.ReadAsByteArrayAsync();
                }

            }
            catch (HttpRequestException sre)
            {
                Logger.Instance.Error(entityIdentification, sre, nameof(GetRecordings));
            }
            catch (Exception ex)
            {
                // The token is masked with *** before the URI is logged.
                var accessToken = DorriVoConstant.Accesstoken;
                // The empty check is needed because string.Replace throws ArgumentException when
                // the value to replace is empty.
                var loggedUri = string.IsNullOrEmpty(accessToken) ? uri : uri.Replace(accessToken, "***");
                LogGenericException(ex, GAConstants.GA_Meetings, GAConstants.GA_Meetings, loggedUri);
            }
            Logger.Instance.Info(entityIdentification, "End", false, "GetRecordings");
            return null;
        }
        /// <summary>
        /// webinarRegField and webinarSendRegFields act as the analytics category and action, and
        /// the latter is also used as the screen name.
        /// </summary>
        public async Task<HttpResponseMessage> WebinarRegistrationFieldsmelrito(WebinarRegistrationFieldsmelrito model, string meetingId, string webinarRegField, string webinarSendRegFields)
        {

            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "WebinarRegistrationFieldsmelrito");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return response;
                }
                var payLoad = JObject.FromObject(model, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                // The path is the meeting endpoint, the meeting id, and the registration-fields
                // segment, joined with the slash constant.
                var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + meetingId + Constants.Slash + Constants.webinarRegistrationFields;
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString(), webinarRegField, webinarSendRegFields);
                ExecuteGooleAnalytics(response, webinarRegField, webinarSendRegFields, payLoad, uri, webinarSendRegFields);
            }
            catch (Exception ex)
            {
                LogGenericException(ex, webinarRegField, webinarSendRegFields);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "WebinarRegistrationFieldsmelrito");
            return response;
        }
        /// <summary>
        /// Unlike the other writes, this posts without a category or action and sends no analytics
        /// event.
        /// </summary>
        public async Task<HttpResponseMessage> DeclineMeeting(string meetingId, string recurDeleteOption)
        {
            HttpResponseMessage response = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "DeclineMeeting");

            try
            {
                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return response;
                }
                var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + meetingId + "/decline";
                var payLoad = new JObject();
                // The body carries the recurrence option under "decline" only when one is given;
                // otherwise it is {}.
                CheckNullValidation("decline", recurDeleteOption, payLoad);
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, payLoad.ToString());
            }
            catch (Exception ex)
            {
                LogGenericException(ex);
            }

            Logger.Instance.Info(entityIdentification, "End", false, "DeclineMeeting");
            return response;
        }

        /// <summary>
        /// Builds the upcoming-events query for the current user; the user id falls back to an
        /// empty string rather than null.
        /// </summary>
        private string GetUpcomingEventsUri(string limit, bool webinar)
        {
            // Non-webinar requests ask for the all type; webinar requests concatenate the Webinar
            // and Past constants into one type value.
            var type = !webinar ? Constants.all : $"{Constants.Webinar}{Constants.Past}";
            var baseUri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + (BaseGlobalVariables.Instance?.UserProfile?._id ?? string.Empty) + Constants.Question + Constants.Type + type;

            if (string.IsNullOrEmpty(limit))
            {
                return baseUri;
            }
            // Because the base already ends in a query (Question, Type, type), the limit is joined
            // with "&"; limit "10" appends "&limit=10".
            return baseUri + "&limit=" + limit;
        }

        /// <summary>
        /// Builds the webinar download URI; registered-attendee downloads never carry a date, and
        /// non-registered ones carry it only when a non-blank date is given.
        /// </summary>
        private string GetDownloadWebinarFilesUri(bool isRegistered, string date, string meetingID, string type)
        {
            // isRegistered false with date "d" formats DateQueryParam with "d"; isRegistered true,
            // or a blank date, gives an empty string.
            var dateString = !isRegistered && !string.IsNullOrWhiteSpace(date) ? string.Format(Constants.DateQueryParam, date) : string.Empty;
            var relativeDownloadUri = string.Format(Constants.DownloadURL, meetingID, type, dateString);
            var baseUri = Constants.BaseEndPoint + relativeDownloadUri;
            if (!isRegistered)
            {
                return baseUri;
            }
            // Registered downloads add the RegisteredAttendees query after the Question constant.
            return $"{baseUri}{Constants.Question}{Constants.RegisteredAttendees}";
        }

        /// <summary>
        /// Sends an analytics event only for a non-null response with status exactly 200; 201 or
        /// 204 also count as success but send nothing.
        /// </summary>
        private void ExecuteGooleAnalytics(HttpResponseMessage response, string eventCategory, string eventAction, JObject payLoad, string uri, string screenName)
        {
            if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
            {
                // The serialized payload and URI go with the event, so the hit records what was
                // sent and where.
                _serviceUtility.GoogleAnalytics(HitType.Event, eventCategory, eventAction, payLoad.ToString(), uri, screenName);
            }
        }
        /// <summary>
        /// A non-empty hash wins outright; only when it is missing are the extension and PIN used,
        /// and each is added only if non-empty.
        /// </summary>
        private JObject GetPayloadForAddToDorriVoRequest(string hash, string meetingId, string pin)
        {
            var payLoad = new JObject();
            if (!string.IsNullOrEmpty(hash))
            {
                payLoad.Add("hash", hash);
            }
            else
            {
                // Spaces are stripped from the id, so "123 456 789" is sent as "123456789"; a null
                // meetingId here throws, and the caller catches and logs it.
                CheckNullValidation("extension", meetingId.Replace(" ", string.Empty), payLoad);
                CheckNullValidation("pin", pin, payLoad);
            }
            return payLoad;
        }
        /// <summary>
        /// Deserializes the body into T only for a 200 with a non-blank body; otherwise it returns
        /// the caller's fallback, converted to T at runtime through dynamic.
        /// </summary>
        private async Task<T> ParseGenricResponseAsync<T>(HttpResponseMessage response, dynamic data)
        {
            // The body is read before the validity check, so it is read for error responses as
            // well.
            var result = await response?.Content?.ReadAsStringAsync();
            if (IsValidResponse(response) && !string.IsNullOrWhiteSpace(result))
            {
                data = JsonConvert.DeserializeObject<T>(result);
            }
            return data;
        }
        /// <summary>
        /// Adds a property only when its value is non-empty, so optional fields are left out of the
        /// JSON instead of being sent as null or "".
        /// </summary>
        private void CheckNullValidation(string dataName, string dataValue, JObject payload)
        {
            if (!string.IsNullOrEmpty(dataValue))
            {
                payload.Add(dataName, dataValue);
            }
        }
        /// <summary>
        /// Writes an Info marker first, then the error with its category, action and URI; all three
        /// default to null for calls that have none.
        /// </summary>
        private void LogGenericException(Exception ex, string eventCategory = null, string eventAction = null, string uri = null)
        {
            Logger.Instance.Info(entityIdentification, "Error", false, "LogGenericException");
            Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, uri);
        }
        /// <summary>
        /// Success here means status exactly 200, which is stricter than IsSuccessStatusCode alone.
        /// </summary>
        private bool IsValidResponse(HttpResponseMessage response)
        {
            return response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK;
        }


        /// <summary>
        /// Returns null without sending anything when there is no access token, and also for a
        /// non-200 or blank response.
        /// </summary>
        public async Task<RecordingMeetings> GetRecordingMeetings(string meetingId, string id, List<string> historyids)
        {
            RecordingMeetings RecordingMeeting = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetRecordingMeetings");
            var uri = string.Empty;
            try
            {

                if (string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                {
                    return RecordingMeeting;
                }
                // Unlike most paths in this class, this one joins the meeting id with the Backlash
                // constant.
                uri = Constants.BaseEndPoint + Constants.RecordingMeeting + Constants.Backlash + meetingId;
                // Because ?? binds tighter than ?:, an id containing "chis-" adds a single
                // historyId query; any other id, including null, defers to GetAppendHistoryids.
                uri += id?.Contains("chis-") ?? false ? "?historyId=" + id : GetAppendHistoryids(id,historyids);
                var response = await client.GetAsync(uri, "GetRecordingMeeting", "RecordingMeeting");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    RecordingMeeting = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<RecordingMeetings>(result) : null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, "Error", false, "GetRecordingMeetings");
                Logger.Instance.Error(entityIdentification, ex, uri);
            }
            Logger.Instance.Info(entityIdentification, "End", false, "GetRecordingMeetings");
            return RecordingMeeting;
        }
        /// <summary>
        /// Both parameters feed only the error log; the request itself is labelled with fixed text.
        /// </summary>
        public async Task<ExpectedAttendeeCountTypes> GetExpectedAttendeeCountTypes(string GA_StartEvent, string GA_ExpectedAttendeeCountTypes)
        {
            ExpectedAttendeeCountTypes AttendeCountTypes = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetExpectedAttendeeCountTypes");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.ExpectedAttendeeCount;
                var response = await client.GetAsync(uri, "GetExpectedAttendeCountTypes", "GetExpectedAttendeCountTypes");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    AttendeCountTypes = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<ExpectedAttendeeCountTypes>(result) : null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, "Error", false, "GetExpectedAttendeeCountTypes");
                Logger.Instance.Error(entityIdentification, GA_StartEvent, GA_ExpectedAttendeeCountTypes, ex, uri, "GetExpectedAttendeeCountTypes");
            }
            Logger.Instance.Info(entityIdentification, "End", false, "GetExpectedAttendeeCountTypes");
            return AttendeCountTypes;
        }

        /// <summary>
        /// Posts the model, with nulls dropped, to the webinar query endpoint and deserializes the
        /// redirect links from a 200 response.
        /// </summary>
        public async Task<BrowserRedirectionToEventLinks> GetIsWebinarDetails(IsWebinarDataModel isWebinarDataModel)
        {
            BrowserRedirectionToEventLinks IsWebinarDetails = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "GetIsWebinarDetails");
            var uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Backlash + Constants.WebinarQueryName;
                var payLoad = JObject.FromObject(isWebinarDataModel, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content, "GetIsWebinarDetails", "IsWebinarDetails");

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    IsWebinarDetails = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<BrowserRedirectionToEventLinks>(result) : null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, "Error", false, "GetIsWebinarDetails");
                Logger.Instance.Error(entityIdentification, ex, uri);
            }
            Logger.Instance.Info(entityIdentification, "End", false, "GetIsWebinarDetails");
            return IsWebinarDetails;
        }

        /// <summary>
        /// Produces an indexed historyId query only for ids containing "sm-"; any other id yields
        /// an empty string, so the URI gets no query.
        /// </summary>
        private string GetAppendHistoryids(string id ,List<string> historyids)
        {
            var queryparamvalues = new StringBuilder();
            if (id?.Contains("sm-") == true)
            {
                foreach (var historyid in historyids)
                {
                    // The first entry opens the query with "?" and the rest use "&"; for
                    // ["h1","h2"] the result is "?historyId[0]=h1&historyId[1]=h2".
                    var queryparamname = historyids.IndexOf(historyid) == 0 ? "?historyId[{0}]=" : "&historyId[{0}]=";
                    queryparamvalues.Append(string.Format(queryparamname, historyids.IndexOf(historyid)) + historyid);
                }
            }
            return queryparamvalues.ToString();
        }
        /// <summary>
        /// Fetches webinar statistics; a non-200 response or a blank body leaves the result null.
        /// </summary>
        public async Task<WebinarStatsModel> FetchStats(string meetingId)
        {
            WebinarStatsModel statsModel = null;
            Logger.Instance.Info(entityIdentification, "Start", false, "FetchStats");
            try
            {
                // The path is the meeting endpoint, slash, the meeting id, then Webinar and Stats,
                // each joined with the Backlash constant.
                var uri = Constants.BaseEndPoint + Constants.ScheduleMeetingEndPoint + Constants.Slash + meetingId + Constants.Backlash + Constants.Webinar + Constants.Backlash + Constants.Stats;
                var response = await client.GetAsync(uri, nameof(FetchStats), nameof(FetchStats));
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        statsModel = JsonConvert.DeserializeObject<WebinarStatsModel>(result);
                    }
                }
            }
            catch (Exception ex)
            {

                Logger.Instance.Error(entityIdentification, ex, nameof(FetchStats));
            }

            Logger.Instance.Info(entityIdentification, "End", false, "FetchStats");
            return statsModel;
        }

        /// <summary>
        /// This method writes no Start or End logs, and uri is built outside the try so the catch
        /// can log it.
        /// </summary>
        public async Task<ResolveParticipantList> GetParticipantList(CopyParticipants copyParticipants)
        {
            ResolveParticipantList resolveParticipantList = null;
            var uri = Constants.BaseEndPoint + Constants.ResolveParticipantListEndPoint;

            try
            {
                var payLoad = JObject.FromObject(copyParticipants, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content, string.Empty);

                // The body is deserialized whenever a response exists, whatever its status code,
                // so an error body is also parsed as a participant list.
                if (response != null)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    resolveParticipantList = !string.IsNullOrWhiteSpace(result) ? JsonConvert.DeserializeObject<ResolveParticipantList>(result) : null;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, "GetInvitedParticipants", "InvitedParticipants", ex, uri, "GetParticipantList");
            }

            return resolveParticipantList;
        }
        #endregion IScheduleService Implementation
    }
}
