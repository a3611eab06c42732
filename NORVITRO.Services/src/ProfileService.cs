/*
 * Wraps the profile-related REST calls of the desktop client: loading the user profile and voucher
 * details, changing or resetting a password, reading and saving meeting options and room
 * preferences, updating the profile, and uploading or deleting the profile picture. Most methods
 * build a JSON body with a Newtonsoft JObject, send it through the injected IRestClient to
 * Constants.BaseEndPoint plus an endpoint constant, and fold the HttpResponseMessage into a
 * ServiceResult whose Data, HasError and Message describe the outcome. Exceptions are caught,
 * logged and turned into the general error message, so callers inspect HasError rather than
 * catching. The profile and voucher reads store their results in the shared BaseGlobalVariables
 * singleton, and they return an empty result without calling the server when there is no access
 * token or a forced logout is pending. UploadProfilePic alone bypasses IRestClient and builds its
 * own RestSharp client, taking the token from DorriVoConstant.Accesstoken.
 */
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui.Login;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using IRestClient = NORVITRO.Services.Interfaces.IRestClient;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using IDorriVoCommon = DorriVo.Common;

namespace NORVITRO.Services
{
    /// <summary>
    /// Holds no state of its own beyond the two injected dependencies; the state the methods read
    /// and write lives in the BaseGlobalVariables singleton and in DorriVoConstant.Accesstoken, so
    /// two instances of this service share it.
    /// </summary>
    public class ProfileService : IProfileService
    {
        /// <summary>
        /// Carries every request except the profile picture upload. Besides the URL (and body for
        /// POST and PUT), each call passes two trailing strings, which here are either GAConstants
        /// values or the calling method's name.
        /// </summary>
        protected readonly IRestClient _client;
        /// <summary>
        /// Used only to send an analytics event after a successful save in
        /// SaveAdvancedMeetingsOptions, SaveRoomPreferences and UpdateProfile.
        /// </summary>
        private readonly IServiceUtility _serviceUtility;
        /// <summary>
        /// Static, so every instance tags its log lines with the same "ProfileService" entity name.
        /// </summary>
        private static IDorriVoCommon.IEntityIdentification entityIdentification = new IDorriVoCommon.EntityIdentification() { EntityName = "ProfileService" };
        public ProfileService(IRestClient restClient, IServiceUtility serviceUtility)
        {
            this._client = restClient;
            this._serviceUtility = serviceUtility;
        }

        /// <summary>
        /// Get User Profile detail, Returns ServiceResult<UserProfileResponseNodeModel> detail
        /// </summary>
        /// <param name="setLanguageHeader">Whether to reset the default headers after loading the profile</param>
        /// <returns>ServiceResult<UserProfileResponseNodeModel></returns>
        public async Task<ServiceResult<UserProfileResponseNodeModel>> GetUserProfileFromNodeAPI(bool setLanguageHeader = false)
        {
            // Starts with Data null and HasError false; this is exactly what the caller receives
            // on the early return below.
            var result = new ServiceResult<UserProfileResponseNodeModel>();
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                // When the token is missing or a forced logout is pending, no request is made and
                // the result comes back with HasError false and Data null, so callers need to
                // check Data as well as HasError.
                if (IsAccessTokenAndForceLogOut())
                {
                    return result;
                }
                var url = Constants.BaseEndPoint + Constants.UserProfileEndPoint;
                var response = await _client.GetAsync(url, "GetUserProfileFromNodeAPI", "GetUserProfileFromNodeAPI");
                // The helper fills result in place: Data is deserialized on a 200 answer,
                // otherwise HasError and Message are set.
                await ParseGenricResponseAsync<UserProfileResponseNodeModel>(response, result);
                // Data is non-null only after a 200 answer whose body deserialized to an object; a
                // JSON body of null leaves it null without an error.
                if (result?.Data != null)
                {
                    // Publishes the loaded profile globally; SaveAdvancedMeetingsOptions later
                    // compares its dorrivoId against this stored profile.
                    UpdateBaseGlobalVariables(result.Data);

                    // Headers are reset only after a successful load and after the global profile
                    // is updated; a failed load leaves the headers untouched.
                    if (setLanguageHeader)
                        _client.SetDefaultHeaders();
                }
            }
            catch (Exception ex)
            {
                // If the exception comes from SetDefaultHeaders, Data and the global profile are
                // already set, so HasError true can arrive together with a populated Data.
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, GAConstants.GA_UserProfileDetails, ex);
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
                result.HasError = true;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Ended");
            return result;
        }

