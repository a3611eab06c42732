/*
 * Fetches application, tenant, profile and static API configuration from the configuration API and
 * turns each JSON reply into a ServiceResult that carries either data or an error flag and
 * message. When an application config arrives, its what's-new GIFs and default VB images are
 * cached under the common application data folder. The URLs inside the returned AppConfig are
 * rewritten to those local paths, some of them only after a background download finishes. The
 * static startup method uses the shared RestClientHelper instance, while the instance methods use
 * the injected client. Each public method catches exceptions and reports them as a failed result
 * instead of throwing.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static DorriVo.Entities.ResponseModels.AppConfig;

namespace NORVITRO.Services
{
    public class ConfigService : IConfigService
    {
        /// <summary>
        /// Injected client used by the instance methods. Only GetAppConfig checks it for null; in
        /// the other methods a missing client ends up in their catch block.
        /// </summary>
        protected readonly IRestClient client;
        /// <summary>
        /// Shared by static and instance members, so every log entry from this class carries the
        /// same entity name.
        /// </summary>
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification() { EntityName = nameof(ConfigService) };

        public ConfigService(IRestClient restClient)
        {
            client = restClient;
        }

        /// <summary>
        /// Static variant that works before any ConfigService instance exists. It calls
        /// RestClientHelper.GetInstance() instead of the injected client and does not call
        /// SetDefaultHeaders.
        /// </summary>
        public static async Task<ServiceResult<AppConfig>> GetAppConfigAtStart()
        {
            ServiceResult<AppConfig> result = new ServiceResult<AppConfig>();
            Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetAppConfigAtStart));
            try
            {

                string path = DorriVo.Common.AppConfigSettings.ConfigApi + Constants.AppConfigEndPoint;

                // Only in the PRO environment is the current app version appended as an extra
                // query parameter with '&'; for example, version 2.3 adds "&version=2.3" to the
                // end of the path.
                if (DorriVo.Common.BaseGlobalVariables.Instance.CurrentEnvironment == Constants.PRO)
                    path += "&version=" + DorriVo.Common.BaseGlobalVariables.Instance.CurrentAppVersion;

                HttpResponseMessage response = await DorriVo.Services.RestClientHelper.GetInstance().GetAsync(path,
                    GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, true);

                // IsSuccessStatusCode alone accepts any 2xx code; the extra check narrows success
                // to exactly 200, so a 204 goes to the error branch.
                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<AppConfig>(json);

                    // Both passes run on the thread pool and are awaited one after the other. The
                    // GIF downloads started here may still be running when the result is returned.
                    await Task.Run(() =>
                    {
                        DownloadWhatNewGifImages(result.Data);
                    });

                    await Task.Run(() =>
                    {
                        // Rewrites the DefaultVBImages entries of result.Data in place, so the
                        // caller receives local file paths for cached images.
                        DownloadVBImages(result.Data.DefaultVBImages);
                    });
                   
                }
                else
                {
                    result.HasError = true;

                    // Even without a config, the VB folder is synchronized against the defaults
                    // from ServiceUtility, which deletes any cached image not listed there.
                    await Task.Run(() =>
                    {
                        DownloadVBImages(ServiceUtility.GetDefaultVBProperties());
                    });
                    // A null response is logged with the check-internet message; otherwise the
                    // server's body is logged. result.Message stays unset on this path.
                    string message = response == null ? DorriVo.Common.Properties.Resources.LoginCheckInternetConnectionMsg : await response?.Content?.ReadAsStringAsync();
                    Logger.Instance.LogError(entityIdentification, message, nameof(GetAppConfigAtStart));
                }
                Logger.Instance.Info(entityIdentification, "Completed", false, nameof(GetAppConfigAtStart));

            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown by an awaited Task.Run, yields the generic
                // error message rather than the exception text.
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(GetAppConfigAtStart));
            }

            return result;
        }

        /// <summary>
        /// When latest is true the version parameter is never appended, even in PRO.
        /// </summary>
        public async Task<ServiceResult<AppConfig>> GetAppConfig(bool latest = false)
        {
            ServiceResult<AppConfig> result = new ServiceResult<AppConfig>();

            // Without a client the method fails at once, with no message and no log entry.
            if (client == null)
            {
                result.HasError = true;
                return result;
            }

            Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetAppConfig));
            try
            {
                // Of the methods here, only this one sets default headers before its request; the
                // others send with whatever headers the client already has.
                client.SetDefaultHeaders();

                string path = DorriVo.Common.AppConfigSettings.ConfigApi + Constants.AppConfigEndPoint;
                path = AppendAppVersion(latest, path);


                HttpResponseMessage response = await client.GetAsync(path,
                    GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, true);

                // Unlike the startup path, a 200 response without Content also counts as failure.
                if (response?.Content != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string json = await response.Content?.ReadAsStringAsync();

                    result.Data = JsonConvert.DeserializeObject<AppConfig>(json);

                    // These run synchronously on the caller's thread, unlike in
                    // GetAppConfigAtStart. Both passes, apart from their background downloads,
                    // finish before this method returns.
                    DownloadWhatNewGifImages(result.Data);

                    DownloadVBImages(result.Data.DefaultVBImages);
                }
                else
                {
                    result.HasError = true;

                    DownloadVBImages(ServiceUtility.GetDefaultVBProperties());

                    // A null response here yields the general error message, not the
                    // internet-connection message used at startup.
                    string message = response == null ? DorriVo.Common.Properties.Resources.GeneralErrorMsg : await response?.Content?.ReadAsStringAsync();
                    Logger.Instance.LogError(entityIdentification, message, nameof(GetAppConfig));
                }
                Logger.Instance.Info(entityIdentification, "Completed", false, nameof(GetAppConfig));

            }
            catch (Exception ex)
            {
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(GetAppConfig));
            }

            return result;
        }

        public async Task<ServiceResult<TenantConfig>> GetTenantConfig()
        {
            ServiceResult<TenantConfig> result = new ServiceResult<TenantConfig>();
            try
            {
                Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetTenantConfig));

                string path = DorriVo.Common.AppConfigSettings.ConfigApi + Constants.TenantConfig;

                HttpResponseMessage response = await client.GetAsync(path,
                                       GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, false);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<TenantConfig>(json);
                }
                else
                {
                    result.HasError = true;
                    // With no response an empty string is passed to CommonUtility.GetErrorMessage;
                    // otherwise the raw body is passed.
                    string errorMessage = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(GetTenantConfig));
                result.HasError = true;
                result.Message = DorriVo.Common.Properties.Resources.GeneralErrorMsg;
            }
            // Logged after the catch, so completion is recorded on success, failure and exception
            // alike.
            Logger.Instance.Info(entityIdentification, "Completed", false, nameof(GetTenantConfig));
            return result;
        }

        /// <summary>
        /// Get on call User Profile config
        /// Response gives Backend info with env
        /// </summary>
        public async Task<ServiceResult<string>> GetProfileConfig(string email)
        {
            ServiceResult<string> result = new ServiceResult<string>();
            try
            {

                Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetProfileConfig));

                string path = DorriVo.Common.AppConfigSettings.ConfigApi + Constants.ProfileConfig;

                // The request body is a single-property JSON object of the form {"identity":
                // <email>}.
                JObject jsonObject = new JObject(
                    new JProperty("identity", email));

                StringContent postContentType = new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json");

                // The body is passed both as StringContent and as its raw string; IRestClient
                // decides how each is used.
                HttpResponseMessage response = await client.PostAsync(path, postContentType, jsonObject.ToString(),
                    GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, false, false);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    JObject jResult = JObject.Parse(json);
                    // Only the backend property is read: a reply of {"backend":"eu"} gives Data
                    // "eu". A reply without it leaves Data null while HasError stays false, so
                    // callers must check Data as well.
                    if (jResult["backend"] != null)
                        result.Data = jResult["backend"].ToString();
                }
                else
                {
                    result.HasError = true;
                    string errorMessage = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(GetProfileConfig));
                result.HasError = true;
                // Unlike the app and tenant config methods, the raw exception message is returned
                // to the caller.
                result.Message = ex.Message;
            }
            Logger.Instance.Info(entityIdentification, "Completed", false, nameof(GetProfileConfig));
            return result;
        }
        public async Task<ServiceResult<StaticApiConfig>> GetStaticApiConfig()
        {
            ServiceResult<StaticApiConfig> result = new ServiceResult<StaticApiConfig>();
            try
            {
                Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetStaticApiConfig));
                string path = DorriVo.Common.AppConfigSettings.ConfigApi + Constants.StaticConfig;
                // Removes every "api/" from the path; for example, base/api/static becomes
                // base/static, and any other occurrence in the constant is removed too.
                path = path.Replace("api/", "");

                HttpResponseMessage response = await client.GetAsync(path,
                                      GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, false);

                if (response != null && response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    result.Data = JsonConvert.DeserializeObject<StaticApiConfig>(json);
                }
                else
                {
                    result.HasError = true;
                    string errorMessage = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(errorMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(GetStaticApiConfig));
                result.HasError = true;
                result.Message = ex.Message;
            }
            Logger.Instance.Info(entityIdentification, "Completed", false, nameof(GetStaticApiConfig));
            return result;
        }

        /// <summary>
        /// Caches each what's-new GIF under its URL file name and points the feature's GifImageURL
        /// at the local copy. Files already on disk are reused without a download.
        /// </summary>
        private static void DownloadWhatNewGifImages(AppConfig data)
        {
            try
            {
                var localDataStorage = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\NORVITRO\\MediaFiles\\WhatNewGif";

                // File.Exists is false for a directory, so CreateDirectory runs on every call; it
                // does nothing when the folder already exists.
                if (!File.Exists(localDataStorage))
                    Directory.CreateDirectory(localDataStorage);

                // A null WhatsNewFeature throws here and is only logged by the catch below,
                // leaving all URLs remote.
                foreach (var feature in data.WhatsNewFeature)
                {
                    string localFilePath;
                    string filename;

                    if (!string.IsNullOrEmpty(feature.GifImageURL))
                    {
                        Uri uri = new Uri(feature.GifImageURL);
                        // The name comes from the URL path alone, so a URL ending in
                        // /media/new.gif?v=2 maps to new.gif.
                        filename = Path.GetFileName(uri.LocalPath);

                        localFilePath = Path.Combine(localDataStorage, filename);

                        if (File.Exists(localFilePath))
                        {
                            ChangeToLocalPath(localFilePath, data, filename);
                        }
                        else
                        {
                            // DownloadFileAsync returns at once, so for new files the URL is
                            // rewritten only in the completion handler. That handler can run after
                            // the config has already been returned.
                            using (WebClient webClient = new WebClient())
                            {
                                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler((sender, args) =>
                                {
                                    // localFilePath and filename are declared inside the loop
                                    // body, so each handler captures the values from its own
                                    // iteration.
                                    ChangeToLocalPath(localFilePath, data, filename);
                                });
                                webClient.DownloadFileAsync(new Uri(feature.GifImageURL), localFilePath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(DownloadWhatNewGifImages));
            }
        }

        /// <summary>
        /// The feature is found by substring match on the file name, and the first match wins.
        /// After a rewrite the local path still contains the name, so a later feature with the same
        /// file name finds that first feature again and keeps its remote URL.
        /// </summary>
        private static void ChangeToLocalPath(string localFilePath, AppConfig data, string fileName)
        {
            var model = data.WhatsNewFeature.FirstOrDefault(x => x.GifImageURL != null && x.GifImageURL.Contains(fileName));
            if (model != null)
                model.GifImageURL = localFilePath;
        }

        /// <summary>
        /// Returns the URI unchanged when latest is set; otherwise it applies the same PRO-only
        /// version rule as GetAppConfigAtStart.
        /// </summary>
        private string AppendAppVersion(bool latest, string uri)
        {
            if (latest)
            {
                return uri;
            }

            if (DorriVo.Common.BaseGlobalVariables.Instance.CurrentEnvironment == Constants.PRO)
                uri += "&version=" + DorriVo.Common.BaseGlobalVariables.Instance.CurrentAppVersion;
            return uri;
        }

        /// <summary>
        /// Brings the DefaultVB folder in line with the given list: cached files are reused,
        /// missing ones are downloaded, and files matching no entry are deleted. A null list
        /// returns right after the folder is created, deleting nothing.
        /// </summary>
        private static void DownloadVBImages(DynamicVBProperties[] defaultVBImages)
        {
            try
            {
                var directoryPath = $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\\NORVITRO\\MediaFiles\\DefaultVB";

                if (!File.Exists(directoryPath))
                    Directory.CreateDirectory(directoryPath);

                if (defaultVBImages == null)
                    return;

                // Order matters. SaveImageToLocalPath first rewrites the entries' URLs to local
                // paths, and ClearExtraVBImages then keeps only files whose full path equals one
                // of them. Run the other way round, every cached image would be deleted.
                SaveImageToLocalPath(defaultVBImages, directoryPath);

                ClearExtraVBImages(defaultVBImages, directoryPath);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, GAConstants.GA_AppConfig, GAConstants.GA_AppConfig, ex, null, nameof(DownloadVBImages));
            }
        }

        private static void SaveImageToLocalPath(DynamicVBProperties[] defaultVBImages, string directoryPath)
        {
            foreach (var detail in defaultVBImages)
            {
                if (!string.IsNullOrEmpty(detail.VBImageURL))
                {
                    Uri uri = new Uri(detail.VBImageURL);
                    var filename = Path.GetFileName(uri.LocalPath);

                    // Both local paths are built with Path.Combine from the same directoryPath
                    // that Directory.GetFiles later lists, which lets the exact string comparison
                    // in ClearExtraVBImages match.
                    var localFilePath = Path.Combine(directoryPath, filename);

                    Uri previewUri = new Uri(detail.VBImagePreviewURL);
                    var previewFilename = Path.GetFileName(previewUri.LocalPath);

                    var localFilePreviewPath = Path.Combine(directoryPath, previewFilename);

                    // The cache is used only when both the image and its preview are on disk; if
                    // either is missing, both are downloaded again.
                    if (File.Exists(localFilePath) && File.Exists(localFilePreviewPath))
                    {
                        SetImageLocalPath(defaultVBImages, new SavedVBImageProperties() { Filename = filename, LocalFilePath = localFilePath });
                        SetImageLocalPath(defaultVBImages, new SavedVBImageProperties() { Filename = previewFilename, LocalFilePath = localFilePreviewPath, IsPreview = true });
                    }
                    else
                    {
                        GetVbImages(defaultVBImages, detail, new SavedVBImageProperties() { LocalFilePath = localFilePath, Filename = filename });
                        GetVbImages(defaultVBImages, detail, new SavedVBImageProperties() { LocalFilePath = localFilePreviewPath, Filename = previewFilename, IsPreview = true });
                    }
                }
            }
        }

        /// <summary>
        /// Finds the entry by substring match on the file name, in the preview or main URL
        /// depending on IsPreview, and stores the local path in that field. For a preview whose URL
        /// is empty, it falls back to the main image URL.
        /// </summary>
        private static void SetImageLocalPath(DynamicVBProperties[] defaultVBImages, SavedVBImageProperties savedVBImage)
        {
            var vbProperty = savedVBImage.IsPreview ? defaultVBImages?.FirstOrDefault(x => x.VBImagePreviewURL != null && x.VBImagePreviewURL.Contains(savedVBImage.Filename)) : defaultVBImages?.FirstOrDefault(x => x.VBImageURL != null && x.VBImageURL.Contains(savedVBImage.Filename));
            if (vbProperty == null)
                return;

            if (savedVBImage.IsPreview)
                vbProperty.VBImagePreviewURL = string.IsNullOrEmpty(vbProperty.VBImagePreviewURL) ? vbProperty.VBImageURL : savedVBImage.LocalFilePath;
            else
                vbProperty.VBImageURL = savedVBImage.LocalFilePath;
        }

        /// <summary>
        /// Deletes each file whose full path equals no entry's VBImageURL or VBImagePreviewURL. For
        /// example, with an entry rewritten to ...\DefaultVB\sky.png and ...\DefaultVB\sky_p.png, a
        /// leftover ...\DefaultVB\old.png is removed. With a null array, the ?? false makes every
        /// file count as extra.
        /// </summary>
        private static void ClearExtraVBImages(DynamicVBProperties[] defaultVBImages, string directoryPath)
        {
            var files = Directory.GetFiles(directoryPath);

            for (int index = 0; index < files.Length; index += 1)
            {
                var currentImagePath = files[index];
                if (!(defaultVBImages?.Any(x => x.VBImageURL.Equals(currentImagePath) || x.VBImagePreviewURL.Equals(currentImagePath)) ?? false))
                {
                    File.Delete(currentImagePath);
                }
            }
        }

        private static void GetVbImages(DynamicVBProperties[] defaultVBImages, DynamicVBProperties detail, SavedVBImageProperties savedVBImage)
        {
            // The remote URL is read before SetImageLocalPath overwrites the same field with the
            // local path; swapping these steps would pass the local path to the download.
            string imageURL = savedVBImage.IsPreview ? detail.VBImagePreviewURL : detail.VBImageURL;

            using (WebClient webClient = new WebClient())
            {
                // The entry is pointed at the local file before the download finishes.
                // ClearExtraVBImages therefore keeps the file, and readers may see a path to a
                // file that is still being written.
                SetImageLocalPath(defaultVBImages, savedVBImage);

                webClient.DownloadFileAsync(new Uri(imageURL), savedVBImage.LocalFilePath);
            }
        }
    }
}