        #region ChangePassword for both Auth type (AzureAD and Regular)
        /// <summary>
        /// Change password for user in AD.
        /// </summary>
        /// <param name="changePasswordModel"></param>
        /// <returns>ServiceResult<bool> change password success or not..</returns>
        public async Task<ServiceResult<bool>> ChangePassword(ChangePasswordModel changePasswordModel)
        {
            // Data stays false unless the server answers exactly 200.
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
                JObject jObjState = null;
                // Sends {"oldPassword": ..., "newPassword": ...}; a null model throws a
                // NullReferenceException here, which ends in the catch block with the general
                // message.
                jObjState = new JObject(new JProperty("oldPassword", changePasswordModel.OldPassword),
                                             new JProperty("newPassword", changePasswordModel.NewPassword));
                var content = new StringContent(jObjState.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.ChangePasswordEndPoint;
                // The serialized body is passed twice, once as the HttpContent and once as a plain
                // string argument.
                var changePasswordResponse = await _client.PostAsync(url, content, jObjState.ToString(), GAConstants.GA_Login, GAConstants.GA_ChangePassword);
                // Only status 200 counts as success; for example a 204 passes IsSuccessStatusCode
                // but fails the OK comparison, so it is reported as an error with a message
                // derived from its empty body.
                if (changePasswordResponse != null && changePasswordResponse.IsSuccessStatusCode && changePasswordResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    changePasswordResponse.EnsureSuccessStatusCode();
                    result.Data = true;
                }
                else
                {
                    // A null response gives an empty string; otherwise the body text goes to
                    // CommonUtility.GetErrorMessage to produce the message shown to the user.
                    string response = changePasswordResponse != null ? await changePasswordResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(response);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "ChangePassword", ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            // Logged on both paths, so a failure logs "Completed in Error" followed by
            // "Completed".
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion

        #region SendPasswordResetLinkAsync
        /// <summary>
        /// Method to Send Password ResetLink Email to User
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns>ServiceResult<bool>, send password reset link successfully Yes or No.</returns>
        public async Task<ServiceResult<bool>> SendPasswordResetLinkAsync(string emailAddress)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");

                JObject jObjState = new JObject(new JProperty("emailId", new[] { emailAddress }));

                var content = new StringContent(jObjState.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.ForgotPasswordEndPoint;
                var resetPasswordResponse = await _client.PostAsync(url, content, jObjState.ToString(), "SendPasswordResetLink", "SendPasswordResetLink");
                // Same rule as the other calls: only an exact 200 sets Data to true.
                if (resetPasswordResponse != null && resetPasswordResponse.IsSuccessStatusCode && resetPasswordResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resetPasswordResponse.EnsureSuccessStatusCode();
                    result.Data = true;
                }
                else
                {
                    string response = resetPasswordResponse != null ? await resetPasswordResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(response);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, GAConstants.GA_PasswordResetClick, ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion

        #region SaveAdvancedMeetingsOptions
        /// <summary>
        /// Method to SaveAdvancedMeetingsOptions
        /// </summary>
        /// <param name="advancedMeetingOptions"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> SaveAdvancedMeetingsOptions(AdvancedMeetingOptions advancedMeetingOptions, string dorrivoId = null, bool? participantHardAudioMute = null, bool? participantAudio = null)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");

                // Starts as an empty object so the two audio flags can still be sent when no
                // options object is given, e.g. null options with participantAudio true gives
                // {"participantAudio": true}.
                var payLoad = new JObject();

                if (advancedMeetingOptions != null)
                {
                    // Null properties of the options are left out of the body, so only the fields
                    // that are set reach the server.
                    payLoad = JObject.FromObject(advancedMeetingOptions, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                }

                if (participantHardAudioMute.HasValue)
                {
                    // JObject.Add throws if the serialized options already carry a property with
                    // this name, which would end in the catch block; the same holds for
                    // participantAudio below.
                    payLoad.Add("participantHardAudioMute", participantHardAudioMute.Value);
                }
                if (participantAudio.HasValue)
                {
                    payLoad.Add("participantAudio", participantAudio.Value);
                }

                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");

                var uri = Constants.BaseEndPoint + Constants.AdvancedMeetingOptionsEndPoint;
                // A null or empty dorrivoId leaves the URI plain; if no profile has been loaded
                // into BaseGlobalVariables the comparison below is against null, so any non-empty
                // id is appended.
                if (!string.IsNullOrEmpty(dorrivoId))
                {
                    // The dorrivoId query parameter is appended only when it differs from the
                    // current user's own id, so a save for the signed-in user goes to the plain
                    // endpoint. The comparison is ordinal and case-sensitive.
                    if (!string.Equals(dorrivoId, IDorriVoCommon.BaseGlobalVariables.Instance.UserProfile?.dorrivoId))
                        uri += "?dorrivoId=" + dorrivoId;
                }

                // PUT to the same endpoint GetAdvancedMeetingOptions reads with GET.
                HttpResponseMessage response = await _client.PutAsync(uri, content, payLoad.ToString(), GAConstants.GA_EditPMI, GAConstants.GA_EditPMI);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    response.EnsureSuccessStatusCode();
                    result.Data = true;
                    // The analytics event is sent only after a 200 answer and carries the payload
                    // text and final URI, including any dorrivoId query.
                    _serviceUtility.GoogleAnalytics(DorriVo.Entities.Enums.HitType.Event, GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, payLoad.ToString(), uri, GAConstants.GA_EditPMI);
                }
                else
                {
                    string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion

        #region GetAdvancedMeetingOptions

        /// <summary>
        /// Method to GetAdvancedMeetingOptions
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<AdvancedMeetingOptions>> GetAdvancedMeetingOptions()
        {
            AdvancedMeetingOptions advancedMeetingOptions = null;
            // Data remains null on every failure path, so a null Data together with HasError marks
            // a failed read.
            var result = new ServiceResult<AdvancedMeetingOptions> { Data = advancedMeetingOptions };
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                var uri = Constants.BaseEndPoint + Constants.AdvancedMeetingOptionsEndPoint;
                var response = await _client.GetAsync(uri, "GetAdvancedMeetingOptions", "GetAdvancedMeetingOptions");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body of JSON null deserializes to null, leaving Data null while HasError
                    // stays false.
                    advancedMeetingOptions = JsonConvert.DeserializeObject<AdvancedMeetingOptions>(await response.Content.ReadAsStringAsync());
                    result.Data = advancedMeetingOptions;
                }
                else
                {
                    // Error bodies are read and turned into the user message the same way as in
                    // the write methods.
                    string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_EditPMI, GAConstants.GA_SaveClick, ex);
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Ended");
            return result;
        }
        #endregion

        /// <summary>
        /// Method to save room preferences
        /// </summary>
        /// <param name="isPinEnabled"></param>
        /// <param name="roomPin"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> SaveRoomPreferences(bool isPinEnabled, string roomPin = null)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");

                // With the PIN disabled the body is just {"isPinEnabled": false}; with it enabled
                // roomPIN is added even when roomPin is null, which serializes as "roomPIN": null.
                var payLoad = new JObject(new JProperty("isPinEnabled", isPinEnabled));

                if (isPinEnabled)
                    payLoad.Add("roomPIN", roomPin);

                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var uri = Constants.BaseEndPoint + Constants.UserPreferencesEndPoint;
                // Writes to the same preferences endpoint that GetRoomPreferences reads.
                HttpResponseMessage response = await _client.PutAsync(uri, content, payLoad.ToString(), GAConstants.GA_EditPMI, GAConstants.GA_EditPMI);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    response.EnsureSuccessStatusCode();
                    result.Data = true;
                    // The analytics event reuses the EditPMI labels and fires only after a 200
                    // answer.
                    _serviceUtility.GoogleAnalytics(DorriVo.Entities.Enums.HitType.Event, GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, payLoad.ToString(), uri, GAConstants.GA_EditPMI);
                }
                else
                {
                    string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }

        /// <summary>
        /// Get User Room Preferences
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<RoomPreferencesModel>> GetRoomPreferences()
        {
            // The local shares its name with its type; it stays null unless a 200 answer is
            // deserialized.
            RoomPreferencesModel RoomPreferencesModel = null;
            var result = new ServiceResult<RoomPreferencesModel> { Data = RoomPreferencesModel };
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                var uri = Constants.BaseEndPoint + Constants.UserPreferencesEndPoint;
                // GET on the preferences endpoint, with no access-token guard before the call,
                // unlike the profile and voucher reads.
                var response = await _client.GetAsync(uri, GAConstants.GA_Home, GAConstants.GA_PMI);
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    RoomPreferencesModel = JsonConvert.DeserializeObject<RoomPreferencesModel>(await response.Content.ReadAsStringAsync());
                    result.Data = RoomPreferencesModel;
                }
                else
                {
                    string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, GAConstants.GA_PMI, ex);
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Ended");
            return result;
        }

        #region DeleteProfilePic for update  profilepicture.
        /// <summary>
        /// delete  user profile. to update profile picture.
        /// </summary>
        /// <returns>ServiceResult<bool> </returns>
        public async Task<ServiceResult<bool>> DeleteProfilePic()
        {
            var result = new ServiceResult<bool>() { Data = false };
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {
                var url = Constants.BaseEndPoint + Constants.DeleteProfilePicEndPoint;
                // DELETE with no body; the trailing strings are the home label and the method
                // name.
                var deleteProfileProfilePicResponse = await _client.DeleteAsync(url, GAConstants.GA_Home, "DeleteProfilePic");
                // As elsewhere, only 200 counts; no global state is changed on success.
                if (deleteProfileProfilePicResponse != null && deleteProfileProfilePicResponse.IsSuccessStatusCode && deleteProfileProfilePicResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Data = true;
                }
                else
                {
                    // A null response yields an empty string for the error-message helper.
                    string response = deleteProfileProfilePicResponse != null ? await deleteProfileProfilePicResponse?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(response);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, "DeleteProfilePic", ex);
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Ended");
            return result;
        }
        #endregion

        #region UploadProfilePic for update  profilepicture.
        /// <summary>
        /// Upload profile Pic for update to user profile picture image.
        /// </summary>
        /// <returns>ServiceResult<bool> </returns>
        public async Task<ServiceResult<bool>> UploadProfilePic(string filePath, string fileName)
        {   
            var result = new ServiceResult<bool>() { Data = false };
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {   
                var url = Constants.BaseEndPoint + Constants.UploadProfilePicEndPoint;

                // A new RestSharp client is created per call instead of using _client, so the
                // Authorization header and user agent have to be set by hand here.
                var client = new RestSharp.RestClient(url);
                var request = new RestRequest(Method.POST);
                // The stored token string is used as the entire header value.
                request.AddHeader("Authorization", DorriVoConstant.Accesstoken);
                // Reads the whole file into memory (a missing file throws and ends in the catch
                // block). The form field name is fileName, the multipart file name is the full
                // filePath, and the content type comes from the extension: "Photo.PNG" is
                // lowercased to "photo.png", LastIndexOf(".") gives 5, Substring(6) gives "png",
                // so "image/png". A name without a dot gives index -1, so the whole lowercased
                // name becomes the subtype.
                request.AddFile(fileName, File.ReadAllBytes(filePath), filePath, "image/" + fileName.Trim().ToLower().Substring(fileName.LastIndexOf(".") + 1));
                client.UserAgent = "DorriVoWindows";
                // HTTP error statuses come back in httpResponse rather than as exceptions, so they
                // are sorted by the status checks below.
                IRestResponse httpResponse = await client.ExecutePostTaskAsync(request);

                // The URI is logged only when logging is enabled in the app settings, and only
                // after the request has completed.
                if (IDorriVoCommon.AppConfigSettings.Logging)
                {
                    IDorriVoCommon.Logger.Instance.Info(entityIdentification, "URI : " + url);
                }

                // Only 200 counts as success for the upload.
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Data = true;
                }
                else if (httpResponse.StatusCode == System.Net.HttpStatusCode.RequestEntityTooLarge)
                {
                    // A 413 answer gets a size-specific message with the configured
                    // maxProfilePicSize formatted into the resource string, instead of a message
                    // parsed from the body.
                    var responseText = httpResponse.Content;
                    IDorriVoCommon.Logger.Instance.Error(entityIdentification, responseText, url, GAConstants.GA_Home, "UploadProfilePic");
                    result.HasError = true;
                    result.Message = string.Format(IDorriVoCommon.Properties.Resources.ProfilePicMaxSize, IDorriVoCommon.BaseGlobalVariables.Instance.AppConfig.maxProfilePicSize);
                }
                else
                {
                    var responseText = httpResponse != null ? httpResponse.Content : null;
                    IDorriVoCommon.Logger.Instance.Error(entityIdentification, responseText, url, GAConstants.GA_Home, "UploadProfilePic");
                    result.HasError = true;
                    // Any other status has its body text parsed into the message, the same way as
                    // the HttpClient-based calls.
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseText);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Home, "UploadProfilePic", ex);
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Ended");
            return result;
        }
        #endregion

        #region UpdateProfile for update Username.
        /// <summary>
        /// Update user profile. to update username.
        /// </summary>
        /// <param name="model"></param>
        /// <returns>ServiceResult<bool> </returns>
        public async Task<ServiceResult<bool>> UpdateProfile(UpdateProfileModel model)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");

                // A null model sends an empty object {}; otherwise null properties are omitted so
                // only set fields are sent.
                var payLoad = new JObject();

                if (model != null)
                {
                    payLoad = JObject.FromObject(model, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                }

                var content = new StringContent(payLoad.ToString(), Encoding.UTF8, "application/json");
                var uri = Constants.BaseEndPoint + Constants.UpdateProfileEndPoint;

                // The trailing strings here are the method name, and the same name labels the
                // analytics event below.
                HttpResponseMessage response = await _client.PutAsync(uri, content, payLoad.ToString(), "UpdateProfile", "UpdateProfile");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Data = true;
                    // Sent only after a 200 answer, carrying the payload text and URI.
                    _serviceUtility.GoogleAnalytics(DorriVo.Entities.Enums.HitType.Event, "UpdateProfile", "UpdateProfile", payLoad.ToString(), uri, "UpdateProfile");
                }
                else
                {
                    string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.HasError = true;
                    result.Message = IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_EditPMI, GAConstants.GA_EditPMI, ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion

        #region GetVoucherDetails
        /// <summary>
        /// Call Service getVoucher Details
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResult<VoucherResponseModel>> GetVoucherDetails()
        {
            ServiceResult<VoucherResponseModel> result = new ServiceResult<VoucherResponseModel>();
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
            try
            {

                // Same guard as the profile read: no token or a pending forced logout returns an
                // empty result without an error.
                if (IsAccessTokenAndForceLogOut())
                {
                    return result;
                }

                // The voucher path is appended to the profile endpoint rather than to the base
                // alone.
                var url = Constants.BaseEndPoint + Constants.UserProfileEndPoint + Constants.VoucherEndPoint;
                var response = await _client.GetAsync(url, "GetVoucherDetails", "GetVoucherDetails");
                await ParseGenricResponseAsync<VoucherResponseModel>(response, result);
                // Voucher details are published globally only when a 200 answer produced a
                // non-null object and the singleton exists.
                if (result?.Data != null && IDorriVoCommon.BaseGlobalVariables.Instance != null)
                {
                    IDorriVoCommon.BaseGlobalVariables.Instance.VoucherDetails = result.Data;
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, "GetVoucherDetails", "GetVoucherDetails", ex);
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
                result.HasError = true;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "End");
            return result;
        }

        #endregion

        #region UpdateShowVoucherCongrts
        /// <summary>
        /// Update voucher congratulation detail
        /// </summary>
        /// <param name="isVoucherCongrts"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateShowVoucherCongrts(bool isVoucherCongrts)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");
                // Body is {"showVoucherCongrats": true or false}, posted to the voucher popup path
                // under the profile endpoint.
                JObject jObjState = new JObject(new JProperty("showVoucherCongrats", isVoucherCongrts));
                var content = new StringContent(jObjState.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.UserProfileEndPoint + Constants.VoucherEndPoint + Constants.VoucherPopupEndPoint;
                var response = await _client.PostAsync(url, content, jObjState.ToString(), "UpdateShowVoucherCongrts", "UpdateShowVoucherCongrts");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Data = true;
                }
                else
                {
                    // On a non-200 answer only HasError is set; Message is left unset and the body
                    // is not read.
                    result.HasError = true;
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "UpdateShowVoucherCongrts", ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion

        #region UpdateVoucherMetrics
        /// <summary>
        /// Update voucher Metrics detail
        /// </summary>
        /// <param name="vouchersMetricsModel"></param>
        /// <returns></returns>
        public async Task<ServiceResult<bool>> UpdateVoucherMetrics(VouchersMetricsModel vouchersMetricsModel)
        {
            var result = new ServiceResult<bool>() { Data = false };
            try
            {
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Started");

                // There is no null guard here, unlike UpdateProfile, so a null model makes
                // JObject.FromObject throw and ends in the catch block; null properties are
                // omitted from the body.
                JObject jObjState = JObject.FromObject(vouchersMetricsModel, new JsonSerializer { NullValueHandling = NullValueHandling.Ignore });
                var content = new StringContent(jObjState.ToString(), Encoding.UTF8, "application/json");
                var url = Constants.BaseEndPoint + Constants.VoucherMetrics;
                var response = await _client.PostAsync(url, content, jObjState.ToString(), "UpdateVoucherMetrics", "UpdateVoucherMetrics");
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Data = true;
                }
                else
                {
                    // As in UpdateShowVoucherCongrts, a failed answer sets HasError without a
                    // Message.
                    result.HasError = true;
                }
            }
            catch (Exception ex)
            {
                IDorriVoCommon.Logger.Instance.Error(entityIdentification, GAConstants.GA_Login, "UpdateVoucherMetrics", ex);
                IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed in Error");
                result.HasError = true;
                result.Message = IDorriVoCommon.Properties.Resources.GeneralErrorMsg;
            }
            IDorriVoCommon.Logger.Instance.Info(entityIdentification, "Completed");
            return result;
        }
        #endregion
        #region Helper
        /// <summary>
        /// True when the token is null or empty, or when the singleton exists and has ForceLogOut
        /// set; a missing singleton counts as no forced logout.
        /// </summary>
        private bool IsAccessTokenAndForceLogOut()
        {
            return (string.IsNullOrEmpty(DorriVoConstant.Accesstoken) ||
                   (IDorriVoCommon.BaseGlobalVariables.Instance?.ForceLogOut ?? false));

        }
        /// <summary>
        /// The same three-part check the other methods write inline: non-null, success status, and
        /// exactly 200.
        /// </summary>
        private bool IsValidResponse(HttpResponseMessage response)
        {
            return (response != null && response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK);
        }

        /// <summary>
        /// When the singleton does not exist the profile is dropped without notice.
        /// </summary>
        private void UpdateBaseGlobalVariables(UserProfileResponseNodeModel data)
        {
            if (IDorriVoCommon.BaseGlobalVariables.Instance != null)
            {
                IDorriVoCommon.BaseGlobalVariables.Instance.UserProfile = data;
            }
        }
        /// <summary>
        /// result is typed dynamic so one helper can fill any ServiceResult&lt;T&gt;; Data,
        /// HasError and Message are bound at run time, and T must match the result's data type or
        /// the assignment to Data fails at run time.
        /// </summary>
        private async Task ParseGenricResponseAsync<T>(HttpResponseMessage response, dynamic result)
        {
            // The body is read before the status check so it is available both for deserializing
            // and for building the error message.
            string responseData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
            if (IsValidResponse(response))
            {
                // A body of JSON null leaves Data null with HasError false.
                result.Data = JsonConvert.DeserializeObject<T>(responseData);
            }
            else
            {
                result.HasError = true;
                // A 404 gets the general message instead of one parsed from the body; a null
                // response has a null StatusCode, so it takes the other branch with an empty
                // string, and any other failure such as a 500 gets the message parsed from its
                // body.
                result.Message = response?.StatusCode == System.Net.HttpStatusCode.NotFound ? IDorriVoCommon.Properties.Resources.GeneralErrorMsg : IDorriVoCommon.CommonUtility.GetErrorMessage(responseData);
            }
        }
        #endregion
    }
}
